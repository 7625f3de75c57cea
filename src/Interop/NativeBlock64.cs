/*
 * A 64-byte sequential struct whose release call hands the block's address to
 * Module1.ReleaseNativeBlock.
 */
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    public struct NativeBlock64
    {
        private long m_Data;

        public static unsafe void ReleaseBlock(NativeBlock64* block)
        {
            global::Module1.ReleaseNativeBlock((global::NativeBlock*)block);
        }
    }
}
