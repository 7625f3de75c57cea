using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using ManagedUI.Interop;
using NortaRen.ViewModels;

namespace NortaRen.ViewModels
{
    public partial class CheckHolderManagerViewModel : DialogViewModel
    {
        #region Member Variables

        private bool m_IsDisposed = false;

        private ICommand m_SelectHolderLibraryCommand;

        private ICommand m_AddHolderCommand;

        private ICommand m_PerformTestCommand;

        private ICommand m_ResetTestSetupCommand;

        private ICommand m_SelectSafeMotionColorCommand;

        private ICommand m_SelectUnsafeMotionColorCommand;

        private ICommand m_EnumOperationActionCommand;

        private ICommand m_EnumToolActionCommand;

        private ICommand m_EnumHolderFromCommand;

        private EditableDoubleViewModel m_OperationToolProjection;

        private EditableStringViewModel m_HolderLibraryName;

        private EditableBoolViewModel m_ShowSafeMotion;

        private EditableBoolViewModel m_ShowUnsafeMotion;

        private EditableDoubleViewModel m_Resolution;

        private EditableDoubleViewModel m_Tolerance;

        private EditableDoubleViewModel m_HolderClearance;

        private EditableDoubleViewModel m_ShankClearance;

        private EditableStringViewModel m_OperationName;

        private EditableDoubleViewModel m_SourceToolProjection;

        private EditableStringViewModel m_ResultMessage;

        private EditableDoubleViewModel m_ResultToolProjection;

        private HolderReferenceCollection m_LibraryHolders; 

        private EditableColorViewModel m_SafeMotionColor;

        private EditableColorViewModel m_UnsafeMotionColor;
        #endregion

        #region Construction and Destruction

        private void EarlyDestroy()
        {
            if (m_IsDisposed == false)
            {
                LateDestroy();
                m_IsDisposed = true;
            }
        }

