/*
 * Shows a passive alarm delivered by a broadcast intent, either as a system notification or, when
 * the app's activity is visible, as an in-app dialog. The message, title and alarm id extras are
 * copied onto a MainActivity intent that the notification opens when tapped. The dialog's
 * deactivate button reads the current passive alarm from the local database and sends it disabled
 * through the resolved passive alarm service. It removes the local copy only when the service
 * answers with a PassiveAlarm.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.Support.V4.App;
using Autofac;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.LocalDatabase;
using System;
using Uri = Android.Net.Uri;

namespace IxvoNix.Android.Receivers
{
	[BroadcastReceiver]
	public class PassiveAlarmReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			string message = intent.GetStringExtra("message");
			string title = intent.GetStringExtra("title");
			string action = intent.GetStringExtra("action");
			// A missing alarmid extra yields 0, which then serves as both the channel id "0" and
			// the notification id.
			int alarmId = intent.GetIntExtra("alarmid", 0);
            
            Intent i = new Intent(context, typeof(MainActivity));
			i.PutExtra("Message", message);
			i.PutExtra("Title", title);
			i.PutExtra("AlarmId", alarmId);
			i.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            // Request code 0 with CancelCurrent replaces any earlier pending intent for this
            // MainActivity intent, because extras are not part of intent matching. Only the latest
            // tap target stays valid.
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, 0, i, PendingIntentFlags.CancelCurrent);

            NotificationChannel notificationChannel = new NotificationChannel(alarmId.ToString(), "IxvoNix Passive Alarm Channel", NotificationImportance.High);
            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(context)				
				.SetContentTitle(title)
                .SetSmallIcon(Resource.Drawable.Midebex)
                .SetColor(Color.ParseColor("#10a098"))
				.SetContentText(message)
				.SetPriority((int)NotificationPriority.High)
				.SetAutoCancel(true)
				.SetContentIntent(pendingIntent)
				.SetChannelId(alarmId.ToString())
				.SetDefaults(4)
				.SetLights(Color.Red, 3000, 3000);

            if (SettingsHelper.VibrationEnabled)
            {
                // The pattern is in milliseconds: wait 200, then vibrate for 1000.
                notificationBuilder.SetVibrate(new long[] { 200, 1000 });
            }            

            if (SettingsHelper.SoundEnabled)
            {
                // The stored sound value is turned into a content URI by prefixing "content:".
                var alarmUri = Uri.Parse("content:" + SettingsHelper.SoundUri);
                notificationBuilder.SetSound(alarmUri);
            }

            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(notificationChannel);

            NotificationManager notificationManagerCompat = NotificationManager.FromContext(context);
            var id = DateTime.Now.Millisecond;

            // When the activity is visible, the notification is built and its channel created, but
            // nothing is posted.
            if (MainApplication.IsActivityVisible())
            {
                DialogNotify(title, message);
                return;
            }
            else
            {
                // Keyed by alarm id, so a repeated broadcast for the same alarm replaces its
                // earlier notification.
                notificationManager.Notify(alarmId, notificationBuilder.Build());
            }
        }        
        
        /// <summary>
        /// Builds the dialog on MainActivity.instance's UI thread and uses that activity as the
        /// dialog's context.
        /// </summary>
        private void DialogNotify(string title, string message)
        {
            MainActivity.instance.RunOnUiThread(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.instance);
                AlertDialog alertDialog = alert.Create();
                alertDialog.SetTitle(title);
                alertDialog.SetButton(MainActivity.instance.GetText(Resource.String.ok_dialog), (c, ev) =>
                {
                    alertDialog.Dismiss();
                });

                // The neutral button deactivates the alarm; if no current passive alarm is stored,
                // the handler does nothing.
                alertDialog.SetButton3(MainActivity.instance.GetText(Resource.String.deactivate_dialog), async (c, ev) =>
                {
                    var passiveAlarmService = MainApplication.Container.Resolve<Core.Interfaces.IPassiveAlarmService>();
                    var opAlarm = await LocalDatabase.GetCurrentPassiveAlarmAsync();
                    var result = opAlarm as Core.Models.PassiveAlarm;

                    if (result != null)
                    {
                        result.Enabled = false;
                        var res = await passiveAlarmService.UpdateAlarmAsync(result);
                        var response = res as Core.Models.PassiveAlarm;
                        // If the service does not return a PassiveAlarm, the locally stored alarm
                        // is left in place.
                        if (response != null)
                        {
                            await LocalDatabase.RemoveCurrentPassiveAlarmAsync();
                        }
                    }
                });

                alertDialog.SetMessage(message);
                alertDialog.Show();
            });
        }
	}
}
