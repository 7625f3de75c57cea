using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

unsafe public sealed partial class NativeObserverHandle : IDisposable
{
    private std.NativeModelHandle* pPtr;

    ~NativeObserverHandle()
    {
        Dispose(false);
    }

    public void reset()
    {
        Module1.ResetModelHandle(pPtr);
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
