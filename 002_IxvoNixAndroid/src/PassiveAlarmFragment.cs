/*
 * Tracks a timed check-in ("passive alarm") and whether an alarm it raised has fired. On each
 * resume the fragment reads the stored passive alarm from the local database. If its deadline
 * (DateTime plus Timer) is still ahead, it shows a notification with a one-second countdown and
 * disables the button; otherwise it copies the active passive alarm and its linked alarm from the
 * server into local storage. LoadTriggeredPassiveAlarm then turns the screen red or gray depending
 * on whether a fired alarm is stored, and sets WasTriggered, which decides what the button click
 * does. The timer callbacks run off the UI thread, so every view change goes through
 * RunOnUiThread, and they share CountDown, TimeLeft and PassiveAlarm with the other methods.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Autofac;
using IxvoNix.Android.Receivers;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.LocalDatabase;
using IxvoNix.Core.Models;

namespace IxvoNix.Android
{
    public class PassiveAlarmFragment : global::Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Both services are resolved in OnCreate and are null before it runs, so no handler that
        /// uses them may fire earlier.
        /// </summary>
        private IAlarmService _alarmService;
        private IPassiveAlarmService _passiveAlarmService;
        private ImageButton btnPassiveAlarm;
        /// <summary>
        /// Gray is the normal background of layPassiveAlarm and red marks a fired alarm; both are
        /// read once from resources in OnCreate.
        /// </summary>
        private Color _backgroundColor;
        private Color _redBackgroundColor;
        /// <summary>
        /// Whole seconds left until the stored deadline. It is decremented on each tick and reset
        /// from local storage by CheckForRemovedAlarmAsync.
        /// </summary>
        public long TimeLeft;
        /// <summary>
        /// A one-second System.Timers.Timer whose Elapsed handler runs on a thread-pool thread, not
        /// on the UI thread.
        /// </summary>
        public global::System.Timers.Timer CountDown;
        /// <summary>
        /// Remaining time split into hours, minutes and seconds on the last tick; it is used only
        /// to format tvTimer.
        /// </summary>
        public TimeSpan Time;
        private RelativeLayout layoutNotification;
        private LinearLayout layPassiveAlarm;
        /// <summary>
        /// Set to the locally stored fired alarm whenever LoadTriggeredPassiveAlarm finds one.
        /// </summary>
        private Alarm TriggeredAlarm;
        private TextView tvTimer;

        /// <summary>
        /// Filled by GetPassiveAlarmAsync from local storage; CountDown_Elapsed reads its deadline
        /// on every tick.
        /// </summary>
        public PassiveAlarm PassiveAlarm { get; set; }

        /// <summary>
        /// True while a fired alarm is stored locally, and then a button tap ends that alarm
        /// instead of opening the screen that creates a new check-in.
        /// </summary>
        public bool WasTriggered;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _alarmService = MainApplication.Container.Resolve<IAlarmService>();
            _passiveAlarmService = MainApplication.Container.Resolve<IPassiveAlarmService>();
            _backgroundColor = new Color(Context.GetColor(Resource.Color.gray));
            _redBackgroundColor = new Color(Context.GetColor(Resource.Color.red));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.PassiveAlarmFragment, container, false);

            btnPassiveAlarm = view.FindViewById<ImageButton>(Resource.Id.btnPassiveAlarm);
            layoutNotification = view.FindViewById<RelativeLayout>(Resource.Id.layoutNotification);
            layPassiveAlarm = view.FindViewById<LinearLayout>(Resource.Id.layPassiveAlarm);
            tvTimer = view.FindViewById<TextView>(Resource.Id.tvTimer);
            tvTimer.Click += TvTimer_Click;
            tvTimer.Clickable = true;

            // The notification stays hidden until CheckPassiveAlarmAsync finds a timer that is
            // still running.
            layoutNotification.Visibility = ViewStates.Invisible;

            btnPassiveAlarm.Click += BtnPassiveAlarm_ClickAsync;

            // Connectivity changes reach Network_UpdateNetworkState later, and the check below
            // sets the starting state when there is no connection.
            var network = new NetworkHelper();

            network.UpdateNetworkState += Network_UpdateNetworkState;
            if (!NetworkHelper.HasInternet())
            {
                btnPassiveAlarm.Enabled = false;
                btnPassiveAlarm.Alpha = 0.5f;
            }

            return view;
        }

        /// <summary>
        /// Asks for confirmation before cancelling the running check-in: Yes runs CancelTimerAsync,
        /// and No only closes the dialog.
        /// </summary>
        private void TvTimer_Click(object sender, EventArgs e)
        {
            try
            {
                Activity.RunOnUiThread(() =>
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.instance);
                    AlertDialog alert = builder.Create();

                    alert.SetTitle(GetText(Resource.String.cancel_passive_alarm_title));
                    alert.SetButton(GetText(Resource.String.yes), (s, ev) =>
                    {
                        CancelTimerAsync();
                    });
                    alert.SetButton2(GetText(Resource.String.no), (s, ev) =>
                    {
                        alert.Dismiss();
                    });
                    alert.SetMessage(GetText(Resource.String.cancel_passive_alarm_message));
                    alert.Show();
                });
            }
            catch (Exception ex)
            {
                Log.Error("PassiveAlarmFragment", ex.Message);
            }
        }

        /// <summary>
        /// Runs the refresh on a thread-pool thread. GetPassiveAlarmAsync and
        /// CheckPassiveAlarmAsync return at their first await, so this task does not wait for them
        /// to finish. Any existing countdown is stopped and disposed first, so that a new one
        /// started by CheckPassiveAlarmAsync is not ticking next to an old one.
        /// </summary>
        public void NotifySelected()
        {
            Task.Run(() =>
            {
                GetPassiveAlarmAsync();
                if (CountDown != null)
                {
                    CountDown.Stop();
                    CountDown.Dispose();
                }

                // Without a connection neither the server sync nor the countdown runs, and the
                // screen keeps whatever state it had.
                if (NetworkHelper.HasInternet())
                {
                    CheckPassiveAlarmAsync();
                }
            });
        }

        /// <summary>
        /// Refreshing on every resume also picks up a check-in created in NewPassiveActivity once
        /// the user comes back.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            NotifySelected();
        }

        private async void BtnPassiveAlarm_ClickAsync(object sender, EventArgs e)
        {
            // A fired alarm is ended on the server, and the current check-in is disabled there,
            // each one on its own.
            if (WasTriggered)
            {
                Alarm alarm = await LocalDatabase.GetPassiveAlarmAsync();
                PassiveAlarm passiveAlarm = await LocalDatabase.GetCurrentPassiveAlarmAsync();

                if (alarm != null)
                {
                    // The local copy is marked as terminated, and its User and Device are set to
                    // null before it is sent as the update.
                    alarm.WasTerminated = true;
                    alarm.User = null;
                    alarm.Device = null;
                    Alarm updatedAlarm = await _alarmService.UpdateAlarmAsync(alarm);

                    // The gray state and the removal of the local copy happen only when the server
                    // returns the updated alarm. On null the screen stays red and WasTriggered
                    // stays true, so another tap tries again.
                    if (updatedAlarm != null)
                    {
                        btnPassiveAlarm.SetImageResource(Resource.Drawable.micromidebexpassive_fixedWhitev5);
                        layPassiveAlarm.SetBackgroundColor(_backgroundColor);
                        WasTriggered = false;

                        await LocalDatabase.RemovePassiveAlarmAsync();
                    }
                }

                // The local check-in is removed only after the server accepts Enabled = false; if
                // it does not, the stored copy stays as it is.
                if (passiveAlarm != null)
                {
                    passiveAlarm.Enabled = false;
                    PassiveAlarm updatedPassiveAlarm = await _passiveAlarmService.UpdateAlarmAsync(passiveAlarm);

                    if (updatedPassiveAlarm != null)
                    {
                        await LocalDatabase.RemoveCurrentPassiveAlarmAsync();
                    }
                }
            }
            else
            {
                // With no fired alarm, a tap opens the screen where a new check-in is set up.
                Intent intent = new Intent(Activity, typeof(NewPassiveActivity));
                StartActivity(intent);
            }
        }

        private void Network_UpdateNetworkState(bool connected)
        {
            if (!connected)
            {
                btnPassiveAlarm.Enabled = false;
                btnPassiveAlarm.Alpha = 0.5f;
            }
            else
            {
                btnPassiveAlarm.Enabled = true;
                btnPassiveAlarm.Alpha = 1f;
            }
        }

        /// <summary>
        /// Copies the stored check-in into PassiveAlarm, which is null when none is stored.
        /// </summary>
        private async void GetPassiveAlarmAsync()
        {
            PassiveAlarm passiveAlarm = await LocalDatabase.GetCurrentPassiveAlarmAsync();
            PassiveAlarm = passiveAlarm;
        }

        /// <summary>
        /// Handles three cases: a stored check-in whose deadline is still ahead, a stored check-in
        /// past its deadline, and no stored check-in. Every path that does not throw ends in
        /// LoadTriggeredPassiveAlarm.
        /// </summary>
        private async void CheckPassiveAlarmAsync()
        {
            try
            {
                PassiveAlarm result = await LocalDatabase.GetCurrentPassiveAlarmAsync();

                if (result != null)
                {
                    // Example: DateTime 10:00:00 with a 30-minute Timer gives a deadline of
                    // 10:30:00. At 10:20:00 this branch runs and StartTimer gets 10 minutes.
                    if (DateTime.Now <= result.DateTime.AddSeconds(result.Timer.TotalSeconds))
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            layoutNotification.Visibility = ViewStates.Visible;
                            btnPassiveAlarm.Enabled = false;
                            btnPassiveAlarm.Alpha = 0.5f;
                        });

                        StartTimer(result.DateTime.AddSeconds(result.Timer.TotalSeconds) - DateTime.Now);
                    }
                    else
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            layoutNotification.Visibility = ViewStates.Invisible;
                            btnPassiveAlarm.Enabled = true;
                            btnPassiveAlarm.Alpha = 1f;
                        });

                        // The check-in has expired. If no fired alarm is stored yet, the one
                        // linked to the server's active check-in is fetched and stored, replacing
                        // any earlier local copy.
                        if (CountDown != null)
                        {
                            CountDown.Stop();
                            CountDown.Dispose();
                        }

                        Alarm triggeredAlarm = await LocalDatabase.GetPassiveAlarmAsync();

                        if (triggeredAlarm == null)
                        {
                            PassiveAlarm currentActivePa = await _passiveAlarmService.GetActivePassiveAlarmAsync(UserInfo.Id);

                            if (currentActivePa != null && currentActivePa != null && currentActivePa.AlarmId != null)
                            {
                                Alarm latestUpdate = await _alarmService.GetAlarmAsync(currentActivePa.AlarmId.Value);
                                if (latestUpdate != null)
                                {
                                    await LocalDatabase.RemovePassiveAlarmAsync();
                                    bool saved = await LocalDatabase.SetPassiveAlarmAsync(latestUpdate);
                                }

                                latestUpdate = null;
                            }
                        }
                    }
                }
                else
                {
                    // Nothing is stored locally, so the server's active check-in and its linked
                    // alarm are saved. No countdown starts in this pass; the next NotifySelected
                    // finds the stored check-in.
                    PassiveAlarm latestPassive = await _passiveAlarmService.GetActivePassiveAlarmAsync(UserInfo.Id);
                    if (latestPassive != null && latestPassive != null && latestPassive.AlarmId != null)
                    {
                        bool savedPa = await LocalDatabase.SetCurrentPassiveAlarmAsync(latestPassive);
                        Alarm latestUpdate = await _alarmService.GetAlarmAsync(latestPassive.AlarmId.Value);
                        if (latestUpdate != null)
                        {
                            await LocalDatabase.RemovePassiveAlarmAsync();
                            bool saved = await LocalDatabase.SetPassiveAlarmAsync(latestUpdate);
                        }

                        latestUpdate = null;
                    }

                    Activity.RunOnUiThread(() =>
                    {
                        btnPassiveAlarm.Enabled = true;
                        btnPassiveAlarm.Alpha = 1f;
                        layoutNotification.Visibility = ViewStates.Invisible;
                    });

                    latestPassive = null;
                }

                LoadTriggeredPassiveAlarm();
            }
            catch (Exception e)
            {
                Log.Error("PassiveAlarmFragment", e.Message);
            }
        }

        /// <summary>
        /// TimeLeft truncates the seconds, so 600.9 becomes 600. The Elapsed handler is attached
        /// right after the timer is enabled.
        /// </summary>
        private void StartTimer(TimeSpan timer)
        {
            try
            {
                TimeLeft = (long)timer.TotalSeconds;
                CountDown = new global::System.Timers.Timer(1000);
                CountDown.Enabled = true;
                CountDown.Elapsed += CountDown_Elapsed;
            }
            catch (Exception e)
            {
                Log.Error("PassiveAlarmFragment", e.Message);
            }
        }

        private void CountDown_Elapsed(object sender, global::System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (PassiveAlarm != null)
                {
                    // Once the stored deadline has passed, the timer is stopped and the
                    // notification hidden, but the rest of this tick still runs.
                    if (DateTime.Now > PassiveAlarm.DateTime.AddSeconds(PassiveAlarm.Timer.TotalSeconds))
                    {
                        CountDown.Stop();
                        Activity.RunOnUiThread(() =>
                        {
                            layoutNotification.Visibility = ViewStates.Invisible;
                        });
                    }
                }

                if (TimeLeft > 0)
                {
                    TimeLeft -= 1;

                    // Example: TimeLeft 3725 gives hours 1, minutes (3725 − 3600) / 60 = 2 and
                    // seconds 3725 − 3600 − 120 = 5, shown as 01:02:05.
                    int hours = (int)(TimeLeft / 3600);
                    int minutes = (int)((TimeLeft - (hours * 3600)) / 60);
                    int seconds = (int)TimeLeft - ((hours * 3600) + (minutes * 60));

                    Time = new TimeSpan(hours, minutes, seconds);

                    Activity.RunOnUiThread(() =>
                    {
                        tvTimer.Text = GetString(Resource.String.passive_alarm_remaining_time, Time.ToString(@"hh\:mm\:ss"));
                    });

                    // Checks storage again on every tick, so a cancel or a removal made elsewhere
                    // stops the countdown, and TimeLeft moves back in line with the clock.
                    CheckForRemovedAlarmAsync();

                }
                else
                {
                    // When the count reaches zero, the button is enabled again and the screen is
                    // checked for a fired alarm.
                    CountDown.Stop();

                    Activity.RunOnUiThread(() =>
                    {
                        layoutNotification.Visibility = ViewStates.Invisible;
                        btnPassiveAlarm.Enabled = true;
                        btnPassiveAlarm.Alpha = 1f;
                        LoadTriggeredPassiveAlarm();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error("PassiveAlarmFragment", ex.Message);
            }
        }

        /// <summary>
        /// If the stored check-in is gone, the countdown stops and the button is enabled again.
        /// Otherwise TimeLeft is recomputed from the stored deadline, which corrects any drift
        /// between the one-second ticks and the clock.
        /// </summary>
        private async void CheckForRemovedAlarmAsync()
        {
            PassiveAlarm passiveAlarm = await LocalDatabase.GetCurrentPassiveAlarmAsync();

            if (passiveAlarm == null)
            {
                CountDown.Stop();

                Activity.RunOnUiThread(() =>
                {
                    layoutNotification.Visibility = ViewStates.Invisible;
                    btnPassiveAlarm.Enabled = true;
                    btnPassiveAlarm.Alpha = 1f;
                });
            }
            else
            {
                TimeLeft = (long)(passiveAlarm.DateTime.AddSeconds(passiveAlarm.Timer.TotalSeconds) - DateTime.Now).TotalSeconds;
            }
        }

        /// <summary>
        /// Runs from the dialog's Yes button on the UI thread, which is why the views are changed
        /// directly here.
        /// </summary>
        private async void CancelTimerAsync()
        {
            layoutNotification.Visibility = ViewStates.Invisible;
            btnPassiveAlarm.Enabled = true;
            btnPassiveAlarm.Alpha = 1f;
            try
            {
                if (CountDown != null)
                {
                    CountDown.Stop();
                    CountDown.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.Error("PassiveAlarmFragment", ex.Message);
            }

            // AlarmManager.Cancel removes any alarm registered with an equal intent, so a
            // PendingIntent for PassiveAlarmReceiver with request code 0 is built again to match
            // it.
            var alarmManager = Activity.GetSystemService(Context.AlarmService) as AlarmManager;

            var myIntent = new Intent(Activity, typeof(PassiveAlarmReceiver));

            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Activity, 0, myIntent, PendingIntentFlags.UpdateCurrent);

            try
            {
                alarmManager.Cancel(pendingIntent);
            }
            catch (Exception e)
            {
                Log.Error("WorkingScheduler", e.Message);
            }

            // The check-in is disabled on the server, and the local copy is removed only if that
            // update returns a result.
            PassiveAlarm passiveAlarm = await LocalDatabase.GetCurrentPassiveAlarmAsync();

            if (passiveAlarm != null)
            {
                passiveAlarm.Enabled = false;
                PassiveAlarm updatedAlarm = await _passiveAlarmService.UpdateAlarmAsync(passiveAlarm);

                if (updatedAlarm != null)
                {
                    await LocalDatabase.RemoveCurrentPassiveAlarmAsync();
                }
            }
        }

        /// <summary>
        /// Asks the server for the latest state of the locally stored fired alarm, then sets the
        /// screen to red or gray from what is left.
        /// </summary>
        private async void LoadTriggeredPassiveAlarm()
        {
            Alarm triggeredAlarm = await LocalDatabase.GetPassiveAlarmAsync();

            if (triggeredAlarm != null)
            {
                Alarm updatedAlarm = await _alarmService.GetAlarmAsync(triggeredAlarm.Id);

                // When the server reports the fired alarm as ended, the matching check-in timer is
                // disabled on the server. Local copies are cleared only when it is the same timer
                // as the one stored locally. Without an answer the stored alarm stays as it is.
                if (updatedAlarm != null && updatedAlarm.WasTerminated)
                {
                    PassiveAlarm getPassiveAlarmForAlarm = await _passiveAlarmService.GetPassiveForAlarmAsync(triggeredAlarm.Id);
                    getPassiveAlarmForAlarm.Enabled = false;

                    PassiveAlarm currentActivePassiveAlarm = await LocalDatabase.GetCurrentPassiveAlarmAsync();
                    if (currentActivePassiveAlarm != null)
                    {
                        currentActivePassiveAlarm.Enabled = false;
                    }

                    if (getPassiveAlarmForAlarm.Id == currentActivePassiveAlarm?.Id)
                    {
                        PassiveAlarm updatedPa = await _passiveAlarmService.UpdateAlarmAsync(currentActivePassiveAlarm);

                        if (updatedPa != null)
                        {
                            await LocalDatabase.RemoveCurrentPassiveAlarmAsync();
                        }

                        // The local fired alarm is removed whether or not the check-in update
                        // succeeded, and the null below turns the screen gray.
                        await LocalDatabase.RemovePassiveAlarmAsync();
                        triggeredAlarm = null;

                    }
                    else
                    {
                        // Different timer, or none stored: only the server-side copy is disabled, and the local
                        // fired alarm stays, so the screen still shows it as fired.
                        PassiveAlarm updatedPa = await _passiveAlarmService.UpdateAlarmAsync(getPassiveAlarmForAlarm);
                    }
                }
            }

            // Activity?. skips the view change when the fragment is detached, but WasTriggered is
            // still set, so the next click follows the stored state.
            if (triggeredAlarm != null)
            {
                TriggeredAlarm = triggeredAlarm;

                Activity?.RunOnUiThread(() =>
                {
                    btnPassiveAlarm.SetImageResource(Resource.Drawable.micromidebexpassive_falling);
                    layPassiveAlarm.SetBackgroundColor(_redBackgroundColor);
                });

                WasTriggered = true;
            }
            else
            {
                Activity?.RunOnUiThread(() =>
                {
                    btnPassiveAlarm.SetImageResource(Resource.Drawable.micromidebexpassive_fixedWhitev5);
                    layPassiveAlarm.SetBackgroundColor(_backgroundColor);
                });

                WasTriggered = false;
            }
        }
    }
}
