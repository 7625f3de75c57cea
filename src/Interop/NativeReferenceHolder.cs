/*
 * Owns a native object built inside a 16-byte allocation from a native block. GetNativeBlock reads
 * the block pointer at the start of that object. Teardown resets the object, frees the 16 bytes
 * and nulls pPtr once.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

unsafe public sealed partial class NativeReferenceHolder : IDisposable
{
    private std.NativeObject* pPtr;

    public NativeReferenceHolder(std.NativeBlock64* block)
    {
        std.NativeObject* memory = (std.NativeObject*)Module1.AllocateMemory(16ul);
        std.NativeObject* created;
        bool constructed = false;
        // If ConstructNativeObject throws, constructed stays false and the finally frees the
        // allocation before the exception propagates. A null allocation skips construction and
        // leaves pPtr null, so later teardown does nothing.
        try
        {
            created = memory != null ? Module1.ConstructNativeObject(memory, block) : null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                Module1.FreeMemory((void*)memory, 16ul);
            }
        }
        pPtr = created;
    }

    ~NativeReferenceHolder()
    {
        Dispose(false);
    }

    public std.NativeBlock64* GetNativeBlock()
    {
        // Returns the first pointer-sized field of the native object as the block pointer.
        var returnValue = *(std.NativeBlock64**)pPtr;
        GC.KeepAlive(this);
        return returnValue;
    }

    public void reset()
    {
        Module1.ResetNativeObject(pPtr);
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
