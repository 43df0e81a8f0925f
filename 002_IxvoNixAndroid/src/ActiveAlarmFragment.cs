/*
 * Shows the app's single panic-alarm screen, where one button either raises an alarm or ends the
 * current one. The alarm is raised through the alarm service when online, or as a prepared SMS
 * when offline. The alarm last raised is kept in the local database, and that stored copy decides
 * how the screen looks at start-up, on broadcast UI-update events and on each timer tick. While an
 * alarm is active, a 20-second timer asks the server whether it is still open and shows the newest
 * responder update. When the server reports the alarm missing or terminated, the local copy and
 * the shared triggered flag are cleared.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Util;
using Android.Content;
using IxvoNix.Core.Interfaces;
using Autofac;
using System.Threading.Tasks;
using IxvoNix.Core.Helpers;
using System.Linq;
using System.Collections.Generic;
using IxvoNix.Core.Models;
using Plugin.Geolocator.Abstractions;
using IxvoNix.Core.Models.Enums;
using Newtonsoft.Json;
using Android.Graphics;
using IxvoNix.Core.ViewModels;
using Java.Lang;
using IxvoNix.Core.LocalDatabase;

namespace IxvoNix.Android
{
    public class ActiveAlarmFragment : Fragment
    {
        /// <summary>
        /// View references looked up in OnCreateView; every method that touches them assumes the
        /// view has been created.
        /// </summary>
        TextView _tvAlarmNotif, _tvTime, _tvMessage, _tvNotificationOverlay;
        ImageButton _btnAlarm, _btnAlarmDetails;
        LinearLayout _layActiveAlarm;
        RelativeLayout _layNotification;
        INotificationService _notificationService;
        IAlarmService _alarmService;
        IAlarmUpdateService _alarmUpdateService;
        ILocationService _locationService;
        IAlarmGroupService _alarmGroupService;
        IUserService _userService;
        IAlarmBeaconsService _beaconsService;
        /// <summary>
        /// Set here, but the create-or-terminate choice in TriggerAlarm reads the static
        /// UpdateUIEventHelper.WasTriggered instead, which this class keeps in step.
        /// </summary>
        public bool WasTriggered = false;
        /// <summary>
        /// The alarm currently shown as active, taken from the local database or from the create
        /// call's result, and used for termination and polling.
        /// </summary>
        public Alarm TriggeredAlarm;
        public Position Location;
        /// <summary>
        /// Closest beacon captured at button press, sent with a newly created alarm when beacons
        /// are enabled.
        /// </summary>
        private Core.Models.Beacon _beacon;
        /// <summary>
        /// Newest alarm update, set by LoadTriggeredAlarm and the timer, and serialized by
        /// BtnAlarmDetails_Click for the details screen.
        /// </summary>
        public AlarmUpdate LastAlarmUpdate { get; set; }
        /// <summary>
        /// Recreated on each OnResume and stopped and disposed on each OnPause, so at most one
        /// instance is live while the fragment is resumed.
        /// </summary>
        public System.Timers.Timer CheckActiveAlarmTimer;
        /// <summary>
        /// Idle layout color, paired with the ic_alert icon; the red color is paired with ic_stop
        /// while an alarm is active.
        /// </summary>
        private Color _backgroundColor;
        private Color _redBackgroundColor;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Services come from the application's Autofac container. The colors below need
            // Context, which is available once the fragment is attached.
            _notificationService = MainApplication.Container.Resolve<INotificationService>();
            _alarmService = MainApplication.Container.Resolve<IAlarmService>();
            _alarmUpdateService = MainApplication.Container.Resolve<IAlarmUpdateService>();
            _locationService = MainApplication.Container.Resolve<ILocationService>();
            _alarmGroupService = MainApplication.Container.Resolve<IAlarmGroupService>();
            _userService = MainApplication.Container.Resolve<IUserService>();
            _beaconsService = MainApplication.Container.Resolve<IAlarmBeaconsService>();
            _backgroundColor = new Color(Context.GetColor(Resource.Color.light_blue));
            _redBackgroundColor = new Color(Context.GetColor(Resource.Color.notification_red));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ActiveAlarmContent, container, false);

            _btnAlarm = view.FindViewById<ImageButton>(Resource.Id.BtnAlarm);
            _btnAlarmDetails = view.FindViewById<ImageButton>(Resource.Id.BtnAlarmDetails);
            _tvAlarmNotif = view.FindViewById<TextView>(Resource.Id.TvAlarmNotif);
            _tvTime = view.FindViewById<TextView>(Resource.Id.TvTime);
            _tvMessage = view.FindViewById<TextView>(Resource.Id.TvMessage);
            _tvNotificationOverlay = view.FindViewById<TextView>(Resource.Id.TvNotificationOverlay);
            // Tapping the last-contact overlay opens the same details screen as the details
            // action.
            _tvNotificationOverlay.Click += BtnAlarmDetails_Click;
            _layActiveAlarm = view.FindViewById<LinearLayout>(Resource.Id.LayoutActiveAlarm);
            _layNotification = view.FindViewById<RelativeLayout>(Resource.Id.layoutNotification);
            _btnAlarm.Click += BtnAlarm_ClickAsync;
            // Hidden until LoadTriggeredAlarm or the timer finds at least one alarm update.
            _layNotification.Visibility = ViewStates.Invisible;
            // The database and network work runs off the UI thread. Failures are logged and shown
            // as a toast, with Activity?. guarding against a detached fragment.
            Task.Run(async () =>
            {
                try
                {
                    await LoadTriggeredAlarm();
                }
                catch (System.Exception ex)
                {
                    Log.Error("ActiveAlarmFragment", ex.Message);
                    Activity?.RunOnUiThread(() => Toast.MakeText(Context, GetText(Resource.String.something_went_wrong), ToastLength.Long).Show());
                }
            });
            // The handler is subscribed here and again in OnResume, and removed in both OnPause
            // and OnDestroyView.
            UpdateUIEventHelper.UpdateUIChanged += UpdateUIEventHelper_UpdateUIChangedAsync;
            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Balances the subscription made in OnCreateView so the static event does not keep
            // calling into a destroyed view.
            UpdateUIEventHelper.UpdateUIChanged -= UpdateUIEventHelper_UpdateUIChangedAsync;
        }

        /// <summary>
        /// Raised through the static UpdateUIEventHelper. When the local database holds an alarm,
        /// the screen switches to its active state with the "activated" text. When no alarm is
        /// stored, nothing changes here.
        /// </summary>
        private async void UpdateUIEventHelper_UpdateUIChangedAsync(object sender, UpdateUIEventArgs e)
        {
            var alarm = await Core.LocalDatabase.LocalDatabase.GetAlarmAsync();
            if (alarm != null)
            {
                TriggeredAlarm = alarm;
                _btnAlarm.SetImageResource(Resource.Drawable.ic_stop);
                _layActiveAlarm.SetBackgroundColor(_redBackgroundColor);
                _tvAlarmNotif.Visibility = ViewStates.Visible;
                _tvAlarmNotif.Text = GetText(Resource.String.active_alarm_activated);
            }
        }

        /// <summary>
        /// Reloads the stored alarm on a background task without waiting for it. LoadTriggeredAlarm
        /// marshals its own view changes to the UI thread.
        /// </summary>
        public void NotifySelectedAsync()
        {
            Task.Run(() =>
            {
                LoadTriggeredAlarm();
            });
        }

        public override void OnPause()
        {
            base.OnPause();
            // Null before the first OnResume; stopping the timer ends polling while the fragment
            // is not in the foreground.
            if (CheckActiveAlarmTimer != null)
            {
                CheckActiveAlarmTimer.Stop();
                CheckActiveAlarmTimer.Dispose();
            }
            UpdateUIEventHelper.UpdateUIChanged -= UpdateUIEventHelper_UpdateUIChangedAsync;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Polling restarts with a new timer each time the fragment resumes.
            StartTimer();
            // Removing before adding keeps a single subscription, because removing a handler that
            // is not attached has no effect and OnCreateView may already have added it.
            UpdateUIEventHelper.UpdateUIChanged -= UpdateUIEventHelper_UpdateUIChangedAsync;
            UpdateUIEventHelper.UpdateUIChanged += UpdateUIEventHelper_UpdateUIChangedAsync;
        }

        private void BtnAlarmDetails_Click(object sender, EventArgs e)
        {
            // The overlay is disabled while the intent is built so repeated taps do not start
            // several details activities.
            _tvNotificationOverlay.Enabled = false;
            try
            {
                // The update travels to ActiveAlarmDetailsActivity as JSON under the extra key
                // "AlarmUpdate".
                var alarmUpdate = JsonConvert.SerializeObject(LastAlarmUpdate);
                if (!string.IsNullOrEmpty(alarmUpdate))
                {
                    var intent = new Intent(Activity, typeof(ActiveAlarmDetailsActivity));
                    intent.PutExtra("AlarmUpdate", alarmUpdate);
                    StartActivity(intent);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("ActiveAlarmFragment", ex.Message);
            }
            _tvNotificationOverlay.Enabled = true;
        }

        private async void BtnAlarm_ClickAsync(object sender, EventArgs e)
        {
            // Disabled and dimmed while the location lookup and the alarm call run. TriggerAlarm
            // or TriggerFallback re-enables it.
            _btnAlarm.Enabled = false;
            _btnAlarm.Alpha = 0.5f;
            Location = await _locationService.GetCurrentLocation();
            // A missing location only produces a toast. The alarm is still sent, with no location
            // in the online path and empty coordinates in the SMS.
            if (Location == null)
            {
                Toast.MakeText(Context, GetText(Resource.String.get_location_failed), ToastLength.Long).Show();
            }

            _beacon = null;
            // The beacon is captured at press time so the alarm carries the beacon that was
            // closest when the user acted. Id2 and Id3 are converted to integers for the model.
            if (SettingsHelper.BeaconsEnabled)
            {
                var closest = GlobalBeacon.Closest;
                if (closest != null)
                {
                    _beacon = new Core.Models.Beacon { Id1 = closest.Id1, Id2 = Convert.ToInt32(closest.Id2), Id3 = Convert.ToInt32(closest.Id3) };
                }
            }

            // Without a connection the alarm cannot reach the service, so the user is handed an
            // SMS to the configured number instead.
            if (NetworkHelper.HasInternet())
            {
                TriggerAlarm();
            }
            else
            {
                TriggerFallback();
            }
        }

        /// <summary>
        /// Opens the device's messaging app with a prefilled message, so the user still has to send
        /// it. Nothing is stored locally and no triggered flag is set.
        /// </summary>
        private void TriggerFallback()
        {
            try
            {
                var sms = new Sms
                {
                    Message = GetText(Resource.String.alarm_triggered),
                    Number = UserInfo.PhoneNumber,
                    UserId = UserInfo.Id
                };

                var uri = global::Android.Net.Uri.Parse("smsto:" + SettingsHelper.TwlioNumber);
                var sendIntent = new Intent("android.intent.action.SENDTO", uri);
                // The body is "message;latitude;longitude". With no location the null-conditional
                // accesses give empty parts, such as "text;;".
                sendIntent.PutExtra("sms_body", sms.Message + ";" + Location?.Latitude + ";" + Location?.Longitude);
                StartActivity(sendIntent);
                _btnAlarm.Enabled = true;
                _btnAlarm.Alpha = 1;
            }
            catch (System.Exception ex)
            {
                Toast.MakeText(Context, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// The same button both raises and ends an alarm. The static WasTriggered flag picks the
        /// branch, and the button is re-enabled at the end whichever branch ran.
        /// BtnAlarm_ClickAsync does not await this async void method, so that click handler
        /// finishes before it.
        /// </summary>
        private async void TriggerAlarm()
        {
            if (!UpdateUIEventHelper.WasTriggered)
            {
                // Address lookup and group fetch happen before the alarm is built. The group list
                // is fetched but not placed on the alarm.
                var address = await _locationService.GetAddressForPositionAsync(Location);
                List<AlarmGroup> alarmGroup = await _alarmGroupService.GetAlarmGroupForUserAsync(UserInfo.Id);
                Alarm alarm = new Alarm
                {
                    AlarmType = AlarmType.Active,
                    Message = GetText(Resource.String.alarm_created),
                    UserId = UserInfo.Id,
                    Location = Location == null ? null : new Core.Models.Location
                    {
                        Latitude = Location.Latitude,
                        Longitude = Location.Longitude,
                        Address = address,
                        Name = UserInfo.UserName + "'s address"
                    },
                    TimeStamp = DateTime.Now,
                    DeviceId = SettingsHelper.DeviceId,
                };

                // A null result means creation failed: the UI keeps its idle look and no flag is
                // set, apart from re-enabling the button below.
                var alarmResult = await _alarmService.CreateAlarmAsync(alarm);
                if (alarmResult != null)
                {
                    TriggeredAlarm = alarmResult;
                    // Persisting the created alarm lets LoadTriggeredAlarm and the UI-update
                    // handler restore the active state after the screen is recreated.
                    await Core.LocalDatabase.LocalDatabase.SetAlarmAsync(TriggeredAlarm);
                    _btnAlarm.SetImageResource(Resource.Drawable.ic_stop);
                    _layActiveAlarm.SetBackgroundColor(_redBackgroundColor);
                    _tvAlarmNotif.Visibility = ViewStates.Invisible;
                    WasTriggered = true;
                    UpdateUIEventHelper.WasTriggered = true;

                    // The beacon is linked to the new alarm by id, so it can only be created after
                    // the alarm has been created successfully.
                    if (_beacon != null && SettingsHelper.BeaconsEnabled)
                    {
                        _beacon.AlarmId = alarmResult.Id;
                        var beaconResult = await _beaconsService.CreateAsync(_beacon);

                        if (beaconResult != null)
                        {
                            var closest = GlobalBeacon.Closest;
                            // After a successful beacon save, the user is warned when CompareTo
                            // reports that the saved beacon differs from the one that is now
                            // closest.
                            if (_beacon != null && _beacon.CompareTo(closest) != 0)
                            {
                                Toast.MakeText(Context, GetText(Resource.String.beacon_not_found), ToastLength.Short).Show();
                            }
                        }
                    }
                }
            }
            else
            {
                // Terminating: WasTerminated is set, and User and Device are cleared on the stored
                // object, before the terminate request goes to the server as "mobile".
                if (TriggeredAlarm != null)
                {
                    TriggeredAlarm.WasTerminated = true;
                    TriggeredAlarm.User = null;
                    TriggeredAlarm.Device = null;
                    TerminateAlarmViewModel terminate = new TerminateAlarmViewModel
                    {
                        ClientId = SettingsHelper.ClientId,
                        From = "mobile",
                        UserId = UserInfo.Id
                    };

                    // The idle look is shown before the server answers. When termination fails,
                    // the else branch restores the red active state.
                    _btnAlarm.SetImageResource(Resource.Drawable.ic_alert);
                    _tvAlarmNotif.Text = GetText(Resource.String.alarm_terminated);
                    _tvAlarmNotif.Visibility = ViewStates.Visible;
                    _layActiveAlarm.SetBackgroundColor(_backgroundColor);
                    _layNotification.Visibility = ViewStates.Invisible;

                    var result = await _alarmService.TerminateAlarmAsync(TriggeredAlarm.Id, terminate);

                    if (result)
                    {
                        WasTriggered = false;
                        UpdateUIEventHelper.WasTriggered = false;
                        // The local copy is removed only after the server confirms, so a failed
                        // termination still restores as active on the next load.
                        await Core.LocalDatabase.LocalDatabase.RemoveAlarmAsync();
                    }
                    else
                    {
                        _btnAlarm.SetImageResource(Resource.Drawable.ic_stop);
                        _tvAlarmNotif.Visibility = ViewStates.Invisible;
                        _layActiveAlarm.SetBackgroundColor(_redBackgroundColor);
                    }
                }
                else
                {
                    // The flag said an alarm was active but none is held, so only the status text
                    // is hidden and the flag stays set.
                    _tvAlarmNotif.Visibility = ViewStates.Invisible;
                }
            }
            _btnAlarm.Enabled = true;
            _btnAlarm.Alpha = 1;
        }

        /// <summary>
        /// The local database is the first source of truth. A stored alarm turns the screen red
        /// immediately, even offline. When online, the server copy is checked: if it is missing or
        /// terminated, the local alarm is dropped and the idle look returns. Otherwise the newest
        /// update, if any, fills the last-contact panel.
        /// </summary>
        private async Task LoadTriggeredAlarm()
        {
            var alarm = await Core.LocalDatabase.LocalDatabase.GetAlarmAsync();
            if (alarm != null)
            {
                TriggeredAlarm = alarm;
                Activity?.RunOnUiThread(() =>
                {
                    _btnAlarm.SetImageResource(Resource.Drawable.ic_stop);
                    _layActiveAlarm.SetBackgroundColor(_redBackgroundColor);
                    _tvAlarmNotif.Visibility = ViewStates.Visible;
                });
                WasTriggered = true;
                UpdateUIEventHelper.WasTriggered = true;
                if (NetworkHelper.HasInternet())
                {
                    var result = await _alarmService.GetAlarmAsync(alarm.Id);
                    if (result != null && !result.WasTerminated)
                    {
                        var alarmUpdates = await _alarmUpdateService.GetAlarmUpdatesAsync(TriggeredAlarm.Id);
                        if (alarmUpdates.Count != 0)
                        {
                            // Updates are ordered by TimeStamp, newest first. The timestamp is
                            // converted to local time before being subtracted from DateTime.Now.
                            var lastAlarmUpdate = alarmUpdates.OrderByDescending(a => a.TimeStamp).FirstOrDefault();
                            LastAlarmUpdate = lastAlarmUpdate;
                            var minutesAgo = (DateTime.Now - lastAlarmUpdate.TimeStamp.ToLocalTime()).TotalMinutes;

                            Activity?.RunOnUiThread(() =>
                            {
                                _layNotification.Visibility = ViewStates.Visible;
                                _tvMessage.Text = GetString(Resource.String.last_contact, lastAlarmUpdate.UserName);
                                _tvTime.Text = CalculateTimeText(minutesAgo);
                            });

                        }
                        else
                        {
                            Activity?.RunOnUiThread(() =>
                            {
                                _layNotification.Visibility = ViewStates.Invisible;
                            });
                        }
                    }
                    else
                    {
                        if (TriggeredAlarm != null)
                        {
                            TriggeredAlarm.WasTerminated = true;
                            TriggeredAlarm.User = null;
                            TriggeredAlarm.Device = null;
                        }
                        // Only the static flag is reset here; the instance WasTriggered field
                        // keeps the value set above.
                        UpdateUIEventHelper.WasTriggered = false;
                        await Core.LocalDatabase.LocalDatabase.RemoveAlarmAsync();
                        AlarmTerminatedUI();
                    }
                }
            }
            else
            {
                Activity?.RunOnUiThread(() =>
                {
                    _btnAlarm.SetImageResource(Resource.Drawable.ic_alert);
                    _layActiveAlarm.SetBackgroundColor(_backgroundColor);
                    _tvAlarmNotif.Visibility = ViewStates.Invisible;
                    _layNotification.Visibility = ViewStates.Invisible;
                });
            }
        }

        /// <summary>
        /// Turns elapsed minutes into display text. At or below 1 minute, or under 60, it uses the
        /// minute strings, and exactly 60 uses sixty_minutes. From 60 to 120 it shows the minutes
        /// past the hour, so 75 gives "15". An exact multiple of 60 gives whole hours, so 120 gives
        /// "2". Otherwise it gives hours and minutes, so 135.4 gives "2" and "15".
        /// </summary>
        private string CalculateTimeText(double minutesAgo)
        {
            string text = string.Empty;

            if (minutesAgo < 60)
            {
                if (minutesAgo > 1)
                {
                    // The "#" format rounds to a whole number with no decimals, so 45.6 gives
                    // "46".
                    text = GetString(Resource.String.minutes_time, minutesAgo.ToString("#"));
                }
                else
                {
                    text = GetText(Resource.String.one_minute);
                }
            }
            else if (minutesAgo > 60)
            {
                if (minutesAgo < 120)
                {
                    // Only the remainder is passed. The hour_time string accounts for the single
                    // hour.
                    text = GetString(Resource.String.hour_time, (minutesAgo % 60).ToString("#"));
                }
                else if ((minutesAgo % 60) == 0)
                {
                    text = GetString(Resource.String.hours_time, (minutesAgo / 60).ToString("#"));
                }
                else
                {
                    text = GetString(Resource.String.hours_with_minutes_time, System.Math.Floor(minutesAgo / 60).ToString("#"), (minutesAgo % 60).ToString("#"));
                }
            }
            else
            {
                text = GetString(Resource.String.sixty_minutes);
            }
            return text;
        }

        /// <summary>
        /// Fires every 20000 ms on a thread-pool thread, so the Elapsed handler must marshal view
        /// changes to the UI thread.
        /// </summary>
        private void StartTimer()
        {
            try
            {
                CheckActiveAlarmTimer = new System.Timers.Timer();
                CheckActiveAlarmTimer.Interval = 20000; // 20 seconds;
                CheckActiveAlarmTimer.Enabled = true;
                CheckActiveAlarmTimer.Elapsed += CheckActiveAlarmTimer_ElapsedAsync;
            }
            catch (System.Exception ex)
            {
                Log.Error("ActiveAlarmFragment", ex.Message);
            }
        }

        /// <summary>
        /// Polls only while an alarm is held and the device is online. An open alarm refreshes the
        /// last-contact panel from the newest update. A missing or terminated alarm clears the
        /// static flag and the local database and restores the idle look.
        /// </summary>
        private async void CheckActiveAlarmTimer_ElapsedAsync(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (TriggeredAlarm != null && NetworkHelper.HasInternet())
            {
                var alarm = await _alarmService.GetAlarmAsync(TriggeredAlarm.Id);
                if (alarm != null && !alarm.WasTerminated)
                {
                    var alarmUpdates = await _alarmUpdateService.GetAlarmUpdatesAsync(TriggeredAlarm.Id);
                    // A null or empty list leaves the panel as it was, unlike LoadTriggeredAlarm,
                    // which hides it when there are no updates.
                    if (alarmUpdates != null && alarmUpdates?.Count != 0)
                    {
                        var lastAlarmUpdate = alarmUpdates.OrderByDescending(a => a.TimeStamp).FirstOrDefault();
                        LastAlarmUpdate = lastAlarmUpdate;
                        var minutesAgo = (DateTime.Now - lastAlarmUpdate.TimeStamp.ToLocalTime()).TotalMinutes;

                        Activity.RunOnUiThread(() =>
                        {
                            _layNotification.Visibility = ViewStates.Visible;
                            _tvMessage.Text = GetString(Resource.String.last_contact, lastAlarmUpdate.UserName);
                            _tvTime.Text = CalculateTimeText(minutesAgo);
                        });
                    }
                }
                else
                {
                    try
                    {
                        TriggeredAlarm.WasTerminated = true;
                        TriggeredAlarm.User = null;
                        TriggeredAlarm.Device = null;
                        UpdateUIEventHelper.WasTriggered = false;
                        await Core.LocalDatabase.LocalDatabase.RemoveAlarmAsync();
                        Activity.RunOnUiThread(() =>
                        {
                            AlarmTerminatedUI();
                        });
                    }
                    catch (System.Exception ex)
                    {
                        Log.Error("ActiveAlarmFragment", ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the idle look: alert icon, blue background, and the status text and
        /// notification panel hidden. It posts to the UI thread itself, so callers on any thread
        /// may use it. Errors, such as a detached Activity, are logged.
        /// </summary>
        private void AlarmTerminatedUI()
        {
            try
            {
                Activity.RunOnUiThread(() =>
                {
                    _btnAlarm.SetImageResource(Resource.Drawable.ic_alert);
                    _layActiveAlarm.SetBackgroundColor(_backgroundColor);
                    _tvAlarmNotif.Visibility = ViewStates.Invisible;
                    _layNotification.Visibility = ViewStates.Invisible;
                });
            }
            catch (System.Exception ex)
            {
                Log.Error("ActiveAlarmFragment", ex.Message);
            }
        }
    }
}
