/*
 * Computes MD5 digests of files or byte arrays and writes them as uppercase hex text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JalmeDexEngine {

    public static class HashUtils {
        public static string file_md5_sum(string path) {
            // ReadWrite sharing lets the file be hashed while another handle has it open for
            // writing.
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                using (MD5 md5 = MD5.Create()) {
                    return bytes_hash(md5.ComputeHash(fs));
                }
            }
        }

        public static string bytes_md5(byte[] bytes) {
            using (MD5 md5 = MD5.Create()) {
                return bytes_hash(md5.ComputeHash(bytes));
            }
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so a 16-byte MD5 digest gives 32 characters.
        /// Byte 10 becomes "0A", and an empty array gives an empty string.
        /// </summary>
        public static string bytes_hash(byte[] bytes) {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++) {
                sb.AppendFormat("{0:X2}", bytes[i]);
            }
            return sb.ToString();
        }
    }
}
