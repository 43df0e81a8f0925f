// Stand-in for Android.Media (RingtoneManager, Ringtone, AudioAttributes) of Mono.Android. The
// system's tone picker is the host's: the device answers it with one of the phone's tones below.
using Android.Content;

namespace Android.Media
{
	public enum RingtoneType { All = 7 }

	public class AudioAttributes : Java.Lang.Object { }

	public class RingtoneManager : Java.Lang.Object
	{
		public const string ActionRingtonePicker = "android.intent.action.RINGTONE_PICKER";
		public const string ExtraRingtoneTitle = "android.intent.extra.ringtone.TITLE";
		public const string ExtraRingtoneShowSilent = "android.intent.extra.ringtone.SHOW_SILENT";
		public const string ExtraRingtoneShowDefault = "android.intent.extra.ringtone.SHOW_DEFAULT";
		public const string ExtraRingtoneType = "android.intent.extra.ringtone.TYPE";
		public const string ExtraRingtonePickedUri = "android.intent.extra.ringtone.PICKED_URI";

		/// <summary>The phone's tones, as the picker lists them.</summary>
		public static readonly string[] Tones = { "Default", "Beacon", "Chime", "Siren" };

		public static Android.Net.Uri ToneUri(int index) => Android.Net.Uri.Parse("content://media/internal/audio/media/" + index);

		public static Ringtone GetRingtone(Context context, Android.Net.Uri uri) => new Ringtone(uri);
	}

	public class Ringtone : Java.Lang.Object
	{
		readonly Android.Net.Uri _uri;

		internal Ringtone(Android.Net.Uri uri) { _uri = uri; }

		public string GetTitle(Context context)
		{
			var s = _uri.ToString();
			return int.TryParse(s.Substring(s.LastIndexOf('/') + 1), out var i) && i >= 0 && i < RingtoneManager.Tones.Length ? RingtoneManager.Tones[i] : "Unknown ringtone";
		}
	}
}
