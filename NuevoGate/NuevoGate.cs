/*
 * Bridges a native host and managed UI code. Native code hands in interface pointers and fetches
 * function pointers, and its calls through those pointers arrive here as managed events. The
 * constructor builds the NuevoPage and seven delegates. GetNuevoCallbacks turns each delegate into
 * a native-callable pointer, and the handlers wrap their arguments in event-args objects and raise
 * the matching event. The fixed-size structs declare native types that managed code reaches only
 * by pointer. Dispose releases the page.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EditorMediaLib;
using WPFTimeline;
using WPFTimeline.Interfaces;
using WPFTimeline.ProductionWizardUI;

/// <summary>
/// Its 8-byte size matches one pointer; the private field only gives the struct storage, and its
/// contents are read and written by native code alone.
/// </summary>
[StructLayout (LayoutKind. Sequential, Size = 8)]
[NativeCppClass]
internal struct IUnknown
{
	private long _storage;
}

/// <summary>
/// The StructLayout Size, not the field, fixes the struct size: here it is 20 bytes although the
/// int field covers only 4, and the remaining bytes are reachable only through native code.
/// </summary>
[StructLayout (LayoutKind. Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeRecord20
{
	private int _storage;
}

/// <summary>
/// Public because public constructors such as WindowsMessageHelper take a CWnd*. Its 232 bytes must
/// cover offset 0x40, where KeyboardInputSite reads the window handle.
/// </summary>
[StructLayout (LayoutKind. Sequential, Size = 232)]
[NativeCppClass]
public struct CWnd
{
	private long _storage;
}

/// <summary>
/// UnsafeValueType tells the runtime that the struct holds an unmanaged buffer, so stack copies of
/// its 16 bytes get overrun checks.
/// </summary>
[StructLayout (LayoutKind. Sequential, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct _GUID
{
	private int _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 4)]
[NativeCppClass]
internal struct HWND__
{
	private int _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__
{
	private int _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 16)]
[NativeCppClass]
internal struct AFX_MSGMAP
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 8)]
[NativeCppClass]
internal struct IWPFNuevoPage
{
	private long _storage;

	/// <summary>
	/// A 32-byte argument block nested inside the page interface type; CLSCompliant(false) exempts
	/// it from CLS checks.
	/// </summary>
	[StructLayout (LayoutKind. Sequential, Size = 32)]
	[NativeCppClass]
	[CLSCompliant(false)]
	public struct InitNuevoPageArgs
	{
		private long _storage;
	}
}

[StructLayout (LayoutKind. Sequential, Size = 16)]
[NativeCppClass]
internal struct WPFNuevoPage
{
	private long _storage;
}

/// <summary>
/// The records from here on declare exact native byte counts, some of which, such as 70 or 39, are
/// not multiples of their 8-byte field. Pointers to them are only passed along, never dereferenced
/// in managed code.
/// </summary>
[StructLayout (LayoutKind. Sequential, Size = 70)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecord70
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 56)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecord56
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 40)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecord40
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 39)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord39
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord36B
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 38)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord38
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 35)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord35
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 33)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord33
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 30)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord30
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 27)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord27
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeRecord28
{
	private int _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeRecord36A
{
	private int _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeRecord12
{
	private int _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 40)]
[NativeCppClass]
internal struct CCreateContext
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 24)]
[NativeCppClass]
internal struct WPFNuevoPageImpl
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 256)]
[NativeCppClass]
internal struct ContainerWnd
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 8)]
[NativeCppClass]
internal struct ICLRRuntimeHost
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 8)]
[NativeCppClass]
internal struct ICorRuntimeHost
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 16)]
[NativeCppClass]
internal struct PostDllMain
{
	private long _storage;
}

[StructLayout (LayoutKind. Sequential, Size = 16)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
	private long _storage;
}

public partial class NuevoGate : INuevo, IDisposable
{
	/// <summary>
	/// Both native pointers start null and are set later through SetNuevoConfigUpdater and
	/// SetMP4Constraints. The page receives this gate. The delegates are created last so that
	/// GetNuevoCallbacks has all seven to hand out.
	/// </summary>
	public unsafe NuevoGate()
	{
		this._NuevoConfigUpdater = null;
		this._MP4Constraints = null;
		this._NuevoUI = new NuevoPage(this);
		this.createDelegates();
	}

	/// <summary>
	/// Disposes the page if one exists and then clears the field, so a second call finds null and
	/// does nothing; nuevoUI returns null from then on.
	/// </summary>
	private void ReleaseNuevoUI()
	{
		IDisposable disposable;
		if ((disposable = this._NuevoUI) != null)
		{
			disposable.Dispose();
		}
		this._NuevoUI = null;
	}

	/// <summary>
	/// Only Dispose(false) calls this method. It has no body, so the two interface pointers are
	/// never released here.
	/// </summary>
	private void ReleaseNativeResources()
	{
	}

	/// <summary>
	/// A null argument is ignored rather than clearing the field, so once an updater is set only
	/// another non-null pointer can replace it. The void* is cast unchecked, so the caller must
	/// pass an INuevoConfigUpdater.
	/// </summary>
	public unsafe void SetNuevoConfigUpdater(void* configUpdater)
	{
		if (configUpdater != null)
		{
			this._NuevoConfigUpdater = (INuevoConfigUpdater*)configUpdater;
		}
	}

	/// <summary>
	/// Follows the same rule as SetNuevoConfigUpdater: null keeps the previous pointer, and the
	/// caller must pass an IMP4Constraints.
	/// </summary>
	public unsafe void SetMP4Constraints(void* mp4Constraints)
	{
		if (mp4Constraints != null)
		{
			this._MP4Constraints = (IMP4Constraints*)mp4Constraints;
		}
	}

	/// <summary>
	/// Writes seven unmanaged function pointers, one to each out-parameter, in this order: init,
	/// request, dimensions, bitrate, embed dimensions, caption proportion, controller height. All
	/// seven out-pointers must be non-null. A pointer stays callable only while its delegate is
	/// alive; the delegates live in this object's fields, so native code must stop calling them
	/// once the gate is gone.
	/// </summary>
	public unsafe void GetNuevoCallbacks(void** initNuevoUI, void** requestNuevoUIUpdate, void** updateValidDimensions, void** updateValidBitrate, void** updateValidEmbedDimensions, void** updateCaptionBarAreaProportion, void** updateControllerHeight)
	{
		*initNuevoUI = Marshal.GetFunctionPointerForDelegate(this._initNuevoUIDelegate).ToPointer();
		*requestNuevoUIUpdate = Marshal.GetFunctionPointerForDelegate(this._requestNuevoUIDelegate).ToPointer();
		*updateValidDimensions = Marshal.GetFunctionPointerForDelegate(this._updateValidDimensionsDelegate).ToPointer();
		*updateValidBitrate = Marshal.GetFunctionPointerForDelegate(this._updateValidBitrateDelegate).ToPointer();
		*updateValidEmbedDimensions = Marshal.GetFunctionPointerForDelegate(this._updateValidEmbedDimensionsDelegate).ToPointer();
		*updateCaptionBarAreaProportion = Marshal.GetFunctionPointerForDelegate(this._updateCaptionAreaProportionDelegate).ToPointer();
		*updateControllerHeight = Marshal.GetFunctionPointerForDelegate(this._updateControllerHeightDelegate).ToPointer();
	}

	/// <summary>
	/// Every add and remove is Synchronized, which locks on this instance, so concurrent
	/// subscription changes are serialized. This pattern repeats for all seven events.
	/// </summary>
	public virtual event EventHandler<InitNuevoUIEventArgs> InitNuevoUI
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this._initNuevoUIHandlers = (EventHandler<InitNuevoUIEventArgs>)Delegate.Combine(this._initNuevoUIHandlers, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this._initNuevoUIHandlers = (EventHandler<InitNuevoUIEventArgs>)Delegate.Remove(this._initNuevoUIHandlers, value);
		}
	}

	/// <summary>
	/// Copies the field before the null test, so a remove between the test and the call cannot lead
	/// to a null invocation. With no subscribers, the event is dropped silently.
	/// </summary>
	[SpecialName]
	protected virtual void raise_InitNuevoUI(object sender, InitNuevoUIEventArgs e)
	{
		EventHandler<InitNuevoUIEventArgs> eventHandler = this._initNuevoUIHandlers;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public virtual event EventHandler<RequestNuevoUIUpdateEventArgs> RequestNuevoUIUpdate
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this._requestNuevoUIUpdateHandlers = (EventHandler<RequestNuevoUIUpdateEventArgs>)Delegate.Combine(this._requestNuevoUIUpdateHandlers, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this._requestNuevoUIUpdateHandlers = (EventHandler<RequestNuevoUIUpdateEventArgs>)Delegate.Remove(this._requestNuevoUIUpdateHandlers, value);
		}
	}

	[SpecialName]
	protected virtual void raise_RequestNuevoUIUpdate(object sender, RequestNuevoUIUpdateEventArgs e)
	{
		EventHandler<RequestNuevoUIUpdateEventArgs> eventHandler = this._requestNuevoUIUpdateHandlers;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public virtual event EventHandler<UpdateValidDimensionsEventArgs> UpdateValidDimensions
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this._updateValidDimensionsHandlers = (EventHandler<UpdateValidDimensionsEventArgs>)Delegate.Combine(this._updateValidDimensionsHandlers, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this._updateValidDimensionsHandlers = (EventHandler<UpdateValidDimensionsEventArgs>)Delegate.Remove(this._updateValidDimensionsHandlers, value);
		}
	}

	[SpecialName]
	protected virtual void raise_UpdateValidDimensions(object sender, UpdateValidDimensionsEventArgs e)
	{
		EventHandler<UpdateValidDimensionsEventArgs> eventHandler = this._updateValidDimensionsHandlers;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public virtual event EventHandler<UpdateValidBitrateEventArgs> UpdateValidBitrate
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this._updateValidBitrateHandlers = (EventHandler<UpdateValidBitrateEventArgs>)Delegate.Combine(this._updateValidBitrateHandlers, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this._updateValidBitrateHandlers = (EventHandler<UpdateValidBitrateEventArgs>)Delegate.Remove(this._updateValidBitrateHandlers, value);
		}
	}

	[SpecialName]
	protected virtual void raise_UpdateValidBitrate(object sender, UpdateValidBitrateEventArgs e)
	{
		EventHandler<UpdateValidBitrateEventArgs> eventHandler = this._updateValidBitrateHandlers;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	/// <summary>
	/// Reuses UpdateValidDimensionsEventArgs, so subscribers can tell embed updates from
	/// UpdateValidDimensions only by which event fired.
	/// </summary>
	public virtual event EventHandler<UpdateValidDimensionsEventArgs> UpdateValidEmbedDimensions
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this._updateValidEmbedDimensionsHandlers = (EventHandler<UpdateValidDimensionsEventArgs>)Delegate.Combine(this._updateValidEmbedDimensionsHandlers, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this._updateValidEmbedDimensionsHandlers = (EventHandler<UpdateValidDimensionsEventArgs>)Delegate.Remove(this._updateValidEmbedDimensionsHandlers, value);
		}
	}

	[SpecialName]
	protected virtual void raise_UpdateValidEmbedDimensions(object sender, UpdateValidDimensionsEventArgs e)
	{
		EventHandler<UpdateValidDimensionsEventArgs> eventHandler = this._updateValidEmbedDimensionsHandlers;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public virtual event EventHandler<UpdateCaptionBarAreaProportionEventArgs> UpdateCaptionBarAreaProportion
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this._updateCaptionBarAreaProportionHandlers = (EventHandler<UpdateCaptionBarAreaProportionEventArgs>)Delegate.Combine(this._updateCaptionBarAreaProportionHandlers, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this._updateCaptionBarAreaProportionHandlers = (EventHandler<UpdateCaptionBarAreaProportionEventArgs>)Delegate.Remove(this._updateCaptionBarAreaProportionHandlers, value);
		}
	}

	[SpecialName]
	protected virtual void raise_UpdateCaptionBarAreaProportion(object sender, UpdateCaptionBarAreaProportionEventArgs e)
	{
		EventHandler<UpdateCaptionBarAreaProportionEventArgs> eventHandler = this._updateCaptionBarAreaProportionHandlers;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public virtual event EventHandler<UpdateControllerHeightEventArgs> UpdateControllerHeight
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this._updateControllerHeightHandlers = (EventHandler<UpdateControllerHeightEventArgs>)Delegate.Combine(this._updateControllerHeightHandlers, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this._updateControllerHeightHandlers = (EventHandler<UpdateControllerHeightEventArgs>)Delegate.Remove(this._updateControllerHeightHandlers, value);
		}
	}

	[SpecialName]
	protected virtual void raise_UpdateControllerHeight(object sender, UpdateControllerHeightEventArgs e)
	{
		EventHandler<UpdateControllerHeightEventArgs> eventHandler = this._updateControllerHeightHandlers;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	/// <summary>
	/// Returns null after Dispose, because ReleaseNuevoUI clears the field.
	/// </summary>
	public virtual NuevoPage nuevoUI
	{
		get
		{
			return this._NuevoUI;
		}
	}

	/// <summary>
	/// Each delegate is stored in a field rather than created on demand, so GetNuevoCallbacks
	/// marshals the same instances and they stay reachable as long as this gate. The caption-area
	/// delegate is bound to UpdateCaptionBarAreaProportionHandler.
	/// </summary>
	private unsafe void createDelegates()
	{
		this._initNuevoUIDelegate = new NuevoGate.InitNuevoUIDelegate(this.InitNuevoUIHandler);
		this._requestNuevoUIDelegate = new NuevoGate.RequestNuevoUIDelegate(this.RequestNuevoUIHandler);
		this._updateValidDimensionsDelegate = new NuevoGate.UpdateValidDimensionsDelegate(this.UpdateValidDimensionsHandler);
		this._updateValidBitrateDelegate = new NuevoGate.UpdateValidBitrateDelegate(this.UpdateValidBitrateHandler);
		this._updateValidEmbedDimensionsDelegate = new NuevoGate.UpdateValidEmbedDimensionsDelegate(this.UpdateValidEmbedDimensionsHandler);
		this._updateCaptionAreaProportionDelegate = new NuevoGate.UpdateCaptionAreaProportionDelegate(this.UpdateCaptionBarAreaProportionHandler);
		this._updateControllerHeightDelegate = new NuevoGate.UpdateControllerHeightDelegate(this.UpdateControllerHeightHandler);
	}

	/// <summary>
	/// The native call carries no data, so the event args are empty and the sender is this gate.
	/// </summary>
	private void RequestNuevoUIHandler()
	{
		RequestNuevoUIUpdateEventArgs requestNuevoUIUpdateEventArgs = new RequestNuevoUIUpdateEventArgs();
		this.raise_RequestNuevoUIUpdate(this, requestNuevoUIUpdateEventArgs);
	}

	/// <summary>
	/// Forwards the native values unchanged and unchecked; for example, a call with (1280, 720)
	/// reaches subscribers as ValidWidth 1280 and ValidHeight 720.
	/// </summary>
	private void UpdateValidDimensionsHandler(int newWidth, int newHeight)
	{
		UpdateValidDimensionsEventArgs updateValidDimensionsEventArgs = new UpdateValidDimensionsEventArgs();
		updateValidDimensionsEventArgs.ValidWidth = newWidth;
		updateValidDimensionsEventArgs.ValidHeight = newHeight;
		this.raise_UpdateValidDimensions(this, updateValidDimensionsEventArgs);
	}

	/// <summary>
	/// Passes the integer through as the native side sent it; nothing here converts its unit or
	/// checks its range.
	/// </summary>
	private void UpdateValidBitrateHandler(int nBitrate)
	{
		UpdateValidBitrateEventArgs updateValidBitrateEventArgs = new UpdateValidBitrateEventArgs();
		updateValidBitrateEventArgs.ValidBitrate = nBitrate;
		this.raise_UpdateValidBitrate(this, updateValidBitrateEventArgs);
	}

	/// <summary>
	/// Same mapping as UpdateValidDimensionsHandler, except that it raises
	/// UpdateValidEmbedDimensions.
	/// </summary>
	private void UpdateValidEmbedDimensionsHandler(int newWidth, int newHeight)
	{
		UpdateValidDimensionsEventArgs updateValidDimensionsEventArgs = new UpdateValidDimensionsEventArgs();
		updateValidDimensionsEventArgs.ValidWidth = newWidth;
		updateValidDimensionsEventArgs.ValidHeight = newHeight;
		this.raise_UpdateValidEmbedDimensions(this, updateValidDimensionsEventArgs);
	}

	/// <summary>
	/// Forwards the double without clamping, so a value outside 0 to 1 reaches subscribers exactly
	/// as sent.
	/// </summary>
	private void UpdateCaptionBarAreaProportionHandler(double dProportion)
	{
		UpdateCaptionBarAreaProportionEventArgs updateCaptionBarAreaProportionEventArgs = new UpdateCaptionBarAreaProportionEventArgs();
		updateCaptionBarAreaProportionEventArgs.EmbedCaptionAreaProportion = dProportion;
		this.raise_UpdateCaptionBarAreaProportion(this, updateCaptionBarAreaProportionEventArgs);
	}

	/// <summary>
	/// Forwards the controller height unchanged, for example 40 arrives as ControllerHeight 40.
	/// </summary>
	private void UpdateControllerHeightHandler(int nControllerHeight)
	{
		UpdateControllerHeightEventArgs updateControllerHeightEventArgs = new UpdateControllerHeightEventArgs();
		updateControllerHeightEventArgs.ControllerHeight = nControllerHeight;
		this.raise_UpdateControllerHeight(this, updateControllerHeightEventArgs);
	}

	/// <summary>
	/// The branches exclude each other: disposing releases only the page and returns early, and
	/// ReleaseNativeResources runs only when disposing is false.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.ReleaseNuevoUI();
			return;
		}
		this.ReleaseNativeResources();
	}

	/// <summary>
	/// SuppressFinalize after Dispose(true) stops the runtime from finalizing this object later.
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// There is one multicast delegate per event. Null means no subscribers, and the raise_ methods
	/// test for that.
	/// </summary>
	private EventHandler<InitNuevoUIEventArgs> _initNuevoUIHandlers;

	private EventHandler<RequestNuevoUIUpdateEventArgs> _requestNuevoUIUpdateHandlers;

	private EventHandler<UpdateValidDimensionsEventArgs> _updateValidDimensionsHandlers;

	private EventHandler<UpdateValidBitrateEventArgs> _updateValidBitrateHandlers;

	private EventHandler<UpdateValidDimensionsEventArgs> _updateValidEmbedDimensionsHandlers;

	private EventHandler<UpdateCaptionBarAreaProportionEventArgs> _updateCaptionBarAreaProportionHandlers;

	private EventHandler<UpdateControllerHeightEventArgs> _updateControllerHeightHandlers;

	/// <summary>
	/// Held in fields so the garbage collector cannot reclaim a delegate while native code still
	/// holds its function pointer.
	/// </summary>
	private NuevoGate.InitNuevoUIDelegate _initNuevoUIDelegate;

	private NuevoGate.RequestNuevoUIDelegate _requestNuevoUIDelegate;

	private NuevoGate.UpdateValidDimensionsDelegate _updateValidDimensionsDelegate;

	private NuevoGate.UpdateValidBitrateDelegate _updateValidBitrateDelegate;

	private NuevoGate.UpdateValidEmbedDimensionsDelegate _updateValidEmbedDimensionsDelegate;

	private NuevoGate.UpdateCaptionAreaProportionDelegate _updateCaptionAreaProportionDelegate;

	private NuevoGate.UpdateControllerHeightDelegate _updateControllerHeightDelegate;

	/// <summary>
	/// Raw interface pointers set by the two Set methods. This class neither adds nor releases
	/// references on them.
	/// </summary>
	private unsafe INuevoConfigUpdater* _NuevoConfigUpdater;

	private unsafe IMP4Constraints* _MP4Constraints;

	private NuevoPage _NuevoUI;

	/// <summary>
	/// These delegates carry no UnmanagedFunctionPointer attribute, so they marshal with the
	/// platform default calling convention. Native callers must use that convention and matching
	/// argument types.
	/// </summary>
	private unsafe delegate void InitNuevoUIDelegate(NuevoTypes.NuevoDisplayMode displayMode, NuevoRestrictionBundle* restrictionBundle, NuevoValueBundle* valueBundle);

	private delegate void RequestNuevoUIDelegate();

	private delegate void UpdateValidDimensionsDelegate(int newWidth, int newHeight);

	private delegate void UpdateValidBitrateDelegate(int nBitrate);

	private delegate void UpdateValidEmbedDimensionsDelegate(int newWidth, int newHeight);

	private delegate void UpdateCaptionAreaProportionDelegate(double dProportion);

	private delegate void UpdateControllerHeightDelegate(int nControllerHeight);
}
