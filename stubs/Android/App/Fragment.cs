// Stand-in for Android.App.Fragment, DialogFragment and FragmentManager of Mono.Android.
using System.Linq;
using Android.OS;

namespace Android.App
{
	public class Fragment : Host.FragmentBase
	{
		public Activity Activity => Host_;
	}

	public class DialogFragment : Fragment
	{
		public Dialog Dialog { get; private set; }

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

		public void Show(FragmentManager manager, string tag)
		{
			// The tag is ignored here; on Android it names the fragment for FindFragmentByTag.
			manager.Activity.Attach(this, null);
		}

		internal override void CreateView() => Dialog = OnCreateDialog(null);
		internal override void Started() => Dialog?.Show();
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal FragmentManager(Activity activity) { Activity = activity; }

		internal Activity Activity { get; }

		public T FindFragmentById<T>(int id) where T : Fragment => Activity.Fragments.OfType<T>().FirstOrDefault(f => f.Id == id);
	}
}
