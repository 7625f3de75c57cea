// Stand-in for the add-in's native C++ half: the native boxes (16 bytes, Module1.AllocateMemory) that the
// interop handle classes point at. Each holds one pointer, at its start, which the handle's getter reads.
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeHolder { public IHolderReference* Model; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeHolderObserverHandle { public ModelObserver* Observer; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeCheckHolder { public ICheckHolderManager* Model; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeCheckHolderObserverHandle { public ModelObserver* Observer; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeToolModel { public IToolReference* Model; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeObserver { public ModelObserver* Observer; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeCollectionObserver { public ManagedUI.Interop.CollectionObserver* Observer; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeObject { public NativeBlock* Block; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeCheckToolReachModel { public ICheckToolReachManager* Model; }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe struct NativeModelObserver { public ModelObserver* Observer; }
}
