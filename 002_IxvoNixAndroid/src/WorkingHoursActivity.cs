using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using IxvoNix.Android.UI.Pickers;

namespace IxvoNix.Android
{
    /// <summary>
    /// First step of the work schedule setup: the start and end of the working day. Both are
    /// handed to WorkingDaysActivity, which picks the days.
    /// </summary>
    [Activity(Label = "Setup")]
    public class WorkingHoursActivity : BaseActivity
    {
        /// <summary>
        /// Null until picked; Next does nothing while either time is missing.
        /// </summary>
        public TimeSpan? From;
        public TimeSpan? To;

        Button btnFrom;
        Button btnTo;
        Button btnNext;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.WorkHoursSetupView, false, false);

            btnFrom = FindViewById<Button>(Resource.Id.btnFrom);
            btnTo = FindViewById<Button>(Resource.Id.btnTo);
            btnNext = FindViewById<Button>(Resource.Id.btnNext);

            btnFrom.Click += BtnFrom_Click;
            btnTo.Click += BtnTo_Click;
            btnNext.Click += BtnNext_Click;
        }

        private void BtnFrom_Click(object sender, EventArgs e)
        {
            // The pickers open at 08:00 and 17:00 of today's date.
            TimePickerFragment.NewInstance(delegate (DateTime time)
            {
                From = time.TimeOfDay;
                btnFrom.Text = time.ToString("HH:mm");
            }, DateTime.Today.AddHours(8)).Show(FragmentManager, TimePickerFragment.TAG);
        }

        private void BtnTo_Click(object sender, EventArgs e)
        {
            TimePickerFragment.NewInstance(delegate (DateTime time)
            {
                To = time.TimeOfDay;
                btnTo.Text = time.ToString("HH:mm");
            }, DateTime.Today.AddHours(17)).Show(FragmentManager, TimePickerFragment.TAG);
        }

        private void BtnNext_Click(object sender, EventArgs e)
        {
            if (From == null || To == null)
            {
                return;
            }

            // Each time goes as a JSON string such as "\"08:30:00\"", keyed by the texts that
            // WorkingDaysActivity reads.
            var intent = new Intent(this, typeof(WorkingDaysActivity));
            intent.PutExtra(GetText(Resource.String.alarm_from), JsonConvert.SerializeObject(From.Value));
            intent.PutExtra(GetText(Resource.String.alarm_to), JsonConvert.SerializeObject(To.Value));
            StartActivity(intent);
        }
    }
}
