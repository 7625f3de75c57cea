/*
 * Exposes a native check-holder manager to the UI. The constructor wraps each native field in an
 * editable view model bound by property name and field address, and registers a matching destroy
 * method for each through RegisterPropertyDestroyer. Parameterless commands call straight into the
 * native model. String commands parse an enum member name, write its int to the native model and
 * announce the change. Two text properties format tool projections with a precision-based pattern
 * and are re-raised when their source values change.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using ManagedUI.Interop;
using NortaRen.ViewModels;

namespace NortaRen.ViewModels
{
    public partial class CheckHolderManagerViewModel : DialogViewModel
    {
        #region Member Variables

        /// <summary>
        /// Guards EarlyDestroy so LateDestroy runs at most once on the disposing path.
        /// </summary>
        private bool m_IsDisposed = false;

        /// <summary>
        /// Each command field is set in the constructor and cleared only by its destroy method.
        /// </summary>
        private ICommand m_SelectHolderLibraryCommand;

        private ICommand m_AddHolderCommand;

        private ICommand m_PerformTestCommand;

        private ICommand m_ResetTestSetupCommand;

        private ICommand m_SelectSafeMotionColorCommand;

        private ICommand m_SelectUnsafeMotionColorCommand;

        private ICommand m_EnumOperationActionCommand;

        private ICommand m_EnumToolActionCommand;

        private ICommand m_EnumHolderFromCommand;

        /// <summary>
        /// Editable wrappers over native fields; each is assigned once in the constructor.
        /// </summary>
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

        /// <summary>
        /// Filled by InitializeCollectionField in the constructor and released by
        /// DestroyLibraryHoldersProperty.
        /// </summary>
        private HolderReferenceCollection m_LibraryHolders; 

        private EditableColorViewModel m_SafeMotionColor;

        private EditableColorViewModel m_UnsafeMotionColor;
        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Each editable view model gets the proxy, the name used for its notifications and the
        /// address of its native field. Every field is built before its destroyer is registered,
        /// and the destroyers are registered in the same order as the fields are built.
        /// </summary>
        public unsafe CheckHolderManagerViewModel(ICheckHolderManager* pNativeModel)
            : base(pNativeModel)
        {
            m_OperationToolProjection = new EditableDoubleViewModel(m_pModelProxy, "OperationToolProjection", &pNativeModel->OperationToolProjection);
            RegisterPropertyDestroyer(DestroyOperationToolProjectionProperty);
            m_HolderLibraryName = new EditableStringViewModel(m_pModelProxy, "HolderLibraryName", &pNativeModel->HolderLibraryName);
            RegisterPropertyDestroyer(DestroyHolderLibraryNameProperty);
            m_ShowSafeMotion = new EditableBoolViewModel(m_pModelProxy, "ShowSafeMotion", &pNativeModel->ShowSafeMotion);
            RegisterPropertyDestroyer(DestroyShowSafeMotionProperty);
            m_ShowUnsafeMotion = new EditableBoolViewModel(m_pModelProxy, "ShowUnsafeMotion", &pNativeModel->ShowUnsafeMotion);
            RegisterPropertyDestroyer(DestroyShowUnsafeMotionProperty);
            m_Resolution = new EditableDoubleViewModel(m_pModelProxy, "Resolution", &pNativeModel->Resolution);
            RegisterPropertyDestroyer(DestroyResolutionProperty);
            m_Tolerance = new EditableDoubleViewModel(m_pModelProxy, "Tolerance", &pNativeModel->Tolerance);
            RegisterPropertyDestroyer(DestroyToleranceProperty);
            m_HolderClearance = new EditableDoubleViewModel(m_pModelProxy, "HolderClearance", &pNativeModel->HolderClearance);
            RegisterPropertyDestroyer(DestroyHolderClearanceProperty);
            m_ShankClearance = new EditableDoubleViewModel(m_pModelProxy, "ShankClearance", &pNativeModel->ShankClearance);
            RegisterPropertyDestroyer(DestroyShankClearanceProperty);
            m_OperationName = new EditableStringViewModel(m_pModelProxy, "OperationName", &pNativeModel->OperationName);
            RegisterPropertyDestroyer(DestroyOperationNameProperty);
            m_SourceToolProjection = new EditableDoubleViewModel(m_pModelProxy, "SourceToolProjection", &pNativeModel->SourceToolProjection);
            RegisterPropertyDestroyer(DestroySourceToolProjectionProperty);
            m_ResultMessage = new EditableStringViewModel(m_pModelProxy, "ResultMessage", &pNativeModel->ResultMessage);
            RegisterPropertyDestroyer(DestroyResultMessageProperty);
            m_ResultToolProjection = new EditableDoubleViewModel(m_pModelProxy, "ResultToolProjection", &pNativeModel->ResultToolProjection);
            RegisterPropertyDestroyer(DestroyResultToolProjectionProperty);
            m_SafeMotionColor = new EditableColorViewModel(m_pModelProxy, "SafeMotionColor", &pNativeModel->SafeMotionColor);
            RegisterPropertyDestroyer(DestroySafeMotionColorProperty);
            m_UnsafeMotionColor = new EditableColorViewModel(m_pModelProxy, "UnsafeMotionColor", &pNativeModel->UnsafeMotionColor);
            RegisterPropertyDestroyer(DestroyUnsafeMotionColorProperty);
            // These handlers turn a change of the inner Value into change notices for the matching
            // formatted text properties.
            m_SourceToolProjection.PropertyChanged += OnSourceToolProjectionPropertyChanged;
            m_ResultToolProjection.PropertyChanged += OnResultToolProjectionPropertyChanged;
            // The field is passed by ref so the helper can assign it from the native
            // LibraryHolders.
            InitializeCollectionField(ref m_LibraryHolders, pNativeModel->LibraryHolders);
            RegisterPropertyDestroyer(DestroyLibraryHoldersProperty);
            // Each lambda reads RawNativeModel when the command runs, not when it is built, so it
            // calls whatever pointer the handle holds at that moment.
            m_SelectHolderLibraryCommand = new RelayCommand(() => RawNativeModel->SelectHolderLibrary());
            RegisterPropertyDestroyer(DestroySelectHolderLibraryCommandProperty);
            m_AddHolderCommand = new RelayCommand(() => RawNativeModel->AddHolder());
            RegisterPropertyDestroyer(DestroyAddHolderCommandProperty);
            m_PerformTestCommand = new RelayCommand(() => RawNativeModel->PerformTest());
            RegisterPropertyDestroyer(DestroyPerformTestCommandProperty);
            m_ResetTestSetupCommand = new RelayCommand(() => RawNativeModel->ResetTestSetup());
            RegisterPropertyDestroyer(DestroyResetTestSetupCommandProperty);
            m_SelectSafeMotionColorCommand = new RelayCommand(() => RawNativeModel->SelectSafeMotionColor());
            RegisterPropertyDestroyer(DestroySelectSafeMotionColorCommandProperty);
            m_SelectUnsafeMotionColorCommand = new RelayCommand(() => RawNativeModel->SelectUnsafeMotionColor());
            RegisterPropertyDestroyer(DestroySelectUnsafeMotionColorCommandProperty);
            // These three take an enum member name as the command parameter and forward it to the
            // matching handler.
            m_EnumOperationActionCommand = new RelayCommand<string>(OnEnumOperationActionCommand);
            RegisterPropertyDestroyer(DestroyEnumOperationActionCommandProperty);
            m_EnumToolActionCommand = new RelayCommand<string>(OnEnumToolActionCommand);
            RegisterPropertyDestroyer(DestroyEnumToolActionCommandProperty);
            m_EnumHolderFromCommand = new RelayCommand<string>(OnEnumHolderFromCommand);
            RegisterPropertyDestroyer(DestroyEnumHolderFromCommandProperty);
        }

        /// <summary>
        /// Marks this level disposed once; repeated disposing calls skip LateDestroy.
        /// </summary>
        private void EarlyDestroy()
        {
            if (m_IsDisposed == false)
            {
                LateDestroy();
                m_IsDisposed = true;
            }
        }

        /// <summary>
        /// Holds no work; both dispose paths call it.
        /// </summary>
        private void LateDestroy()
        {
        }

        /// <summary>
        /// Each branch hands the same flag to base.Dispose inside a finally, so the base teardown
        /// runs even if the local step throws.
        /// </summary>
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

        /// <summary>
        /// Each destroy method keeps the same order: set m_InPropertyDestroyer, detach the value
        /// from its field, raise PropertyChanged so listeners re-reading the property get null, and
        /// only then dispose the old value.
        /// </summary>
        private void DestroySelectHolderLibraryCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_SelectHolderLibraryCommand;
            m_SelectHolderLibraryCommand = null;
            RaisePropertyChanged("SelectHolderLibraryCommand");
            (oldValue as IDisposable)?.Dispose();
            GC.KeepAlive(this);
        }

        [DisplayName("AddHolderCommand")]
        public ICommand AddHolderCommand
        {
            get { return m_AddHolderCommand; }
        }

        /// <summary>
        /// Commands are disposed only when they implement IDisposable; otherwise the old value is
        /// just dropped.
        /// </summary>
        private void DestroyAddHolderCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_AddHolderCommand;
            m_AddHolderCommand = null;
            RaisePropertyChanged("AddHolderCommand");
            (oldValue as IDisposable)?.Dispose();
            GC.KeepAlive(this);
        }

        [DisplayName("PerformTestCommand")]
        public ICommand PerformTestCommand
        {
            get { return m_PerformTestCommand; }
        }

        /// <summary>
        /// Clearing the field before raising the event means PerformTestCommand already returns
        /// null when listeners run.
        /// </summary>
        private void DestroyPerformTestCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_PerformTestCommand;
            m_PerformTestCommand = null;
            RaisePropertyChanged("PerformTestCommand");
            (oldValue as IDisposable)?.Dispose();
            GC.KeepAlive(this);
        }

        [DisplayName("ResetTestSetupCommand")]
        public ICommand ResetTestSetupCommand
        {
            get { return m_ResetTestSetupCommand; }
        }

        /// <summary>
        /// After this runs, ResetTestSetupCommand returns null for good, since nothing here assigns
        /// the field again.
        /// </summary>
        private void DestroyResetTestSetupCommandProperty()
        {
            m_InPropertyDestroyer = true;
            ICommand oldValue = m_ResetTestSetupCommand;
            m_ResetTestSetupCommand = null;
            RaisePropertyChanged("ResetTestSetupCommand");
            (oldValue as IDisposable)?.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Read-only; the field is set once in the constructor and cleared only by its destroy
        /// method.
        /// </summary>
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
            (oldValue as IDisposable)?.Dispose();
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
            (oldValue as IDisposable)?.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Bound command for OperationAction; its parameter must be an OperationSource member name.
        /// </summary>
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
            (oldValue as IDisposable)?.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Expects a ToolSource member name as its parameter.
        /// </summary>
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
            (oldValue as IDisposable)?.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Expects a HolderSource member name, Operation or Library.
        /// </summary>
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
            (oldValue as IDisposable)?.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Getters return the current field, which is null once the matching destroy method has
        /// run.
        /// </summary>
        public EditableDoubleViewModel OperationToolProjection
        {
            get { return m_OperationToolProjection; }
        }

        /// <summary>
        /// Value view models are disposed through a null-conditional call, so a run that finds the
        /// field already null raises the event but disposes nothing.
        /// </summary>
        private void DestroyOperationToolProjectionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_OperationToolProjection;
            m_OperationToolProjection = null;
            RaisePropertyChanged("OperationToolProjection");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        public EditableStringViewModel HolderLibraryName
        {
            get { return m_HolderLibraryName; }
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

        public EditableBoolViewModel ShowSafeMotion
        {
            get { return m_ShowSafeMotion; }
        }

        /// <summary>
        /// The old reference is taken before the field is cleared so it can still be disposed after
        /// listeners have seen the change.
        /// </summary>
        private void DestroyShowSafeMotionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableBoolViewModel oldValue = m_ShowSafeMotion;
            m_ShowSafeMotion = null;
            RaisePropertyChanged("ShowSafeMotion");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        public EditableBoolViewModel ShowUnsafeMotion
        {
            get { return m_ShowUnsafeMotion; }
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

        public EditableDoubleViewModel Resolution
        {
            get { return m_Resolution; }
        }

        /// <summary>
        /// No destroy method here clears m_InPropertyDestroyer; each only sets it to true, so it
        /// stays true once teardown has begun.
        /// </summary>
        private void DestroyResolutionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_Resolution;
            m_Resolution = null;
            RaisePropertyChanged("Resolution");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        public EditableDoubleViewModel Tolerance
        {
            get { return m_Tolerance; }
        }

        /// <summary>
        /// Like every destroy method here, it raises the event even when the field was already
        /// null.
        /// </summary>
        private void DestroyToleranceProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_Tolerance;
            m_Tolerance = null;
            RaisePropertyChanged("Tolerance");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        public EditableDoubleViewModel HolderClearance
        {
            get { return m_HolderClearance; }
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

        public EditableDoubleViewModel ShankClearance
        {
            get { return m_ShankClearance; }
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

        public EditableStringViewModel OperationName
        {
            get { return m_OperationName; }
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

        /// <summary>
        /// SourceToolProjectionText dereferences this, so that text must only be read while this
        /// property is non-null.
        /// </summary>
        public EditableDoubleViewModel SourceToolProjection
        {
            get { return m_SourceToolProjection; }
        }

        /// <summary>
        /// Clears the view model that SourceToolProjectionText reads.
        /// </summary>
        private void DestroySourceToolProjectionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_SourceToolProjection;
            m_SourceToolProjection = null;
            RaisePropertyChanged("SourceToolProjection");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        public EditableStringViewModel ResultMessage
        {
            get { return m_ResultMessage; }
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

        public EditableDoubleViewModel ResultToolProjection
        {
            get { return m_ResultToolProjection; }
        }

        /// <summary>
        /// Clears the view model whose Value changes drive ResultToolProjectionText notices.
        /// </summary>
        private void DestroyResultToolProjectionProperty()
        {
            m_InPropertyDestroyer = true;
            EditableDoubleViewModel oldValue = m_ResultToolProjection;
            m_ResultToolProjection = null;
            RaisePropertyChanged("ResultToolProjection");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the collection owned by this view model; DestroyLibraryHoldersProperty disposes
        /// it, which also disposes every holder still in it.
        /// </summary>
        public HolderReferenceCollection LibraryHolders
        {
            get { return m_LibraryHolders; }
        }

        /// <summary>
        /// Disposing the collection also disconnects its native observer, beyond clearing the
        /// field.
        /// </summary>
        private void DestroyLibraryHoldersProperty()
        {
            m_InPropertyDestroyer = true;
            var oldValue = m_LibraryHolders;
            m_LibraryHolders = null;
            RaisePropertyChanged("LibraryHolders");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        public EditableColorViewModel SafeMotionColor
        {
            get { return m_SafeMotionColor; }
        }

        /// <summary>
        /// SafeMotionColor and UnsafeMotionColor are EditableColorViewModel wrappers, released the
        /// same way as the numeric ones.
        /// </summary>
        private void DestroySafeMotionColorProperty()
        {
            m_InPropertyDestroyer = true;
            EditableColorViewModel oldValue = m_SafeMotionColor;
            m_SafeMotionColor = null;
            RaisePropertyChanged("SafeMotionColor");
            oldValue?.Dispose();
            GC.KeepAlive(this);
        }

        public EditableColorViewModel UnsafeMotionColor
        {
            get { return m_UnsafeMotionColor; }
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

        /// <summary>
        /// Member order matters: the native int is cast straight to this enum, so 0 is CreateNew
        /// and 1 is ModifyExisting.
        /// </summary>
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

        /// <summary>
        /// 0 is Operation and 1 is Library in the int stored on the native model.
        /// </summary>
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

        /// <summary>
        /// The getter casts the native int directly, so a value other than 0 or 1 yields an unnamed
        /// OperationSource instead of an error. The setter writes the int and then announces the
        /// property name through the proxy.
        /// </summary>
        public unsafe OperationSource OperationAction
        {
            get { return (OperationSource)RawNativeModel->OperationAction; }
            set
            {
                RawNativeModel->OperationAction = (int)value;
                m_pModelProxy->Announce("OperationAction");
            }
        }

        /// <summary>
        /// Same int mapping as OperationAction, using ToolSource.
        /// </summary>
        public unsafe ToolSource ToolAction
        {
            get { return (ToolSource)RawNativeModel->ToolAction; }
            set
            {
                RawNativeModel->ToolAction = (int)value;
                m_pModelProxy->Announce("ToolAction");
            }
        }

        /// <summary>
        /// Announce follows the write, so the native model already holds the new value when the
        /// name is announced.
        /// </summary>
        public unsafe HolderSource HolderFrom
        {
            get { return (HolderSource)RawNativeModel->HolderFrom; }
            set
            {
                RawNativeModel->HolderFrom = (int)value;
                m_pModelProxy->Announce("HolderFrom");
            }
        }

        /// <summary>
        /// Formats Value with the pattern from DecimalPrecision in the invariant culture, so the
        /// decimal separator is always a period: precision 3 gives "0.0##", turning 12.5 into
        /// "12.5" and 12.34567 into "12.346".
        /// </summary>
        public string SourceToolProjectionText
        {
            get
            {
                var returnValue = SourceToolProjection.Value.ToString(CreateDoubleStringFormat(SourceToolProjection.DecimalPrecision), CultureInfo.InvariantCulture);
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Same formatting as SourceToolProjectionText; for precision 0 the pattern is "0.0", so 4
        /// shows as "4.0".
        /// </summary>
        public string ResultToolProjectionText
        {
            get
            {
                var returnValue = ResultToolProjection.Value.ToString(CreateDoubleStringFormat(ResultToolProjection.DecimalPrecision), CultureInfo.InvariantCulture);
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here: it throws ArgumentException for a name that is not a
        /// member and ArgumentNullException for null, and a numeric string such as "1" also parses.
        /// A valid result is stored through OperationAction.
        /// </summary>
        private void OnEnumOperationActionCommand(string value)
        {
            OperationAction = (OperationSource)Enum.Parse(typeof(OperationSource), value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Parses into ToolSource and writes it through ToolAction, which announces "ToolAction".
        /// </summary>
        private void OnEnumToolActionCommand(string value)
        {
            ToolAction = (ToolSource)Enum.Parse(typeof(ToolSource), value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Parses into HolderSource; "Library" stores 1 on the native model and announces
        /// "HolderFrom".
        /// </summary>
        private void OnEnumHolderFromCommand(string value)
        {
            HolderFrom = (HolderSource)Enum.Parse(typeof(HolderSource), value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only a change named Value is relayed; other notifications from the inner view model are
        /// ignored.
        /// </summary>
        private void OnSourceToolProjectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, "Value"))
                RaisePropertyChanged("SourceToolProjectionText");
        }

        /// <summary>
        /// Relays only Value changes of ResultToolProjection, raising ResultToolProjectionText with
        /// this object as sender.
        /// </summary>
        private void OnResultToolProjectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, "Value"))
                RaisePropertyChanged("ResultToolProjectionText");
        }

        /// <summary>
        /// Builds a pattern with one fixed decimal and precision-1 optional ones: precision 4 gives
        /// roundingDigits 3 and "0.0###". Precision 1, 0 or below all give "0.0", so at least one
        /// decimal always shows and values round at max(precision, 1) places.
        /// </summary>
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
