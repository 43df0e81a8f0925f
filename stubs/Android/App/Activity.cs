// Stand-in for Android.App.Activity of Mono.Android: content view, lifecycle (driven by the phone's
// host, Android.Host), results, options menu, permissions and the UI thread.
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }

	public class Activity : ContextThemeWrapper
	{
		internal View Content;
		internal Activity Caller;
		internal int RequestCode = -1;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;
		internal IMenu OptionsMenu;
		FragmentManager _fragmentManager;
		internal Lifecycle State;
		internal readonly System.Collections.Generic.List<Host.FragmentBase> Fragments = new System.Collections.Generic.List<Host.FragmentBase>();

		internal enum Lifecycle { None, Created, Started, Resumed, Paused, Stopped, Destroyed }

		public Intent Intent { get; set; }
		public string Title { get; set; }
		public bool IsFinishing { get; private set; }
		public FragmentManager FragmentManager => _fragmentManager ??= new FragmentManager(this);
		public LayoutInflater LayoutInflater => new LayoutInflater(this);
		public MenuInflater MenuInflater => new MenuInflater();
		public View CurrentFocus => Host.Focus(this);

		void Dispatch(Action<Application.IActivityLifecycleCallbacks> call)
		{
			foreach (var callback in Host.Application.Callbacks.ToList())
				call(callback);
		}

		protected virtual void OnCreate(Bundle savedInstanceState) => Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
		protected virtual void OnStart() => Dispatch(c => c.OnActivityStarted(this));
		protected virtual void OnRestart() { }
		protected virtual void OnResume() => Dispatch(c => c.OnActivityResumed(this));
		protected virtual void OnPause() => Dispatch(c => c.OnActivityPaused(this));
		protected virtual void OnStop() => Dispatch(c => c.OnActivityStopped(this));
		protected virtual void OnDestroy() => Dispatch(c => c.OnActivityDestroyed(this));
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

		/// <summary>
		/// OnCreate always gets a null bundle in this stub, unlike Android, which passes the saved
		/// state when an activity is recreated.
		/// </summary>
		internal void PerformCreate() => OnCreate(null);

		internal void PerformStart(bool restart)
		{
			if (restart)
				OnRestart();
			State = Lifecycle.Started;
			OnStart();
			foreach (var f in Fragments.ToList())
				f.MoveTo(Lifecycle.Started);
		}

		internal void PerformResume()
		{
			State = Lifecycle.Resumed;
			OnResume();
			foreach (var f in Fragments.ToList())
				f.MoveTo(Lifecycle.Resumed);
		}

		internal void PerformPause()
		{
			State = Lifecycle.Paused;
			foreach (var f in Fragments.ToList())
				f.MoveTo(Lifecycle.Paused);
			OnPause();
		}

		/// <summary>
		/// The activity's fragments are not moved on stop in this stub, unlike Android, where they
		/// stop along with the activity.
		/// </summary>
		internal void PerformStop()
		{
			State = Lifecycle.Stopped;
			OnStop();
		}

		internal void PerformDestroy()
		{
			State = Lifecycle.Destroyed;
			foreach (var f in Fragments.ToList())
				f.MoveTo(Lifecycle.Destroyed);
			OnDestroy();
		}

		/// <summary>Attaches a fragment and brings it up to this activity's state.</summary>
		internal void Attach(Host.FragmentBase fragment, ViewGroup container)
		{
			if (Fragments.Contains(fragment))
				return;
			Fragments.Add(fragment);
			fragment.Attach(this, container);
			fragment.MoveTo(State == Lifecycle.Paused ? Lifecycle.Started : State);
		}
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
		internal void PerformPermissionsResult(int requestCode, string[] permissions, Permission[] results) => OnRequestPermissionsResult(requestCode, permissions, results);

		public virtual void OnBackPressed() => Finish();
		public virtual bool OnTouchEvent(MotionEvent e) => false;

		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		public virtual void SetContentView(int layoutResId) => Content = Host.Res.Inflate(this, layoutResId);
		public View FindViewById(int id) => Content?.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);

		public void RunOnUiThread(Action action)
		{
			if (Host.Loop.IsCurrent)
				action();
			else
				Host.Loop.Post(action);
		}

		public void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(this, intent, requestCode);
		public void SetResult(Result resultCode) => SetResult(resultCode, null);
		public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

		public void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			Host.Loop.Post(() => Host.FinishActivity(this));
		}

		public void RequestPermissions(string[] permissions, int requestCode) => Host.RequestPermissions(this, permissions, requestCode);
	}
}
