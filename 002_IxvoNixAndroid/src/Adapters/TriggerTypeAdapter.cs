/*
 * Shows FlicType entries in a list or spinner by name only, with one spinner_text_item row per
 * entry and the entry's position as its id.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxvoNix.Core.Models.Enums;

namespace IxvoNix.Android.Adapters
{
    class TriggerTypeAdapter : BaseAdapter<FlicType>
    {
        private List<FlicType> _items;
        private Activity Context;

        public TriggerTypeAdapter(Activity context, List<FlicType> items)
        {
            _items = items;
            Context = context;
        }

        public override FlicType this[int position] => _items[position];

        public override int Count => _items.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            FlicType item = _items[position];
            View view = convertView;

            if (view == null)
            {
                // Inflated with no parent, so any layout_ attributes on the row's root are
                // ignored; recycled rows skip this step and only get their text replaced.
                view = Context.LayoutInflater.Inflate(Resource.Layout.spinner_text_item, null);
            }

            TextView name = view.FindViewById<TextView>(Resource.Id.text1);

            name.Text = item.Name;
            
            return view;
        }
    }

    /// <summary>
    /// Pairs a display name with the FlicEventType it stands for; the adapter shows only Name.
    /// </summary>
    public class FlicType
    {
        public string Name { get; set; }
        public FlicEventType Type { get; set; }
    }
}
