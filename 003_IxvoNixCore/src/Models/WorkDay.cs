using System;

namespace IxvoNix.Core.Models
{
    /// <summary>
    /// Working hours of one weekday; Day goes from 1 for Monday to 7 for Sunday.
    /// </summary>
    public class WorkDay : Entity
    {
        public int Day { get; set; }
        public TimeSpan From { get; set; }
        public TimeSpan To { get; set; }
    }
}
