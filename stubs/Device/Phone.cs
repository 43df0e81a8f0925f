// The phone the app runs on (no counterpart in the app): starts the backend and the app, does the
// host's part at start (the [Application] class, the binding's type registrations, the launcher
// activity), takes the user's touches and the phone's events as typed commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Host = Android.Host;
using Android.Content;
using Android.Views;
using Android.Widget;
using Microsoft.AspNetCore.Builder;

namespace IxvoNix.Device
{
	public sealed class Phone
	{
		public const string Help = @"screen | type ID TEXT | tap ID | select ID POS | item ID POS | page N | menu ID | back | swipe down
dialog 1/2/3 | time HH:MM | pick N | map LAT LON | gps LAT LON | gps off | network on/off
push KEY JSON [KEY JSON...] | token TEXT | broadcast RECEIVER KEY=VALUE... | flic down/up
beacon UUID MAJOR MINOR METRES [...] (none: no beacon) | alarms | restart | help | quit
(ID: the resource id's name; menu home = the up arrow)";

		static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);
		static bool _registered;
		WebApplication _backend;

		public string DataFolder { get; private set; }

		/// <summary>
		/// Starts the backend on http://127.0.0.1:port and the app with its data (HOME) in dataFolder,
		/// and waits until the first screen is up.
		/// </summary>
		public static Phone Start(int port, string dataFolder)
		{
			dataFolder = Path.GetFullPath(dataFolder);
			var install = !Directory.Exists(dataFolder);
			Directory.CreateDirectory(dataFolder);
			Environment.SetEnvironmentVariable("HOME", dataFolder);
			var phone = new Phone { DataFolder = dataFolder };
			phone._backend = IxvoNix.Backend.BackendServer.Start(port);
			Plugin.Geolocator.CrossGeolocator.Current.Position = null;
			lock (WindowsAzure.Messaging.NotificationHub.Registrations)
				WindowsAzure.Messaging.NotificationHub.Registrations.Clear();
			Core.Helpers.SettingsHelper.PlacesService = "http://127.0.0.1:" + port + "/maps/api/";
			if (Host.Loop == null)
				Host.Boot(typeof(IxvoNix.Android.MainApplication).Assembly);
			else
				Host.Loop.Send(Host.Reset);
			Host.Loop.Send(() =>
			{
				RegisterPackages();
				Host.CreateApplication();
				// A new install: Firebase gives it its push token at its first start, the Flic app knows no button of it.
				if (install)
				{
					Firebase.Iid.FirebaseInstanceId.NewToken("fcm-" + Guid.NewGuid().ToString("N").Substring(0, 8));
					IO.Flic.Lib.FlicManager.Install();
				}
				Host.Launch();
			});
			Host.Loop.WaitIdle(IdleTimeout);
			return phone;
		}

