using System.Windows.Interop;

internal class KeyboardInputSite : IKeyboardInputSite
{
	public virtual IKeyboardInputSink Sink
	{
		get
		{
			return this._Sink;
		}
	}

	public virtual void Unregister()
	{
	}

	public unsafe KeyboardInputSite(IKeyboardInputSink sink, CWnd* containerWnd)
	{
		this._Sink = sink;
		this._ContainerWnd = containerWnd;
	}

	private IKeyboardInputSink _Sink;

	private unsafe CWnd* _ContainerWnd;
}
