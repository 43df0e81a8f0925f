/*
 * Binds a list of AlarmUpdate items to rows inflated from ListViewAlarmInfo, reusing a recycled
 * row when one is passed in. Each row shows the sender's name, the local time, the distance or a
 * no-GPS text, the message, and a nested list of the update's message texts. The adapter keeps the
 * list reference it was given, so Count and the indexer read that same list. GetView fills every
 * field on each call, so a recycled row never keeps text from the item it showed before.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using IxvoNix.Core.Models;
using System.Collections.Generic;
using IxvoNix.Core;
using System.Linq;

namespace IxvoNix.Android.Adapters
{
    public class AlarmUpdatesAdapter : BaseAdapter<AlarmUpdate>
    {
        List<AlarmUpdate> Items;
        Activity Context;

        public AlarmUpdatesAdapter(Activity context, List<AlarmUpdate> items) : base()
        {
            Items = items;
            Context = context;
        }
        public override AlarmUpdate this[int position]
            => Items[position];

        public override int Count
            => Items.Count;

        /// <summary>
        /// The position doubles as the id, so ids follow list order rather than the items
        /// themselves.
        /// </summary>
        public override long GetItemId(int position)
            => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            AlarmUpdate item = Items[position];
            View view = convertView;

            if (view == null) // no view to re-use, create new
                view = Context.LayoutInflater.Inflate(Resource.Layout.ListViewAlarmInfo, null);

            TextView nameText = view.FindViewById<TextView>(Resource.Id.AlarmNameText);
            TextView timeText = view.FindViewById<TextView>(Resource.Id.TimeText);
            TextView distanceText = view.FindViewById<TextView>(Resource.Id.DistanceText);
            TextView messageText = view.FindViewById<TextView>(Resource.Id.MessageText);
            ListView lstTest = view.FindViewById<ListView>(Resource.Id.mylist);

            string strDistance;
            // A missing Location and a missing Distance both fall through to the no-GPS text.
            if (item.Location?.Distance != null)
            {
                // For example, 1234.5 becomes 1.2345 km and shows as "1.23 km".
                double distance = (double)item.Location.Distance;
                // Zero gets its own text; other distances show in km with two decimals.
                if (distance == 0)
                    strDistance = "0 m";
                else
                    strDistance = $"{((distance / 1000)).ToString("0.00")} km";
            }
            else
            {
                strDistance = Context.GetText(Resource.String.NoGPS);
            }
            // These texts are counted below to size the nested list.
            var values = item.Messages.Select(m => m.Text).ToList();
            distanceText.Text = strDistance;
            // The stored time is converted to the device's local zone and shown in 24-hour form,
            // e.g. "14:05".
            timeText.Text = item.TimeStamp.ToLocalTime().ToString("HH:mm");
            // The AlarmFrom resource string is formatted with the user name as its argument.
            nameText.Text = Context.GetString(Resource.String.AlarmFrom, item.UserName);
            messageText.Text = item.Message;
            // A fresh adapter is built on each bind, so the nested list always matches the current
            // item.
            lstTest.Adapter = new ArrayAdapter<string>(Context, Resource.Layout.AlarmListInformationTextCustomLayout, Resource.Id.ListItemText, item.Messages.Select(m => m.Text).ToArray());

            if (values.Count > 0)
            {
                // The nested list is sized by hand at 80 pixels per message; with none it has no
                // height, so a recycled row drops the earlier item's.
                lstTest.LayoutParameters.Height = values.Count * 80;
            }
            else
            {
                lstTest.LayoutParameters.Height = 0;
            }
            // Focus is kept off the nested list in both key and touch modes.
            lstTest.Focusable = false;
            lstTest.FocusableInTouchMode = false;

            return view;
            }
    }
}
