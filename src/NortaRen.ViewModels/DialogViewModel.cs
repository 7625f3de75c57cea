/*
 * Dialog view model that exposes OK, Apply, Cancel and Help as ICommand properties. Each one is a
 * RelayCommand that calls the matching method on the native check-holder manager. Every command
 * field is paired with a destroyer registered in the constructor, which the base runs once on
 * Dispose to null the field and notify bindings.
 */
using ManagedUI.Interop;
using System;
using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NortaRen;

namespace NortaRen.ViewModels
{
    public partial class DialogViewModel : CheckHolderViewModelBase, IDisposable
    {
        #region Constructors and Destructor

        public unsafe DialogViewModel(ICheckHolderManager* pNativeModel)
            : base(pNativeModel)
        {
            // The lambda reads RawNativeModel each time it executes, so the call goes through the
            // pointer the base currently holds rather than one captured at construction.
            m_OKCommand = new RelayCommand(() => RawNativeModel->OK());
            RegisterPropertyDestroyer(DestroyOKCommandProperty);
            m_ApplyCommand = new RelayCommand(() => RawNativeModel->Apply());
            RegisterPropertyDestroyer(DestroyApplyCommandProperty);
            m_CancelCommand = new RelayCommand(() => RawNativeModel->Cancel());
            RegisterPropertyDestroyer(DestroyCancelCommandProperty);
            m_HelpCommand = new RelayCommand(() => RawNativeModel->Help());
            RegisterPropertyDestroyer(DestroyHelpCommandProperty);
        }

        #endregion

        #region Events
        #endregion

        #region Accessors

        [DisplayName("OKCommand")]
        public ICommand OKCommand
        {
            get
            {
                return m_OKCommand;
            }
        }

        [DisplayName("ApplyCommand")]
        public ICommand ApplyCommand
        {
            get
            {
                return m_ApplyCommand;
            }
        }

        [DisplayName("CancelCommand")]
        public ICommand CancelCommand
        {
            get
            {
                return m_CancelCommand;
            }
        }

        [DisplayName("HelpCommand")]
        public ICommand HelpCommand
        {
            get
            {
                return m_HelpCommand;
            }
        }

        #endregion

        #region Methods
        #endregion

        #region Indexers
        #endregion

        #region Finalizers
        #endregion

        #region Variables

        /// <summary>
        /// This flag is separate from the base class's private flag of the same name; only the
        /// generated Dispose override sets it.
        /// </summary>
        private bool m_IsDisposed;
        private ICommand m_OKCommand;
        private ICommand m_ApplyCommand;
        private ICommand m_CancelCommand;
        private ICommand m_HelpCommand;

        #endregion
    }
}