		/// <summary>As Xamarin's runtime: each assembly's Java.Interop.__TypeRegistrations.RegisterPackages, once.</summary>
		static void RegisterPackages()
		{
			if (_registered)
				return;
			_registered = true;
			var app = Host.App;
			foreach (var asm in app.GetReferencedAssemblies().Select(Assembly.Load).Append(app))
				asm.GetType("Java.Interop.__TypeRegistrations")?.GetMethod("RegisterPackages", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
		}

		public void Stop()
		{
			Host.Loop.Send(Host.Kill);
			_backend.StopAsync().Wait();
			_backend.DisposeAsync().AsTask().Wait();
		}

		/// <summary>Runs one command and returns what the phone shows afterwards (or the help).</summary>
		public string Run(string command)
		{
			var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return Screen();
			if (words[0] == "help")
				return Help + "\n";
			string note = null;
			try
			{
				note = Execute(words[0], words.Skip(1).ToArray(), command.Trim());
			}
			catch (Exception e)
			{
				note = (e is TargetInvocationException ? e.InnerException : e).Message;
			}
			Host.Loop.WaitIdle(IdleTimeout);
			return (note == null ? "" : "! " + note + "\n") + Screen();
		}

		static string Rest(string line, int words)
		{
			for (int i = 0; i < words; i++)
				line = line.Substring(line.IndexOf(' ') + 1).TrimStart();
			return line;
		}

		static double Number(string s) => double.Parse(s, CultureInfo.InvariantCulture);

		string Execute(string verb, string[] args, string line)
		{
			string note = null;
			switch (verb)
			{
				case "screen":
					break;
				case "type":
					OnUi(() =>
					{
						var edit = Shown<EditText>(args[0]);
						edit.RequestFocus();
						Host.KeyboardShown = true;
						edit.Text = args.Length > 1 ? Rest(line, 2) : "";
					});
					break;
				case "tap":
					OnUi(() =>
					{
						var view = Shown<View>(args[0]);
						if (!view.Enabled)
							throw new InvalidOperationException(args[0] + " is disabled");
						if (view is CompoundButton toggle)
							toggle.Checked = !toggle.Checked;
						view.PerformClick();
					});
					break;
				case "select":
					OnUi(() => Shown<Spinner>(args[0]).SetSelection(int.Parse(args[1])));
					break;
				case "item":
					OnUi(() => Shown<AdapterView>(args[0]).PerformItemClick(int.Parse(args[1])));
					break;
				case "page":
					OnUi(() => Visible(Host.Top.Content).OfType<global::Android.Support.V4.View.ViewPager>().First().CurrentItem = int.Parse(args[0]));
					break;
				case "menu":
					OnUi(() =>
					{
						var id = args[0] == "home" ? global::Android.Resource.Id.Home : Host.Res.Id("Id", args[0]);
						var item = Menu(Host.Top)?.FindItem(id) ?? (id == global::Android.Resource.Id.Home ? new global::Android.Views.MenuItem { ItemId = id } : null);
						if (item == null)
							throw new InvalidOperationException("no menu item " + args[0]);
						Host.Top.OnOptionsItemSelected(item);
					});
					break;
				case "back":
					OnUi(() =>
					{
						if (Host.ShownDialogs.Any())
							Host.ShownDialogs.Last().Cancel();
						else
							Host.Top?.OnBackPressed();
					});
					break;
				case "swipe":
					OnUi(() =>
					{
						Host.Top.OnTouchEvent(new MotionEvent(100));
						Host.Top.OnTouchEvent(new MotionEvent(args.FirstOrDefault() == "up" ? 0 : 600));
					});
					break;
				case "dialog":
					OnUi(() => Host.ShownDialogs.Last().Press(int.Parse(args[0])));
					break;
				case "time":
					OnUi(() =>
					{
						var t = TimeSpan.ParseExact(args[0], @"h\:mm", CultureInfo.InvariantCulture);
						Host.ShownDialogs.OfType<TimePickerDialog>().Last().Pick(t.Hours, t.Minutes);
					});
					break;
				case "pick":
					OnUi(() =>
					{
						var n = int.Parse(args[0]);
						if (n < 0 || n >= global::Android.Media.RingtoneManager.Tones.Length)
							Host.DeliverPick(Result.Canceled, null);
						else
							Host.DeliverPick(Result.Ok, new Intent().PutExtra(global::Android.Media.RingtoneManager.ExtraRingtonePickedUri, global::Android.Media.RingtoneManager.ToneUri(n)));
					});
					break;
				case "map":
					OnUi(() =>
					{
						var map = global::Android.Gms.Maps.GoogleMap.Of(Host.Top) ?? throw new InvalidOperationException("no map on the screen");
						if (!map.Click(new global::Android.Gms.Maps.Model.LatLng(Number(args[0]), Number(args[1]))))
							throw new InvalidOperationException("the map takes no taps");
					});
					break;
				case "gps":
					Plugin.Geolocator.CrossGeolocator.Current.Position = args[0] == "off" ? null
						: new Plugin.Geolocator.Abstractions.Position(Number(args[0]), Number(args[1]));
					break;
				case "network":
					Host.SetNetwork(args[0] == "on");
					break;
				case "push":
					var data = Payload(Rest(line, 1));
					OnUi(() => Firebase.Messaging.FirebaseMessagingService.Deliver(data));
					break;
				case "token":
					OnUi(() => Firebase.Iid.FirebaseInstanceId.NewToken(Rest(line, 1)));
					break;
				case "broadcast":
					var receiver = Host.App.GetTypes().First(t => t.Name == args[0] && typeof(BroadcastReceiver).IsAssignableFrom(t));
					var intent = new Intent(Host.Application, receiver);
					foreach (System.Text.RegularExpressions.Match pair in System.Text.RegularExpressions.Regex.Matches(Rest(line, 2), "(\\S+?)=(\"[^\"]*\"|\\S*)"))
						intent.PutExtra(pair.Groups[1].Value, Value(pair.Groups[2].Value));
					Host.SendBroadcast(intent);
					break;
				case "flic":
					OnUi(() =>
					{
						if (!IO.Flic.Lib.FlicManager.ButtonUpOrDown(args[0] == "down"))
							note = "nothing listens to the Flic button";
					});
					break;
				case "beacon":
					OnUi(() =>
					{
						var type = global::Android.Runtime.TypeManager.GetJavaToManagedType("org/altbeacon/beacon/Beacon");
						var beacons = new List<AltBeaconOrg.BoundBeacon.Beacon>();
						for (int i = 0; i + 3 < args.Length; i += 4)
							beacons.Add((AltBeaconOrg.BoundBeacon.Beacon)Activator.CreateInstance(type, args[i], args[i + 1], args[i + 2], Number(args[i + 3])));
						AltBeaconOrg.BoundBeacon.BeaconManager.SetBeaconsInRange(beacons);
					});
					break;
				case "alarms":
					OnUi(() =>
					{
						// Every set alarm is sent at once and then cleared, whatever its At time.
						// Android's AlarmManager instead delivers each alarm only when its trigger
						// time comes.
						List<(long At, PendingIntent Operation)> due;
						lock (Host.Alarms)
						{
							due = Host.Alarms.ToList();
							Host.Alarms.Clear();
						}
						if (due.Count == 0)
							note = "no alarm is set";
						foreach (var alarm in due)
							alarm.Operation.Send();
					});
					break;
				case "restart":
					OnUi(() =>
					{
						Host.Kill();
						Host.CreateApplication();
						Host.Launch();
					});
					break;
				default:
					throw new InvalidOperationException("unknown command " + verb + " (help lists them)");
			}
			return note;
		}

		static void OnUi(Action action) => Host.Loop.Send(action);

		/// <summary>A broadcast extra: a number or true/false as such, text in quotes or as it is.</summary>
		static object Value(string s)
		{
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
				return i;
			if (bool.TryParse(s, out var b))
				return b;
			return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
		}

		/// <summary>KEY JSON pairs; a JSON object or array may hold spaces, a quoted string is unquoted.</summary>
		static Dictionary<string, string> Payload(string text)
		{
			var data = new Dictionary<string, string>();
			int i = 0;
			while (i < text.Length)
			{
				while (i < text.Length && text[i] == ' ') i++;
				int start = i;
				while (i < text.Length && text[i] != ' ') i++;
				var key = text.Substring(start, i - start);
				while (i < text.Length && text[i] == ' ') i++;
				start = i;
				int depth = 0;
				bool quoted = false;
				for (; i < text.Length; i++)
				{
					var c = text[i];
					if (quoted) { if (c == '\\') i++; else if (c == '"') quoted = false; }
					else if (c == '"') quoted = true;
					else if (c == '{' || c == '[') depth++;
					else if (c == '}' || c == ']') depth--;
					else if (c == ' ' && depth == 0) break;
				}
				var value = text.Substring(start, i - start);
				if (value.Length >= 2 && value[0] == '"')
					value = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(value);
				if (key != "")
					data[key] = value;
			}
			return data;
		}

		/// <summary>The view of that id that the user can see on the top screen.</summary>
		static T Shown<T>(string idName) where T : View
		{
			var id = Host.Res.Id("Id", idName);
			var view = Visible(Host.Top?.Content).FirstOrDefault(v => v.Id == id && id != 0)
				?? throw new InvalidOperationException("no " + idName + " on the screen");
			return view as T ?? throw new InvalidOperationException(idName + " is a " + view.GetType().Name);
		}

		static IEnumerable<View> Visible(View view)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				yield break;
			yield return view;
			foreach (var child in view.Children)
				foreach (var v in Visible(child))
					yield return v;
		}

