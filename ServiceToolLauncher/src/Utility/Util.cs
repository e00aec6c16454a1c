using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utility {
    public static class Util {
        // The stored password is encrypted with AES (CBC, PKCS7) under a key made from this phrase;
        // each value gets its own random IV, written in front of the cipher text.
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("ServiceToolLauncher.UserConfig.password"));

        /// <summary>
        /// Encrypts text to Base64 (IV followed by cipher text).
        /// </summary>
        public static string encrypt(string text) {
            using (Aes aes = Aes.Create()) {
                aes.Key = Key;
                aes.GenerateIV();
                using (ICryptoTransform enc = aes.CreateEncryptor()) {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] all = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(all);
                }
            }
        }

        /// <summary>
        /// Reverses encrypt. A value that encrypt did not make gives an empty string, so a damaged
        /// setting only asks the user for the password again.
        /// </summary>
        public static string decrypt(string text) {
            try {
                byte[] all = Convert.FromBase64String(text);
                using (Aes aes = Aes.Create()) {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    if (all.Length <= iv.Length) {
                        return string.Empty;
                    }
                    Buffer.BlockCopy(all, 0, iv, 0, iv.Length);
                    aes.Key = Key;
                    aes.IV = iv;
                    using (ICryptoTransform dec = aes.CreateDecryptor()) {
                        byte[] plain = dec.TransformFinalBlock(all, iv.Length, all.Length - iv.Length);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            } catch (FormatException) {
                return string.Empty;
            } catch (CryptographicException) {
                return string.Empty;
            }
        }
    }
}
