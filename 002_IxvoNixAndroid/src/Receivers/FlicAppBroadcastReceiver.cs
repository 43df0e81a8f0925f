/*
 * Turns Flic button presses into an alarm request. Each press-down and release reported by the
 * Flic library adds a timestamp to a static dictionary shared by all receiver instances. After
 * every event, CheckClickType checks whether the recorded sequence matches the gesture chosen in
 * settings. On a match the dictionary is cleared and TriggerAlarm starts MainActivity with a
 * "sendAlarm" extra, unless UpdateUIEventHelper reports that an alarm was already triggered.
 * Exceptions in either step are shown as a long toast rather than thrown back to the library.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using IO.Flic.Lib;
using Plugin.Geolocator.Abstractions;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Models;
using IxvoNix.Core.Services;
using System;
using System.Collections.Generic;
using System.Timers;

namespace IxvoNix.Android.Receivers
{
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { "io.flic.FLICLIB_EVENT" })]    
    public class FlicAppBroadcastReceiver : FlicBroadcastReceiver
    {
        public static Position Location = null;
        public static Alarm TriggeredAlarm = null;

        AlarmGroupService _alarmGroupService = new AlarmGroupService();
        PassiveAlarmService _passiveAlarmService = new PassiveAlarmService();
        UserService _userService = new UserService();
        LocationService _locationService = new LocationService();
        AlarmService _alarmService = new AlarmService();        
        Timer checkButttonClick = new Timer();
        // Static and shared by all receiver instances; each press-down or release is recorded
        // under the next key, so key 0 holds the first down and key 1 the first release.
        static Dictionary<int, DateTime> TriggeredTime = new Dictionary<int, DateTime>();

        // Called by the Flic library when it needs credentials; the id, secret and name are read
        // from SettingsHelper.
        protected override void OnRequestAppCredentials(Context p0)
        {
            FlicManager.SetAppCredentials(SettingsHelper.FlicAppId, SettingsHelper.FlicAppSecret, SettingsHelper.FlicAppName);
        }

        // One event can set isDown, isUp or both, and each set flag adds one entry. Keys stay
        // consecutive from 0 because the dictionary is only ever cleared as a whole.
        public override void OnButtonUpOrDown(Context p0, FlicButton p1, bool p2, int timeDiff, bool isUp, bool isDown)
        {
            if (isDown)
            {
                TriggeredTime.Add(TriggeredTime.Count, DateTime.Now);
            }

            if (isUp)
            {
                TriggeredTime.Add(TriggeredTime.Count, DateTime.Now);
            }

            CheckClickType(p0);
        }

        public override void OnButtonRemoved(Context p0, FlicButton p1)
        {
            base.OnButtonRemoved(p0, p1);
        }

        public void CheckClickType(Context context)
        {
            try
            {
                // FlicEvent picks the gesture: 0 fires on a single press and release, 1 on a double
                // click, 2 only on a hold longer than 1 second.
                switch (SettingsHelper.FlicEvent)
                {
                    case 0:
                        // One down plus one release gives two entries, and clearing afterwards
                        // restarts the keys at 0 for the next press.
                        if (TriggeredTime.Count == 2)
                        {
                            TriggerAlarm(context);
                            TriggeredTime.Clear();
                        }
                        break;

                    case 1:
                        // Down, up, down, up.
                        if (TriggeredTime.Count == 4)
                        {
                            TriggerAlarm(context);
                            TriggeredTime.Clear();
                        }
                        break;

                    case 2:
                        if (TriggeredTime.Count == 2)
                        {
                            TriggeredTime.TryGetValue(0, out DateTime firstClick);
                            TriggeredTime.TryGetValue(1, out DateTime secondClick);

                            // Example: a down at 10.0 s and a release at 11.5 s give 1.5 s, so the
                            // alarm fires; a 0.4 s tap does not.
                            if ((secondClick - firstClick).TotalSeconds > 1)
                            {
                                TriggerAlarm(context);
                            }

                            // The times are cleared whether or not the hold was long enough, so a
                            // short tap is not carried into the next press.
                            TriggeredTime.Clear();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(context, ex.Message, ToastLength.Long).Show();
            }
        }

        // NewTask is required to start an activity from a receiver's context. ClearTask drops any
        // existing activity stack, so MainActivity starts fresh with the extra.
        public void TriggerAlarm(Context context)
        {
            try
            {
                if (!UpdateUIEventHelper.WasTriggered)
                {
                    var intent = new Intent(context.ApplicationContext, typeof(MainActivity));
                    intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    intent.PutExtra("sendAlarm", true);
                    context.StartActivity(intent);
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(context, ex.Message, ToastLength.Long).Show();
            }
        }
    }
}
