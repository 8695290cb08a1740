/*
 * Carries the display mode and raw pointers to the native restriction and value bundles.
 */
using System;
using EditorMediaLib;

namespace WPFTimeline.Interfaces
{
	public class InitNuevoUIEventArgs : EventArgs
	{
		public NuevoTypes.NuevoDisplayMode DisplayMode { get; set; }

		public unsafe NuevoRestrictionBundle* RestrictionBundle { get; set; }

		public unsafe NuevoValueBundle* ValueBundle { get; set; }
	}
}