		static IMenu Menu(Activity activity)
		{
			// The options menu is built the first time it is needed and then kept on the activity.
			// Only OnCreateOptionsMenu is called, once for each activity object while OptionsMenu
			// stays set. Android also calls OnPrepareOptionsMenu each time before it shows the
			// menu.
			if (activity.OptionsMenu == null)
			{
				var menu = new global::Android.Views.Menu();
				activity.OnCreateOptionsMenu(menu);
				activity.OptionsMenu = menu;
			}
			return activity.OptionsMenu;
		}

		/// <summary>What the phone shows: the top screen's views, its menu and map, dialogs, and the phone's own state.</summary>
		public string Screen()
		{
			var sb = new StringBuilder();
			Host.Loop.Send(() => Print(sb));
			return sb.ToString();
		}

		static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

		void Print(StringBuilder sb)
		{
			var top = Host.Top;
			if (top == null)
				sb.AppendLine("== home screen ==");
			else
			{
				sb.AppendLine("== " + top.GetType().Name + " " + Quote(top.Title) + " ==");
				foreach (var view in Visible(top.Content).Where(v => v.Id > 0 && Host.Res.Name(v.Id) != null))
					sb.AppendLine(Describe(view));
				if (top is global::Android.Support.V7.App.AppCompatActivity compat && compat.SupportActionBar?.HomeAsUp == true)
					sb.AppendLine("up arrow (menu home)");
				var menu = (global::Android.Views.Menu)Menu(top);
				if (menu.Items.Count > 0)
					sb.AppendLine("menu: " + string.Join(" | ", menu.Items.Select(i => Host.Res.Name(i.ItemId) + " " + Quote(i.TitleFormatted))));
				var map = global::Android.Gms.Maps.GoogleMap.Of(top);
				if (map != null)
				{
					sb.Append("map:");
					foreach (var m in map.Markers)
						sb.Append(" marker " + Point(m.Position) + " " + Quote(m.Title) + ";");
					if (map.CameraPosition != null)
						sb.Append(" camera " + Point(map.CameraPosition.Target) + " zoom " + map.CameraPosition.Zoom.ToString(CultureInfo.InvariantCulture));
					sb.AppendLine();
				}
			}
			foreach (var dialog in Host.ShownDialogs)
				sb.AppendLine((dialog is TimePickerDialog picker ? "time picker " + picker.Hour.ToString("00") + ":" + picker.Minute.ToString("00") : "dialog " + Quote(dialog.Title) + " " + Quote(dialog.Message))
					+ string.Concat(dialog.Buttons.Select(b => " [" + b.Number + " " + b.Text + "]")));
			if (Host.Picker != null)
				sb.AppendLine("picker " + Host.Picker.Value.Intent.Action + ": " + string.Join(" | ", global::Android.Media.RingtoneManager.Tones.Select((t, i) => i + " " + t)));
			while (Host.Toasts.TryDequeue(out var toast))
				sb.AppendLine("toast " + Quote(toast));
			lock (Host.Notifications)
				foreach (var n in Host.Notifications)
					sb.AppendLine("notification " + n.Key + " " + Quote(n.Value.Title) + " " + Quote(n.Value.Text)
						+ ((n.Value.Flags & NotificationFlags.OngoingEvent) != 0 ? " [ongoing]" : ""));
			while (Host.Started.TryDequeue(out var intent))
				sb.AppendLine("intent " + intent);
			lock (Host.Alarms)
				foreach (var alarm in Host.Alarms)
					sb.AppendLine("alarm " + DateTimeOffset.FromUnixTimeMilliseconds(alarm.At).ToLocalTime().ToString("HH:mm:ss") + " " + alarm.Operation.Intent);
			lock (WindowsAzure.Messaging.NotificationHub.Registrations)
				foreach (var registration in WindowsAzure.Messaging.NotificationHub.Registrations)
					sb.AppendLine("hub " + registration);
			if (Host.KeyboardShown && top != null)
				sb.AppendLine("keyboard shown");
			while (Host.Loop.Errors.TryDequeue(out var error))
				sb.AppendLine("error " + error.GetType().Name + ": " + error.Message);
		}

