// Stand-in for the Android support library v4 (Android.Support.V4.App / .View) of Xamarin:
// FragmentActivity, Fragment, FragmentManager, FragmentPagerAdapter, ViewPager, NotificationCompat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.App
{
	public class FragmentActivity : Activity
	{
		FragmentManager _fragmentManager;

		public FragmentManager SupportFragmentManager => _fragmentManager ??= new FragmentManager(this);
	}

	public class Fragment : Host.FragmentBase
	{
		public FragmentActivity Activity => (FragmentActivity)Host_;
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal FragmentManager(FragmentActivity activity) { Activity = activity; }

		internal FragmentActivity Activity { get; }
	}

	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager _fragmentManager;

		protected FragmentPagerAdapter(FragmentManager fm) { _fragmentManager = fm; }

		public abstract Fragment GetItem(int position);

		/// <summary>Adds the page's fragment to the activity, its view going into the pager.</summary>
		internal override void InstantiateItem(ViewGroup container, int position) => _fragmentManager.Activity.Attach(GetItem(position), container);

		internal override Android.Views.View PageView(int position) => GetItem(position).View;
	}

	public static class NotificationCompat
	{
		public class Builder : Java.Lang.Object
		{
			readonly Notification _notification = new Notification();

			public Builder(Context context) { }

			public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
			public Builder SetContentText(string text) { _notification.Text = text; return this; }
			/// <summary>
			/// These setters ignore their argument, so the built notification carries only title
			/// and text; the support library's Builder applies each one.
			/// </summary>
			public Builder SetContentIntent(PendingIntent intent) => this;
			public Builder SetAutoCancel(bool autoCancel) => this;
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetColor(int argb) => this;
			public Builder SetChannelId(string channelId) => this;
			public Builder SetLights(int argb, int onMs, int offMs) => this;
			public Builder SetVibrate(long[] pattern) => this;
			public Builder SetSound(Android.Net.Uri sound) => this;
			public Builder SetPriority(int pri) => this;
			public Builder SetDefaults(int defaults) => this;

			/// <summary>
			/// Returns the same object on every call, unlike the support library, which builds a
			/// new Notification each time.
			/// </summary>
			public Notification Build() => _notification;
		}
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }
		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

		internal abstract void InstantiateItem(ViewGroup container, int position);
		internal abstract Android.Views.View PageView(int position);
	}

	public class ViewPager : ViewGroup
	{
		readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
		PagerAdapter _adapter;
		int _current;

		public ViewPager(Context context) : base(context) { }

		/// <summary>
		/// Values below 1 stay as set here; Android's ViewPager raises them to 1.
		/// </summary>
		public int OffscreenPageLimit { get; set; } = 1;

		/// <summary>The pages around the current one are made in the next layout pass, as Android does.</summary>
		public PagerAdapter Adapter
		{
			get => _adapter;
			set
			{
				_adapter = value;
				_current = 0;
				Host.Loop.Post(Populate);
			}
		}

		void Populate()
		{
			if (_adapter == null)
				return;
			for (int i = Math.Max(0, _current - OffscreenPageLimit); i <= Math.Min(_adapter.Count - 1, _current + OffscreenPageLimit); i++)
				_adapter.InstantiateItem(this, i);
		}

		public int CurrentItem
		{
			get => _current;
			set => SetCurrentItem(value, true);
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			// Out-of-range items are dropped here, where Android clamps them to the first or last
			// page.
			if (_adapter == null || item < 0 || item >= _adapter.Count || item == _current)
				return;
			_current = item;
			Populate();
			foreach (var l in _listeners.ToList())
				l.OnPageSelected(item);
		}

		/// <summary>Only the current page is on the screen.</summary>
		internal override IEnumerable<Android.Views.View> Children
		{
			get
			{
				var page = _adapter == null || _adapter.Count == 0 ? null : _adapter.PageView(_current);
				return base.Children.Where(c => !(c.Parent == this && IsPage(c)) || c == page);
			}
		}

		bool IsPage(Android.Views.View v)
		{
			for (int i = 0; i < _adapter.Count; i++)
				if (_adapter.PageView(i) == v)
					return true;
			return false;
		}

		public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

		public interface IOnPageChangeListener
		{
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageScrollStateChanged(int state);
			void OnPageSelected(int position);
		}
	}
}
