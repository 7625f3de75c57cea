/*
 * Dispose override and property destroyers for DialogViewModel. The constructor registers each
 * destroyer, and the base runs it once during Dispose(true).
 */
using System;
using System.Runtime.ExceptionServices;
using ManagedUI.Interop;

namespace NortaRen.ViewModels
{
public partial class DialogViewModel
{
	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				if (!m_IsDisposed)
				{
					m_IsDisposed = true;
				}
			}
			finally
			{
				// Placed in finally so the base teardown (destroyers, observer, native reference)
				// runs even if the block above throws.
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
				// The base Dispose does nothing when disposing is false.
				base.Dispose(false);
			}
		}
	}

	private void DestroyOKCommandProperty()
	{
		m_InPropertyDestroyer = true;
		// The field is read into a local and set to null before PropertyChanged fires, so
		// listeners reading OKCommand get null. The old command is then disposed, but only if it
		// implements IDisposable.
		var _raw_OKCommand = m_OKCommand;
		m_OKCommand = null;
		RaisePropertyChanged("OKCommand");
		IDisposable delete_scope = _raw_OKCommand as IDisposable;
		if (delete_scope != null)
		{
			delete_scope.Dispose();
		}
		GC.KeepAlive(this);
	}

	private void DestroyApplyCommandProperty()
	{
		m_InPropertyDestroyer = true;
		var _raw_ApplyCommand = m_ApplyCommand;
		m_ApplyCommand = null;
		RaisePropertyChanged("ApplyCommand");
		IDisposable delete_scope = _raw_ApplyCommand as IDisposable;
		if (delete_scope != null)
		{
			delete_scope.Dispose();
		}
		GC.KeepAlive(this);
	}

	private void DestroyCancelCommandProperty()
	{
		m_InPropertyDestroyer = true;
		var _raw_CancelCommand = m_CancelCommand;
		m_CancelCommand = null;
		RaisePropertyChanged("CancelCommand");
		IDisposable delete_scope = _raw_CancelCommand as IDisposable;
		if (delete_scope != null)
		{
			delete_scope.Dispose();
		}
		GC.KeepAlive(this);
	}

	private void DestroyHelpCommandProperty()
	{
		m_InPropertyDestroyer = true;
		var _raw_HelpCommand = m_HelpCommand;
		m_HelpCommand = null;
		RaisePropertyChanged("HelpCommand");
		IDisposable delete_scope = _raw_HelpCommand as IDisposable;
		if (delete_scope != null)
		{
			delete_scope.Dispose();
		}
		GC.KeepAlive(this);
	}
}

} // namespace NortaRen.ViewModels
