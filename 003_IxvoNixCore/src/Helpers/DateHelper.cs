using System;
using System.Globalization;

namespace IxvoNix.Core.Helpers
{
    /// <summary>
    /// Week numbers with the first four-day week as week 1 and Monday as first day.
    /// </summary>
    public static class DateHelper
    {
        public static int GetCurrentWeek()
        {
            return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// The Monday of the given week of this year.
        /// </summary>
        public static DateTime GetWeekDates(int week)
        {
            var jan4 = new DateTime(DateTime.Now.Year, 1, 4);
            var firstMonday = jan4.AddDays(-(((int)jan4.DayOfWeek + 6) % 7));
            return firstMonday.AddDays((week - 1) * 7);
        }
    }
}
