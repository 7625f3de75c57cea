// Stand-in for the add-in's native C++ half: the functions that C++/CLI compiled into Module1 (memory, the
// boxes' reset, strings, model and collection observers), and the host's opening of the two dialogs' managers.
using System;
using System.Runtime.InteropServices;
using ManagedUI.Interop;

public static unsafe class Module1
{
    public static void* AllocateMemory(ulong size)
    {
        byte* memory = (byte*)Marshal.AllocHGlobal((IntPtr)(long)size);
        for (ulong index = 0; index < size; index++)
            memory[index] = 0;
        return memory;
    }

    public static void FreeMemory(void* memory, ulong size)
    {
        Marshal.FreeHGlobal((IntPtr)memory);
    }

    public static T* New<T>() where T : unmanaged
    {
        return (T*)AllocateMemory((ulong)sizeof(T));
    }

    public static void ReleaseAlignedBlock(sbyte* block)
    {
        Marshal.FreeHGlobal((IntPtr)block);
    }

    /// <summary>
    /// Replaces the native string at target with a copy of text.
    /// </summary>
    public static void AssignString(ref char* target, char* text)
    {
        Marshal.FreeHGlobal((IntPtr)target);
        target = (char*)Marshal.StringToHGlobalUni(new string(text));
    }

    public static void SetString(ref char* target, string value)
    {
        fixed (char* text = value)
            AssignString(ref target, text);
    }

    #region the host opening its managers

    public static ICheckHolderManager* OpenCheckHolderManager(string operationName, double toolProjection, double cutDepth)
    {
        ICheckHolderManager* manager = New<ICheckHolderManager>();
        SetString(ref manager->OperationName, operationName);
        manager->OperationToolProjection = toolProjection;
        manager->SourceToolProjection = toolProjection;
        manager->CutDepth = cutDepth;
        manager->Resolution = 0.1;
        manager->Tolerance = 0.01;
        manager->HolderClearance = 1.0;
        manager->ShankClearance = 0.5;
        manager->ShowSafeMotion = true;
        manager->ShowUnsafeMotion = true;
        manager->SafeMotionColor = 10;
        manager->UnsafeMotionColor = 12;
        manager->LibraryHolders = New<IHolderReferenceCollection>();
        return manager;
    }

    public static ICheckToolReachManager* OpenCheckToolReachManager(params (int Number, double Projection)[] tools)
    {
        ICheckToolReachManager* manager = New<ICheckToolReachManager>();
        manager->Tools = New<IToolReferenceCollection>();
        foreach (var tool in tools)
        {
            IToolReference* native = New<IToolReference>();
            native->Number = tool.Number;
            native->Projection = tool.Projection;
            manager->Tools->List.Add(&native->Proxy);
        }
        return manager;
    }

    #endregion

    #region model boxes: resetting lets go of the model, which the host owns

    public static void ResetHolder(std.NativeHolder* box) { LetGo((void**)box); }

    public static void ResetCheckHolder(std.NativeCheckHolder* box) { LetGo((void**)box); }

    public static void ResetToolModel(std.NativeToolModel* box) { LetGo((void**)box); }

    public static void ResetManagerPointer(std.NativeCheckToolReachModel* box) { LetGo((void**)box); }

    private static void LetGo(void** box)
    {
        if (box != null)
            *box = null;
    }

    #endregion

    #region model observers

    public static ModelObserver* ConnectObserver(IObservableModelProxy* proxy, Action<string> callback)
    {
        ModelObserver* observer = New<ModelObserver>();
        observer->Proxy = proxy;
        observer->Next = proxy->Observers;
        observer->Callback = GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        proxy->Observers = observer;
        return observer;
    }

    public static void ResetHolderObserver(std.NativeHolderObserverHandle* box) { ReleaseObserver((ModelObserver**)box); }

    public static void ResetCheckHolderObserver(std.NativeCheckHolderObserverHandle* box) { ReleaseObserver((ModelObserver**)box); }

    public static void ResetObserver(std.NativeObserver* box) { ReleaseObserver((ModelObserver**)box); }

    public static void ResetObserverPointer(std.NativeModelObserver* box) { ReleaseObserver((ModelObserver**)box); }

    /// <summary>
    /// Disconnects the observer that the box holds from its proxy and frees it.
    /// </summary>
    private static void ReleaseObserver(ModelObserver** box)
    {
        ModelObserver* observer = box != null ? *box : null;
        if (observer == null)
            return;
        ModelObserver** link = &observer->Proxy->Observers;
        while (*link != observer)
            link = &(*link)->Next;
        *link = observer->Next;
        GCHandle.FromIntPtr(observer->Callback).Free();
        FreeMemory(observer, (ulong)sizeof(ModelObserver));
        *box = null;
    }

    #endregion

    #region collections and their observers

    public static int GetItemCount(void* collection)
    {
        return ((NativeList*)collection)->Count;
    }

    public static IObservableModelProxy* GetItem(void* collection, int index)
    {
        return ((NativeList*)collection)->Items[index];
    }

    public static NativeBlock* CreateNativeBlock(CollectionChangedCallback callback)
    {
        var block = New<NativeBlock>();
        block->Callback = GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        return block;
    }

    public static void ReleaseNativeBlock(NativeBlock* block)
    {
        if (block == null)
            return;
        GCHandle.FromIntPtr(block->Callback).Free();
        FreeMemory(block, (ulong)sizeof(NativeBlock));
    }

    public static std.NativeObject* ConstructNativeObject(std.NativeObject* memory, void* block)
    {
        memory->Block = (NativeBlock*)block;
        return memory;
    }

    public static void ResetNativeObject(std.NativeObject* box)
    {
        if (box == null)
            return;
        ReleaseNativeBlock(box->Block);
        box->Block = null;
    }

    public static CollectionObserver* ConnectCollectionObserver(void* collection, void* block)
    {
        var list = (NativeList*)collection;
        CollectionObserver* observer = New<CollectionObserver>();
        observer->Collection = list;
        observer->Block = (NativeBlock*)block;
        observer->Next = list->Observers;
        list->Observers = observer;
        return observer;
    }

    public static void DisconnectCollectionObserver(CollectionObserver* observer)
    {
        if (observer == null || observer->Collection == null)
            return;
        CollectionObserver** link = &observer->Collection->Observers;
        while (*link != observer)
            link = &(*link)->Next;
        *link = observer->Next;
        observer->Collection = null;
    }

    public static void ResetCollectionObserver(std.NativeCollectionObserver* box)
    {
        if (box == null || box->Observer == null)
            return;
        DisconnectCollectionObserver(box->Observer);
        FreeMemory(box->Observer, (ulong)sizeof(CollectionObserver));
        box->Observer = null;
    }

    #endregion
}
