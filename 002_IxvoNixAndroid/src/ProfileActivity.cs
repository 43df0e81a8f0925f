/*
 * Shows the signed-in user's name and email from UserInfo and offers three actions: log out,
 * switch service and change password. The password panel starts invisible. One button toggles it
 * and Cancel hides it, and both clear the three entry fields. A password change is sent to
 * IUserService only after local checks pass, and the panel closes only on success. Log out and
 * switch service both clear the stored auth token and mark the user unauthenticated before
 * starting a login screen on a fresh task.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;

namespace IxvoNix.Android
{
    [Activity(Label = "Profile")]
    public class ProfileActivity : MenuBaseActivity
    {
        /// <summary>
        /// Resolved from the application container in OnCreate and used only for the password
        /// change.
        /// </summary>
        private IUserService _userService;

        private Button btnLogout;

        private Button btnChangePassword;
        private Button btnCancel;
        private Button btnChange;

        private Button btnSwitchService;

        private TextView txtName;
        private TextView txtEmail;

        private EditText txtCurrentPassword;
        private EditText txtNewPassword;
        private EditText txtRepeatePassword;

        private LinearLayout linChangePassword;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState, Resource.Layout.profile_activity);

            _userService = MainApplication.Container.Resolve<IUserService>();

            btnLogout = (Button)FindViewById(Resource.Id.btnLogout);

            btnChangePassword = (Button)FindViewById(Resource.Id.btnChangePassword);
            btnCancel = (Button)FindViewById(Resource.Id.btnCancel);
            btnChange = (Button)FindViewById(Resource.Id.btnChange);
            btnSwitchService = (Button)FindViewById(Resource.Id.btnSwitchService);

            txtName = (TextView)FindViewById(Resource.Id.txtName);
            txtEmail = (TextView)FindViewById(Resource.Id.txtEmail);

            txtCurrentPassword = (EditText)FindViewById(Resource.Id.txtCurrentPassword);
            txtNewPassword = (EditText)FindViewById(Resource.Id.txtNewPassword);
            txtRepeatePassword = (EditText)FindViewById(Resource.Id.txtRepeatePassword);

            linChangePassword = (LinearLayout)FindViewById(Resource.Id.linChangePassword);

            // Hidden at start; Invisible keeps the panel's layout space, unlike Gone.
            linChangePassword.Visibility = ViewStates.Invisible;

            btnLogout.Click += BtnLogout_Click;
            btnChangePassword.Click += this.BtnChangePassword_ClickAsync;
            btnCancel.Click += BtnCancel_Click;
            btnChange.Click += this.BtnChange_ClickAsync;
            btnSwitchService.Click += BtnSwitchService_Click;

            this.txtName.Text = UserInfo.Name;
            this.txtEmail.Text = UserInfo.Email;
        }

        /// <summary>
        /// Like log out, but also sets FirstUse so the next start is treated as first use, and
        /// opens LoginFirstActivity instead of LoginActivity.
        /// </summary>
        private void BtnSwitchService_Click(object sender, EventArgs e)
        {
            SettingsHelper.AuthToken = "";
            SettingsHelper.IsAuthenticated = false;
            SettingsHelper.FirstUse = true;

            var intent = new Intent(this, typeof(LoginFirstActivity));
            // ClearTask with NewTask empties the back stack, so Back cannot return to this screen
            // after the auth state is cleared.
            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);

            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Tints each empty field red and each filled one with the normal tint, then checks that
        /// the new and repeated passwords match. The service is called only when all three fields
        /// are filled and the two match.
        /// </summary>
        private async void BtnChange_ClickAsync(object sender, EventArgs e)
        {
            ColorStateList colorStateListRed = ColorStateList.ValueOf(Color.DarkRed);
            ColorStateList colorStateListNormal = ColorStateList.ValueOf(Color.Rgb(16, 160, 162));

            if (txtCurrentPassword.Text == "")
            {
                txtCurrentPassword.BackgroundTintList = colorStateListRed;
            }
            else
            {
                txtCurrentPassword.BackgroundTintList = colorStateListNormal;
            }

            if (txtNewPassword.Text == "")
            {
                txtNewPassword.BackgroundTintList = colorStateListRed;
            }
            else
            {
                txtNewPassword.BackgroundTintList = colorStateListNormal;
            }

            if (txtRepeatePassword.Text == "")
            {
                txtRepeatePassword.BackgroundTintList = colorStateListRed;
            }
            else
            {
                txtRepeatePassword.BackgroundTintList = colorStateListNormal;
            }

            // Runs after the empty check and overrides the repeat field's tint. With new "abc" and
            // repeat "" the tint stays red. With both empty the strings match and the tint ends
            // normal, but the final condition still blocks the call.
            if (txtNewPassword.Text != txtRepeatePassword.Text)
            {
                txtRepeatePassword.BackgroundTintList = colorStateListRed;
            }
            else
            {
                txtRepeatePassword.BackgroundTintList = colorStateListNormal;
            }

            if (txtCurrentPassword.Text != "" && txtNewPassword.Text != "" && txtRepeatePassword.Text != "" && txtNewPassword.Text == txtRepeatePassword.Text)
            {
                var result = await _userService.ChangePasswordAsync(new ChangePassword
                {
                    UserId = UserInfo.Id,
                    CurrentPassword = txtCurrentPassword.Text,
                    NewPassword = txtNewPassword.Text
                });

                // Success clears the entries and hides the panel. A false result keeps the entries
                // and the open panel and marks the current password field red.
                if (result)
                {
                    txtCurrentPassword.Text = "";
                    txtNewPassword.Text = "";
                    txtRepeatePassword.Text = "";

                    linChangePassword.Visibility = ViewStates.Invisible;
                }
                else
                {
                    txtCurrentPassword.BackgroundTintList = colorStateListRed;
                }
            }
        }

        /// <summary>
        /// Hides the panel and discards anything typed, so reopening starts empty.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            linChangePassword.Visibility = ViewStates.Invisible;
            txtCurrentPassword.Text = "";
            txtNewPassword.Text = "";
            txtRepeatePassword.Text = "";
        }

        /// <summary>
        /// Toggles the panel rather than only showing it, and clears the fields on each toggle.
        /// </summary>
        private void BtnChangePassword_ClickAsync(object sender, EventArgs e)
        {
            linChangePassword.Visibility = linChangePassword.Visibility == ViewStates.Invisible ? ViewStates.Visible : ViewStates.Invisible;
            txtCurrentPassword.Text = "";
            txtNewPassword.Text = "";
            txtRepeatePassword.Text = "";
        }

        /// <summary>
        /// Clears the token and the authentication flag but leaves FirstUse unchanged, then opens
        /// LoginActivity on a new task.
        /// </summary>
        private void BtnLogout_Click(object sender, EventArgs e)
        {
            SettingsHelper.AuthToken = "";
            SettingsHelper.IsAuthenticated = false;

            var intent = new Intent(this, typeof(LoginActivity));
            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);

            StartActivity(intent);
            Finish();
        }
    }
}
