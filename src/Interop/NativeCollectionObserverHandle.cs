/*
 * Owns a 16-byte native slot holding the observer that Module1.ConnectCollectionObserver returns
 * for a collection and a native block. GetNativeCollectionObserver and op_MemberSelection both
 * read the pointer at the start of the slot. Dispose and the finalizer share OnFinalize, which
 * resets the slot, frees it and nulls pPtr, so a second call does nothing.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

unsafe public sealed partial class NativeCollectionObserverHandle : IDisposable
{
    private std.NativeCollectionObserver* pPtr;

    public NativeCollectionObserverHandle(ManagedUI.Interop.HolderCollection* pCollection, std.NativeBlock64* pBlock)
    {
        pPtr = (std.NativeCollectionObserver*)Module1.AllocateMemory(16ul);
        pPtr->Observer = Module1.ConnectCollectionObserver(pCollection, pBlock);
    }

    ~NativeCollectionObserverHandle()
    {
        Dispose(false);
    }

    public ManagedUI.Interop.CollectionObserver* GetNativeCollectionObserver()
    {
        var returnValue = *(ManagedUI.Interop.CollectionObserver**)pPtr;
        GC.KeepAlive(this);
        return returnValue;
    }

    public ManagedUI.Interop.CollectionObserver* op_MemberSelection()
    {
        var returnValue = *(ManagedUI.Interop.CollectionObserver**)pPtr;
        GC.KeepAlive(this);
        return returnValue;
    }

    /// <summary>
    /// Leaves the slot allocated; only OnFinalize frees it, and it calls this first.
    /// </summary>
    public void reset()
    {
        Module1.ResetCollectionObserver(pPtr);
        GC.KeepAlive(this);
    }

    private void OnDispose()
    {
        OnFinalize();
    }

    private void OnFinalize()
    {
        if (pPtr != null)
        {
            reset();
            Module1.FreeMemory(pPtr, 16ul);
            pPtr = null;
        }
    }

    /// <summary>
    /// Both branches end in OnFinalize, so explicit disposal and finalization free the slot the
    /// same way.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing == true)
        {
            OnDispose();
        }
        else
        {
            OnFinalize();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
