/*
 * Exposes single fields of a native model as managed values that raise change events. Each
 * EditableViewModel keeps the model's IObservableModelProxy and, from construction, a
 * NativeObserverHandle that calls OnModelPropertyChanged. Reading Value goes straight to native
 * memory through the subclass's ReadValue. A write stores through WriteValue, then announces the
 * property name on the proxy, and the event comes back through that observer, the same route a
 * change made on the native side takes. The subclasses differ only in the pointer type they read
 * and write: double, int, bool or a native string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using msclr.interop;

namespace NortaRen
{
    /// <summary>
    /// One value of a native model, read and written where the model holds it. It raises "Value" whenever the
    /// model announces a change of its property, whether set through it or by the native side.
    /// </summary>
    public abstract unsafe class EditableViewModel<T> : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Not owned: Dispose releases only the observer handle, and the model stays with the
        /// native side.
        /// </summary>
        private readonly IObservableModelProxy* m_pModelProxy;
        /// <summary>
        /// Must equal the name the native side announces for this field, or native changes never
        /// raise Value. It is also the name the setter announces, for example "Tolerance".
        /// </summary>
        private readonly string m_PropertyName;
        /// <summary>
        /// The only resource this object releases; it ties OnModelPropertyChanged to the proxy for
        /// as long as this object lives.
        /// </summary>
        private readonly NativeObserverHandle m_spModelObserver;

        protected EditableViewModel(IObservableModelProxy* pModelProxy, string propertyName)
        {
            m_pModelProxy = pModelProxy;
            m_PropertyName = propertyName;
            m_spModelObserver = new NativeObserverHandle(pModelProxy, OnModelPropertyChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            // Nothing is cached, so a native change shows on the next read even if it was never
            // announced.
            get { return ReadValue(); }
            set
            {
                // Setting an equal value, for example Tolerance 0.01 to 0.01, neither writes nor
                // announces, so no PropertyChanged is raised.
                if (EqualityComparer<T>.Default.Equals(ReadValue(), value))
                    return;
                // Writing before announcing means any observer that reads Value from its handler
                // already sees the new value.
                WriteValue(value);
                // The setter raises no event itself. Every observer on the proxy hears this name,
                // including this object's own callback, which then raises "Value".
                m_pModelProxy->Announce(m_PropertyName);
            }
        }

        protected abstract T ReadValue();

        protected abstract void WriteValue(T value);

        /// <summary>
        /// One proxy serves every field of a model, so each observer hears all names. Only an
        /// exact, case-sensitive match passes, and the event is always named "Value", not the
        /// model's property name.
        /// </summary>
        private void OnModelPropertyChanged(string propertyName)
        {
            if (string.Equals(propertyName, m_PropertyName))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        public void Dispose()
        {
            m_spModelObserver.Dispose();
        }
    }

    public unsafe class EditableDoubleViewModel : EditableViewModel<double>
    {
        /// <summary>
        /// Points into the model's own memory. It is never null-checked and must stay valid for as
        /// long as Value is used.
        /// </summary>
        private readonly double* m_pValue;

        public EditableDoubleViewModel(IObservableModelProxy* pModelProxy, string propertyName, double* pValue)
            : base(pModelProxy, propertyName)
        {
            m_pValue = pValue;
        }

        /// <summary>
        /// The digits after the decimal point that a text of the value shows at most.
        /// </summary>
        public int DecimalPrecision { get; } = 4;

        protected override double ReadValue() { return *m_pValue; }

        protected override void WriteValue(double value) { *m_pValue = value; }
    }

    public unsafe class EditableIntViewModel : EditableViewModel<int>
    {
        private readonly int* m_pValue;

        public EditableIntViewModel(IObservableModelProxy* pModelProxy, string propertyName, int* pValue)
            : base(pModelProxy, propertyName)
        {
            m_pValue = pValue;
        }

        protected override int ReadValue() { return *m_pValue; }

        protected override void WriteValue(int value) { *m_pValue = value; }
    }

    public unsafe class EditableBoolViewModel : EditableViewModel<bool>
    {
        private readonly bool* m_pValue;

        public EditableBoolViewModel(IObservableModelProxy* pModelProxy, string propertyName, bool* pValue)
            : base(pModelProxy, propertyName)
        {
            m_pValue = pValue;
        }

        protected override bool ReadValue() { return *m_pValue; }

        protected override void WriteValue(bool value) { *m_pValue = value; }
    }

    /// <summary>
    /// A colour, as the host's colour number.
    /// </summary>
    public unsafe class EditableColorViewModel : EditableIntViewModel
    {
        /// <summary>
        /// Reads and writes exactly as EditableIntViewModel does; only the type differs.
        /// </summary>
        public EditableColorViewModel(IObservableModelProxy* pModelProxy, string propertyName, int* pValue)
            : base(pModelProxy, propertyName, pValue)
        {
        }
    }

    /// <summary>
    /// A native string; the native side keeps its own copy of what is written.
    /// </summary>
    public unsafe class EditableStringViewModel : EditableViewModel<string>
    {
        /// <summary>
        /// Points to the model's char* field, not to the characters, because each write replaces
        /// that pointer with a new native string.
        /// </summary>
        private readonly char** m_pValue;

        public EditableStringViewModel(IObservableModelProxy* pModelProxy, string propertyName, char** pValue)
            : base(pModelProxy, propertyName)
        {
            m_pValue = pValue;
        }

        /// <summary>
        /// Copies up to the first null character on every read. A field still null gives an empty
        /// string, which is why an unset HolderLibraryName reads as "".
        /// </summary>
        protected override string ReadValue() { return new string(*m_pValue); }

        protected override void WriteValue(string value)
        {
            // Disposing the context at the end of the block frees what its cleanup list holds, so
            // the temporary copy in text lives only for the AssignString call.
            using (var context = new marshal_context())
            {
                char* text;
                // Makes text point to an unmanaged copy of value and hands its release to the
                // context.
                context._clean_up_list.AddLast(new UnmanagedUnicodeString(&text, value));
                // Passing the field by ref lets the callee replace the model's pointer with its
                // own copy.
                Module1.AssignString(ref *m_pValue, text);
            }
        }
    }
}
