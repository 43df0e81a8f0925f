// Stand-in for the Android support library v7 and design (Android.Support.V7.App / .Widget,
// Android.Support.Design.Widget) of Xamarin: AppCompatActivity, its action bar, Toolbar, TabLayout.
using Android.Content;
using Android.Views;

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }

		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar();
	}

	public class ActionBar : Java.Lang.Object
	{
		internal bool HomeAsUp;

		public void SetDisplayShowTitleEnabled(bool showTitle) { }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
		public void SetDisplayShowHomeEnabled(bool showHome) { }
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup { public Toolbar(Context context) : base(context) { } }
}

namespace Android.Support.Design.Widget
{
	/// <summary>Tabs of the pager it is placed in (as a pager decor).</summary>
	public class TabLayout : ViewGroup
	{
		public TabLayout(Context context) : base(context) { }
	}
}
