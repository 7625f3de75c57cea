/*
 * Applies the same view-model base pattern to a native holder reference. The pointer is kept in a
 * NativeHolderReference and reinterpreted as IObservableModelProxy for a NativeHolderObserver that
 * calls RaisePropertyChanged. Dispose(true) tears down the registered destroyers, the observer and
 * the reference, in that order. Event subscription is synchronized per instance, and raising an
 * event reads a snapshot of the delegate.
 */
using QuameFen.MVVM;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace ManagedUI.Interop
{

[TypeConverter(typeof(ExpandableObjectConverter))]
public unsafe partial class HolderReferenceModelBase
	: IViewModelBase, IDisposable
{
	public static string IsInvalidPropertyName;
	public static string ErrorSeverity;
	public static string WarningSeverity;
	public static string InformationSeverity;

	public virtual event PropertyChangedEventHandler PropertyChanged
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(m_PropertyChanged, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_PropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(m_PropertyChanged, value);
			GC.KeepAlive(this);
		}
	}

	private PropertyChangedEventHandler m_PropertyChanged;

	[SpecialName]
	protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		PropertyChangedEventHandler handler = m_PropertyChanged;
		if (handler != null)
		{
			handler(sender, e);
		}
	}

	public virtual void RaisePropertyChanged(string propertyName)
	{
		raise_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	}

	public virtual event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_ErrorsChanged = (EventHandler<DataErrorsChangedEventArgs>)Delegate.Combine(m_ErrorsChanged, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_ErrorsChanged = (EventHandler<DataErrorsChangedEventArgs>)Delegate.Remove(m_ErrorsChanged, value);
			GC.KeepAlive(this);
		}
	}

	private EventHandler<DataErrorsChangedEventArgs> m_ErrorsChanged;

	[SpecialName]
	protected virtual void raise_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
	{
		EventHandler<DataErrorsChangedEventArgs> handler = m_ErrorsChanged;
		if (handler != null)
		{
			handler(sender, e);
		}
	}

	public void RaiseErrorsChanged(string propertyName)
	{
		raise_ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
	}

	[Browsable(false)]
	public IHolderReference* RawNativeModel
	{
		get
		{
			// Returns the pointer held by m_spNativeModel; GC.KeepAlive keeps this wrapper, and
			// with it the field, reachable until the read finishes.
			IHolderReference* result = m_spNativeModel.GetHolderReference();
			GC.KeepAlive(this);
			return result;
		}
	}

	protected readonly NativeHolderReference m_spNativeModel;
	protected IObservableModelProxy* m_pModelProxy;
	/// <summary>
	/// Derived destroyers set this to true and none of the shown code clears it, so once any
	/// destroyer has run it stays true.
	/// </summary>
	protected bool m_InPropertyDestroyer;
	private readonly NativeHolderObserver m_spModelObserver;

	protected HolderReferenceModelBase(IHolderReference* pNativeModel)
	{
		m_spNativeModel = new NativeHolderReference(pNativeModel);
		m_pModelProxy = (IObservableModelProxy*)pNativeModel;
		// Passing RaisePropertyChanged as the callback routes each native notification straight to
		// PropertyChanged subscribers. This class does no marshaling to another thread.
		m_spModelObserver = new NativeHolderObserver(m_pModelProxy, RaisePropertyChanged);
	}

	protected void RegisterPropertyDestroyer(Action destroyer)
	{
		// Example: a second call with DestroyNameProperty on the same instance finds it in the
		// invocation list (index not -1), and the call is ignored.
		if (m_PropertyDestroyer == null || Array.LastIndexOf(m_PropertyDestroyer.GetInvocationList(), destroyer) == -1)
		{
			m_PropertyDestroyer = (Action)Delegate.Combine(m_PropertyDestroyer, destroyer);
		}
		GC.KeepAlive(this);
	}

	private bool m_IsDisposed;
	private Action m_PropertyDestroyer;

	private void DisposeManaged()
	{
		// m_IsDisposed makes DisposeManaged run its body only once; later calls leave the
		// destroyers untouched.
		if (!m_IsDisposed)
		{
			m_IsDisposed = true;
			m_PropertyDestroyer?.Invoke();
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		// The observer, which is connected to the same native pointer, is disposed before the
		// native reference. The finally blocks keep later steps running if an earlier one throws.
		if (disposing)
		{
			try
			{
				DisposeManaged();
			}
			finally
			{
				try
				{
					m_spModelObserver.Dispose();
				}
				finally
				{
					m_spNativeModel.Dispose();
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

} // namespace ManagedUI.Interop
