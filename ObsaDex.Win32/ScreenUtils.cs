/*
 * Reads one desktop pixel through GetPixel, whose COLORREF keeps red in the lowest byte, then
 * green, then blue, and returns it as an opaque WPF Color.
 */
using System.Windows.Media;

namespace ObsaDex.Win32
{
	public static class ScreenUtils
	{
		public static Color GetPixelColor(int x, int y)
		{
			var desktopDc = User32.GetDC(System.IntPtr.Zero);
			uint bgr = GDI32.GetPixel(desktopDc, x, y);
			User32.ReleaseDC(System.IntPtr.Zero, desktopDc);
			byte red = (byte) (bgr & 0x000000FF);
			byte green = (byte) ((bgr & 0x0000FF00) >> 8);
			byte blue = (byte) ((bgr & 0x00FF0000) >> 16);

			return Color.FromArgb(255, red, green, blue);
		}
	}
}
