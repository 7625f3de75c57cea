/*
 * Owns a 16-byte native slot holding the observer that Module1.ConnectObserver returns for a model
 * proxy and a callback taking a property name. Dispose and the finalizer both reach OnFinalize,
 * which resets the slot, frees it and nulls pPtr.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

unsafe public sealed partial class NativeObserverHandle : IDisposable
{
    private std.NativeObserver* pPtr;

    public NativeObserverHandle(IObservableModelProxy* pModelProxy, Action<string> callback)
    {
        pPtr = (std.NativeObserver*)Module1.AllocateMemory(16ul);
        pPtr->Observer = Module1.ConnectObserver(pModelProxy, callback);
    }

    ~NativeObserverHandle()
    {
        Dispose(false);
    }

    public void reset()
    {
        Module1.ResetObserver(pPtr);
        GC.KeepAlive(this);
    }

    private void OnDispose()
    {
        OnFinalize();
    }

    /// <summary>
    /// The null check on pPtr makes a repeated call return without touching memory.
    /// </summary>
    private void OnFinalize()
    {
        if (pPtr != null)
        {
            reset();
            Module1.FreeMemory(pPtr, 16ul);
            pPtr = null;
        }
    }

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
