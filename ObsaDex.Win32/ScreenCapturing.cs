/*
 * Captures the whole virtual desktop into a GDI bitmap. It hands the result out either as a WPF
 * BitmapSource converted to 24-bit RGB or as a System.Drawing Bitmap. Both public methods get the
 * desktop rectangle in pixels by scaling the WPF virtual-screen bounds, then call CaptureArea for
 * a DIB section handle. They wrap or copy that handle, then delete it themselves.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;

namespace ObsaDex.Win32
{
	public class ScreenCapturing : IScreenCapturing
	{
		public BitmapSource GetDesktopBitmapSource()
		{
			Rectangle curDesktopRect = GetDesktopRect();
			// The source rectangle starts at the bitmap's own origin, not the desktop's, because
			// CaptureArea draws the captured area at 0,0.
			var capturedArea = new Int32Rect(0, 0, curDesktopRect.Width, curDesktopRect.Height);
			IntPtr hBmp = CaptureArea(curDesktopRect);
			var bitmapSource = new FormatConvertedBitmap(
				Imaging.CreateBitmapSourceFromHBitmap(hBmp, IntPtr.Zero, capturedArea,
				                                      BitmapSizeOptions.FromEmptyOptions()),
				System.Windows.Media.PixelFormats.Rgb24, null, 1.0);

			GDI32.DeleteObject(hBmp); //Just in Case

			return bitmapSource;
		}

		public System.Drawing.Bitmap GetDesktopBitmap()
		{
			Rectangle curDesktopRect = GetDesktopRect();
			IntPtr hBmp = CaptureArea(curDesktopRect);
			Bitmap retVal = System.Drawing.Image.FromHbitmap(hBmp, IntPtr.Zero);
			GDI32.DeleteObject(hBmp);
			return retVal;
		}

		private Rectangle GetDesktopRect()
		{
			// SystemParameters reports device-independent units, so each value is scaled to pixels
			// and truncated. Left and Top can be negative when monitors extend left of or above
			// the primary one.
			return new Rectangle((int) ScaleUI.ConvertPointToPixelX(SystemParameters.VirtualScreenLeft),
			                     (int) ScaleUI.ConvertPointToPixelY(SystemParameters.VirtualScreenTop),
			                     (int) ScaleUI.ConvertPointToPixelX(SystemParameters.VirtualScreenWidth),
			                     (int) ScaleUI.ConvertPointToPixelY(SystemParameters.VirtualScreenHeight));
		}

		/// <summary>
		/// Returns a DIB section handle that the caller owns and must free with DeleteObject; the
		/// screen DC and the temporary memory DC are released before returning.
		/// </summary>
		private IntPtr CaptureArea(Rectangle captureRect)
		{
			int width = captureRect.Width;
			int height = captureRect.Height;

			// get handles:
			IntPtr hScreenDc = User32.GetDC(IntPtr.Zero); // pointer to whole screen
			IntPtr hMemDc = GDI32.CreateCompatibleDC(hScreenDc); // pointer to memory device context

			// call GDI32.CreateDIBSection first to get the bits pointer
			var bitmapInfo = new GDI32.BITMAPINFO();
			bitmapInfo.biSize = 40; // the structure size
			bitmapInfo.biWidth = width;
			bitmapInfo.biHeight = -height; // nagative means a top-down bitmap
			bitmapInfo.biPlanes = 1;
			bitmapInfo.biBitCount = 32; // four 8-bit components
			bitmapInfo.biCompression = (uint) GDI32.BI.BI_RGB; // no compression

			IntPtr pBits = IntPtr.Zero;
			IntPtr hTempBmp = GDI32.CreateDIBSection(hScreenDc, ref bitmapInfo, GDI32.BMIColorFormat.DIB_RGB_COLORS, ref pBits,
			                                         IntPtr.Zero, 0);

			// The bitmap has to be selected into the memory DC so BitBlt has a target. The
			// previous object is put back before DeleteDC, as GDI expects, which leaves the bitmap
			// free to be returned.
			IntPtr pOldHandler = GDI32.SelectObject(hMemDc, hTempBmp);
			// CAPTUREBLT makes the copy include layered windows drawn over the area.
			GDI32.BitBlt(hMemDc, 0, 0, width, height, hScreenDc, captureRect.Left, captureRect.Top,
			             GDI32.RasterOp.SRCCOPY | GDI32.RasterOp.CAPTUREBLT);
			User32.ReleaseDC(IntPtr.Zero, hScreenDc);
			GDI32.SelectObject(hMemDc, pOldHandler);
			GDI32.DeleteDC(hMemDc);
			return hTempBmp;
		}
	}
}
