/*
 * Handles Firebase data messages for alarms along two independent paths. An "alarm" entry holds a
 * Notification; ProcessMessage checks it for a repeated Id and a different sender before
 * CreateNotification shows it. A "notification" plus "data" pair holds a PushNotification whose
 * data is first read for its DataType and then parsed as AlarmData or TriggerData. The alarm paths
 * post a notification under one fixed id and, when the main activity is visible, also show a
 * dialog on its UI thread. Trigger data either reopens MainActivity directly or posts a separate
 * notification. Failures are logged, not rethrown.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Widget;
using Firebase.Messaging;
using Newtonsoft.Json;
using IxvoNix.Android.Receivers;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Notification = IxvoNix.Core.Models.Notification;
using Uri = Android.Net.Uri;

namespace IxvoNix.Android.Services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MidebexMessagingService : FirebaseMessagingService
    {
        // Notifications already handled on the "alarm" path, matched by Id. Because this is
        // instance state, it only covers the life of this service object.
        public List<Notification> NotificationsList = new List<Notification>();
        // Plays the same role for the "notification" plus "data" path.
        public List<PushNotification> PushNotifications = new List<PushNotification>();
        const string TAG = "MidebexFirebaseMsgService";

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Messages without a data payload are ignored.
            if (message.Data.Count > 0)
            {
                try
                {
                    // If the key is absent, pushJson is null and the check below skips it.
                    bool getPushNotification = message.Data.TryGetValue("alarm", out string pushJson);

                    if (!string.IsNullOrEmpty(pushJson))
                    {
                        ProcessMessage(pushJson);
                    }
                }
                catch (System.Exception e)
                {
                    Log.Error(TAG, e.Message);
                    // Logs the message's notification body, if any, alongside the parse error.
                    Log.Info(TAG, "Another tpye of message received: " + message.GetNotification()?.Body);
                }

                // This runs in its own try block, so a failure on the "alarm" path does not stop
                // it. One message can feed both paths.
                try
                {
                    bool getPushNotificationPro = message.Data.TryGetValue("notification", out string pushJsonPro);
                    bool getPushNotificationData = message.Data.TryGetValue("data", out string DataJson);

                    // Both keys must be present; either one alone is ignored.
                    if (getPushNotificationPro == true && getPushNotificationData == true)
                    {
                        ProcessNotification(pushJsonPro, DataJson);
                    }
                }
                catch (System.Exception e)
                {
                    Log.Error(TAG, e.Message);
                    Log.Info(TAG, "Another tpye of message received: " + message.GetNotification()?.Body);
                }
            }
        }

        // The data string is deserialized twice: first as PushNotificationData only to read
        // DataType, then as the concrete TriggerData or AlarmData. Any other DataType is dropped
        // after its id has been recorded.
        private void ProcessNotification(string pushNotification, string data)
        {
            Log.Info(TAG, "GCM Message Received!");
            PushNotification notification = JsonConvert.DeserializeObject<PushNotification>(pushNotification);

            if (notification != null)
            {
                // The id is recorded before the payload is parsed, so a repeat of a message whose
                // data failed to parse is still skipped.
                if (PushNotifications.FirstOrDefault(n => n.Id == notification.Id) == null)
                {
                    Log.Info(TAG, "Notification does not exist!");
                    PushNotifications.Add(notification);

                    try
                    {
                        Log.Info(TAG, "Parsing received data!");

                        var unknownJson = JsonConvert.DeserializeObject<PushNotificationData>(data);

                        if(unknownJson.DataType == "TriggerData")
                        {
                            Log.Error(TAG, "Is Trigger Data!");
                            ProessTriggerData(notification, JsonConvert.DeserializeObject<TriggerData>(data));
                        }
                        else if(unknownJson.DataType == "AlarmData")
                        {
                            Log.Info(TAG, "Is Alarm Data!");
                            CreateAlarmNotification(notification, JsonConvert.DeserializeObject<AlarmData>(data));
                        }
                    }
                    catch (System.Exception e)
                    {
                        Log.Error(TAG, e.Message);
                        Toast.MakeText(this, e.Message, ToastLength.Long);
                    }
                }
            }
        }

        // Builds the notification for AlarmData, where both the tap target and the content text
        // depend on Action. Example: Action Alarm with AlarmId 42 opens AlarmDetailsActivity with
        // the extra "42" as a JSON string. AlarmUpdate opens MainActivity without extras.
        private void CreateAlarmNotification(PushNotification notification, AlarmData alarmData)
        {
            Intent intent;

            switch (alarmData.Action)
            {
                case ActionType.Alarm:
                case ActionType.PassiveTrigger:
                case ActionType.AlarmTerminate:
                    // JSON serialization turns a null AlarmId into the text "null".
                    var id = JsonConvert.SerializeObject(alarmData.AlarmId);
                    intent = new Intent(this, typeof(AlarmDetailsActivity));
                    intent.PutExtra("AlarmId", id);
                    break;
                case ActionType.AlarmUpdate:
                    intent = new Intent(this, typeof(MainActivity));
                    break;
                default:
                    intent = new Intent(this, typeof(MainActivity));
                    break;
            }

            // OneShot means the tap intent can be used only once; UpdateCurrent gives an untapped
            // one the new alarm's extras.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, MainActivity.ALARM_NOTIFICATION_ID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            // Sound and vibration are applied to this channel before CreateNotificationChannel
            // runs, because Android fixes a channel's sound and vibration once it exists. Later
            // calls with the same CHANNEL_ID only update its name.
            NotificationChannel notificationChannel = new NotificationChannel(MainActivity.CHANNEL_ID, "IxvoNix Channel", NotificationImportance.High);
            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this)                
                .SetSmallIcon(Resource.Drawable.Midebex)
                .SetColor(Color.ParseColor("#10a098"))
                .SetContentTitle(GetText(Resource.String.ixvonix))
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetChannelId(MainActivity.CHANNEL_ID);

            switch (alarmData.Action)
            {
                case ActionType.Alarm:
                    notificationBuilder.SetContentText(GetText(Resource.String.join_alarm_text));                    
                    break;
                case ActionType.AlarmUpdate:                    
                    notificationBuilder.SetContentText(notification.Message);                    
                    break;
                case ActionType.PassiveTrigger:
                    notificationBuilder.SetContentText(notification.Message);                    
                    break;
                case ActionType.AlarmTerminate:
                    notificationBuilder.SetContentText(GetText(Resource.String.alarm_deleted));
                    // Overwriting Message makes the dialog shown below use the same deleted-alarm
                    // text as the notification.
                    notification.Message = GetText(Resource.String.alarm_deleted);                    
                    break;
                // Other actions leave the notification without content text.
                default:
                    break;
            }

            if (SettingsHelper.VibrationEnabled)
            {
                notificationChannel.SetVibrationPattern(new long[] { 200, 1000 });
            }

            if (SettingsHelper.SoundEnabled)
            {
                var alarmUri = Uri.Parse("content:" + SettingsHelper.SoundUri);
                notificationChannel.SetSound(alarmUri, null);
            }

            var alarmId = 0;
            
            if (alarmData.AlarmId != null)
            {
                alarmId = alarmData.AlarmId.Value;
            }

            if(alarmData != null)
            {
                if (alarmData.AlarmUpdateId != null)
                {
                    alarmId = alarmData.AlarmUpdateId.Value;
                }
            }

            NotificationManager notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(notificationChannel);
            // A fixed id means each new alarm notification replaces the previous one, including
            // those posted by CreateNotification.
            notificationManager.Notify(MainActivity.ALARM_NOTIFICATION_ID, notificationBuilder.Build());

            // The notification is posted either way; the dialog is added only while the activity
            // is visible.
            if (MainApplication.IsActivityVisible())
            {
                DialogAlarmNotify(notification, alarmData);
            }
            
            return;
        }

        // Runs on MainActivity.instance's UI thread and uses that activity as the dialog's
        // context. OK is the negative button. Details, the positive button, exists only for Alarm
        // and AlarmTerminate and opens AlarmDetailsActivity with the same JSON-serialized AlarmId
        // as the notification.
        protected void DialogAlarmNotify(PushNotification notification, AlarmData alarmData)
        {
            MainActivity.instance.RunOnUiThread(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.instance);
                AlertDialog alertDialog = alert.Create();
                alertDialog.SetTitle(GetText(Resource.String.ixvonix));

                alertDialog.SetButton2(GetText(Resource.String.ok_dialog), (c, ev) =>
                {
                    alertDialog.Dismiss();
                });

                if (alarmData.Action == ActionType.Alarm || alarmData.Action == ActionType.AlarmTerminate)
                {
                    alertDialog.SetButton(GetText(Resource.String.details_dialog), (c, ev) =>
                    {
                        var id = JsonConvert.SerializeObject(alarmData.AlarmId);

                        var intent = new Intent(this, typeof(AlarmDetailsActivity));
                        intent.PutExtra("AlarmId", id);
                        // NewTask is needed because the activity is started from the service's
                        // context, not from an activity.
                        intent.AddFlags(ActivityFlags.NewTask);
                        this.StartActivity(intent);
                    });
                }

                alertDialog.SetMessage(notification.Message);
                alertDialog.Show();
            });
        }

        private void ProessTriggerData(PushNotification notification, TriggerData triggerData)
        {
            Log.Info(TAG, "Process trigger data!");
            CreateTriggerNotification(triggerData, notification);
        }

        // Builds the start/stop work-schedule notice. "start" and "stop" pick the message; any
        // other Data value leaves it empty but still goes through. While the activity is visible,
        // MainActivity is restarted with the same extras and nothing is posted. Otherwise the
        // notification goes out under TRIGGER_NOTIFICATION_ID, so a newer trigger replaces an
        // older one.
        private void CreateTriggerNotification(TriggerData triggerData, PushNotification notification)
        {            
            string message = string.Empty;

            switch (triggerData.Data)
            {
                case "start":
                    message = GetText(Resource.String.alarm_on_time_title_description);
                    break;
                case "stop":
                    message = GetText(Resource.String.alarm_off_time_title_description);
                    break;
                default:
                    break;
            }

            string type = triggerData.Data;
            var flowTitle = GetText(Resource.String.flow_bell_title);
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.PutExtra("Message", message);
            intent.PutExtra("Title", flowTitle);
            intent.PutExtra("Type", type);
            intent.PutExtra("HasWorkSchedule", true);
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            // CancelCurrent drops any earlier pending intent with this request code, so a tap
            // delivers the latest extras.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, MainActivity.TRIGGER_NOTIFICATION_ID, intent, PendingIntentFlags.CancelCurrent);

            // Shares CHANNEL_ID with the alarm paths under another name; whichever call creates
            // the channel first fixes its sound and vibration.
            NotificationChannel notificationChannel = new NotificationChannel(MainActivity.CHANNEL_ID, "IxvoNix Start/Stop Channel", NotificationImportance.High);
            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this)                
                .SetSmallIcon(Resource.Drawable.Midebex)
                .SetColor(Color.ParseColor("#10a098"))
                .SetContentTitle(flowTitle)
                .SetContentText(message)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetChannelId(MainActivity.CHANNEL_ID)
                .SetLights(Color.Red, 3000, 3000);

            if (SettingsHelper.SoundEnabled)
            {
                var alarmUri = Uri.Parse("content:" + SettingsHelper.SoundUri);
                notificationChannel.SetSound(alarmUri, null);
            }

            if (SettingsHelper.VibrationEnabled)
            {
                // Vibration is set on the builder, and on the channel as in the alarm path.
                notificationBuilder.SetVibrate(new long[] { 200, 1000 });
                notificationChannel.SetVibrationPattern(new long[] { 200, 1000 });
            }

            NotificationManager notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(notificationChannel);

            Log.Info(TAG, "Showing data depending on the state!");
            if (MainApplication.IsActivityVisible())
            {
                try
                {
                    var newIntent = new Intent(this.ApplicationContext, typeof(MainActivity));
                    // ClearTask with NewTask replaces the running activity stack, so the visible
                    // screen is rebuilt with these extras.
                    newIntent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    newIntent.PutExtra("Message", message);
                    newIntent.PutExtra("Title", flowTitle);
                    newIntent.PutExtra("Type", type);
                    newIntent.PutExtra("HasWorkSchedule", true);                    
                    StartActivity(newIntent);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                }
                return;
            }
            else
            {
                notificationManager.Notify(MainActivity.TRIGGER_NOTIFICATION_ID, notificationBuilder.Build());
            }
        }
        
        // Deserializes the "alarm" payload, skips an Id already in NotificationsList, records it,
        // then dispatches on Action. Actions outside the four listed do nothing beyond being
        // recorded.
        private void ProcessMessage(string message)
        {
            Log.Info(TAG, "GCM Message Received!");
            Notification notification = JsonConvert.DeserializeObject<Notification>(message);            

            if (NotificationsList.FirstOrDefault(n => n.Id == notification.Id) == null)
            {
                NotificationsList.Add(notification);

                if (notification != null)
                {
                    switch (notification.Action)
                    {
                        // Alarm and PassiveTrigger share the same handler.
                        case ActionType.Alarm:
                            AlarmReceived(notification);                            
                            break;
                        case ActionType.PassiveTrigger:
                            AlarmReceived(notification);                            
                            break;
                        case ActionType.AlarmUpdate:                            
                            AlarmUpdateReceived(notification);
                            break;
                        case ActionType.AlarmTerminate:                            
                            AlarmTerminated(notification);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void AlarmUpdateReceived(Notification notification)
        {                      
            // Only alarms from another, identified user raise a notification: a blank UserId, or
            // one equal to UserInfo.Id, is skipped. Example: with UserInfo.Id "u1", a notification
            // from "u1" shows nothing.
            if (notification.UserId != UserInfo.Id && !string.IsNullOrWhiteSpace(notification.UserId))
            {
                CreateNotification(notification);
            }            
        }

        private void AlarmReceived(Notification notification)
        {            
            // Same sender check as in AlarmUpdateReceived.
            if (notification.UserId != UserInfo.Id && !string.IsNullOrWhiteSpace(notification.UserId))
            {
                CreateNotification(notification);
            }
        }

        private void AlarmTerminated(Notification notification)
        {            
            // Same sender check as in AlarmUpdateReceived.
            if (notification.UserId != UserInfo.Id && !string.IsNullOrWhiteSpace(notification.UserId))
            {
                CreateNotification(notification);
            }
        }
        
        // Same construction as CreateAlarmNotification, but driven by the Notification model.
        // Unlike there, AlarmTerminate does not overwrite Message, so the dialog shows the
        // incoming message while the notification shows the deleted-alarm text.
        private void CreateNotification(Notification notif)
        {
            Intent intent;

            switch (notif.Action)
            {
                case ActionType.Alarm:
                case ActionType.PassiveTrigger:
                case ActionType.AlarmTerminate:
                    var id = JsonConvert.SerializeObject(notif.AlarmId);
                    intent = new Intent(this, typeof(AlarmDetailsActivity));
                    intent.PutExtra("AlarmId", id);
                    break;
                case ActionType.AlarmUpdate:
                    intent = new Intent(this, typeof(MainActivity));
                    break;
                default:
                    intent = new Intent(this, typeof(MainActivity));
                    break;
            }

            PendingIntent pendingIntent = PendingIntent.GetActivity(this, MainActivity.ALARM_NOTIFICATION_ID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            NotificationChannel notificationChannel = new NotificationChannel(MainActivity.CHANNEL_ID, "IxvoNix Channel", NotificationImportance.High);
            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this)                
                .SetSmallIcon(Resource.Drawable.Midebex)
                .SetColor(Color.ParseColor("#10a098"))
                .SetContentTitle(GetText(Resource.String.ixvonix))
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetChannelId(MainActivity.CHANNEL_ID);

            switch (notif.Action)
            {
                case ActionType.Alarm:
                    notificationBuilder.SetContentText(GetText(Resource.String.join_alarm_text));                    
                    break;
                case ActionType.AlarmUpdate:                    
                    notificationBuilder.SetContentText(notif.Message);                    
                    break;
                case ActionType.PassiveTrigger:
                    notificationBuilder.SetContentText(notif.Message);                    
                    break;
                case ActionType.AlarmTerminate:
                    notificationBuilder.SetContentText(GetText(Resource.String.alarm_deleted));                    
                    break;
                default:
                    break;
            }

            if (SettingsHelper.VibrationEnabled)
            {
                notificationChannel.SetVibrationPattern(new long[] { 200, 1000 });
            }

            if (SettingsHelper.SoundEnabled)
            {
                var alarmUri = Uri.Parse("content:" + SettingsHelper.SoundUri);
                notificationChannel.SetSound(alarmUri, null);
            }

            var alarmId = 0;

            if (notif != null)
            {
                if ((notif.AlarmId) != null)
                {
                    alarmId = notif.AlarmId.Value;
                }
            }

            if (notif != null)
            {
                if ((notif.AlarmUpdateId) != null)
                {
                    alarmId = notif.AlarmUpdateId.Value;
                }
            }

            NotificationManager notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(notificationChannel);
            // Uses the same fixed id as the AlarmData path, so notifications from both paths
            // replace each other.
            notificationManager.Notify(MainActivity.ALARM_NOTIFICATION_ID, notificationBuilder.Build());

            if (MainApplication.IsActivityVisible())
            {
                DialogNotify(notif);
            }

            return;
        }

        // Same dialog as DialogAlarmNotify, built from the Notification model; Details appears
        // only for Alarm and AlarmTerminate.
        protected void DialogNotify(Notification notif)
        {
            MainActivity.instance.RunOnUiThread(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.instance);
                AlertDialog alertDialog = alert.Create();
                alertDialog.SetTitle(GetText(Resource.String.ixvonix));

                alertDialog.SetButton2(GetText(Resource.String.ok_dialog), (c, ev) =>
                {
                    alertDialog.Dismiss();
                });

                if (notif.Action == ActionType.Alarm || notif.Action == ActionType.AlarmTerminate)
                {                
                        alertDialog.SetButton(GetText(Resource.String.details_dialog), (c, ev) =>
                    {
                        var id = JsonConvert.SerializeObject(notif.AlarmId);

                        var intent = new Intent(this, typeof(AlarmDetailsActivity));
                        intent.PutExtra("AlarmId", id);
                        intent.AddFlags(ActivityFlags.NewTask);
                        this.StartActivity(intent);
                    });
                }

                alertDialog.SetMessage(notif.Message);
                alertDialog.Show();
            });
        }
    }
}
