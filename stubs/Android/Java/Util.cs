// Stand-in for Java.Util.Calendar / TimeZone of Mono.Android.
using System;

namespace Java.Util
{
	public enum CalendarField { Hour = 10, Minute = 12, Second = 13 }

	public class TimeZone : Java.Lang.Object
	{
		public static TimeZone Default => new TimeZone();
	}

	public class Calendar : Java.Lang.Object
	{
		DateTimeOffset _time = DateTimeOffset.Now;

		public static Calendar GetInstance(TimeZone zone) => new Calendar();

		public long TimeInMillis => _time.ToUnixTimeMilliseconds();

		public void Add(CalendarField field, int amount)
		{
			switch (field)
			{
				case CalendarField.Hour: _time = _time.AddHours(amount); break;
				case CalendarField.Minute: _time = _time.AddMinutes(amount); break;
				// Other fields add seconds here; Java's Calendar adds in the given field's unit.
				default: _time = _time.AddSeconds(amount); break;
			}
		}
	}
}
