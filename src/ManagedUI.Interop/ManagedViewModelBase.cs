/*
 * Wraps a native manager object in a view model that raises PropertyChanged and ErrorsChanged for
 * WPF bindings and owns two native handles. The constructor stores the manager pointer in a
 * NativeModelHandle. It also connects a NativeModelObserverHandle over the same pointer, viewed as
 * a model proxy, with RaisePropertyChanged as its callback. Derived classes register destroyer
 * actions for their properties. Dispose(true) runs those destroyers once, then releases the
 * observer handle and finally the model handle.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using QuameFen.MVVM;

#pragma warning disable 108

namespace ManagedUI.Interop
{
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public unsafe partial class ManagedViewModelBase : IViewModelBase, IDisposable
  {
    public virtual event PropertyChangedEventHandler PropertyChanged;

    protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Copying the delegate to a local means a handler removed between the null test and the call
      // cannot cause a NullReferenceException.
      PropertyChangedEventHandler handler = PropertyChanged;
      if(handler != null)
      {
        handler(sender, e);
      }
    }

    public virtual void RaisePropertyChanged(string propertyName)
    {
      raise_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public virtual event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    protected virtual void raise_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
    {
      EventHandler<DataErrorsChangedEventArgs> handler = ErrorsChanged;
      if(handler != null)
      {
        handler(sender, e);
      }
    }

    public void RaiseErrorsChanged(string propertyName)
    {
      raise_ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
    }

    public static string IsInvalidPropertyName;
    public static string ErrorSeverity;
    public static string WarningSeverity;
    public static string InformationSeverity;

    protected readonly NativeModelHandle m_spNativeModel;

    [Browsable(false)]
    public ICheckToolReachManager* RawNativeModel
    {
      get
      {
        // The pointer is read through the handle on every access, and KeepAlive keeps this object
        // reachable until the read has finished.
        ICheckToolReachManager* result = m_spNativeModel.ReadManagerPointer();
        GC.KeepAlive(this);
        return result;
      }
    }

    protected IObservableModelProxy* m_pModelProxy;
    protected bool m_InPropertyDestroyer;
    readonly NativeModelObserverHandle m_spModelObserver;
    bool m_IsDisposed;
    Action m_PropertyDestroyer;

    protected ManagedViewModelBase(ICheckToolReachManager* pNativeModel)
    {
      m_spNativeModel = new NativeModelHandle(pNativeModel);
      // The same address is reinterpreted as the proxy interface; no separate proxy object is
      // created.
      m_pModelProxy = (IObservableModelProxy*)pNativeModel;
      m_spModelObserver = new NativeModelObserverHandle(m_pModelProxy, RaisePropertyChanged);
      CreateINotifyPropertyChangedProperties_();
    }

    void Dispose_()
    {
      if(!m_IsDisposed)
      {
        // The flag is set before the destroyers are invoked, so a second call skips them.
        m_IsDisposed = true;
        m_PropertyDestroyer?.Invoke();
      }
    }

    void CreateINotifyPropertyChangedProperties_()
    {
    }

    protected void RegisterPropertyDestroyer(Action destroyer)
    {
      // Delegate equality compares target and method, so registering the same method of the same
      // instance twice, even as a fresh delegate, leaves one entry that runs once; entries run in
      // registration order.
      if(m_PropertyDestroyer == null || Array.LastIndexOf(m_PropertyDestroyer.GetInvocationList(), destroyer) == -1)
      {
        m_PropertyDestroyer = (Action)Delegate.Combine(m_PropertyDestroyer, destroyer);
      }
      GC.KeepAlive(this);
    }

    protected void InitializeCollection(ref ToolReferenceCollectionHandle field, IToolReferenceCollection* collection)
    {
      field = new ToolReferenceCollectionHandle((ToolCollection*)collection);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if(disposing)
      {
        try
        {
          Dispose_();
        }
        finally
        {
          // Each release sits in a finally, so a throwing destroyer or observer release still lets
          // the next step run; the observer handle, built over the same pointer, is released
          // before the model handle.
          try
          {
            m_spModelObserver.Dispose();
          }
          finally
          {
            try
            {
              m_spNativeModel.Dispose();
            }
            finally
            {
            }
          }
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }
}
