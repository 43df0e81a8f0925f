// Stand-in for the Android.Widget views of Mono.Android: layouts, text, buttons, images, toggles.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
	public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
	public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
	public class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }

	public class TextView : View
	{
		string _text = "";

		public TextView(Context context) : base(context) { }

		public string Text
		{
			get => _text;
			set
			{
				_text = value ?? "";
				TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
			}
		}

		public string Hint { get; set; }

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
	}

	public class EditText : TextView { public EditText(Context context) : base(context) { } }
	public class Button : TextView { public Button(Context context) : base(context) { } }

	public class CompoundButton : Button
	{
		bool _checked;

		public CompoundButton(Context context) : base(context) { }

		public bool Checked
		{
			get => _checked;
			set
			{
				if (_checked == value)
					return;
				_checked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		/// <summary>
		/// Empty in this stub; Android's arguments carry IsChecked with the new state.
		/// </summary>
		public class CheckedChangeEventArgs : EventArgs { }
	}

	public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
	public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		internal int ImageResource;

		public void SetImageResource(int resId) => ImageResource = resId;
	}

	public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		string _text;

		/// <summary>
		/// The duration and context are ignored; Show only queues the text on the host.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };

		public void Show() => Android.Host.Toasts.Enqueue(_text);
	}
}

namespace Android.Text
{
	/// <summary>
	/// Empty in this stub, unlike Android's, which carries the text and the start, before and after
	/// counts.
	/// </summary>
	public class TextChangedEventArgs : EventArgs { }
}

namespace Android
{
	/// <summary>The framework's own resources (android.R).</summary>
	public static class Resource
	{
		public static class Id
		{
			public const int Home = 0x0102002c;
		}
	}
}
