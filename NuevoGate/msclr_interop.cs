/*
 * Helpers for marshaling strings and buffers between native and managed code. marshal_context
 * converts native wide strings through a native routine and, when disposed, disposes the
 * IDisposable entries in its clean-up list. NativeBuffer hands its buffer to a native delete
 * routine on either dispose path. UnicodeStringMarshaler copies a managed string into unmanaged
 * memory, writes its address to the caller's pointer and frees that memory when disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	internal class context_node_base
	{
		public context_node_base()
		{
		}

		public static bool _Needs_Context = true;
	}

	internal class marshal_context : IDisposable
	{
		public unsafe string ConvertToString(std.wstring* _from)
		{
			return Module1.MarshalStdWString(_from);
		}

		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		public marshal_context()
		{
		}

		private void CleanUp()
		{
			// Walks the list in insertion order and skips entries that are not IDisposable; the
			// entries stay in the list afterwards.
			LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator();
			for (;;)
			{
				if (enumerator.MoveNext() == false)
				{
					break;
				}

				IDisposable item = enumerator.Current as IDisposable;
				if (item == null)
				{
					continue;
				}
				else
				{
					item.Dispose();
				}
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				CleanUp();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public class CleanUpToken
		{
			public CleanUpToken()
			{
			}
		}
	}

	internal class NativeBuffer : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		/// <summary>
		/// Both free paths call the same native delete, so the buffer is released whether or not
		/// disposal was explicit.
		/// </summary>
		private unsafe void FreeOnDispose()
		{
			Module1.DeleteBuffer(_ptr);
		}

		private unsafe void FreeOnFinalize()
		{
			Module1.DeleteBuffer(_ptr);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				FreeOnDispose();
			}
			else
			{
				FreeOnFinalize();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	internal class UnicodeStringMarshaler : context_node_base, IDisposable
	{
		private IntPtr _ip;

		public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
		{
			// StringToHGlobalUni returns zero for a null string, so the caller's pointer receives
			// null and FreeString later finds nothing to free.
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip.ToPointer();
		}

		private void Release()
		{
			FreeString();
		}

		private void FreeString()
		{
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
			}
		}

		/// <summary>
		/// Both branches end in FreeString, because Release only forwards to it.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Release();
			}
			else
			{
				FreeString();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
