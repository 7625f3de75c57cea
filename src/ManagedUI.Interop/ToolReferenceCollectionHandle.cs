using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NortaRen.ViewModels;

namespace ManagedUI.Interop
{
  /// <summary>
  /// The tools that a native tool collection holds when the handle is made, as view models that it disposes with itself.
  /// </summary>
  public unsafe class ToolReferenceCollectionHandle : ReadOnlyCollection<ToolReferenceViewModel>, IDisposable
  {
    public ToolReferenceCollectionHandle(ToolCollection* pCollection)
      : base(new List<ToolReferenceViewModel>())
    {
      // The items are read once here. Later adds and removes in the native collection do not show
      // in this list.
      int count = Module1.GetItemCount(pCollection);
      for(int index = 0; index < count; index++)
      {
        Items.Add(new ToolReferenceViewModel(Module1.GetItem(pCollection, index)));
      }
    }

    public void Dispose()
    {
      // The disposed view models stay in the collection.
      foreach(ToolReferenceViewModel tool in this)
      {
        tool.Dispose();
      }
    }
  }
}
