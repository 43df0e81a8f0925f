// Stand-in for FFImageLoading (Xamarin.FFImageLoading: FFImageLoading, FFImageLoading.Views): loads
// an image the app ships into an image view; a compiled resource "x.png" is the drawable "x".
using System.IO;
using Android;
using Android.Content;
using Android.Widget;
using FFImageLoading.Views;

namespace FFImageLoading
{
	public class ImageService
	{
		public static ImageService Instance { get; } = new ImageService();

		public TaskParameter LoadCompiledResource(string resourceName) => new TaskParameter(resourceName);
	}

	public class TaskParameter
	{
		internal TaskParameter(string resourceName)
		{
			ResourceName = resourceName;
		}

		internal string ResourceName { get; }
	}

	public static class TaskParameterPlatformExtensions
	{
		public static void Into(this TaskParameter parameters, ImageViewAsync imageView)
		{
			imageView.ImageResource = Host.Res.Id("Drawable", Path.GetFileNameWithoutExtension(parameters.ResourceName));
		}
	}
}

namespace FFImageLoading.Views
{
	public class ImageViewAsync : ImageView
	{
		public ImageViewAsync(Context context) : base(context) { }
	}
}
