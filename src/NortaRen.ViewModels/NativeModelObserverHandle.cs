using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ManagedUI.Interop;

using System.Runtime.CompilerServices;

public sealed unsafe partial class NativeModelObserverHandle : IDisposable
{
  std.NativeModelObserver* pPtr;

  public void reset()
  {
    Module1.ResetObserverPointer(pPtr);
    GC.KeepAlive(this);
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
