// Stand-in for Google Play services' maps (Xamarin.GooglePlayServices.Maps: Android.Gms.Maps and
// Android.Gms.Maps.Model): a map that keeps its markers and camera for the device to print, and
// passes the device's taps to its click listener.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Gms.Maps.Model;
using Android.Runtime;

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback : IJavaObject
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public class MapFragment : Fragment
	{
		GoogleMap map;

		/// <summary>The map is ready after the caller returns, on the main thread.</summary>
		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			Host.Loop.Post(() =>
			{
				if (map == null)
					GoogleMap.Ready.Add(map = new GoogleMap(this));
				callback.OnMapReady(map);
			});
		}
	}

	public class GoogleMap : Java.Lang.Object
	{
		internal static readonly List<GoogleMap> Ready = new List<GoogleMap>();

		readonly MapFragment fragment;
		IOnMapClickListener clickListener;

		internal GoogleMap(MapFragment fragment)
		{
			this.fragment = fragment;
		}

		/// <summary>Host hook: the map of the activity's map fragment once it is ready, else null.</summary>
		public static GoogleMap Of(Activity activity) => Ready.LastOrDefault(m => m.fragment.Activity == activity);

		/// <summary>Host hook: the markers on the map (for printing).</summary>
		public IList<Marker> Markers { get; } = new List<Marker>();

		public CameraPosition CameraPosition { get; private set; }
		public bool MyLocationEnabled { get; set; }

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker(this, options.Position, options.Title);
			Markers.Add(marker);
			return marker;
		}

		public void AnimateCamera(CameraUpdate update) => CameraPosition = update.Position;

		public void SetOnMapClickListener(IOnMapClickListener listener) => clickListener = listener;

		/// <summary>Host hook: a tap on the map at that point; false when no click listener is set.</summary>
		public bool Click(LatLng point)
		{
			if (clickListener == null)
				return false;
			clickListener.OnMapClick(point);
			return true;
		}

		public interface IOnMapClickListener : IJavaObject
		{
			void OnMapClick(LatLng point);
		}
	}

	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal CameraUpdate(CameraPosition position)
		{
			Position = position;
		}

		internal CameraPosition Position { get; }
	}

	public sealed class CameraUpdateFactory : Java.Lang.Object
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(new CameraPosition(latLng, zoom));
	}
}

namespace Android.Gms.Maps.Model
{
	public sealed class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		public LatLng Position { get; private set; }
		public string Title { get; private set; }

		public MarkerOptions SetPosition(LatLng latLng)
		{
			Position = latLng;
			return this;
		}

		public MarkerOptions SetTitle(string title)
		{
			Title = title;
			return this;
		}
	}

	public sealed class Marker : Java.Lang.Object
	{
		readonly GoogleMap map;

		internal Marker(GoogleMap map, LatLng position, string title)
		{
			this.map = map;
			Position = position;
			Title = title;
		}

		public LatLng Position { get; }
		public string Title { get; }

		public void Remove() => map.Markers.Remove(this);
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		internal CameraPosition(LatLng target, float zoom)
		{
			Target = target;
			Zoom = zoom;
		}

		public LatLng Target { get; }
		public float Zoom { get; }
	}
}
