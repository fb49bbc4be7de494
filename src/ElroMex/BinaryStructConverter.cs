using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ElroMex {
    /// <summary>
    /// Converts structs to and from raw bytes through a temporary unmanaged buffer of
    /// Marshal.SizeOf(T) bytes.
    /// </summary>
    public static class BinaryStructConverter {
        /// <summary>
        /// Reads SizeOf(T) bytes starting at offset. Throws if fewer bytes remain.
        /// </summary>
        public static T FromByteArray<T>(byte[] bytes, int offset = 0) where T : struct {
            IntPtr ptr = IntPtr.Zero;
            try {
                int size = Marshal.SizeOf(typeof(T));
                ptr = Marshal.AllocHGlobal(size);

                // copy to an unmanaged memory
                Marshal.Copy(bytes, offset, ptr, size);

                // convert to byte[] to T (struct)
                return (T)Marshal.PtrToStructure(ptr, typeof(T));
            }
            finally {
                // The buffer is freed even when the copy or conversion throws.
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr); // free the unmanaged memory
            }
        }

        public static byte[] ToByteArray<T>(T obj) where T : struct {
            IntPtr ptr = IntPtr.Zero;
            try {
                int size = Marshal.SizeOf(typeof(T));
                ptr = Marshal.AllocHGlobal(size);

                // copy to an unmanaged memory; the fresh buffer holds no old contents to destroy
                Marshal.StructureToPtr(obj, ptr, false);

                // copy to array
                byte[] bytes = new byte[size];
                Marshal.Copy(ptr, bytes, 0, size);
                return bytes;
            }
            finally {
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr); // free the unmanaged memory
            }
        }

        /// <summary>
        /// UTF-8 text in, Base64 out. Every 3 bytes become 4 characters. Null input throws.
        /// </summary>
        public static string Base64Encode(string plainText) {
            byte[] bytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(bytes);
        }
        /// <summary>
        /// Throws FormatException when the input is not valid Base64.
        /// </summary>
        public static string Base64Decode(string base64EncodedData) {
            byte[] bytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
