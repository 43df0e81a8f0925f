/*
 * Runs the alert settings screen: two switches for vibration and sound, and a button that opens
 * the system ringtone picker. OnCreate loads the switches and the button label from
 * SettingsHelper. Save writes back only the two switch states. A picked tone is stored in
 * OnActivityResult as soon as the picker returns, so Cancel does not undo it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using IxvoNix.Core.Helpers;
using static Android.Views.View;

namespace IxvoNix.Android
{
    [Activity(Label = "Tone")]
    public class ToneActivity : MenuBaseActivity
    {
        Switch sVibration;
        Switch sSound;
        Button btnSave;
        Button btnCancel;
        Button btnTone;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState, Resource.Layout.activity_tone);

            sVibration = FindViewById<Switch>(Resource.Id.sVibration);
            sSound = FindViewById<Switch>(Resource.Id.sSound);
            btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            btnTone = FindViewById<Button>(Resource.Id.btnTone);

            btnCancel.Click += BtnCancel_Click;
            btnSave.Click += BtnSave_ClickAsync;
            btnTone.Click += BtnTone_Click;

            // Load values
            sVibration.Checked = SettingsHelper.VibrationEnabled;
            sSound.Checked = SettingsHelper.SoundEnabled;
            btnTone.Text = SettingsHelper.SoundName;
        }

        void BtnTone_Click(object sender, EventArgs e)
        {
            var ringtonePickerIntent = new Intent(RingtoneManager.ActionRingtonePicker);
            ringtonePickerIntent.PutExtra(RingtoneManager.ExtraRingtoneTitle, GetText(Resource.String.selectTone));
            // The picker lists no silent entry but offers the default tone, and it shows every
            // ringtone type.
            ringtonePickerIntent.PutExtra(RingtoneManager.ExtraRingtoneShowSilent, false);
            ringtonePickerIntent.PutExtra(RingtoneManager.ExtraRingtoneShowDefault, true);
            ringtonePickerIntent.PutExtra(RingtoneManager.ExtraRingtoneType, (int)RingtoneType.All);
            // Request code 1 is the value OnActivityResult checks to know that the result came
            // from this picker.
            this.StartActivityForResult(ringtonePickerIntent, 1);
        }

        /// <summary>
        /// Runs synchronously: it stores the two switch states and closes the screen, leaving the
        /// tone setting as already saved.
        /// </summary>
        void BtnSave_ClickAsync(object sender, EventArgs e)
        {
            SettingsHelper.VibrationEnabled = sVibration.Checked;
            SettingsHelper.SoundEnabled = sSound.Checked;

            Finish();
        }

        void BtnCancel_Click(object sender, EventArgs e)
        {
            Finish();
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                if (requestCode == 1)
                {
                    var uri = (global::Android.Net.Uri)data.GetParcelableExtra(RingtoneManager.ExtraRingtonePickedUri);
                    // Only the scheme-specific part is stored, which is the text after the
                    // scheme's colon, such as '//media/...' for a content URI.
                    SettingsHelper.SoundUri = uri.SchemeSpecificPart;
                    var ringtone = RingtoneManager.GetRingtone(this, uri);
                    // The title is both shown on the button and saved as SoundName, so the next
                    // OnCreate shows the same label.
                    btnTone.Text = ringtone.GetTitle(this);
                    SettingsHelper.SoundName = ringtone.GetTitle(this);
                }
            }
        }
    }
}
