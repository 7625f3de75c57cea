using ManagedUI.Interop;
using NortaRen;
using System.Windows;

namespace NortaRen.ViewModels
{
    public partial class HolderReferenceViewModel : HolderReferenceModelBase
    {
        #region Constructors and Destructor
        #endregion

        #region Events
        #endregion

        #region Accessors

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
