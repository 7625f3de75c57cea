using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

unsafe public sealed partial class NativeCollectionObserverHandle : IDisposable
{
    private std.NativeCollectionObserver* pPtr;

    ~NativeCollectionObserverHandle()
    {
        Dispose(false);
    }

    public ManagedUI.Interop.ButtonBlock* GetNativeCollection()
    {
        var returnValue = *(ManagedUI.Interop.ButtonBlock**)pPtr;
        GC.KeepAlive(this);
        return returnValue;
    }

    public ManagedUI.Interop.ButtonBlock* op_MemberSelection()
    {
        var returnValue = *(ManagedUI.Interop.ButtonBlock**)pPtr;
        GC.KeepAlive(this);
        return returnValue;
    }

    public void reset()
    {
        Module1.ResetCollectionObserver(pPtr);
        GC.KeepAlive(this);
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
