// Part of the phone stand-in (no Android counterpart class): what Android.App.Fragment and
// Android.Support.V4.App.Fragment share: attachment to an activity and the lifecycle that follows it.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android
{
	public static partial class Host
	{
		public abstract class FragmentBase : Java.Lang.Object
		{
			internal Activity Host_;
			internal ViewGroup Container;
			internal Activity.Lifecycle State;

			public View View { get; private set; }
			public int Id { get; internal set; }
			public Context Context => Host_;

			public virtual void OnCreate(Bundle savedInstanceState) { }
			public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
			public virtual void OnStart() { }
			public virtual void OnResume() { }
			public virtual void OnPause() { }
			public virtual void OnStop() { }
			public virtual void OnDestroyView() { }
			public virtual void OnDestroy() { }

			public string GetString(int resId) => Host.Res.GetString(resId);
			public string GetString(int resId, params object[] formatArgs) => Host.Res.GetString(resId, formatArgs);
		public string GetText(int resId) => Host.Res.GetString(resId);
			/// <summary>
			/// When the fragment is not attached this still starts the activity; Android throws
			/// IllegalStateException.
			/// </summary>
			public void StartActivity(Intent intent) => Host.StartActivity(Host_, intent, -1);

			internal void Attach(Activity activity, ViewGroup container)
			{
				Host_ = activity;
				Container = container;
			}

			internal virtual void CreateView()
			{
				View = OnCreateView(LayoutInflater.From(Host_), Container, null);
				if (View != null && Container != null)
					Container.AddView(View);
			}

			internal virtual void Started() { }

			/// <summary>
			/// Calls only OnCreate, OnCreateView, OnStart, OnResume, OnPause, OnStop, OnDestroyView
			/// and OnDestroy, with null saved state; Android also calls OnAttach, OnViewCreated,
			/// OnActivityCreated and OnDetach.
			/// </summary>
			internal void MoveTo(Activity.Lifecycle target)
			{
				if (State == Activity.Lifecycle.Destroyed)
					return;
				if (State == Activity.Lifecycle.None && target != Activity.Lifecycle.None)
				{
					State = Activity.Lifecycle.Created;
					OnCreate(null);
					CreateView();
				}
				if (target == Activity.Lifecycle.Created)
					return;
				if ((target == Activity.Lifecycle.Started || target == Activity.Lifecycle.Resumed) && (State == Activity.Lifecycle.Created || State == Activity.Lifecycle.Stopped))
				{
					State = Activity.Lifecycle.Started;
					OnStart();
					Started();
				}
				if (target == Activity.Lifecycle.Resumed && (State == Activity.Lifecycle.Started || State == Activity.Lifecycle.Paused))
				{
					State = Activity.Lifecycle.Resumed;
					OnResume();
				}
				if (target >= Activity.Lifecycle.Paused && State == Activity.Lifecycle.Resumed)
				{
					State = Activity.Lifecycle.Paused;
					OnPause();
				}
				if (target >= Activity.Lifecycle.Stopped && (State == Activity.Lifecycle.Paused || State == Activity.Lifecycle.Started))
				{
					State = Activity.Lifecycle.Stopped;
					OnStop();
				}
				if (target == Activity.Lifecycle.Destroyed)
				{
					State = Activity.Lifecycle.Destroyed;
					if (View != null)
						OnDestroyView();
					OnDestroy();
					Host_ = null;
				}
			}
		}
	}
}
