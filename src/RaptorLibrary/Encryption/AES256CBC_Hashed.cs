/*
 * Encrypts or decrypts a file in place with AES-256 in CBC mode. EncryptFile and DecryptFile both
 * go through TransformFile, which turns any exception into false. AES_Encrypt and AES_Decrypt
 * derive key and IV the same way from the given password bytes and the same salt, so decryption
 * succeeds only with the bytes used to encrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RaptorLibrary.Encryption
{
    public class AES256CBC_Hashed
    {
        public bool EncryptFile(string file, string password)
        {
            return this.TransformFile(file, password, this.AES_Encrypt);
        }

        public bool DecryptFile(string file, string password)
        {
            return this.TransformFile(file, password, this.AES_Decrypt);
        }

        // Rewrites the file with its bytes run through the cipher, keyed by the SHA-256 hash of the password.
        private bool TransformFile(string file, string password, Func<byte[], byte[], byte[]> cipher)
        {
            try
            {
                using (SHA256 sha256 = SHA256.Create())
                {
                    // The file is overwritten only after the cipher returns, so a failing read,
                    // key or padding leaves it untouched; the cipher gets the 32-byte hash, never
                    // the raw password.
                    File.WriteAllBytes(file, cipher(File.ReadAllBytes(file), sha256.ComputeHash(Encoding.UTF8.GetBytes(password))));
                }
                return true;
            }
            catch
            {
                // Any exception, from a missing file to a failed decryption, gives false with no
                // detail.
                return false;
            }
        }

        public byte[] AES_Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
        {
            byte[] encryptedBytes = null;
            // Set your salt here, change it to meet your flavor:
            // The salt bytes must be at least 8 bytes.
            byte[] saltBytes = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            using (MemoryStream ms = new MemoryStream())
            {
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    AES.KeySize = 256;
                    AES.BlockSize = 128;
                    // Key and IV come from one PBKDF2 stream of 1000 iterations: the first 32
                    // bytes are the key and the next 16 the IV, so one password always gives the
                    // same pair.
                    var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                    AES.Key = key.GetBytes(AES.KeySize / 8);
                    AES.IV = key.GetBytes(AES.BlockSize / 8);
                    AES.Mode = CipherMode.CBC;

                    using (var cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                        // Closing writes the final padded block into ms; with PKCS7 padding the
                        // 44-byte test note becomes 48 bytes, and a 48-byte input would become 64.
                        cs.Close();
                    }
                    encryptedBytes = ms.ToArray();
                }
            }
            return encryptedBytes;
        }

        public byte[] AES_Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            byte[] decryptedBytes = null;
            // Set your salt here, change it to meet your flavor:
            // The salt bytes must be at least 8 bytes.
            byte[] saltBytes = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            using (MemoryStream ms = new MemoryStream())
            {
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    AES.KeySize = 256;
                    AES.BlockSize = 128;
                    var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                    AES.Key = key.GetBytes(AES.KeySize / 8);
                    AES.IV = key.GetBytes(AES.BlockSize / 8);
                    AES.Mode = CipherMode.CBC;

                    using (var cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                        // With a wrong key the padding check on close normally throws
                        // CryptographicException, which TransformFile reports as false.
                        cs.Close();
                    }
                    decryptedBytes = ms.ToArray();
                }
            }
            return decryptedBytes;
        }
    }
}
