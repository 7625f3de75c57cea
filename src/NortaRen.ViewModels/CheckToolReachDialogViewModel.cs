/*
 * Dialog view model exposing OK, Apply, Cancel and Help commands, each of which calls the matching
 * method on the native manager. The commands are created in the constructor after the base
 * constructor has set up the native handles. Each command has a destroyer registered with the
 * base, so disposing nulls it, notifies bindings and disposes it where possible. Dispose(true)
 * marks this object disposed and then always hands over to the base cleanup.
 */
#pragma warning disable 108

using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

using ManagedUI.Interop;

namespace NortaRen.ViewModels
{
  public class CheckToolReachDialogViewModel : ManagedViewModelBase, IDisposable
  {
    bool m_IsDisposed;

    public unsafe CheckToolReachDialogViewModel(ICheckToolReachManager* pNativeModel)
      : base(pNativeModel)
    {
      CreateINotifyPropertyChangedProperties_();
    }

    ICommand m_OKCommand;
    [DisplayName("OKCommand")]
    public ICommand OKCommand
    {
      get
      {
        return m_OKCommand;
      }
    }

    void DestroyOKCommandProperty()
    {
      m_InPropertyDestroyer = true;
      ICommand value = m_OKCommand;
      // Clearing the field before raising PropertyChanged means a binding that re-reads OKCommand
      // gets null rather than a command about to be disposed; the other three destroyers follow
      // the same steps.
      m_OKCommand = null;
      RaisePropertyChanged("OKCommand");
      // The old command is disposed only when its type implements IDisposable; otherwise it is
      // just dropped.
      IDisposable disposable = value as IDisposable;
      if(disposable != null)
      {
        disposable.Dispose();
      }
      GC.KeepAlive(this);
    }

    ICommand m_ApplyCommand;
    [DisplayName("ApplyCommand")]
    public ICommand ApplyCommand
    {
      get
      {
        return m_ApplyCommand;
      }
    }

    void DestroyApplyCommandProperty()
    {
      m_InPropertyDestroyer = true;
      ICommand value = m_ApplyCommand;
      m_ApplyCommand = null;
      RaisePropertyChanged("ApplyCommand");
      IDisposable disposable = value as IDisposable;
      if(disposable != null)
      {
        disposable.Dispose();
      }
      GC.KeepAlive(this);
    }

    ICommand m_CancelCommand;
    [DisplayName("CancelCommand")]
    public ICommand CancelCommand
    {
      get
      {
        return m_CancelCommand;
      }
    }

    void DestroyCancelCommandProperty()
    {
      m_InPropertyDestroyer = true;
      ICommand value = m_CancelCommand;
      m_CancelCommand = null;
      RaisePropertyChanged("CancelCommand");
      IDisposable disposable = value as IDisposable;
      if(disposable != null)
      {
        disposable.Dispose();
      }
      GC.KeepAlive(this);
    }

    ICommand m_HelpCommand;
    [DisplayName("HelpCommand")]
    public ICommand HelpCommand
    {
      get
      {
        return m_HelpCommand;
      }
    }

    void DestroyHelpCommandProperty()
    {
      m_InPropertyDestroyer = true;
      ICommand value = m_HelpCommand;
      m_HelpCommand = null;
      RaisePropertyChanged("HelpCommand");
      IDisposable disposable = value as IDisposable;
      if(disposable != null)
      {
        disposable.Dispose();
      }
      GC.KeepAlive(this);
    }

    void Dispose_()
    {
      if(!m_IsDisposed)
      {
        m_IsDisposed = true;
      }
    }

    unsafe void CreateINotifyPropertyChangedProperties_()
    {
      // Each lambda reads RawNativeModel when the command executes, not when it is created.
      // Registration order OK, Apply, Cancel, Help is also the order in which the destroyers run
      // at dispose.
      m_OKCommand = new RelayCommand(() => RawNativeModel->OK());
      RegisterPropertyDestroyer(DestroyOKCommandProperty);
      m_ApplyCommand = new RelayCommand(() => RawNativeModel->Apply());
      RegisterPropertyDestroyer(DestroyApplyCommandProperty);
      m_CancelCommand = new RelayCommand(() => RawNativeModel->Cancel());
      RegisterPropertyDestroyer(DestroyCancelCommandProperty);
      m_HelpCommand = new RelayCommand(() => RawNativeModel->Help());
      RegisterPropertyDestroyer(DestroyHelpCommandProperty);
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if(disposing)
      {
        try
        {
          if(!m_IsDisposed)
          {
            m_IsDisposed = true;
          }
        }
        finally
        {
          // This sits in a finally, so the destroyers and native handle release run even if the
          // local step throws; the base's public Dispose reaches this override through the virtual
          // call.
          base.Dispose(true);
        }
      }
      else
      {
        try
        {
        }
        finally
        {
          // With disposing false only the base is called, and the base does no cleanup of its own
          // in that case.
          base.Dispose(false);
        }
      }
    }
  }
}
