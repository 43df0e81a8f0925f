// Stand-in for the Android.Widget adapters and adapter views of Mono.Android: BaseAdapter,
// ArrayAdapter, ListView and Spinner (selection reported after the change, as Android's layout pass does).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public interface IListAdapter
	{
		int Count { get; }
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual int GetItemViewType(int position) => 0;

		public void NotifyDataSetChanged() => Changed?.Invoke();
	}

	public interface ISpinnerAdapter : IListAdapter { }

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		readonly Context _context;
		readonly int _resource;
		readonly int _textViewResourceId;
		readonly List<T> _objects;

		public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = textViewResourceId;
			_objects = objects.ToList();
		}

		public override T this[int position] => _objects[position];
		public override int Count => _objects.Count;
		public override long GetItemId(int position) => position;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
			var text = (TextView)(_textViewResourceId == 0 ? view : view.FindViewById(_textViewResourceId));
			text.Text = _objects[position]?.ToString();
			return view;
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		internal IListAdapter RawAdapter;
		internal int Selected = -1;
		int _notified = -1;

		internal void SetRawAdapter(IListAdapter adapter)
		{
			if (RawAdapter is BaseAdapter old)
				old.Changed -= DataChanged;
			RawAdapter = adapter;
			if (adapter is BaseAdapter b)
				b.Changed += DataChanged;
			if (!Selects)
				return;
			Selected = adapter != null && adapter.Count > 0 ? 0 : -1;
			_notified = -1;
			SelectionChanged();
		}

		internal virtual bool Selects => false;

		void DataChanged()
		{
			if (!Selects)
				return;
			if (Selected == -1 && RawAdapter.Count > 0)
				Selected = 0;
			if (Selected >= RawAdapter.Count)
				Selected = RawAdapter.Count - 1;
			SelectionChanged();
		}

		internal void SelectionChanged()
		{
			// Android reports a selection from its next layout pass, once for the last position set.
			Android.Host.Loop.Post(() =>
			{
				// Android calls its nothing-selected listener when the selection becomes -1; this
				// stub has no such event and stays silent.
				if (Selected >= 0 && Selected != _notified)
				{
					_notified = Selected;
					ItemSelected?.Invoke(this, new ItemSelectedEventArgs(Selected));
				}
			});
		}

		internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

		/// <summary>
		/// Android's item click arguments also carry the parent, the clicked view and the row id;
		/// here there is only the position.
		/// </summary>
		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position) { Position = position; }
			public int Position { get; }
		}

		/// <summary>
		/// As with clicks, only the position is given, without Android's parent, view and id.
		/// </summary>
		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(int position) { Position = position; }
			public int Position { get; }
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context) { }

		public IListAdapter Adapter { get => RawAdapter; set => SetRawAdapter(value); }
	}

	public class Spinner : AdapterView
	{
		public Spinner(Context context) : base(context) { }

		public ISpinnerAdapter Adapter { get => (ISpinnerAdapter)RawAdapter; set => SetRawAdapter(value); }

		internal override bool Selects => true;

		public void SetSelection(int position)
		{
			Selected = position;
			SelectionChanged();
		}
	}
}
