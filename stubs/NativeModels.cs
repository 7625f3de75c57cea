// Stand-in for the add-in's native C++ half and the CAM host behind it: the native models, unmanaged structs
// that the host owns, each beginning with its IObservableModelProxy, and the host's dialogs and computations,
// plain and worked out from the model's own values. Every change is announced to the model's observers.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using ManagedUI.Interop;

/// <summary>
/// Where a model's observers are registered; each change of the model is announced here by property name.
/// </summary>
public unsafe struct IObservableModelProxy
{
    public ModelObserver* Observers;

    public void Announce(string propertyName)
    {
        for (ModelObserver* observer = Observers; observer != null;)
        {
            ModelObserver* next = observer->Next;
            ((Action<string>)GCHandle.FromIntPtr(observer->Callback).Target)(propertyName);
            observer = next;
        }
    }
}

/// <summary>
/// One observer of a model: calls back into managed code through the delegate that its GCHandle holds.
/// </summary>
public unsafe struct ModelObserver
{
    public IObservableModelProxy* Proxy;
    public ModelObserver* Next;
    public IntPtr Callback;
}

/// <summary>
/// Calls back on each add (added true) and remove of a native collection's item.
/// </summary>
public unsafe delegate void CollectionChangedCallback(bool added, int index, IObservableModelProxy* pItem);

/// <summary>
/// The block through which a collection observer calls back: the GCHandle of a CollectionChangedCallback.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
public struct NativeBlock
{
    public IntPtr Callback;
}

public struct HICON__
{
}

/// <summary>
/// The list of a native collection, which tells its collection observers of each add and remove.
/// </summary>
public unsafe struct NativeList
{
    public IObservableModelProxy Proxy;
    public int Count;
    public int Capacity;
    public IObservableModelProxy** Items;
    public CollectionObserver* Observers;

    public void Add(IObservableModelProxy* pItem)
    {
        if (Count == Capacity)
        {
            Capacity = Capacity * 2 + 4;
            var items = (IObservableModelProxy**)Module1.AllocateMemory((ulong)(Capacity * sizeof(void*)));
            for (int index = 0; index < Count; index++)
                items[index] = Items[index];
            Module1.FreeMemory(Items, 0ul);
            Items = items;
        }
        Items[Count] = pItem;
        Count++;
        Announce(true, Count - 1, pItem);
    }

    /// <summary>
    /// Announces the removal of the last item while it still stands, then returns it for its owner to free.
    /// </summary>
    public IObservableModelProxy* RemoveLast()
    {
        IObservableModelProxy* pItem = Items[Count - 1];
        Announce(false, Count - 1, pItem);
        Count--;
        return pItem;
    }

    private void Announce(bool added, int index, IObservableModelProxy* pItem)
    {
        for (CollectionObserver* observer = Observers; observer != null;)
        {
            CollectionObserver* next = observer->Next;
            ((CollectionChangedCallback)GCHandle.FromIntPtr(observer->Block->Callback).Target)(added, index, pItem);
            observer = next;
        }
    }
}

public unsafe struct IHolderReference
{
    public IObservableModelProxy Proxy;
    public char* Name;
}

public struct IHolderReferenceCollection
{
    public NativeList List;
}

public struct IToolReference
{
    public IObservableModelProxy Proxy;
    public int Number;
    public double Projection;
}

public struct IToolReferenceCollection
{
    public NativeList List;
}

/// <summary>
/// How a dialog was closed, if it was.
/// </summary>
public enum DialogState
{
    Open,
    ClosedByOK,
    ClosedByCancel,
}

/// <summary>
/// The Check Holder manager of one operation.
/// </summary>
public unsafe struct ICheckHolderManager
{
    public IObservableModelProxy Proxy;
    public char* OperationName;
    /// <summary>The operation's deepest cut below the stock top.</summary>
    public double CutDepth;
    public double OperationToolProjection;
    public double SourceToolProjection;
    public double ResultToolProjection;
    public char* ResultMessage;
    public char* HolderLibraryName;
    public bool ShowSafeMotion;
    public bool ShowUnsafeMotion;
    public double Resolution;
    public double Tolerance;
    public double HolderClearance;
    public double ShankClearance;
    public int SafeMotionColor;
    public int UnsafeMotionColor;
    public int OperationAction;
    public int ToolAction;
    public int HolderFrom;
    public IHolderReferenceCollection* LibraryHolders;
    public DialogState State;
    public int HelpRequests;

