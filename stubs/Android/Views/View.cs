// Stand-in for Android.Views.View / ViewGroup of Mono.Android: the view tree the layout XML builds.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public class View : Java.Lang.Object
	{
		public View(Context context) { }

		public int Id { get; set; } = -1;
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public float Alpha { get; set; } = 1f;
		public ViewGroup Parent { get; internal set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams();
		public ColorStateList BackgroundTintList { get; set; }
		internal Color? BackgroundColor;
		/// <summary>
		/// Android gives null for a view that is not attached to a window; here each read makes a
		/// new token.
		/// </summary>
		public Android.OS.IBinder WindowToken => new Android.OS.IBinder();

		public event EventHandler Click;

		public void SetBackgroundColor(Color color) => BackgroundColor = color;

		public bool PerformClick()
		{
			if (Click == null)
				return false;
			Click(this, EventArgs.Empty);
			return true;
		}

		public virtual bool RequestFocus() => Android.Host.SetFocus(this);

		public View FindViewById(int id) => FindViewTraversal(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

		/// <summary>
		/// Android's FindViewById gives null for -1 (no id); here -1 matches every view still at
		/// the default Id.
		/// </summary>
		internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

		internal virtual IEnumerable<View> Children => Array.Empty<View>();
	}



	public class ViewGroup : View
	{
		readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		internal override IEnumerable<View> Children => _children;

		public virtual void AddView(View child)
		{
			child.Parent = this;
			_children.Add(child);
		}

		internal override View FindViewTraversal(int id)
		{
			if (id == Id)
				return this;
			foreach (var child in _children)
			{
				var v = child.FindViewTraversal(id);
				if (v != null)
					return v;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public int Height { get; set; }
		}
	}

	public class ContextThemeWrapper : ContextWrapper
	{
	}
}
