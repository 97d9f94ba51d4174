/*
 * Encrypts and decrypts byte arrays with AES-GCM, plugging into the string-level Encrypt/Decrypt
 * wrappers of CryptoBase. Every encryption draws a fresh random 12-byte nonce and lays out its
 * output as nonce, 16-byte tag, then ciphertext; decryption slices that same layout back apart. A
 * constructor flag picks which of two built-in keys GetSecretKey returns.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Melbeno.Crypto
{
    public class AesGcmCrypto : CryptoBase
    {
        private static int IVSize = 12;
        private static int TagSize = 16;

        private bool DBEcryption;

        /// <summary>
        /// Shared instance using hex text, Encoding.Default and the database key;
        /// ValidateEncryption always decrypts through this instance.
        /// </summary>
        public static AesGcmCrypto AES = new AesGcmCrypto(Encoding.Default, EncoderMode.HexEncoder, true);

        public AesGcmCrypto(Encoding encoding = null, EncoderMode encoderMode = EncoderMode.Base64Encoder, bool dbEncryption = false)
        {
            Mode = encoderMode;
            Encode = encoding ?? Encoding.Default;
            DBEcryption = dbEncryption;
        }

        // To determine whether to encrypt the plaintext or not
        public (bool isencrypted, string ret) ValidateEncryption(string encrypted)
        {
            try{
                // Uses the static AES instance, not this object, so success depends on hex input
                // and the database key whatever this instance was built with.
                return (true, AES.Decrypt(encrypted));
            } catch (Exception){
                // Any exception (bad hex, input under 28 bytes, tag mismatch) is treated as not
                // encrypted.
                return (false, "");
            }
        }

        protected override byte[] EncryptEx(byte[] toEncrypt)
        {
           using (var aesGcm = new AesGcm(GetSecretKey()))
            {
                var iv = new byte[IVSize];
                RandomNumberGenerator.Fill(iv);

                var tag = new byte[TagSize];
                var plaintext = toEncrypt;
                var cipherBytes = new byte[plaintext.Length];

                aesGcm.Encrypt(iv, plaintext, cipherBytes, tag);
                // GCM ciphertext is as long as the plaintext, so 5 plaintext bytes give 12 + 16 +
                // 5 = 33 output bytes.
                return MergeArrays([iv, tag,  cipherBytes]);
            }
        } // End of EncryptEx

        protected override byte[] DecryptEx(byte[] toDecrypt)
        {
            using (var aesGcm = new AesGcm(GetSecretKey()))
            {
                // Input shorter than 28 bytes makes the slicing throw.
                var iv = toDecrypt.AsSpan(0, IVSize).ToArray();
                var tag = toDecrypt.AsSpan(IVSize, TagSize).ToArray();
                var cipherBytes = toDecrypt.AsSpan(IVSize + TagSize, toDecrypt.Length - IVSize - TagSize).ToArray();

                var decryptedBytes = new byte[cipherBytes.Length];
                // AesGcm.Decrypt throws when the tag does not authenticate the ciphertext, so
                // altered data never returns plaintext.
                aesGcm.Decrypt(iv, cipherBytes, tag, decryptedBytes);
                return decryptedBytes;
            }
        } // End of DecryptEx
        /// <summary>
        /// Virtual so a subclass can supply its own key; DBEcryption selects one of two fixed ASCII
        /// keys.
        /// </summary>
        protected virtual byte[] GetSecretKey()
        {
            if (DBEcryption)
            {
                return Encoding.ASCII.GetBytes("DB_KEY_PLACEHOLDER_0123456789ABC");
            }
            else
            {                
                return Encoding.ASCII.GetBytes("APP_KEY_PLACEHOLDER_0123456789AB");
            }
        }
    }
}
