using System;
using Android.App;
using Android.OS;
using Android.Widget;

namespace IxvoNix.Android.UI.Pickers
{
    /// <summary>
    /// Time-of-day dialog. It opens at the given default time and hands the picked time, on
    /// today's date, to the callback; a dismissed dialog calls nothing.
    /// </summary>
    public class TimePickerFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public const string TAG = "TimePickerFragment";

        private Action<DateTime> _timeSelectedHandler;
        private DateTime _defaultTime;

        public static TimePickerFragment NewInstance(Action<DateTime> onTimeSelected, DateTime defaultTime)
        {
            return new TimePickerFragment
            {
                _timeSelectedHandler = onTimeSelected,
                _defaultTime = defaultTime
            };
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new TimePickerDialog(Activity, this, _defaultTime.Hour, _defaultTime.Minute, true);
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            _timeSelectedHandler(DateTime.Today.AddHours(hourOfDay).AddMinutes(minute));
        }
    }
}
