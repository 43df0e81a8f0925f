/*
 * Handles a broadcast carrying an alarm message, id and type, and routes it to MainActivity. It
 * builds a tap intent and a high-importance channel named after the id, with sound and vibration
 * taken from SettingsHelper. If the app's activity is visible, MainActivity starts straight away
 * with the same extras; otherwise a notification is posted under the id.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Widget;
using IxvoNix.Core.Helpers;

namespace IxvoNix.Android.Receivers
{
    [BroadcastReceiver(Enabled = true)]
    public class StartStopReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var message = intent.GetStringExtra("message");
            var action = intent.GetStringExtra("action");
            // A missing id becomes 0, so all such broadcasts share request code, channel and
            // notification id 0.
            int id = intent.GetIntExtra("id", 0);
            string type = intent.GetStringExtra("type");
            string title = "Start / Stop Notification";

            // NewTask together with ClearTask makes MainActivity the root of a fresh task when the
            // notification is tapped.
            Intent mainActivity = new Intent(context, typeof(MainActivity));
            mainActivity.PutExtra("Message", message);
            mainActivity.PutExtra("Title", title);
            mainActivity.PutExtra("Type", type);
            mainActivity.PutExtra("Id", id);
            mainActivity.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);


            // Android matches PendingIntents by request code and intent, not extras. The alarm id
            // as request code gives each notification its own PendingIntent and extras.
            PendingIntent resultPendingIntent =
                 PendingIntent.GetActivity(context, id, mainActivity, PendingIntentFlags.UpdateCurrent);

            // The channel id is the alarm id as text, so each alarm id gets its own channel.
            // Android keeps a channel's sound and vibration from its first creation, so later
            // settings changes do not reach an id whose channel already exists.
            NotificationChannel channel = new NotificationChannel(id.ToString(), "IxvoNix Start/Stop Channel", NotificationImportance.High);

            // Sound, vibration and importance come from the channel named by SetChannelId on
            // Android 8 and later. The lights blink red, 3000 ms on and 3000 ms off.
            NotificationCompat.Builder builder = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.settings_panel_image)
                .SetColor((int)Color.ParseColor("#10a098"))
                .SetContentTitle(title)
                .SetContentText(message)
                .SetAutoCancel(true)
                .SetContentIntent(resultPendingIntent)
                .SetChannelId(id.ToString())
                .SetLights((int)Color.Red, 3000, 3000);

            if (SettingsHelper.SoundEnabled)
            {
                // The stored sound value gets a "content:" prefix to form the URI, and the
                // channel's audio attributes are left null.
                global::Android.Net.Uri uri = global::Android.Net.Uri.Parse("content:" + SettingsHelper.SoundUri);
                channel.SetSound(uri, null);
            }

            if (SettingsHelper.VibrationEnabled)
            {
                // Vibration pattern: wait 200 ms, then vibrate for 1000 ms. On Android 8 and later
                // the channel's pattern is the one that counts.
                builder.SetVibrate(new long[] { 200, 1000 });
                channel.SetVibrationPattern(new long[] { 200, 1000 });
            }

            NotificationManager notificationMessageManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            // Creating a channel that already exists does not fail, and the channel is created
            // even when no notification follows.
            notificationMessageManager.CreateNotificationChannel(channel);

            // When the app is in front, the alarm opens MainActivity directly and no notification
            // is posted.
            if (MainApplication.IsActivityVisible())
            {
                try
                {
                    // Started from the application context, which is not an activity, so the
                    // NewTask flag is required.
                    Intent startAlarmDetails = new Intent(context.ApplicationContext, typeof(MainActivity));
                    startAlarmDetails.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    startAlarmDetails.PutExtra("Message", message);
                    startAlarmDetails.PutExtra("Title", title);
                    startAlarmDetails.PutExtra("Type", type);
                    startAlarmDetails.PutExtra("Id", id);

                    context.StartActivity(startAlarmDetails);
                }
                catch (Exception ex)
                {
                    // A failed start is shown to the user as a toast of the exception message
                    // instead of escaping OnReceive.
                    Toast.MakeText(context, ex.Message, ToastLength.Long).Show();
                }
            }
            else
            {
                // Notifying under the alarm id replaces any earlier notification with the same id.
                notificationMessageManager.Notify(id, builder.Build());
            }
        }

    }
}
