/*
 * Shows one alarm update, passed in the starting Intent as JSON, and lets the user send a text
 * reply to it. OnCreate deserializes the update into AlarmUpdate and fills the message and time
 * views. The send button locks itself and then calls SendMessage, which posts a Message tied to
 * AlarmUpdate.Id through the resolved IMessageService. SendMessage closes the screen when the
 * service reports success and unlocks the button afterwards.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Autofac;
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using System;

namespace IxvoNix.Android
{
    [Activity(Label = "Message")]
    public class MessageActivity : BaseActivity
    {
        private IMessageService _messageService;
        public AlarmUpdate AlarmUpdate { get; set; }

        private TextView txtMessage;
        private TextView txtTime;
        private Button btnSend;
        private EditText txtComment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState, Resource.Layout.MessageLayout, showBackButton: true);
            this.toolbarTitle.Text = this.Title = GetText(Resource.String.repliesTitle);
            _messageService = MainApplication.Container.Resolve<IMessageService>();

            txtMessage = FindViewById<TextView>(Resource.Id.txtMessage);
            txtTime = FindViewById<TextView>(Resource.Id.txtTime);
            btnSend = FindViewById<Button>(Resource.Id.btnSend);
            txtComment = FindViewById<EditText>(Resource.Id.txtComment);

            btnSend.Click += BtnSend_Click;

            // The Intent must carry an "AlarmUpdate" extra holding JSON; without any extras,
            // Intent.Extras is null and this line throws.
            var AlarmUpdateString = Intent.Extras.GetString("AlarmUpdate");
            AlarmUpdate = JsonConvert.DeserializeObject<AlarmUpdate>(AlarmUpdateString);
            // The stored timestamp is converted to device-local time and shown in 24-hour form,
            // for example 14:05.
            txtTime.Text = AlarmUpdate.TimeStamp.ToLocalTime().ToString("HH:mm");
            txtMessage.Text = AlarmUpdate.Message;          
        }
     
        private void BtnSend_Click(object sender, EventArgs e)
        {
            // Dimming to half opacity and disabling stops a second tap from sending a duplicate
            // reply while the request is awaited.
            btnSend.Enabled = false;
            btnSend.Alpha = 0.5f;
            
            SendMessage();
        }

        private async void SendMessage()
        {
            // An empty comment skips the service call and goes straight to unlocking the button.
            if (txtComment.Text != "" && AlarmUpdate != null)
            {
                bool replySent = await _messageService
                    .SendMessage(new Core.Models.Message() { Text = txtComment.Text, AlarmUpdateId = AlarmUpdate.Id });

                // Only a successful send closes the screen; on failure the typed text stays so the
                // user can retry.
                if (replySent)
                    this.Finish();
            }

            // This runs on every path, including after Finish.
            btnSend.Enabled = true;
            btnSend.Alpha = 1f;
        }

    }
}
