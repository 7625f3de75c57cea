/*
 * Small marshaling helpers. marshal_context keeps a cleanup list and, when disposed, disposes each
 * IDisposable in it in insertion order. UnmanagedUnicodeString copies a managed string into
 * unmanaged UTF-16 memory and frees it on dispose or finalization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{

internal class context_node_base
{
	public static bool _Needs_Context = true;
}


internal unsafe class NativeBufferHandle
	: context_node_base
	, IDisposable
{
	private sbyte* _ptr;

	~NativeBufferHandle()
	{
		Dispose(false);
	}

	private void ReleaseBuffer()
	{
		Module1.ReleaseAlignedBlock(_ptr);
		GC.KeepAlive(this);
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool __disposing)
	{
		// Both branches release _ptr through Module1.ReleaseAlignedBlock; the finalizer reaches it
		// through ReleaseBuffer.
		if (__disposing)
		{
			Module1.ReleaseAlignedBlock(_ptr);
			GC.KeepAlive(this);
		}
		else
		{
			ReleaseBuffer();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}

internal unsafe class UnmanagedUnicodeString
	: context_node_base
	, IDisposable
{
	private IntPtr _ip;

	/// <summary>
	/// Writes the address of the HGlobal copy into the caller's slot. A null string yields
	/// IntPtr.Zero, which FreeString then skips.
	/// </summary>
	public UnmanagedUnicodeString(char** _to_object, string _from_object)
	{
		_ip = Marshal.StringToHGlobalUni(_from_object);
		*_to_object = (char*)_ip.ToPointer();
		GC.KeepAlive(this);
	}

	~UnmanagedUnicodeString()
	{
		Dispose(false);
	}

	private void FreeString()
	{
		if (_ip != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(_ip);
		}

		GC.KeepAlive(this);
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool __disposing)
	{
		if (__disposing)
		{
			FreeString();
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
		GC.KeepAlive(this);
	}
}

internal class marshal_context
	: IDisposable
{
	internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

	public marshal_context()
	{
	}

	private void clear()
	{
		for (LinkedList<object>.Enumerator iter = _clean_up_list.GetEnumerator(); iter.MoveNext();)
		{
			// Entries that are not IDisposable are skipped. An entry whose Dispose throws stops
			// the loop, and the later entries stay undisposed.
			IDisposable disposable = iter.Current as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}

		GC.KeepAlive(this);
	}

	protected virtual void Dispose(bool __disposing)
	{
		// Only the explicit Dispose path clears the list; this class has no finalizer.
		if (__disposing)
		{
			clear();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}

} // namespace msclr.interop
