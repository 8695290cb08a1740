/*
 * Carries one int controller height for the UpdateControllerHeight event.
 */
using System;

namespace WPFTimeline.Interfaces
{
	public class UpdateControllerHeightEventArgs : EventArgs
	{
		public int ControllerHeight { get; set; }
	}
}
