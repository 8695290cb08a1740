/*
 * Captures the desktop as a WPF BitmapSource or a GDI+ Bitmap.
 */
using System.Windows.Media.Imaging;

namespace ObsaDex.Win32
{
	public interface IScreenCapturing
	{
		BitmapSource GetDesktopBitmapSource();

		System.Drawing.Bitmap GetDesktopBitmap();
	}
}
