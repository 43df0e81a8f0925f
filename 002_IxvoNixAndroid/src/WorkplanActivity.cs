using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using IxvoNix.Core.Models;

namespace IxvoNix.Android
{
    /// <summary>
    /// Shows the work plan passed as JSON under "WorkPlan" with its days and times, and opens the
    /// screen for a new plan.
    /// </summary>
    [Activity(Label = "Work Plans")]
    public class WorkplanActivity : MenuBaseActivity
    {
        private TextView txtWorkplanName;
        private TextView txtWorkDays;
        private Button btnNewPlan;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState, Resource.Layout.WorkplanLayout);

            txtWorkplanName = FindViewById<TextView>(Resource.Id.txtWorkplanName);
            txtWorkDays = FindViewById<TextView>(Resource.Id.txtWorkDays);
            btnNewPlan = FindViewById<Button>(Resource.Id.btnNewPlan);

            btnNewPlan.Click += BtnNewPlan_Click;

            var workPlan = JsonConvert.DeserializeObject<WorkPlan>(Intent.Extras.GetString("WorkPlan"));
            txtWorkplanName.Text = workPlan.Name;
            // One line per day, Monday (1) first, for example "Monday 09:00 - 17:30".
            txtWorkDays.Text = string.Join("\n", workPlan.WorkDays.OrderBy(d => d.Day).Select(d =>
                string.Format("{0} {1} - {2}", (DayOfWeek)(d.Day % 7), d.From.ToString(@"hh\:mm"), d.To.ToString(@"hh\:mm"))));
        }

        private void BtnNewPlan_Click(object sender, EventArgs e)
        {
            StartActivity(new Intent(this, typeof(CreateWorkplanActivity)));
        }
    }
}
