/*
 * Holds a native tool-model pointer in a 16-byte allocation. op_MemberSelection and
 * GetNativeToolReference return the same stored pointer. OnFinalize resets the slot through
 * Module1.ResetToolModel, frees it and nulls pPtr. Both Dispose and the finalizer go through it,
 * so only the first call does work.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

#region NativeModel

unsafe public sealed partial class NativeToolReferenceHandle : IDisposable
{
    private std.NativeToolModel* pPtr;

    public NativeToolReferenceHandle(IToolReference* pNativeModel)
    {
        pPtr = (std.NativeToolModel*)Module1.AllocateMemory(16ul);
        // Only the pointer is stored; the model itself comes from the caller.
        pPtr->Model = pNativeModel;
    }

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

    private void OnDispose()
    {
        OnFinalize();
    }

    /// <summary>
    /// A null pPtr marks a handle already torn down.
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

#endregion
