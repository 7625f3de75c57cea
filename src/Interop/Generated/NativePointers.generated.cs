/*
 * Owns 16-byte native blocks that hold either a model pointer or an observer handle for the
 * view-model bases. Each constructor allocates a block through Module1.AllocateMemory and fills
 * it. Dispose, on either path, calls reset so Module1 releases the block's contents, then frees
 * the block and sets pPtr to null, which makes any further Dispose a no-op. Each observer is built
 * from a model proxy and a managed Action<string> that Module1.ConnectObserver binds to the proxy.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

public sealed unsafe partial class NativeHolderReference
	: IDisposable
{
	private std.NativeHolder* pPtr;

	public NativeHolderReference(IHolderReference* pNativeModel)
	{
		pPtr = (std.NativeHolder*)Module1.AllocateMemory(16ul);
		pPtr->Model = pNativeModel;
	}

	public IHolderReference* GetHolderReference()
	{
		// Reads the first pointer-sized value in the block. It equals the constructor's pointer
		// only while Model is the first field of std.NativeHolder, and it is valid only before
		// Dispose sets pPtr to null.
		IHolderReference* result = *(IHolderReference**)pPtr;
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Performs the same read as GetHolderReference, under the member-selection name.
	/// </summary>
	[SpecialName]
	public IHolderReference* op_MemberSelection()
	{
		IHolderReference* result = *(IHolderReference**)pPtr;
		GC.KeepAlive(this);
		return result;
	}

	public void reset()
	{
		// Releases what the block holds but not the block itself; DisposeUnmanaged frees the block
		// afterwards.
		Module1.ResetHolder(pPtr);
		GC.KeepAlive(this);
	}

	private void DisposeManaged()
	{
		DisposeUnmanaged();
	}

	private void DisposeUnmanaged()
	{
		// The null check makes a second Dispose skip both reset and FreeMemory. The size passed to
		// FreeMemory matches the 16 bytes allocated.
		if (pPtr != null)
		{
			reset();
			Module1.FreeMemory(pPtr, 16ul);
			pPtr = null;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected void Dispose(bool disposing)
	{
		// Both branches end in DisposeUnmanaged, so disposing only decides the path taken, not
		// what is released.
		if (disposing)
		{
			DisposeManaged();
		}
		else
		{
			DisposeUnmanaged();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}

public sealed unsafe partial class NativeHolderObserver
	: IDisposable
{
	private std.NativeHolderObserverHandle* pPtr;

	public NativeHolderObserver(IObservableModelProxy* pModelProxy, Action<string> callback)
	{
		pPtr = (std.NativeHolderObserverHandle*)Module1.AllocateMemory(16ul);
		// The handle returned by ConnectObserver is stored in the block, so reset, which passes
		// the block to Module1.ResetHolderObserver, can reach it.
		pPtr->Observer = Module1.ConnectObserver(pModelProxy, callback);
	}

	public void reset()
	{
		Module1.ResetHolderObserver(pPtr);
		GC.KeepAlive(this);
	}

	private void DisposeManaged()
	{
		DisposeUnmanaged();
	}

	private void DisposeUnmanaged()
	{
		if (pPtr != null)
		{
			reset();
			Module1.FreeMemory(pPtr, 16ul);
			pPtr = null;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected void Dispose(bool disposing)
	{
		if (disposing)
		{
			DisposeManaged();
		}
		else
		{
			DisposeUnmanaged();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}

public sealed unsafe partial class NativeCheckHolderReference
	: IDisposable
{
	private std.NativeCheckHolder* pPtr;

	public NativeCheckHolderReference(ICheckHolderManager* pNativeModel)
	{
		pPtr = (std.NativeCheckHolder*)Module1.AllocateMemory(16ul);
		pPtr->Model = pNativeModel;
	}

	public ICheckHolderManager* GetNativeManager()
	{
		ICheckHolderManager* result = *(ICheckHolderManager**)pPtr;
		GC.KeepAlive(this);
		return result;
	}

	[SpecialName]
	public ICheckHolderManager* op_MemberSelection()
	{
		ICheckHolderManager* result = *(ICheckHolderManager**)pPtr;
		GC.KeepAlive(this);
		return result;
	}

	public void reset()
	{
		Module1.ResetCheckHolder(pPtr);
		GC.KeepAlive(this);
	}

	private void DisposeManaged()
	{
		DisposeUnmanaged();
	}

	private void DisposeUnmanaged()
	{
		if (pPtr != null)
		{
			reset();
			Module1.FreeMemory(pPtr, 16ul);
			pPtr = null;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected void Dispose(bool disposing)
	{
		if (disposing)
		{
			DisposeManaged();
		}
		else
		{
			DisposeUnmanaged();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}

public sealed unsafe partial class NativeCheckHolderObserver
	: IDisposable
{
	private std.NativeCheckHolderObserverHandle* pPtr;

	public NativeCheckHolderObserver(IObservableModelProxy* pModelProxy, Action<string> callback)
	{
		pPtr = (std.NativeCheckHolderObserverHandle*)Module1.AllocateMemory(16ul);
		pPtr->Observer = Module1.ConnectObserver(pModelProxy, callback);
	}

	public void reset()
	{
		Module1.ResetCheckHolderObserver(pPtr);
		GC.KeepAlive(this);
	}

	private void DisposeManaged()
	{
		DisposeUnmanaged();
	}

	private void DisposeUnmanaged()
	{
		if (pPtr != null)
		{
			reset();
			Module1.FreeMemory(pPtr, 16ul);
			pPtr = null;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected void Dispose(bool disposing)
	{
		if (disposing)
		{
			DisposeManaged();
		}
		else
		{
			DisposeUnmanaged();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
