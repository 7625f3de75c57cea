/*
 * Base for view models backed by a native tool reference. The constructor stores the model pointer
 * in a handle and treats the same address as an observable proxy. It connects a native observer
 * whose callback is RaisePropertyChanged, so native notifications surface as PropertyChanged
 * events. Derived code registers teardown actions with RegisterPropertyDestroyer. Dispose(true)
 * runs them once, then disposes the observer handle and then the model handle; a finalizer call
 * does nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using QuameFen.MVVM;

namespace ManagedUI.Interop
{
    #region NativeModel
    [TypeConverter(typeof(ExpandableObjectConverter))]
    unsafe public partial class NativeBackedViewModel : IViewModelBase, IDisposable
    {
        public static string IsInvalidPropertyName;
        public static string ErrorSeverity;
        public static string WarningSeverity;
        public static string InformationSeverity;

        /// <summary>
        /// Backing delegate for PropertyChanged; the accessors below replace it while holding a
        /// lock on this instance.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;

        private EventHandler<DataErrorsChangedEventArgs> _ErrorsChanged;

        /// <summary>
        /// Reports about the property being change to all property subscribers.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_PropertyChanged, value);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _PropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(_PropertyChanged, value);
                GC.KeepAlive(this);
            }
        }

        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local keeps a concurrent remove from nulling it between
            // the check and the call.
            PropertyChangedEventHandler eventHandler = this._PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        public virtual void RaisePropertyChanged(string propertyName)
        {
            this.raise_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Reports about the errors appearing for the property.
        /// </summary>
        public virtual event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _ErrorsChanged = (EventHandler<DataErrorsChangedEventArgs>)Delegate.Combine(_ErrorsChanged, value);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._ErrorsChanged = (EventHandler<DataErrorsChangedEventArgs>)Delegate.Remove(this._ErrorsChanged, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same local-copy pattern as raise_PropertyChanged.
        /// </summary>
        protected virtual void raise_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            EventHandler<DataErrorsChangedEventArgs> eventHandler = this._ErrorsChanged;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }
        /// <summary>
        /// Reads the pointer through m_spNativeModel on every access; the attribute hides it from
        /// property grids.
        /// </summary>
        [Browsable(false)]
        public IToolReference* RawNativeModel
        {
            get
            {
                var result = m_spNativeModel.GetNativeToolReference();
                GC.KeepAlive(this);
                return result;
            }
        }

        protected readonly NativeToolReferenceHandle m_spNativeModel;
        /// <summary>
        /// Holds the same address as the native model, reinterpreted as IObservableModelProxy* by
        /// the constructor.
        /// </summary>
        protected IObservableModelProxy* m_pModelProxy = null;
        /// <summary>
        /// Set to true at the start of each property destroy method.
        /// </summary>
        protected bool m_InPropertyDestroyer = false;

        private readonly NativeObserverHandle m_spModelObserver;
        private bool m_IsDisposed = false;
        #region Construction and Destruction

        protected NativeBackedViewModel(IToolReference* pNativeModel)
        {
            m_spNativeModel = new NativeToolReferenceHandle(pNativeModel);
            m_pModelProxy = (IObservableModelProxy*)pNativeModel;
            // With RaisePropertyChanged as the callback, each name the native observer reports
            // becomes a PropertyChanged event with this object as sender.
            m_spModelObserver = new NativeObserverHandle(m_pModelProxy, RaisePropertyChanged);
        }

        ~NativeBackedViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the disposing path does work: destroyers run, then the observer is disconnected
        /// before the model handle is released, each later step inside a finally so it runs even if
        /// an earlier one throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing == true)
            {
                try
                {
                    EarlyDestroy();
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

        #endregion

        #region framework methods

        /// <summary>
        /// m_IsDisposed limits the destroyer chain to one run, even across repeated Dispose calls.
        /// </summary>
        private void EarlyDestroy()
        {
            if (m_IsDisposed == false)
            {
                m_PropertyDestroyer?.Invoke();
                LateDestroy();
                m_IsDisposed = true;
            }
        }

        private void LateDestroy()
        {
        }

        public void RaiseErrorsChanged(string propertyName)
        {
            raise_ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties

        private Action m_PropertyDestroyer = default(Action);

        /// <summary>
        /// Adds the action unless an equal delegate is already in the chain, so registering the
        /// same method twice on the same instance runs it once. Actions run in registration order
        /// when EarlyDestroy invokes the chain.
        /// </summary>
        protected void RegisterPropertyDestroyer(Action destroyer)
        {
            if ((m_PropertyDestroyer == null) || (Array.LastIndexOf(m_PropertyDestroyer.GetInvocationList(), destroyer) == -1))
            {
                m_PropertyDestroyer = (Action)Delegate.Combine(m_PropertyDestroyer, destroyer);
            }
            GC.KeepAlive(this);
        }
        #endregion
    }
    #endregion
}
