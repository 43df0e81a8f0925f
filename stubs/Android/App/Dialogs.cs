// Stand-in for Android.App.Dialog, AlertDialog and TimePickerDialog of Mono.Android: shown dialogs
// are kept by the phone's host; the device presses their buttons or sets the picker's time.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object
	{
		public Dialog(Context context) { Context = context; }

		public Context Context { get; }
		public string Title { get; protected set; }
		public string Message { get; protected set; }

		public void SetTitle(string title) => Title = title;

		public void Show()
		{
			if (!Host.Dialogs.Contains(this))
				Host.Dialogs.Add(this);
		}

		public void Dismiss() => Host.Dialogs.Remove(this);
		public void Cancel() => Dismiss();

		/// <summary>The buttons as the device numbers them: 1 positive, 2 negative, 3 neutral.</summary>
		internal virtual IEnumerable<(int Number, string Text)> Buttons => Array.Empty<(int, string)>();
		internal virtual void Press(int number) { }
	}

	public class DialogClickEventArgs : EventArgs { }

	public class AlertDialog : Dialog
	{
		readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

		protected AlertDialog(Context context) : base(context) { }

		public void SetMessage(string message) => Message = message;
		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => _buttons[1] = (text, handler);
		public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => _buttons[2] = (text, handler);
		public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => _buttons[3] = (text, handler);

		internal override IEnumerable<(int, string)> Buttons
		{
			get { foreach (var b in _buttons) yield return (b.Key, b.Value.Text); }
		}

		/// <summary>As Android: the handler runs, then the dialog closes.</summary>
		internal override void Press(int number)
		{
			var button = _buttons[number];
			button.Handler?.Invoke(this, new DialogClickEventArgs());
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _dialog;

			public Builder(Context context) { _dialog = new AlertDialog(context); }

			public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
			public Builder SetMessage(string message) { _dialog.SetMessage(message); return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton2(text, handler); return this; }
			/// <summary>
			/// Create returns the same dialog on every call in this stub, unlike Android, where
			/// each call builds a new AlertDialog.
			/// </summary>
			public AlertDialog Create() => _dialog;
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		readonly IOnTimeSetListener _listener;

		/// <summary>
		/// is24HourView is ignored in this stub, unlike Android, where it chooses between the
		/// 12-hour and 24-hour clock.
		/// </summary>
		public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			_listener = listener;
			Hour = hourOfDay;
			Minute = minute;
		}

		public int Hour { get; private set; }
		public int Minute { get; private set; }

		/// <summary>The device sets the picker's time and presses its OK button.</summary>
		internal void Pick(int hour, int minute)
		{
			Hour = hour;
			Minute = minute;
			// The listener gets a newly made TimePicker in this stub, unlike Android, which passes
			// the dialog's own picker.
			_listener.OnTimeSet(new TimePicker(Context), hour, minute);
			Dismiss();
		}

		internal override IEnumerable<(int, string)> Buttons => new[] { (1, "OK"), (2, "Cancel") };

		internal override void Press(int number)
		{
			if (number == 1)
				Pick(Hour, Minute);
			else
				Dismiss();
		}

		public interface IOnTimeSetListener
		{
			void OnTimeSet(TimePicker view, int hourOfDay, int minute);
		}
	}
}

namespace Android.Widget
{
	public class TimePicker : Android.Views.ViewGroup { public TimePicker(Context context) : base(context) { } }
}