        private void LateDestroy()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                try
                {
                    EarlyDestroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    LateDestroy();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion

        #region Properties

        [DisplayName("SelectHolderLibraryCommand")]
        public ICommand SelectHolderLibraryCommand
        {
            get { return m_SelectHolderLibraryCommand; }
        }

        private void DestroySelectHolderLibraryCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_SelectHolderLibraryCommand;
            m_SelectHolderLibraryCommand = null;
            RaisePropertyChanged("SelectHolderLibraryCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        [DisplayName("AddHolderCommand")]
        public ICommand AddHolderCommand
        {
            get { return m_AddHolderCommand; }
        }

        private void DestroyAddHolderCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_AddHolderCommand;
            m_AddHolderCommand = null;
            RaisePropertyChanged("AddHolderCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        [DisplayName("PerformTestCommand")]
        public ICommand PerformTestCommand
        {
            get { return m_PerformTestCommand; }
        }

        private void DestroyPerformTestCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_PerformTestCommand;
            m_PerformTestCommand = null;
            RaisePropertyChanged("PerformTestCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        [DisplayName("ResetTestSetupCommand")]
        public ICommand ResetTestSetupCommand
        {
            get { return m_ResetTestSetupCommand; }
        }

        private void DestroyResetTestSetupCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_ResetTestSetupCommand;
            m_ResetTestSetupCommand = null;
            RaisePropertyChanged("ResetTestSetupCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        [DisplayName("SelectSafeMotionColorCommand")]
        public ICommand SelectSafeMotionColorCommand
        {
            get { return m_SelectSafeMotionColorCommand; }
        }

        private void DestroySelectSafeMotionColorCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_SelectSafeMotionColorCommand;
            m_SelectSafeMotionColorCommand = null;
            RaisePropertyChanged("SelectSafeMotionColorCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        [DisplayName("SelectUnsafeMotionColorCommand")]
        public ICommand SelectUnsafeMotionColorCommand
        {
            get { return m_SelectUnsafeMotionColorCommand; }
        }

        private void DestroySelectUnsafeMotionColorCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_SelectUnsafeMotionColorCommand;
            m_SelectUnsafeMotionColorCommand = null;
            RaisePropertyChanged("SelectUnsafeMotionColorCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        [DisplayName("EnumOperationActionCommand")]
        public ICommand EnumOperationActionCommand
        {
            get { return m_EnumOperationActionCommand; }
        }

        private void DestroyEnumOperationActionCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_EnumOperationActionCommand;
            m_EnumOperationActionCommand = null;
            RaisePropertyChanged("EnumOperationActionCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        [DisplayName("EnumToolActionCommand")]
        public ICommand EnumToolActionCommand
        {
            get { return m_EnumToolActionCommand; }
        }

        private void DestroyEnumToolActionCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_EnumToolActionCommand;
            m_EnumToolActionCommand = null;
            RaisePropertyChanged("EnumToolActionCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        [DisplayName("EnumHolderFromCommand")]
        public ICommand EnumHolderFromCommand
        {
            get { return m_EnumHolderFromCommand; }
        }

        private void DestroyEnumHolderFromCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_EnumHolderFromCommand;
            m_EnumHolderFromCommand = null;
            RaisePropertyChanged("EnumHolderFromCommand");
            if (oldValue as IDisposable != null)
            {
                var disposable = oldValue as IDisposable;
                disposable.Dispose();
            }
            GC.KeepAlive(this);
        }

        private void DestroyOperationToolProjectionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_OperationToolProjection;
            m_OperationToolProjection = null;
            RaisePropertyChanged("OperationToolProjection");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyHolderLibraryNameProperty()
        {
            m_InPropertyDestroyer = true;
            EditableStringViewModel oldValue = m_HolderLibraryName;
            m_HolderLibraryName = null;
            RaisePropertyChanged("HolderLibraryName");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyShowSafeMotionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableBoolViewModel oldValue = m_ShowSafeMotion;
            m_ShowSafeMotion = null;
            RaisePropertyChanged("ShowSafeMotion");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyShowUnsafeMotionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableBoolViewModel oldValue = m_ShowUnsafeMotion;
            m_ShowUnsafeMotion = null;
            RaisePropertyChanged("ShowUnsafeMotion");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyResolutionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_Resolution;
            m_Resolution = null;
            RaisePropertyChanged("Resolution");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyToleranceProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_Tolerance;
            m_Tolerance = null;
            RaisePropertyChanged("Tolerance");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyHolderClearanceProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_HolderClearance;
            m_HolderClearance = null;
            RaisePropertyChanged("HolderClearance");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyShankClearanceProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_ShankClearance;
            m_ShankClearance = null;
            RaisePropertyChanged("ShankClearance");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyOperationNameProperty()
        {
            m_InPropertyDestroyer = true;
            EditableStringViewModel oldValue = m_OperationName;
            m_OperationName = null;
            RaisePropertyChanged("OperationName");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroySourceToolProjectionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_SourceToolProjection;
            m_SourceToolProjection = null;
            RaisePropertyChanged("SourceToolProjection");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyResultMessageProperty()
        {
            m_InPropertyDestroyer = true;
            EditableStringViewModel oldValue = m_ResultMessage;
            m_ResultMessage = null;
            RaisePropertyChanged("ResultMessage");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyResultToolProjectionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_ResultToolProjection;
            m_ResultToolProjection = null;
            RaisePropertyChanged("ResultToolProjection");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        public HolderReferenceCollection LibraryHolders
        {
            get { return m_LibraryHolders; }
        }

        private void DestroyLibraryHoldersProperty()
        {
            m_InPropertyDestroyer = true;
            var oldValue = m_LibraryHolders;
            m_LibraryHolders = null;
            RaisePropertyChanged("LibraryHolders");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroySafeMotionColorProperty()
        {
            m_InPropertyDestroyer = true;
            EditableColorViewModel oldValue = m_SafeMotionColor;
            m_SafeMotionColor = null;
            RaisePropertyChanged("SafeMotionColor");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        private void DestroyUnsafeMotionColorProperty()
        {
            m_InPropertyDestroyer = true;
            EditableColorViewModel oldValue = m_UnsafeMotionColor;
            m_UnsafeMotionColor = null;
            RaisePropertyChanged("UnsafeMotionColor");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }
        #endregion

        #region callbacks

        public enum OperationSource
        {
            /// <summary>
            /// Represents the string "CreateNew".
            /// </summary>
            CreateNew,
            /// <summary>
            /// Represents the string "ModifyExisting".
            /// </summary>
            ModifyExisting,
        }

        public enum ToolSource
        {
            /// <summary>
            /// Represents the string "CreateNew".
            /// </summary>
            CreateNew,
            /// <summary>
            /// Represents the string "ModifyExisting".
            /// </summary>
            ModifyExisting,
        }

        public enum HolderSource
        {
            /// <summary>
            /// Represents the string "Operation".
            /// </summary>
            Operation,
            /// <summary>
            /// Represents the string "Library".
            /// </summary>
            Library,
        }

        public string SourceToolProjectionText
        {
            get
            {
                var returnValue = ((DoubleValueAccessor)SourceToolProjection).Value.ToString(CreateDoubleStringFormat(SourceToolProjection.DecimalPrecision), CultureInfo.InvariantCulture);
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        public string ResultToolProjectionText
        {
            get
            {
                var returnValue = ((DoubleValueAccessor)ResultToolProjection).Value.ToString(CreateDoubleStringFormat(ResultToolProjection.DecimalPrecision), CultureInfo.InvariantCulture);
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        private void OnEnumOperationActionCommand(string value)
        {
            OperationAction = (OperationSource)Enum.Parse(typeof(OperationSource), value);
            GC.KeepAlive(this);
        }

        private void OnEnumToolActionCommand(string value)
        {
            ToolAction = (ToolSource)Enum.Parse(typeof(ToolSource), value);
            GC.KeepAlive(this);
        }

        private void OnEnumHolderFromCommand(string value)
        {
            HolderFrom = (HolderSource)Enum.Parse(typeof(HolderSource), value);
            GC.KeepAlive(this);
        }

        private void OnSourceToolProjectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, "Value"))
                RaisePropertyChanged("SourceToolProjectionText");
        }

        private void OnResultToolProjectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, "Value"))
                RaisePropertyChanged("ResultToolProjectionText");
        }

        public string CreateDoubleStringFormat(int precision)
        {
            int roundingDigits = precision > 0 ? precision - 1 : 0;
            var hashTags = new string('#', roundingDigits);
            var format = string.Format("0.0{0}", hashTags);
            GC.KeepAlive(this);
            return format;
        }

        #endregion


    }
}
