/*
 * Carries the embed caption area's proportion as a double.
 */
using System;

namespace WPFTimeline.Interfaces
{
	public class UpdateCaptionBarAreaProportionEventArgs : EventArgs
	{
		public double EmbedCaptionAreaProportion { get; set; }
	}
}
