/*
 * Combines ECDH key agreement with AES-GCM. Encryption derives the AES key from Alice's private D
 * and Bob's public X/Y. It encrypts into nonce, tag, ciphertext as AesGcmCrypto does, then
 * prefixes Alice's public key so the receiver can compute the same key. Decryption reads the
 * sender's public key from that prefix and pairs it with this instance's Alice private D, so the
 * receiving side must pass its own key pair as alice. With PointXOnly the Y coordinate is omitted
 * and ECDHKeyExchange recomputes it from X.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Melbeno.Crypto
{
    public class AesGcmDHCrypto : CryptoBase
    {
        private static int IVSize = 12;
        private static int TagSize = 16;

        /// <summary>
        /// Local key pair: D is used for every agreement and X/Y are written into each ciphertext.
        /// </summary>
        private ECDHKeyExchange.ECDHParametersBase64 AliceParameters;
        /// <summary>
        /// Remote public key used only when encrypting.
        /// </summary>
        private ECDHKeyExchange.ECDHParametersBase64 BobParameters;
        private bool PointXOnly;

        public AesGcmDHCrypto(ECDHKeyExchange.ECDHParametersBase64 alice, 
                            ECDHKeyExchange.ECDHParametersBase64 bob, 
                            bool pointXOnly = false,
                            Encoding encoding = null,
                            EncoderMode encoderMode = EncoderMode.Base64Encoder)
        {
            Mode = encoderMode;
            Encode = encoding ?? Encoding.Default;
            AliceParameters = alice;
            BobParameters = bob;
            BobParameters.D = "";
            PointXOnly = pointXOnly;
        }

        protected override byte[] EncryptEx(byte[] toEncrypt)
        {
            // The key is the SHA-256 of the ECDH shared secret (see ECDHKeyExchange), so it is 32
            // bytes and gives AES-256.
            using (var aesGcm = new AesGcm(GetAesKey(BobParameters.X, BobParameters.Y)))
            {
                var iv = new byte[IVSize];
                RandomNumberGenerator.Fill(iv);

                var tag = new byte[TagSize];
                var cipherBytes = new byte[toEncrypt.Length];

                aesGcm.Encrypt(iv, toEncrypt, cipherBytes, tag);
                // Payload is nonce (12), tag (16), ciphertext; the public-key prefix is added
                // before it.
                var payload = MergeArrays([iv, tag, cipherBytes]);

                // pack in the public key - first 4 bytes is the key lengths
                return MergePublicKeyToPayload(Convert.FromBase64String(AliceParameters.X), PointXOnly ? null : Convert.FromBase64String(AliceParameters.Y), payload);
            }
        }

        protected override byte[] DecryptEx(byte[] toDecrypt)
        {
            // Parts are sender X, sender Y (empty when only X was sent) and nonce|tag|ciphertext.
            var payload = SplitPublicKeyFromPayload(toDecrypt);
            // An empty Y makes ECDHKeyExchange derive Y from X on the P-521 curve.
            using (var aesGcm = new AesGcm(GetAesKey(payload[0], payload[1])))
            {
                var iv = payload[2].AsSpan(0, IVSize).ToArray();
                var tag = payload[2].AsSpan(IVSize, TagSize).ToArray();
                var cipherBytes = payload[2].AsSpan(IVSize + TagSize, payload[2].Length - IVSize - TagSize).ToArray();

                var decryptedBytes = new byte[cipherBytes.Length];
                aesGcm.Decrypt(iv, cipherBytes, tag, decryptedBytes);
                return decryptedBytes;
            }
        }

        /// <summary>
        /// Byte overload for coordinates read from a payload; the string overload below takes the
        /// Base64 coordinates kept in the parameters.
        /// </summary>
        private byte[] GetAesKey(byte[] x, byte[] y)
        {
            return ECDHKeyExchange.GenerateSharedKey(AliceParameters.D, x, y);
        }        
        private byte[] GetAesKey(string x, string y)
        {
            return ECDHKeyExchange.GenerateSharedKey(AliceParameters.D, x, y);
        }

        private byte[][] SplitPublicKeyFromPayload(byte[] payload)
        {
            // first 4 bytes is the lengths of the public keys
            var xSizeBytes = payload.AsSpan(0, 2).ToArray();
            var ySizeBytes = payload.AsSpan(2, 2).ToArray();
            // Lengths are big-endian 16-bit values: bytes 0x00, 0x42 give 66.
            int xSize = (xSizeBytes[0] * 256) + xSizeBytes[1];
            int ySize = (ySizeBytes[0] * 256) + ySizeBytes[1];
            var x = payload.AsSpan(4, xSize).ToArray();
            var y = payload.AsSpan(4 + xSize, ySize).ToArray();
            // Everything after the key coordinates is the AES-GCM payload.
            var rest = payload.AsSpan(4 + xSize + ySize, payload.Length-(4 + xSize + ySize)).ToArray();

            return [x, y, rest];
        }

        private byte[] MergePublicKeyToPayload(byte[] x, byte[] y, byte[] payload)
        {
            // Writes the length high byte first, so 66 becomes {0, 66}, matching
            // SplitPublicKeyFromPayload.
            var xSizeBytes = new byte[]{ (byte)(x.Length/256), (byte)(x.Length%256) };
            // A zero Y length tells the receiver to recompute Y; EncryptEx passes null for y
            // exactly when PointXOnly is set.
            if (PointXOnly || y is null)
            {
                var zeroSizeBytes = new byte[] { 0, 0 };
                return MergeArrays([xSizeBytes, zeroSizeBytes, x, payload]);
            }
            var ySizeBytes = new byte[]{ (byte)(y.Length/256), (byte)(y.Length%256) };
            // Full layout: 4 length bytes, X, Y, then 28 + n bytes of GCM payload.
            return MergeArrays([xSizeBytes, ySizeBytes, x, y, payload]);
        }
    }
}
