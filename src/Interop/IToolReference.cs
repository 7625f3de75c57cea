using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

#region NativeModel

unsafe public sealed partial class NativeToolReferenceHandle : IDisposable
{
    private std.NativeToolModel* pPtr;

    ~NativeToolReferenceHandle()
    {
        Dispose(false);
    }

    public IToolReference* op_MemberSelection()
    {
        var returnValue = *(IToolReference**)pPtr;
        GC.KeepAlive(this);
        return returnValue;
    }

    public IToolReference* GetNativeToolReference()
    {
        var returnValue = *(IToolReference**)pPtr;
        GC.KeepAlive(this);
        return returnValue;
    }

    public void reset()
    {
        Module1.ResetToolModel(pPtr);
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

#endregion
