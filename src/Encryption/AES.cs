/*
 * Wraps AES-128 in CBC mode, with PKCS7 padding by default, turning strings into Base64 ciphertext
 * or raw bytes and back. Every method builds a fresh provider from IV and key strings, taken from
 * SetAesKey or, in the three-argument overloads, from the call itself, so SetAesKey must come
 * first. Text is encoded as UTF-16 (Encoding.Unicode), so a string encrypted here comes back
 * unchanged only through DecryptToString. Dispose wipes the stored strings and the size.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using System.Text;

namespace Encryption
{
    public class AES : IDisposable
    {
        public const int MaxByteSize = 16;
        public const int DefaultKeySize16 = 128;

        private string AesIV;
        private string AesKey;
        /// <summary>
        /// Public and read by every method, so the encrypting and decrypting sides must agree on
        /// it.
        /// </summary>
        public PaddingMode defaultPaddingMode = PaddingMode.PKCS7;
        private int KeySize = DefaultKeySize16;

        public AES() { }

        /// <summary>
        /// Only stores the strings; their UTF-8 bytes become IV and key when a method runs. The IV
        /// must encode to exactly 16 bytes to match the 128-bit block, for example 16 ASCII
        /// characters. Non-ASCII characters take several bytes each.
        /// </summary>
        public void SetAesKey(string in_aesIV, string in_aesKey)
        {
            AesIV = in_aesIV;
            AesKey = in_aesKey;
        }

        // 暗号化する(メモリから)
        public byte[] EncryptToByte(string in_text)
        {
            // Returns raw ciphertext, not Base64. Example: "abc" is 6 UTF-16 bytes, which PKCS7
            // pads to one 16-byte block, so 16 bytes come back.
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            // KeySize also serves as the block size: 128 bits, or 16 bytes, for both.
            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            byte[] src = Encoding.Unicode.GetBytes(in_text);
            byte[] encrypted;

            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                encrypted = encryptor.TransformFinalBlock(src, 0, src.Length);
            }
            return encrypted;
        }

        /// <summary>
        /// Encrypts the bytes as given, with no text encoding. SecureFile._save uses this overload.
        /// </summary>
        public byte[] EncryptToByte(byte[] in_byte)
        {
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            byte[] encrypted;

            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                encrypted = encryptor.TransformFinalBlock(in_byte, 0, in_byte.Length);
            }
            return encrypted;
        }

        // 暗号化する
        public string Encrypt(string in_text)
        {
            // Equivalent to EncryptToByte(string) followed by Base64: a 16-byte ciphertext becomes
            // 24 characters.
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            byte[] src = Encoding.Unicode.GetBytes(in_text);
            byte[] encrypted;
            string result;

            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                encrypted = encryptor.TransformFinalBlock(src, 0, src.Length);
                result = System.Convert.ToBase64String(encrypted);
            }
            return result;
        }
        /// <summary>
        /// Returns the Base64 of the encrypted bytes; Decrypt(string) gets the bytes back.
        /// </summary>
        public string Encrypt(byte[] in_byte)
        {
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            byte[] encrypted;
            string result;

            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                encrypted = encryptor.TransformFinalBlock(in_byte, 0, in_byte.Length);
                result = System.Convert.ToBase64String(encrypted);
            }
            return result;
        }


        /// <summary>
        /// Reverses Encrypt(string) by decoding Base64, decrypting, and reading the result as
        /// UTF-16. FormatException for bad Base64 and CryptographicException from decryption both
        /// propagate.
        /// </summary>
        public string DecryptToString(string in_text)
        {
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            byte[] src = System.Convert.FromBase64String(in_text);
            byte[] decrypted;
            string result;

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                decrypted = decryptor.TransformFinalBlock(src, 0, src.Length);
                result = Encoding.Unicode.GetString(decrypted);
            }
            return result;
        }

        public byte[] Decrypt(string in_text)
        {
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            // Invalid Base64 throws FormatException here, before the try block.
            byte[] src = System.Convert.FromBase64String(in_text);

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                try
                {
                    // Only CryptographicException, such as a padding error under the wrong key,
                    // becomes a logged null, so callers must check for null.
                    return decryptor.TransformFinalBlock(src, 0, src.Length);
                }
                catch (CryptographicException e)
                {
                    Debug.LogException(e);
                    return null;
                }
            }
        }
        /// <summary>
        /// Byte counterpart of Decrypt(string), used by SecureFile._load. It logs and returns null
        /// when decryption fails.
        /// </summary>
        public byte[] Decrypt(byte[] in_byte)
        {
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                try
                {
                    return decryptor.TransformFinalBlock(in_byte, 0, in_byte.Length);
                }
                catch (CryptographicException e)
                {
                    Debug.LogException(e);
                    return null;
                }
            }
        }


        /// <summary>
        /// Uses the given IV and key instead of the stored ones, without changing them. KeySize and
        /// padding still come from this instance.
        /// </summary>
        public string Encrypt(string in_text, string in_aesIV, string in_aesKey)
        {
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(in_aesIV);
            aes.Key = Encoding.UTF8.GetBytes(in_aesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            byte[] src = Encoding.Unicode.GetBytes(in_text);
            byte[] encrypted;
            string result;
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                encrypted = encryptor.TransformFinalBlock(src, 0, src.Length);
                result = System.Convert.ToBase64String(encrypted);
            }
            return result;
        }

        /// <summary>
        /// Three-argument form of DecryptToString; exceptions propagate as in the stored-key
        /// version.
        /// </summary>
        public string DecryptToString(string in_text, string in_aesIV, string in_aesKey)
        {
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(in_aesIV);
            aes.Key = Encoding.UTF8.GetBytes(in_aesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            byte[] src = System.Convert.FromBase64String(in_text);
            byte[] decrypted;
            string result;

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                decrypted = decryptor.TransformFinalBlock(src, 0, src.Length);
                result = Encoding.Unicode.GetString(decrypted);
            }
            return result;
        }

        /// <summary>
        /// Unlike Decrypt(string), this overload does not catch failures; they propagate to the
        /// caller.
        /// </summary>
        public byte[] Decrypt(string in_text, string in_aesIV, string in_aesKey)
        {
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.BlockSize = KeySize;
            aes.KeySize = KeySize;

            aes.IV = Encoding.UTF8.GetBytes(in_aesIV);
            aes.Key = Encoding.UTF8.GetBytes(in_aesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = defaultPaddingMode;

            byte[] src = System.Convert.FromBase64String(in_text);
            byte[] decrypted;

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                decrypted = decryptor.TransformFinalBlock(src, 0, src.Length);
            }
            return decrypted;
        }

        /// <summary>
        /// Afterwards, any method sets BlockSize to -1, which the provider rejects with
        /// CryptographicException, so the instance cannot be reused.
        /// </summary>
        public void Dispose()
        {
            AesIV = null;
            AesKey = null;
            KeySize = -1;
        }
    }
}