		static string Point(global::Android.Gms.Maps.Model.LatLng p) =>
			p.Latitude.ToString("0.0#####", CultureInfo.InvariantCulture) + "," + p.Longitude.ToString("0.0#####", CultureInfo.InvariantCulture);

		static string Describe(View view)
		{
			var s = Host.Res.Name(view.Id) + " " + view.GetType().Name;
			switch (view)
			{
				case TextView text:
					s += " " + Quote(text.Text);
					if (text.Text == "" && text.Hint != null)
						s += " hint " + Quote(text.Hint);
					if (text is CompoundButton toggle)
						s += toggle.Checked ? " [checked]" : " [unchecked]";
					break;
				case ImageView image when image.ImageResource != 0:
					s += " image " + Host.Res.Name(image.ImageResource);
					break;
				case Spinner spinner:
					var items = Rows(spinner);
					s += " " + (spinner.Selected >= 0 && spinner.Selected < items.Count ? items[spinner.Selected] : "(none)") + " of " + string.Join(" | ", items);
					break;
				case ListView list:
					var rows = Rows(list);
					s += " " + rows.Count + " rows" + string.Concat(rows.Select((r, i) => "\n  [" + i + "] " + r));
					break;
				case global::Android.Support.V4.View.ViewPager pager:
					s += " page " + pager.CurrentItem;
					break;
				case global::Android.Support.Design.Widget.TabLayout tabs when (tabs.Parent as global::Android.Support.V4.View.ViewPager)?.Adapter is global::Android.Support.V4.View.PagerAdapter adapter:
					var current = ((global::Android.Support.V4.View.ViewPager)tabs.Parent).CurrentItem;
					s += string.Concat(Enumerable.Range(0, adapter.Count).Select(i => " " + (i == current ? "[" + adapter.GetPageTitleFormatted(i) + "]" : adapter.GetPageTitleFormatted(i).ToString())));
					break;
			}
			if (!view.Enabled)
				s += " [disabled]";
			if (view.BackgroundColor is global::Android.Graphics.Color bg)
				s += " background " + bg;
			if (view.BackgroundTintList != null)
				s += " tint " + view.BackgroundTintList;
			if (Host.Focus(Host.Top) == view)
				s += " [focused]";
			return s;
		}

		/// <summary>Each row of an adapter view as the texts it shows.</summary>
		static List<string> Rows(AdapterView view)
		{
			var rows = new List<string>();
			for (int i = 0; view.RawAdapter != null && i < view.RawAdapter.Count; i++)
			{
				var row = view.RawAdapter.GetView(i, null, view);
				rows.Add(string.Join(" ", Visible(row).Select(Cell).Where(c => c != "")));
			}
			return rows;
		}

		/// <summary>What one view of a row shows: its text, its image, or the rows of a list inside it.</summary>
		static string Cell(View v) => v is TextView t ? (t.Text == "" ? "" : Quote(t.Text))
			: v is ImageView image && image.ImageResource != 0 ? "image " + Host.Res.Name(image.ImageResource)
			: v is ListView list ? string.Join(" ", Rows(list)) : "";
	}
}
