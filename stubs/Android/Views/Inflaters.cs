// Stand-in for Android.Views.LayoutInflater / MenuInflater / IMenu / IMenuItem, MotionEvent, GestureDetector
// and InputMethodManager of Mono.Android: layouts and menus are built from the app's resource XML by the phone's host.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context _context;

		internal LayoutInflater(Context context) { _context = context; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Host.Res.Inflate(_context, resource);
			// When root is given but not attached, Android still uses it to give the inflated view
			// its layout parameters; here root is ignored unless the view is attached.
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	public interface IMenu
	{
		IMenuItem FindItem(int id);
	}

	internal class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
	}

	internal class MenuItem : Java.Lang.Object, IMenuItem
	{
		public int ItemId { get; set; }
		public string TitleFormatted { get; set; }
	}

	public class MenuInflater : Java.Lang.Object
	{
		public void Inflate(int menuRes, IMenu menu) => Host.Res.InflateMenu(menuRes, (Menu)menu);
	}

	public class MotionEvent : Java.Lang.Object
	{
		readonly float _y;

		internal MotionEvent(float y) { _y = y; }

		public float GetY() => _y;
	}

	public class GestureDetector : Java.Lang.Object
	{
		readonly IOnGestureListener _listener;
		MotionEvent _down;

		public GestureDetector(Context context, IOnGestureListener listener) { _listener = listener; }

		/// <summary>A down then an up event make a fling from the first point to the second.</summary>
		public bool OnTouchEvent(MotionEvent e)
		{
			// Unlike Android, which reads each event's action and measures speed over time, events
			// here just alternate as down and up, and the fling has zero X velocity and ten times
			// the Y distance.
			if (_down == null)
			{
				_down = e;
				return _listener.OnDown(e);
			}
			var down = _down;
			_down = null;
			return _listener.OnFling(down, e, 0, (e.GetY() - down.GetY()) * 10);
		}

		public interface IOnGestureListener
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown(MotionEvent e) => false;
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags { NotAlways = 2 }

	public class InputMethodManager : Java.Lang.Object
	{
		/// <summary>Hides the keyboard; true when it was shown.</summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			var shown = Host.KeyboardShown;
			Host.KeyboardShown = false;
			return shown;
		}
	}
}
