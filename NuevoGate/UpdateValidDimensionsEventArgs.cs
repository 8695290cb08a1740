/*
 * Width and height as ints, used by both size events of INuevo.
 */
using System;

namespace WPFTimeline.Interfaces
{
	public class UpdateValidDimensionsEventArgs : EventArgs
	{
		public int ValidWidth { get; set; }

		public int ValidHeight { get; set; }
	}
}
