/*
 * Listens for Firebase instance id refreshes and stores the new token in SettingsHelper.FcmToken
 * for the rest of the app.
 */
using Android.App;
using Android.Content;
using Firebase.Iid;
using IxvoNix.Core.Helpers;

namespace IxvoNix.Android.Services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MidebexIIDService : FirebaseInstanceIdService
    {
        public const string TAG = "MidebexIIDService-FCM";

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;                        

            //Update the token in the Settings
            SettingsHelper.FcmToken = refreshedToken;
        }
    }
}
