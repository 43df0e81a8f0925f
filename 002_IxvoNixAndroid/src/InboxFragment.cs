/*
 * Lists the user's inbox alarms in two sections: alarms from other users under a receivers header,
 * followed by the user's own alarms under a senders header. The item list is created once and
 * handed to the adapter, then cleared and refilled in place on each refresh. OnResume and
 * NotifySelectedAsync both trigger a refresh. Tapping a row whose item is not null opens
 * AlarmDetailsActivity with that alarm serialized to JSON.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using IxvoNix.Android.Adapters;
using IxvoNix.Android.UI.Lists;
using IxvoNix.Android.UI.Interfaces;
using Android.Util;
using IxvoNix.Core.Models.Enums;
using Autofac;
using IxvoNix.Core.Interfaces;
using Newtonsoft.Json;
using IxvoNix.Core.ViewModels;
using IxvoNix.Core.Helpers;

namespace IxvoNix.Android
{
    public class InboxFragment : Fragment
    {
        private ListView lvAlarms;

        private IAlarmService _alarmService;

        private AlarmsAdapter _alarmsAdapter;
        /// <summary>
        /// Shared with _alarmsAdapter since OnCreate; refreshes mutate this same instance and never
        /// assign a new list.
        /// </summary>
        private List<IMenuItemsType> _items = new List<IMenuItemsType>();
        /// <summary>
        /// Guards RefreshData: a call made while another refresh is still awaiting the service is
        /// dropped, not queued.
        /// </summary>
        private bool _refreshing = false;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _alarmService = MainApplication.Container.Resolve<IAlarmService>();
            _alarmsAdapter = new AlarmsAdapter(Activity, _items);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_inbox, container, false);

            lvAlarms = view.FindViewById<ListView>(Resource.Id.listViewAlarms);
            lvAlarms.ItemClick += LvAlarms_ItemClick;

            Activity.RunOnUiThread(() =>
            {
                lvAlarms.Adapter = _alarmsAdapter;
            });

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            RefreshData();
        }

        public void NotifySelectedAsync()
        {
            RefreshData();
        }

        private void LvAlarms_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // A null item is ignored, so tapping such a row does nothing.
            var alarm = _alarmsAdapter.GetItemAtPosition(e.Position);

            if(alarm != null)
            {
                var jsonAlarm = JsonConvert.SerializeObject(alarm);

                var intent = new Intent(Activity, typeof(AlarmDetailsActivity));
                intent.PutExtra("Alarm", jsonAlarm);
                StartActivity(intent);
            }
        }

        public async void RefreshData()
        {
            if (!_refreshing)
            {
                _refreshing = true;

                // The list is cleared and the adapter notified first, so the list shows empty
                // while the service call is pending.
                _items.Clear();

                Activity.RunOnUiThread(() =>
                {
                    _alarmsAdapter.NotifyDataSetChanged();
                });

                try
                {
                    var alarms = await _alarmService.GetAlarmsInboxAsync(UserInfo.Id);

                    if (alarms != null && alarms.Count > 0)
                    {
                        // Example: for current user 7, alarms with UserId 3 and 7 put the first
                        // under receivers and the second under senders. A section with no alarms
                        // gets no header at all.
                        var receivers = alarms.Where(a => a.UserId != UserInfo.Id).ToList();
                        if (receivers.Count > 0)
                        {
                            _items.Add(new MenuHeaderItem(GetText(Resource.String.ReceiversCategory)));
                            _items.AddRange(receivers.Select(a => new MenuContentItem(a)));
                        }

                        // Receivers are shown as soon as they are added; senders appear after the
                        // second notify.
                        Activity.RunOnUiThread(() =>
                        {
                            _alarmsAdapter.NotifyDataSetChanged();
                        });

                        var senders = alarms.Where(a => a.UserId == UserInfo.Id).ToList();
                        if (senders.Count > 0)
                        {
                            _items.Add(new MenuHeaderItem(GetText(Resource.String.SendersCategory)));
                            _items.AddRange(senders.Select(a => new MenuContentItem(a)));
                        }

                        Activity.RunOnUiThread(() =>
                        {
                            _alarmsAdapter.NotifyDataSetChanged();
                        });
                    }
                }
                catch (Exception exc)
                {
                    // Errors are only logged. Any rows added before the failure stay listed, and
                    // execution still reaches the reset of _refreshing below.
                    Log.Error("ActiveAlarmDetailsActivity", exc.Message);
                }

                _refreshing = false;
            }
        }
    }
}
