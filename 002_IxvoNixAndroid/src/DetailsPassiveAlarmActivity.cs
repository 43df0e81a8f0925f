/*
 * Shows a passive alarm passed in as JSON and lets the user start it. Starting stamps the alarm
 * with the current time and a trigger time, registers it through the passive alarm service, and
 * saves the returned alarm as the current local alarm. It then schedules an exact system alarm
 * that broadcasts to PassiveAlarmReceiver shortly before the alarm is due. Edit and Cancel only
 * close the screen with an Ok or Canceled result, and the caller decides what to do next.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Autofac;
using Java.Util;
using IxvoNix.Android.Receivers;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.LocalDatabase;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Enums;
using Newtonsoft.Json;

namespace IxvoNix.Android
{
    [Activity(Label = "Passive Alarm Details")]
    public class DetailsPassiveAlarmActivity : BaseActivity
    {
        Button btnCancel;
        Button btnEdit;
        ImageButton btnStartPassiveAlarm;
        TextView tvDuration;
        TextView tvLocation;
        TextView tvComment;

        IPassiveAlarmService _passiveAlarmService;
        /// <summary>
        /// Deserialized from the launching intent in OnCreate; the start handler changes its
        /// DateTime, TriggerAt and Timer in place.
        /// </summary>
        public PassiveAlarm PassiveAlarm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.activity_details_passive_alarm);

            _passiveAlarmService = MainApplication.Container.Resolve<IPassiveAlarmService>();
            // The caller must put the alarm under the "PassiveAlarm" extra, and Location is
            // dereferenced just below, so the JSON has to include it.
            var passiveAlarmJson = Intent.Extras.GetString("PassiveAlarm");
            PassiveAlarm = JsonConvert.DeserializeObject<PassiveAlarm>(passiveAlarmJson);

            btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnEdit = FindViewById<Button>(Resource.Id.btnEdit);
            btnStartPassiveAlarm = FindViewById<ImageButton>(Resource.Id.imageButtonStartPassiveAlarm);
            tvDuration = FindViewById<TextView>(Resource.Id.textViewDuration);
            tvLocation = FindViewById<TextView>(Resource.Id.textViewLocation);
            tvComment = FindViewById<TextView>(Resource.Id.textViewComment);

            // The duration resource is formatted with only the Timer's hour and minute parts, so
            // seconds are not shown.
            tvDuration.Text = GetString(Resource.String.passivealarmdurationtext, PassiveAlarm.Timer.Hours, PassiveAlarm.Timer.Minutes);
            tvLocation.Text = PassiveAlarm.Location.Address;
            tvComment.Text = PassiveAlarm.Message;

            btnStartPassiveAlarm.Click += BtnStartPassiveAlarm_ClickAsync;
            btnCancel.Click += BtnCancel_Click;
            btnEdit.Click += BtnEdit_Click;
        }

        private void BtnEdit_Click(object sender, EventArgs e)
        {
            // The result code is the only thing that lets the caller tell Edit apart from Cancel.
            SetResult(Result.Ok);
            Finish();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            SetResult(Result.Canceled);
            Finish();
        }

        private async void BtnStartPassiveAlarm_ClickAsync(object sender, EventArgs e)
        {
            // The button is disabled and dimmed while registration runs, so repeated taps cannot
            // start a second registration. It is re-enabled at the end whether or not registration
            // succeeded.
            btnStartPassiveAlarm.Enabled = false;
            btnStartPassiveAlarm.Alpha = 0.5f;

            if (PassiveAlarm != null && PassiveAlarm?.Timer != null && PassiveAlarm?.Location != null)
            {
                PassiveAlarm.DateTime = DateTime.Now;
                // Example: started at 10:00 with a 1 h 30 min Timer, TriggerAt is 11:30.
                PassiveAlarm.TriggerAt = PassiveAlarm.DateTime + PassiveAlarm.Timer;

                // The returned alarm is what gets stored locally and whose Id tags the reminder;
                // it can be null, and then the screen stays open for another try.
                var passiveAlarm = await _passiveAlarmService.RegisterAlarmAsync(PassiveAlarm);

                if (passiveAlarm != null)
                {
                    await LocalDatabase.SetCurrentPassiveAlarmAsync(passiveAlarm);

                    // This makes the reminder fire 30 seconds before TriggerAt. Continuing the
                    // example, Timer becomes 1:29:30 and the system alarm is set for about
                    // 11:29:30. The subtraction happens after the local save has been awaited.
                    PassiveAlarm.Timer = PassiveAlarm.Timer - new TimeSpan(0, 0, 30);
                    Remind(PassiveAlarm.Timer, GetText(Resource.String.noti_yourpassbeactiv), GetText(Resource.String.noti_pleasenotifyu), passiveAlarm.Id);

                    Finish();
                }
            }

            btnStartPassiveAlarm.Enabled = true;
            btnStartPassiveAlarm.Alpha = 1f;
        }

        public void Remind(TimeSpan time, string title, string message, int alarmId)
        {
            // Starts from the current time in the device's default time zone, then adds the span's
            // hour, minute and second parts.
            Calendar calendar = Calendar.GetInstance(Java.Util.TimeZone.Default);
            calendar.Add(CalendarField.Hour, time.Hours);
            calendar.Add(CalendarField.Minute, time.Minutes);
            calendar.Add(CalendarField.Second, time.Seconds);

            // The extras carry the title, the message, the PassiveTrigger action name and the
            // registered alarm's Id to the receiver.
            Intent notificationIntent = new Intent(this, typeof(PassiveAlarmReceiver));
            notificationIntent.PutExtra("message", message);
            notificationIntent.PutExtra("title", title);
            notificationIntent.PutExtra("action", ActionType.PassiveTrigger.ToString());
            notificationIntent.PutExtra("alarmid", alarmId);

            // Request code 0 with UpdateCurrent reuses the same PendingIntent for every reminder
            // started here. Setting it again replaces the extras and the scheduled time of any
            // earlier reminder.
            PendingIntent broadcast = PendingIntent.GetBroadcast(this, 0, notificationIntent, PendingIntentFlags.UpdateCurrent);

            AlarmManager alarmManager = (AlarmManager)GetSystemService(AlarmService);
            // RtcWakeup reads the time as wall-clock milliseconds and wakes the device when it
            // fires.
            alarmManager.SetExact(global::Android.App.AlarmType.RtcWakeup, calendar.TimeInMillis, broadcast);
        }
    }
}
