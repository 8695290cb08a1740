/*
 * Screen edges a taskbar can occupy, plus None.
 */
namespace ObsaDex.Win32
{
	public enum TaskbarSide
	{
		None,
		Left,
		Right,
		Top,
		Bottom
	}
}
