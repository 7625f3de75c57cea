/*
 * Owns a 16-byte block of native memory that holds a manager pointer. Callers read the pointer
 * through ReadManagerPointer or op_MemberSelection, and Dispose resets it through Module1 and
 * frees the block.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using System.Runtime.CompilerServices;
using ManagedUI.Interop;

public sealed unsafe partial class NativeModelHandle : IDisposable
{
  std.NativeCheckToolReachModel* pPtr;

  public NativeModelHandle(ICheckToolReachManager* pNativeModel)
  {
    pPtr = (std.NativeCheckToolReachModel*)Module1.AllocateMemory(16ul);
    pPtr->Model = pNativeModel;
  }

  public ICheckToolReachManager* ReadManagerPointer()
  {
    // Reads the pointer-sized value at the start of the block directly.
    ICheckToolReachManager* result = *(ICheckToolReachManager**)pPtr;
    GC.KeepAlive(this);
    return result;
  }

  [SpecialName]
  public ICheckToolReachManager* op_MemberSelection()
  {
    return ReadManagerPointer();
  }

  public void reset()
  {
    Module1.ResetManagerPointer(pPtr);
    GC.KeepAlive(this);
  }

  private void OnDispose()
  {
    OnFinalize();
  }

  private void OnFinalize()
  {
    // Setting pPtr to null after the free makes later calls do nothing; the disposing and
    // finalizing paths run the same reset-then-free steps.
    if(pPtr != null)
    {
      reset();
      Module1.FreeMemory(pPtr, 16ul);
      pPtr = null;
    }
  }

  [HandleProcessCorruptedStateExceptions]
  protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if(disposing)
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
