/*
 * View model for a native holder reference that exposes the holder's Name as an
 * EditableStringViewModel.
 */
using ManagedUI.Interop;
using NortaRen;
using System.Windows;

namespace NortaRen.ViewModels
{
    public partial class HolderReferenceViewModel : HolderReferenceModelBase
    {
        #region Constructors and Destructor

        /// <summary>
        /// The proxy pointer is reinterpreted as IHolderReference, so it must address an object
        /// usable as both.
        /// </summary>
        public unsafe HolderReferenceViewModel(IObservableModelProxy* pProxy)
            : base((IHolderReference*)pProxy)
        {
            // Passes the address of the native Name field, so the editor works on the native
            // storage; DestroyNameProperty later disposes it.
            m_Name = new EditableStringViewModel(pProxy, "Name", &RawNativeModel->Name);
            RegisterPropertyDestroyer(DestroyNameProperty);
        }

        #endregion

        #region Events
        #endregion

        #region Accessors

        public EditableStringViewModel Name
        {
            get { return m_Name; }
        }

        #endregion

        #region Methods
        #endregion

        #region Indexers
        #endregion

        #region Finalizers
        #endregion

        #region Variables

        private bool m_IsDisposed;
        private EditableStringViewModel m_Name;

        #endregion
    }
}
