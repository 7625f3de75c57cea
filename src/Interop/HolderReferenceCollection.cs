/*
 * Mirrors a native holder collection as a read-only observable list of HolderReferenceViewModel
 * items. The constructor creates a native block from OnNativeCollectionChanged and connects an
 * observer for the collection to that block. It then copies the items present at that moment.
 * Later native adds and removes arrive through the callback as index-based inserts and removals.
 * Dispose(true) resets the block holder, disconnects and resets the observer, disposes every item
 * still listed, then disposes both handles.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using NortaRen.ViewModels;

namespace ManagedUI.Interop
{
    /// <summary>
    /// A read-only observable collection of holder reference view models fed by a native collection observer.
    /// </summary>
    [DefaultMember("Item")]
    public partial class HolderReferenceCollection : ReadOnlyObservableCollection<HolderReferenceViewModel>, IDisposable
    {
        #region nested types

        /// <summary>
        /// Turns a native proxy pointer into the view model stored in the list.
        /// </summary>
        unsafe public delegate HolderReferenceViewModel ProxyWrapping(IObservableModelProxy* pProxy);

        #endregion

        #region member variables

        private bool m_IsDisposed = false;

        private ProxyWrapping m_ProxyWrapping;
        private readonly NativeReferenceHolder m_spWrapping;
        private readonly NativeCollectionObserverHandle m_spCollectionObserver;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Lists the native collection's holders, then follows each add and remove that its observer calls back with.
        /// </summary>
        unsafe public HolderReferenceCollection(HolderCollection* pCollection)
            : base(new ObservableCollection<HolderReferenceViewModel>())
        {
            m_ProxyWrapping = pProxy => new HolderReferenceViewModel(pProxy);
            // The block is created from OnNativeCollectionChanged and must exist before the
            // observer is connected to it on the next line.
            m_spWrapping = new NativeReferenceHolder((std.NativeBlock64*)Module1.CreateNativeBlock(OnNativeCollectionChanged));
            m_spCollectionObserver = new NativeCollectionObserverHandle(pCollection, m_spWrapping.GetNativeBlock());
            // Initial items are appended by position, so list index i matches native index i,
            // which the index-based callbacks rely on.
            int count = Module1.GetItemCount(pCollection);
            for (int index = 0; index < count; index++)
            {
                ObservableItems.Add(m_ProxyWrapping(Module1.GetItem(pCollection, index)));
            }
        }

        /// <summary>
        /// Index is a position in ObservableItems; one outside its range makes Insert or RemoveAt
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        unsafe private void OnNativeCollectionChanged(bool added, int index, IObservableModelProxy* pItem)
        {
            if (added)
            {
                ObservableItems.Insert(index, m_ProxyWrapping(pItem));
            }
            else
            {
                var removed = ObservableItems[index];
                ObservableItems.RemoveAt(index);
                // The item is removed before it is disposed, so subscribers hear of the removal
                // while the object is still intact.
                removed.Dispose();
            }
        }

        ~HolderReferenceCollection()
        {
            Dispose(false);
        }

        unsafe private void EarlyDestroy()
        {
            m_spWrapping.reset();
            m_ProxyWrapping = null;

            Module1.DisconnectCollectionObserver(m_spCollectionObserver.op_MemberSelection());

            m_spCollectionObserver.reset();

            // Items are disposed but stay in the list; null entries are skipped.
            foreach (var holder in ObservableItems)
            {
                holder?.Dispose();
            }

            if (m_IsDisposed == false)
            {
                LateDestroy();
                m_IsDisposed = true;
            }
        }

        private void LateDestroy()
        {
        }

        /// <summary>
        /// Change events reach subscribers only while the observer handle reports a non-null native
        /// observer.
        /// </summary>
        protected override unsafe void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (m_spCollectionObserver.GetNativeCollectionObserver() != null)
                base.OnCollectionChanged(args);
        }
        #endregion

        #region properties

        protected ObservableCollection<HolderReferenceViewModel> ObservableItems
        {
            get
            {
                return (ObservableCollection<HolderReferenceViewModel>)Items;
            }
        }

        #endregion

        #region disposal

        /// <summary>
        /// The nested finally blocks make each handle's Dispose run even if an earlier step throws;
        /// the finalizer path only calls the empty LateDestroy.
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
                        m_spCollectionObserver.Dispose();
                    }
                    finally
                    {
                        m_spWrapping.Dispose();
                    }
                }
            }
            else
            {
                LateDestroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
