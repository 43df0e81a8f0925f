/*
 * Gives screens a shared toolbar. The OnCreate overload that takes a layout id sets the layout and
 * makes its toolbar the action bar, with the up arrow shown and the title and logo hidden. Every
 * menu selection then acts as Back.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Android.Views;
using Android.Widget;

namespace IxvoNix.Android
{
    [Activity(Label = "Menu")]
    public class MenuBaseActivity : AppCompatActivity
    {
        private ImageView imgLogo;

        /// <summary>
        /// Subclasses call this overload instead of the standard OnCreate. The layout must contain
        /// views with the ids toolbar and imgLogo.
        /// </summary>
        protected void OnCreate(Bundle savedInstanceState, int layoutId)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(layoutId);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            imgLogo = FindViewById<ImageView>(Resource.Id.imgLogo);
            imgLogo.Visibility = ViewStates.Gone;
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        /// <summary>
        /// Each listed id and the default branch call OnBackPressed and return true, so any item,
        /// including the up arrow, backs out of the screen and is marked as handled.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.home:
                    OnBackPressed();
                    return true;

                case Resource.Id.menuInformation:
                    OnBackPressed();
                    return true;

                case Resource.Id.menuInboxDisclaimer:
                    OnBackPressed();
                    return true;

                case Resource.Id.menuMyAlarms:
                    OnBackPressed();
                    return true;

                default:
                    OnBackPressed();
                    return true;
            }
        }
    }
}