    /// <summary>
    /// The shortest safe projection is the cut depth plus the holder clearance.
    /// </summary>
    public void PerformTest()
    {
        ResultToolProjection = CutDepth + HolderClearance;
        SetResultMessage(string.Format(CultureInfo.InvariantCulture, "Tool projection {0} is {1}: at least {2} is needed.",
            SourceToolProjection, SourceToolProjection >= ResultToolProjection ? "safe" : "not safe", ResultToolProjection));
        Proxy.Announce("ResultToolProjection");
    }

    public void ResetTestSetup()
    {
        ResultToolProjection = 0.0;
        SetResultMessage("");
        Proxy.Announce("ResultToolProjection");
    }

    /// <summary>
    /// Reads the file named by HolderLibraryName, one holder name a line, into LibraryHolders.
    /// </summary>
    public void SelectHolderLibrary()
    {
        string path = new string(HolderLibraryName);
        if (!File.Exists(path))
        {
            SetResultMessage("Cannot read the holder library \"" + path + "\".");
            return;
        }
        string[] lines = File.ReadAllLines(path);
        while (LibraryHolders->List.Count > 0)
        {
            var holder = (IHolderReference*)LibraryHolders->List.RemoveLast();
            Module1.FreeMemory(holder->Name, 0ul);
            Module1.FreeMemory(holder, (ulong)sizeof(IHolderReference));
        }
        foreach (string line in lines)
        {
            if (line.Trim().Length > 0)
                AddHolderNamed(line.Trim());
        }
    }

    public void AddHolder()
    {
        AddHolderNamed("Holder " + (LibraryHolders->List.Count + 1).ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The host's colour dialog answers the next colour number of its 256-colour palette.
    /// </summary>
    public void SelectSafeMotionColor()
    {
        SafeMotionColor = (SafeMotionColor + 1) % 256;
        Proxy.Announce("SafeMotionColor");
    }

    public void SelectUnsafeMotionColor()
    {
        UnsafeMotionColor = (UnsafeMotionColor + 1) % 256;
        Proxy.Announce("UnsafeMotionColor");
    }

    public void Apply()
    {
        OperationToolProjection = ResultToolProjection;
        Proxy.Announce("OperationToolProjection");
    }

    public void OK() { Apply(); State = DialogState.ClosedByOK; Proxy.Announce("State"); }

    public void Cancel() { State = DialogState.ClosedByCancel; Proxy.Announce("State"); }

    public void Help() { HelpRequests++; Proxy.Announce("HelpRequests"); }

    private void SetResultMessage(string message)
    {
        Module1.SetString(ref ResultMessage, message);
        Proxy.Announce("ResultMessage");
    }

    private void AddHolderNamed(string name)
    {
        IHolderReference* holder = Module1.New<IHolderReference>();
        Module1.SetString(ref holder->Name, name);
        LibraryHolders->List.Add(&holder->Proxy);
    }
}

/// <summary>
/// The Check Tool Reach manager over a list of tools.
/// </summary>
public unsafe struct ICheckToolReachManager
{
    public IObservableModelProxy Proxy;
    public IToolReferenceCollection* Tools;
    public bool ToolsApplied;
    public DialogState State;
    public int HelpRequests;

    public void Apply() { ToolsApplied = true; Proxy.Announce("ToolsApplied"); }

    public void OK() { Apply(); State = DialogState.ClosedByOK; Proxy.Announce("State"); }

    public void Cancel() { State = DialogState.ClosedByCancel; Proxy.Announce("State"); }

    public void Help() { HelpRequests++; Proxy.Announce("HelpRequests"); }
}

namespace ManagedUI.Interop
{
    /// <summary>
    /// A native collection observer: calls back through its block on each add and remove of its collection.
    /// </summary>
    public unsafe struct CollectionObserver
    {
        public NativeList* Collection;
        public NativeBlock* Block;
        public CollectionObserver* Next;
    }

    /// <summary>
    /// A native holder collection as the interop layer sees it.
    /// </summary>
    public struct HolderCollection
    {
    }

    /// <summary>
    /// A native tool collection as the interop layer sees it.
    /// </summary>
    public struct ToolCollection
    {
    }
}
