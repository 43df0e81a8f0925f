/*
 * Shows the about screen. After the shared toolbar setup in MenuBaseActivity, it fills the build
 * and release-date texts from formatted string resources and makes the documentation text open a
 * web page.
 */
using Android.App;
using Android.OS;
using Android.Widget;

namespace IxvoNix.Android
{
    [Activity(Label = "About")]
    public class AboutActivity : MenuBaseActivity
    {
        private TextView txtBuild;
        private TextView txtReleaseDate;
        private TextView txtDocumentation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.ActivityAbout);

            txtBuild = FindViewById<TextView>(Resource.Id.txtBuild);
            txtReleaseDate = FindViewById<TextView>(Resource.Id.txtReleaseDate);
            txtDocumentation = FindViewById<TextView>(Resource.Id.txtDocumentation);

            // The string resources are format strings, and the literal argument fills their
            // placeholder.
            txtBuild.Text = GetString(Resource.String.txt_build, "1.3.3");
            txtReleaseDate.Text = GetString(Resource.String.txt_release_date, "07.01.2020");
            // A tap sends an ActionView intent, so Android opens the page in whichever app handles
            // web links.
            txtDocumentation.Click += (s, e) =>
            {
                var uri = global::Android.Net.Uri.Parse("https://www.product-docs.example");
                var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, uri);
                StartActivity(intent);
            };
        }
    }
}
