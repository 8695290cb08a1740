/*
 * Maps WPF window rectangles and screen indexes to Windows Forms Screen objects. Each screen's
 * working area is converted from pixels to points with ScaleUI, then compared with rectangles in
 * WPF units or with the virtual desktop bounds. OutOfDesktopBoundsException is raised for a
 * rectangle wholly off the desktop, an index past the screen list, or a screen lying outside the
 * desktop. Indexes follow the order of Screen.AllScreens.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace ObsaDex.Win32
{
    public static class ScreenHelper
    {
        public static Screen DesktopScreenCurrentlyIn(Rect windowPosition)
        {
            var desktopBounds = new Rect(
                SystemParameters.VirtualScreenLeft,
                SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth,
                SystemParameters.VirtualScreenHeight);

            // Only a rectangle with no overlap at all throws; a partly visible window passes.
            if (!desktopBounds.IntersectsWith(windowPosition))
            {
                throw new OutOfDesktopBoundsException();
            }

            return ScreenContaining(windowPosition);
        }

        public static Screen ScreenContaining(Rect windowPosition)
        {
            // Starts from the primary screen, which is returned unchanged when no working area
            // intersects the rectangle.
            Screen mostlyContainingScreen = Screen.PrimaryScreen;
            foreach (Screen screen in Screen.AllScreens)
            {
                var converted = ScaleUI.ConvertPixelsToPoints(
                    screen.WorkingArea);

                var candidateScreenWindowResult = new Rect(
                    converted.Left,
                    converted.Top,
                    converted.Width,
                    converted.Height);

                // An intersecting candidate replaces the current best only if its overlap is
                // strictly larger, or if the best has no overlap. Example: a window overlapping
                // 300 x 400 on the primary and 500 x 400 on another screen picks the second, while
                // equal areas keep the earlier choice.
                if (candidateScreenWindowResult.IntersectsWith(windowPosition))
                {
                    Rect intersection = candidateScreenWindowResult;
                    intersection.Intersect(windowPosition);
                    double candidateIntersectionArea = intersection.Width*intersection.Height;

                    var convertedMost = ScaleUI.ConvertPixelsToPoints(
                        mostlyContainingScreen.WorkingArea);

                    var currentMostlyContainingScreen = new Rect(
                        convertedMost.Left,
                        convertedMost.Top,
                        convertedMost.Width,
                        convertedMost.Height);

                    Rect currentIntersection = currentMostlyContainingScreen;
                    currentIntersection.Intersect(windowPosition);
                    double areaOfCurrentIntersection = currentIntersection.Width*currentIntersection.Height;
                    if (candidateIntersectionArea > areaOfCurrentIntersection
                        || currentIntersection == Rect.Empty)
                    {
                        mostlyContainingScreen = screen;
                    }
                }
            }
            return mostlyContainingScreen;
        }

        public class OutOfDesktopBoundsException : Exception
        {
            public OutOfDesktopBoundsException()
            {
            }

            public OutOfDesktopBoundsException(string message)
                : base(message)
            {
            }

            public OutOfDesktopBoundsException(string message, Exception inner)
                : base(message, inner)
            {
            }
        }

        /// <summary>
        /// Returns the matching screen's position in Screen.AllScreens, or the screen count when
        /// none matches, which DesktopScreenFromIndex rejects.
        /// </summary>
        public static uint GetScreenIndexFromScreen(Screen screen)
        {
            uint screenIndex = 0;
            for (screenIndex = 0; (screenIndex < Screen.AllScreens.Length); screenIndex++)
            {
                if (Screen.AllScreens[screenIndex].Equals(screen))
                {
                    break;
                }
            }

            return screenIndex;
        }

        public static Screen DesktopScreenFromIndex(uint screenIndex)
        {
            // Indexes at or past the screen count throw here, so the loop below always finds
            // outScreen.
            if (screenIndex >= Screen.AllScreens.Length)
            {
                throw new OutOfDesktopBoundsException("screenIndex did not map to a screen ");
            }

            Screen outScreen = null;

            Screen[] screens = Screen.AllScreens;

            for (uint i = 0; i < screens.Length; ++i)
            {
                if (i == screenIndex)
                {
                    outScreen = screens[i];
                    break;
                }
            }

            var converted = ScaleUI.ConvertPixelsToPoints(
                outScreen.WorkingArea);

            var screenWindowResult = new Rect(
                converted.Left,
                converted.Top,
                converted.Width,
                converted.Height);

            var desktopBounds = new Rect(
                SystemParameters.VirtualScreenLeft,
                SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth,
                SystemParameters.VirtualScreenHeight);

            // The screen's working area in points must lie entirely within the virtual desktop
            // bounds.
            if (!desktopBounds.Contains(screenWindowResult))
            {
                throw new OutOfDesktopBoundsException("The Screen matching screenIndex is not inside the desktop bounds");
            }

            return outScreen;
        }
    }
}
