/*
 * Provides list adapters for two item types, plus the small Week model shown in them. WeeksAdapter
 * and WorkPlanAdapter use the same pattern: both keep the list they were given, use the position
 * as the item id, and inflate WorkPlanWeeksLayout when no view is recycled. Both put the item's
 * Name into the workJob text view and ignore the item's other fields. Because the Context field is
 * public, the activity used for inflation can be replaced after construction.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace IxvoNix.Android.Adapters
{
    public class WeeksAdapter : BaseAdapter<Week>
    {
        List<Week> _items;
        public Activity Context;

        public WeeksAdapter(Activity context, List<Week> items) : base()
        {
            _items = items;
            Context = context;
        }
        public override Week this[int position]
            => _items[position];

        public override int Count
            => _items.Count;

        /// <summary>
        /// The position is the id, so ids change if the list is reordered.
        /// </summary>
        public override long GetItemId(int position)
            => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Week item = _items[position];
            View view = convertView;

            if (view == null) // no view to re-use, create new
                view = Context.LayoutInflater.Inflate(Resource.Layout.WorkPlanWeeksLayout, null);

            TextView textView = view.FindViewById<TextView>(Resource.Id.workJob);
            textView.Text = item.Name;
            return view;
        }
    }

    /// <summary>
    /// Of this model, only Name is read by WeeksAdapter.
    /// </summary>
    public class Week
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class WorkPlanAdapter : BaseAdapter<Core.Models.WorkPlan>
    {
        public Activity Context;
        /// <summary>
        /// The constructor replaces this empty list with its argument, so passing null makes Count
        /// and the indexer throw.
        /// </summary>
        private List<Core.Models.WorkPlan> _items = new List<Core.Models.WorkPlan>();

        public WorkPlanAdapter(Activity context, List<Core.Models.WorkPlan> items) : base()
        {
            _items = items;
            Context = context;
        }
        public override Core.Models.WorkPlan this[int position]
            => _items[position];

        public override int Count
            => _items.Count;

        public override long GetItemId(int position)
            => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Core.Models.WorkPlan item = _items[position];
            View view = convertView;

            if (view == null) // no view to re-use, create new
                view = Context.LayoutInflater.Inflate(Resource.Layout.WorkPlanWeeksLayout, null);

            TextView textView = view.FindViewById<TextView>(Resource.Id.workJob);
            textView.Text = item.Name;
            return view;
        }
    }
}
