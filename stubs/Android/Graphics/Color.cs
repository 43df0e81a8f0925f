// Stand-in for Android.Graphics.Color of Mono.Android.
using System.Globalization;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int _argb;

		public Color(int argb) { _argb = argb; }

		public static Color Red => new Color(unchecked((int)0xffff0000));
		public static Color DarkRed => new Color(unchecked((int)0xff8b0000));
		public static Color White => new Color(unchecked((int)0xffffffff));

		public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xff000000) | red << 16 | green << 8 | blue);

		/// <summary>
		/// Hex only: colour names such as red, which Android accepts, throw FormatException here.
		/// </summary>
		public static Color ParseColor(string colorString)
		{
			var hex = colorString.TrimStart('#');
			var value = uint.Parse(hex, NumberStyles.HexNumber);
			return new Color(unchecked((int)(hex.Length == 6 ? 0xff000000 | value : value)));
		}

		public static implicit operator int(Color color) => color._argb;

		public override string ToString() => "#" + (_argb & 0xffffff).ToString("x6");
	}
}
