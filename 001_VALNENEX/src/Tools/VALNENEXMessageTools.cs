/*
 * Sends data to another window with the Windows WM_COPYDATA message through user32 SendMessage.
 * String payloads are copied into unmanaged ANSI memory, while a string list is serialized with
 * BinaryFormatter and pinned. In each case a COPYDATASTRUCT is built holding the sender handle,
 * the byte count and the data pointer, placed in unmanaged or pinned memory, and passed as lParam.
 * SendMessage waits until the receiving window has handled the message, so each method frees its
 * buffers in finally blocks once the call returns, and the receiver must copy the data while
 * handling it.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

namespace VALNENEX.Tools
{
    public static class VALNENEXMessageTools
    {
        private const int WM_COPYDATA = 0x004A;
        private const int WM_CLOSE = 0x0010;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        public static IntPtr SendMessageGeneric(IntPtr handle, int msg, IntPtr wparam, IntPtr lparam)
        {
            return SendMessage(handle, msg, wparam, lparam);
        }

        /// <summary>
        /// Returns the receiver's reply and passes zero as wParam. A terminator is appended first,
        /// so "ab" becomes "ab\0" with length 3 and cbData 4, which matches the ANSI copy "ab\0"
        /// plus the terminator StringToCoTaskMemAnsi adds itself.
        /// </summary>
        public static IntPtr SendMessageWithStringData(IntPtr aDestHandle, IntPtr aSrcHandle, string aStr)
        {
            //we need a local copy of the struct or to allocate global memory somehow
            COPYDATASTRUCT cds;
            cds.dwData = aSrcHandle;
            aStr += '\0';
            cds.cbData = aStr.Length + 1;
            cds.lpData = IntPtr.Zero;
            try
            {
                cds.lpData = Marshal.StringToCoTaskMemAnsi(aStr);

                IntPtr ptrVar = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds));
                try
                {
                    Marshal.StructureToPtr(cds, ptrVar, true); //copy it over to unmanaged
                    return SendMessage(aDestHandle, WM_COPYDATA, IntPtr.Zero, ptrVar);
                }
                finally
                {
                    // The struct block is freed before the string data, in the reverse order of
                    // allocation.
                    Marshal.FreeCoTaskMem(ptrVar);
                }                
            }
            finally
            {
                Marshal.FreeCoTaskMem(cds.lpData);
            }
        }

        /// <summary>
        /// Does the same as SendMessageWithStringData but allocates with HGlobal, also passes the
        /// sender handle as wParam, and discards the reply.
        /// </summary>
        public static void SendMessageWithStringDataUsingHGlobal(IntPtr aDestHandle, IntPtr aSrcHandle, string aStr)
        {
            //we need a local copy of the struct or to allocate global memory somehow
            COPYDATASTRUCT cds;
            cds.dwData = aSrcHandle;
            aStr += '\0';
            cds.cbData = aStr.Length + 1;
            cds.lpData = IntPtr.Zero;
            try
            {
                cds.lpData = Marshal.StringToHGlobalAnsi(aStr);

                IntPtr ptrVar = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
                try
                {

                    Marshal.StructureToPtr(cds, ptrVar, true); //copy it over to unmanaged
                    SendMessage(aDestHandle, WM_COPYDATA, aSrcHandle, ptrVar);
                }
                finally
                {
                    Marshal.FreeHGlobal(ptrVar);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(cds.lpData);
            }
        }


        /// <summary>
        /// The receiver gets BinaryFormatter bytes, not plain text, so it must deserialize them to
        /// get the list back.
        /// </summary>
        private static byte[] MakeBytes(Object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Pinning keeps the garbage collector from moving the byte array and the struct while the
        /// receiver reads them through raw pointers. cbData is the exact serialized length.
        /// </summary>
        public static IntPtr SendMessageWithMsData(IntPtr aDestHandle, IntPtr aSrcHandle, List<string> aList)
        {
            // Starting from a default handle lets the finally block skip Free when MakeBytes
            // throws before Alloc.
            GCHandle handle = new GCHandle();

            try
            {

                var bytes = MakeBytes(aList);
                handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

                var cds = new COPYDATASTRUCT();

                cds.dwData = aSrcHandle;
                cds.cbData = bytes.Length;
                cds.lpData = handle.AddrOfPinnedObject();

                // Pins a boxed copy of cds, so the address handed to SendMessage stays fixed until
                // cdsHandle is freed.
                var cdsHandle = GCHandle.Alloc(cds, GCHandleType.Pinned);
                try
                {
                    return SendMessage(aDestHandle, WM_COPYDATA, IntPtr.Zero, cdsHandle.AddrOfPinnedObject());
                }

                finally
                {
                    cdsHandle.Free();
                }

            }
            finally
            {
                if (handle.IsAllocated)
                {
                    handle.Free();
                }
            }
        }

    }
}
