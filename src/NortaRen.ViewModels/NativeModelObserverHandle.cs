/*
 * Owns a 16-byte native block holding the observer that Module1.ConnectObserver returns for a
 * model proxy and a managed callback; disposing resets that observer and frees the block.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ManagedUI.Interop;

using System.Runtime.CompilerServices;

public sealed unsafe partial class NativeModelObserverHandle : IDisposable
{
  std.NativeModelObserver* pPtr;

  public NativeModelObserverHandle(IObservableModelProxy* pModelProxy, Action<string> callback)
  {
    pPtr = (std.NativeModelObserver*)Module1.AllocateMemory(16ul);
    pPtr->Observer = Module1.ConnectObserver(pModelProxy, callback);
  }

  public void reset()
  {
    Module1.ResetObserverPointer(pPtr);
    GC.KeepAlive(this);
  }

  private void OnDispose()
  {
    OnFinalize();
  }

  private void OnFinalize()
  {
    // The null check and the clearing of pPtr make repeated calls do nothing, and the disposing
    // and finalizing paths take the same route.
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
