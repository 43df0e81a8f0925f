// Part of the phone stand-in (no Android counterpart class): the app's compiled resources, read
// from the generated Resource class (id <-> name) and the Resources/ XML copied to the output:
// strings (Android's %1$s / %1$d forms), colours, the manifest's permissions, layouts and menus.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android
{
	public static partial class Host
	{
		public sealed class ResourceTable
		{
			static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

			readonly Dictionary<int, (string Kind, string Name)> _names = new Dictionary<int, (string, string)>();
			readonly Dictionary<(string, string), int> _ids = new Dictionary<(string, string), int>();
			readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
			readonly Dictionary<string, string> _colors = new Dictionary<string, string>();
			readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
			readonly string _dir;

			public HashSet<string> Permissions { get; } = new HashSet<string>();

			public ResourceTable(Assembly app)
			{
				var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
				foreach (var kind in resource.GetNestedTypes())
					foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
					{
						_names[(int)f.GetRawConstantValue()] = (kind.Name, f.Name);
						_ids[(kind.Name, f.Name)] = (int)f.GetRawConstantValue();
					}
				_dir = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
				foreach (var file in Directory.GetFiles(Path.Combine(_dir, "values"), "*.xml"))
					foreach (var e in XDocument.Load(file).Root.Elements())
					{
						var name = (string)e.Attribute("name");
						switch (e.Name.LocalName)
						{
							// Only trimmed here; Android also unescapes \n, \' and quotes and
							// collapses runs of whitespace.
							case "string": _strings[name] = e.Value.Trim(); break;
							case "color": _colors[name] = e.Value.Trim(); break;
						}
					}
				var manifest = XDocument.Load(Path.Combine(_dir, "AndroidManifest.xml")).Root;
				foreach (var p in manifest.Elements("uses-permission"))
					Permissions.Add((string)p.Attribute(A + "name"));
				foreach (var t in typeof(ResourceTable).Assembly.GetTypes().Concat(app.GetTypes()))
					if (t.FullName != null && !t.IsNested)
						_types[t.FullName] = t;
			}

			public string Name(int id) => _names.TryGetValue(id, out var n) ? n.Name : null;

			public int Id(string kind, string name) => _ids.TryGetValue((kind, name), out var id) ? id : 0;

			string Lookup(Dictionary<string, string> table, string kind, int id)
			{
				if (!_names.TryGetValue(id, out var n) || n.Kind != kind || !table.TryGetValue(n.Name, out var value))
					throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
				return value;
			}

			public string GetString(int id) => Lookup(_strings, "String", id);

			public string GetString(int id, object[] args) => Format(GetString(id), args);

			public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.ParseColor(Lookup(_colors, "Color", id));

			/// <summary>Java's String.format for the forms the app's strings use: %1$s and %1$d.</summary>
			public static string Format(string format, object[] args) => Regex.Replace(format, @"%(\d+)\$([sd])", m =>
			{
				// Other forms, such as %s, %.1f or %%, stay as written here; Java's String.format
				// formats them.
				var arg = args[int.Parse(m.Groups[1].Value) - 1];
				return m.Groups[2].Value == "d" ? Convert.ToInt64(arg).ToString(CultureInfo.InvariantCulture) : arg?.ToString() ?? "null";
			});

			string Text(string value) => value != null && value.StartsWith("@string/") ? _strings[value.Substring(8)] : value;

			XElement Load(string folder, int id) => XDocument.Load(Path.Combine(_dir, folder, _names[id].Name + ".xml")).Root;

			public View Inflate(Context context, int layoutId) => Build(context, Load("layout", layoutId));

			View Build(Context context, XElement e)
			{
				var tag = e.Name.LocalName;
				if (tag == "include")
				{
					var included = Build(context, XDocument.Load(Path.Combine(_dir, "layout", ((string)e.Attribute("layout")).Substring(8) + ".xml")).Root);
					Apply(included, e);
					return included;
				}
				if (tag == "fragment")
					return BuildFragment(context, e);
				// Tags without a dot are looked up only as Android.Widget types; Android also
				// tries android.view and android.webkit, and throws InflateException where this
				// throws InvalidOperationException.
				if (!_types.TryGetValue(tag.Contains(".") ? JavaName(tag) : "Android.Widget." + tag, out var type))
					throw new InvalidOperationException("Binary XML: error inflating class " + tag);
				var view = (View)Activator.CreateInstance(type, context);
				Apply(view, e);
				if (view is ViewGroup group)
					foreach (var child in e.Elements())
						group.AddView(Build(context, child));
				return view;
			}

			/// <summary>A Java class name as its binding names it: com.google.android.gms.x -> Android.Gms.X, others by package.</summary>
			static string JavaName(string name) => name.StartsWith("com.google.") ? name.Substring(11) : name;

			View BuildFragment(Context context, XElement e)
			{
				var name = (string)e.Attribute(A + "name");
				var fragment = (FragmentBase)Activator.CreateInstance(_types[JavaName(name)]);
				// Android puts the fragment's own view where the tag was; here a FrameLayout with
				// the tag's id holds it. A class attribute, which Android also reads, is not
				// looked at.
				var container = new FrameLayout(context);
				Apply(container, e);
				fragment.Id = container.Id;
				((Activity)context).Attach(fragment, container);
				return container;
			}

			void Apply(View view, XElement e)
			{
				// Only the five attributes below are read; Android applies layout, style and the
				// rest too.
				foreach (var a in e.Attributes().Where(a => a.Name.Namespace == A))
				{
					var v = a.Value;
					switch (a.Name.LocalName)
					{
						case "id": view.Id = Id("Id", v.Substring(v.IndexOf('/') + 1)); break;
						case "visibility": view.Visibility = v == "gone" ? ViewStates.Gone : v == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
						case "text" when view is TextView t: t.Text = Text(v); break;
						case "hint" when view is TextView t: t.Hint = Text(v); break;
						case "src" when view is ImageView i: i.ImageResource = Id("Drawable", v.Substring(v.IndexOf('/') + 1)); break;
					}
				}
			}

			internal void InflateMenu(int menuId, Menu menu)
			{
				foreach (var item in Load("menu", menuId).Elements("item"))
				{
					var id = (string)item.Attribute(A + "id");
					menu.Items.Add(new MenuItem { ItemId = Id("Id", id.Substring(id.IndexOf('/') + 1)), TitleFormatted = Text((string)item.Attribute(A + "title")) });
				}
			}
		}
	}
}
