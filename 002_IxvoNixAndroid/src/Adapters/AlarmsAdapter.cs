/*
 * Fills an Android list with alarm rows built from a list of menu items, and each item reports a
 * number for its row kind. GetView reads that number for each position. 0 draws a grey header that
 * shows only its text. 1 draws a row with the alarm's day and time. 2 draws a row with the
 * sender's name, the message and a short date-time. Both content kinds pick a status icon. AddItem
 * appends a row and refreshes the list, and GetItemAtPosition maps a position back to its alarm
 * view model, or to null for headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using IxvoNix.Android.UI.Interfaces;
using IxvoNix.Android.UI.Lists;
using IxvoNix.Core.Models.Enums;
using IxvoNix.Core.ViewModels;
using AlarmType = IxvoNix.Core.Models.Enums.AlarmType;

namespace IxvoNix.Android.Adapters
{
    /// <summary>
    /// Every kind of row uses one shared layout, and its five child views are shown, hidden or
    /// recoloured per item type.
    /// </summary>
    public class AlarmsAdapter : BaseAdapter<IMenuItemsType>
    {
        #region Properties
        /// <summary>
        /// Activity whose context inflates the row layout; each constructor sets it once.
        /// </summary>
        public Activity Context;
        /// <summary>
        /// Held by reference, so the list given to the first constructor is the same object that
        /// AddItem appends to, and changes the caller makes show up once the list is notified.
        /// </summary>
        private List<IMenuItemsType> _items = new List<IMenuItemsType>();

        public AlarmsAdapter(Activity context, List<IMenuItemsType> items)
        {
            Context = context;
            _items = items;
        }

        /// <summary>
        /// Starts empty; rows arrive through AddItem.
        /// </summary>
        public AlarmsAdapter(Activity context)
        {
            Context = context;
            _items = new List<IMenuItemsType>();
        }

        public override IMenuItemsType this[int position] => _items[position];

        public override int Count => _items.Count;
        #endregion

        /// <summary>
        /// Ids are positions, so an item's id changes when items are inserted before it.
        /// </summary>
        public override long GetItemId(int position) => position;

        /// <summary>
        /// Reuses convertView when one is given; that view may last have shown any row kind, so
        /// each branch sets visibility and background itself before returning.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            IMenuItemsType items = _items[position];
            var inflater = LayoutInflater.FromContext(Context);
            // Passing parent with attachToRoot false keeps the layout params from the parent while
            // leaving it to the list to attach the row.
            if (convertView == null)
            {
                convertView = inflater.Inflate(Resource.Layout.UserListItem, parent, false);
            }
            FFImageLoading.Views.ImageViewAsync AlarmImage = (FFImageLoading.Views.ImageViewAsync)convertView.FindViewById(Resource.Id.image);
            TextView MainText = (TextView)convertView.FindViewById(Resource.Id.fullname);
            TextView Message = (TextView)convertView.FindViewById(Resource.Id.phonenumber);
            TextView DateTime = (TextView)convertView.FindViewById(Resource.Id.datetime);
            ImageView ArrowImage = (ImageView)convertView.FindViewById(Resource.Id.contactarrow);

            // Type 1 and 2 rows must undo a recycled header's hidden views and grey background,
            // and case 1 then hides only the message again. Example: a row that last showed the
            // header "Today" comes back for a type 2 alarm; without this reset its icon, message,
            // time and arrow would stay hidden.
            var type = GetItemViewType(position);
            if (type == 1 || type == 2)
            {
                AlarmImage.Visibility = ViewStates.Visible;
                Message.Visibility = ViewStates.Visible;
                DateTime.Visibility = ViewStates.Visible;
                ArrowImage.Visibility = ViewStates.Visible;
                convertView.SetBackgroundColor(Color.White);
            }

            switch (type)
            {
                case 0:
                    MenuHeaderItem menuHeaderItem = (MenuHeaderItem)items;

                    MainText.Text = menuHeaderItem.HeaderText;
                    AlarmImage.Visibility = ViewStates.Gone;
                    Message.Visibility = ViewStates.Gone;
                    DateTime.Visibility = ViewStates.Gone;
                    ArrowImage.Visibility = ViewStates.Gone;
                    convertView.SetBackgroundColor(Color.Rgb(246, 246, 246));

                    return convertView;

                case 1:
                    MenuContentItem menuContentItem = (MenuContentItem)items;

                    // Uses local time, the full month name from the current culture and a 24-hour
                    // clock. A timestamp of 14:30 local time on 5 March gives "05. March" here and
                    // "14:30" in the time field.
                    MainText.Text = menuContentItem.Alarm.TimeStamp.ToLocalTime().ToString("dd. MMMM");
                    DateTime.Text = menuContentItem.Alarm.TimeStamp.ToLocalTime().ToString("HH:mm");
                    // The type icon is requested first and the terminated icon after it, so for a
                    // terminated alarm the last request is the inactive icon, whatever its type.
                    if (menuContentItem.Alarm.AlarmType == AlarmType.Active)
                    {
                        ImageService.Instance.LoadCompiledResource("active_alarm.png")
                        .Into(AlarmImage);
                    }
                    else
                    {
                        ImageService.Instance.LoadCompiledResource("passive_alarm.png")
                        .Into(AlarmImage);
                    }
                    if (menuContentItem.Alarm.WasTerminated)
                    {
                        ImageService.Instance.LoadCompiledResource("inactive_icon.png")
                        .Into(AlarmImage);
                    }
                    Message.Visibility = ViewStates.Gone;

                    return convertView;

                case 2:
                    MenuContentItem menuContentItem2 = (MenuContentItem)items;

                    // Icon priority, from the last request backwards: terminated, then approved
                    // but not terminated, then active or passive type.
                    MainText.Text = menuContentItem2.Alarm.UserName;
                    Message.Text = menuContentItem2.Alarm.Message;
                    // In .NET formats '/' is the current culture's date separator, so 14:30 on 5
                    // March reads "05/03 14:30" only where that separator is a slash.
                    DateTime.Text = menuContentItem2.Alarm.TimeStamp.ToLocalTime().ToString("dd/MM HH:mm");
                    if (menuContentItem2.Alarm.AlarmType == AlarmType.Active)
                    {
                        ImageService.Instance.LoadCompiledResource("active_alarm.png")
                        .Into(AlarmImage);
                    }
                    else
                    {
                        ImageService.Instance.LoadCompiledResource("passive_alarm.png")
                        .Into(AlarmImage);
                    }
                    if (menuContentItem2.Alarm.WasApproved && !menuContentItem2.Alarm.WasTerminated)
                    {
                        ImageService.Instance.LoadCompiledResource("ack_icon.png")
                        .Into(AlarmImage);
                    }
                    if (menuContentItem2.Alarm.WasTerminated)
                    {
                        ImageService.Instance.LoadCompiledResource("inactive_icon.png")
                        .Into(AlarmImage);
                    }

                    return convertView;

                // Types outside 0–2 return the row unchanged, still showing whatever it last held.
                default:
                    return convertView;
            }
        }

        /// <summary>
        /// Appends at the end and tells the list to redraw; the new row takes position Count − 1.
        /// </summary>
        public void AddItem(IMenuItemsType item)
        {
            _items.Add(item);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Content rows (type 1 or 2) yield their alarm; headers and other types yield null.
        /// ElementAt on a List indexes directly, so a position outside 0..Count−1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public AlarmViewModel GetItemAtPosition(int position)
        {
            IMenuItemsType items = _items.ElementAt(position);
            if (items.GetMenuItemsType() == 1 || items.GetMenuItemsType() == 2)
            {
                MenuContentItem menuContentItem2 = (MenuContentItem)items;
                return menuContentItem2.Alarm;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The item itself decides its row kind, and GetView switches on this same number.
        /// </summary>
        public override int GetItemViewType(int position) => _items.ElementAt(position).GetMenuItemsType();

        /// <summary>
        /// Same header look as case 0 of GetView, applied to the views held in an AlarmHolder.
        /// </summary>
        private View CreateHeaderView(AlarmHolder alarmHolder, View convertView, IMenuItemsType itemsType)
        {
            MenuHeaderItem menuHeaderItem = (MenuHeaderItem)itemsType;

            alarmHolder.MainText.Text = menuHeaderItem.HeaderText;
            alarmHolder.AlarmImage.Visibility = ViewStates.Gone;
            alarmHolder.Message.Visibility = ViewStates.Gone;
            alarmHolder.DateTime.Visibility = ViewStates.Gone;
            alarmHolder.ArrowImage.Visibility = ViewStates.Gone;
            convertView.SetBackgroundColor(Color.Rgb(246, 246, 246));

            return convertView;
        }

        /// <summary>
        /// Produces the same row as case 2 of GetView but picks the icon in two steps: first a
        /// drawable resource id that acts as a selector, then a single image load for that id.
        /// </summary>
        private View CreateReceivedView(AlarmHolder alarmHolder, View convertView, IMenuItemsType itemsType)
        {
            MenuContentItem menuContentItem = (MenuContentItem)itemsType;

            alarmHolder.MainText.Text = menuContentItem.Alarm.UserName;
            alarmHolder.Message.Text = menuContentItem.Alarm.Message;
            alarmHolder.DateTime.Text = menuContentItem.Alarm.TimeStamp.ToLocalTime().ToString("dd/MM HH:mm");
            // Terminated overrides approved, which overrides the active or passive type. Example:
            // an active alarm that was approved and then terminated ends on alarms_inactive_icon,
            // so inactive_icon.png is loaded.
            int imageResource = (menuContentItem.Alarm.AlarmType == AlarmType.Active) ? Resource.Drawable.user_panel_active_alarm_approve_user : Resource.Drawable.user_panel_passive_alarm_approve_user;

            if (menuContentItem.Alarm.WasApproved && !menuContentItem.Alarm.WasTerminated)
            {
                imageResource = Resource.Drawable.alarms_ack_icon;
            }

            if (menuContentItem.Alarm.WasTerminated)
            {
                imageResource = Resource.Drawable.alarms_inactive_icon;
            }

            // The drawable ids only choose the file name; FFImageLoading loads the image itself by
            // its compiled resource name.
            switch (imageResource)
            {
                case Resource.Drawable.user_panel_active_alarm_approve_user:
                    ImageService.Instance.LoadCompiledResource("active_alarm.png")
                                .Into(alarmHolder.AlarmImage);
                    break;
                case Resource.Drawable.user_panel_passive_alarm_approve_user:
                    ImageService.Instance.LoadCompiledResource("passive_alarm.png")
                                .Into(alarmHolder.AlarmImage);
                    break;
                case Resource.Drawable.alarms_inactive_icon:
                    ImageService.Instance.LoadCompiledResource("inactive_icon.png")
                                .Into(alarmHolder.AlarmImage);
                    break;
                case Resource.Drawable.alarms_ack_icon:
                    ImageService.Instance.LoadCompiledResource("ack_icon.png")
                                .Into(alarmHolder.AlarmImage);
                    break;
            }

            alarmHolder.AlarmImage.Visibility = ViewStates.Visible;
            alarmHolder.Message.Visibility = ViewStates.Visible;
            alarmHolder.DateTime.Visibility = ViewStates.Visible;
            alarmHolder.ArrowImage.Visibility = ViewStates.Visible;
            convertView.SetBackgroundColor(Color.White);

            return convertView;
        }

        /// <summary>
        /// Produces the same row as case 1 of GetView: date and time only, message hidden, and no
        /// approved icon, so only termination replaces the type icon.
        /// </summary>
        private View CreateTriggeredView(AlarmHolder alarmHolder, View convertView, IMenuItemsType itemsType)
        {
            MenuContentItem menuContentItem = (MenuContentItem)itemsType;

            alarmHolder.MainText.Text = menuContentItem.Alarm.TimeStamp.ToLocalTime().ToString("dd. MMMM");
            alarmHolder.DateTime.Text = menuContentItem.Alarm.TimeStamp.ToLocalTime().ToString("HH:mm");
            int imageResource = (menuContentItem.Alarm.AlarmType == AlarmType.Active) ? Resource.Drawable.user_panel_active_alarm_approve_user : Resource.Drawable.user_panel_passive_alarm_approve_user;

            if (menuContentItem.Alarm.WasTerminated)
            {
                imageResource = Resource.Drawable.alarms_inactive_icon;
            }

            switch (imageResource)
            {
                case Resource.Drawable.user_panel_active_alarm_approve_user:
                    ImageService.Instance.LoadCompiledResource("active_alarm.png")
                                .Into(alarmHolder.AlarmImage);
                    break;
                case Resource.Drawable.user_panel_passive_alarm_approve_user:
                    ImageService.Instance.LoadCompiledResource("passive_alarm.png")
                                .Into(alarmHolder.AlarmImage);
                    break;
                case Resource.Drawable.alarms_inactive_icon:
                    ImageService.Instance.LoadCompiledResource("inactive_icon.png")
                                .Into(alarmHolder.AlarmImage);
                    break;
            }
            alarmHolder.AlarmImage.Visibility = ViewStates.Visible;
            alarmHolder.Message.Visibility = ViewStates.Gone;
            alarmHolder.DateTime.Visibility = ViewStates.Visible;
            alarmHolder.ArrowImage.Visibility = ViewStates.Visible;
            convertView.SetBackgroundColor(Color.White);

            return convertView;
        }
    }

    /// <summary>
    /// Holds the five views of the shared row layout under the names GetView uses. As a
    /// Java.Lang.Object, an instance can be stored where Android expects a Java object, such as a
    /// view's tag.
    /// </summary>
    class AlarmHolder : Java.Lang.Object
    {
        public FFImageLoading.Views.ImageViewAsync AlarmImage { get; set; }
        public TextView MainText { get; set; }
        public TextView Message { get; set; }
        public TextView DateTime { get; set; }
        public ImageView ArrowImage { get; set; }
    }

    /// <summary>
    /// Holds an image plus separate date and time fields.
    /// </summary>
    class SentAlarmHolder : Java.Lang.Object
    {
        public ImageView AlarmImage { get; set; }
        public TextView Date { get; set; }
        public TextView Time { get; set; }
    }

    class HeaderHolder : Java.Lang.Object
    {
        public TextView HeaderText { get; set; }
    }
}
