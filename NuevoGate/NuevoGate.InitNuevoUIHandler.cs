/*
 * Copies the native callback's display mode and bundle pointers into InitNuevoUIEventArgs and
 * raises InitNuevoUI; only the pointers are stored, so handlers read the native bundles in place.
 */
using EditorMediaLib;
using WPFTimeline.Interfaces;

public partial class NuevoGate
{
	private unsafe void InitNuevoUIHandler(NuevoTypes.NuevoDisplayMode displayMode, NuevoRestrictionBundle* restrictionBundle, NuevoValueBundle* valueBundle)
	{
		InitNuevoUIEventArgs initNuevoUIEventArgs = new InitNuevoUIEventArgs();
		initNuevoUIEventArgs.DisplayMode = displayMode;
		initNuevoUIEventArgs.RestrictionBundle = restrictionBundle;
		initNuevoUIEventArgs.ValueBundle = valueBundle;
		this.raise_InitNuevoUI(this, initNuevoUIEventArgs);
	}
}
