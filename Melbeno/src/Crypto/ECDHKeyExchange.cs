using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.Text;
using System.Text.Json;

namespace Melbeno.Crypto
{
    public class ECDHKeyExchange
    {
        public class ECDHParametersBase64
        {
            public string D { get; set; }   // Base64 encoded private key
            public string X { get; set; }   // Base64 encoded public key X coordinate
            public string Y { get; set; }   // Base64 encoded public key Y coordinate
        }

        public static ECDHParametersBase64 ECDHParametersBase64FromJson(string keyJson)
        {
            return JsonSerializer.Deserialize<ECDHParametersBase64>(keyJson);
        }

        public static string ECDHParametersBase64ToJson(ECDHParametersBase64 keyParam)
        {
            return JsonSerializer.Serialize(keyParam);
        }


        public static string[] GenerateKeyPairSubjectPublicKeyInfo()
        {
            // Curve parameters for ECDH (P-521)
            var ecParams = NistNamedCurves.GetByName("P-521");
            var domainParams = new ECDomainParameters(ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());
            // Generate key pair
            var keyGen = (ECKeyPairGenerator)GeneratorUtilities.GetKeyPairGenerator("ECDH");
            keyGen.Init(new ECKeyGenerationParameters(domainParams, new SecureRandom()));
            var keyPair = keyGen.GenerateKeyPair();
            // Extract private key
            var privateKey = (ECPrivateKeyParameters)keyPair.Private;
            // Convert keys to Base64 strings
            string privateKeyBase64 = Convert.ToBase64String(privateKey.D.ToByteArray());
            string subjectPublicKeyInfo = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keyPair.Public).GetEncoded());

            return [privateKeyBase64, subjectPublicKeyInfo];
        }


        public static string GenerateKeyPairJson()
        {
            string[] keyPair = GenerateKeyPairStrings();
            return ECDHParametersBase64ToJson(new ECDHParametersBase64()
            {
                D = keyPair[0],
                X = keyPair[1],
                Y = keyPair[2],
            });
        }


        public static string[] GenerateKeyPairStrings()
        {
            var keyPair = GenerateKeyPairByteArrays();
            return new string[]
            {
                Convert.ToBase64String(keyPair[0]),
                Convert.ToBase64String(keyPair[1]),
                Convert.ToBase64String(keyPair[2]),
            };
        }


        /// <summary>
        /// Generate ECDH Key Pair
        /// </summary>
        public static byte[][] GenerateKeyPairByteArrays()
        {
            // Curve parameters for ECDH (P-521)
            var ecParams = NistNamedCurves.GetByName("P-521");
            var domainParams = new ECDomainParameters(ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());

            // Generate key pair
            var keyGen = (ECKeyPairGenerator)GeneratorUtilities.GetKeyPairGenerator("ECDH");
            keyGen.Init(new ECKeyGenerationParameters(domainParams, new SecureRandom()));
            var keyPair = keyGen.GenerateKeyPair();

            // Extract private key
            var privateKey = (ECPrivateKeyParameters)keyPair.Private;
            var publicKey = (ECPublicKeyParameters)keyPair.Public;

            // Return the private key and the public key coordinates as byte arrays
            return [privateKey.D.ToByteArray(), publicKey.Q.AffineXCoord.ToBigInteger().ToByteArray(), publicKey.Q.AffineYCoord.ToBigInteger().ToByteArray()];
        }

        public static string GenerateSharedKeyJson(string privateJson, string publicJson)
        {
            var sharedKey = GenerateSharedKey(privateJson, publicJson);
            return Convert.ToBase64String(sharedKey);
        }


        public static byte[] GenerateSharedKey(string privateJson, string publicJson)
        {
            var keyParam = ECDHParametersBase64FromJson(privateJson);
            var publicParam = ECDHParametersBase64FromJson(publicJson);
            return GenerateSharedKey(keyParam.D, Convert.FromBase64String(publicParam.X), Convert.FromBase64String(publicParam.Y));
        }

        public static byte[] GenerateSharedKey(string d, string x, string y)
        {
            return GenerateSharedKey(d, Convert.FromBase64String(x), Convert.FromBase64String(y));
        }

        public static byte[] GenerateSharedKey(string d, byte[] x, byte[] y)
        {
            return GenerateSharedKey(Convert.FromBase64String(d), x, y);
        }

        /// <summary>
        /// Compute (alice) shared secret:
        /// Alice computes the shared secret using her private key and Bob’s
        /// public key (received from Bob).
        /// Alice uses Bob’s public keys to complete the ECDH process.
        /// </summary>
        /// <param name="d">
        /// Alices secret private key
        /// </param>
        /// <param name="x">
        /// Bob's public key X coordinate
        /// </param>
        /// <param name="y">
        /// Bob's public key Y coordinate
        /// </param>
        /// <returns>
        /// Shared key based on "The ECDH method"
        /// </returns>
        public static byte[] GenerateSharedKey(byte[] d, byte[] x, byte[] y)
        {
            var ecParams = NistNamedCurves.GetByName("P-521");
            var domainParams = new ECDomainParameters(ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());

            ECPrivateKeyParameters alicePrivateKey = new ECPrivateKeyParameters(new Org.BouncyCastle.Math.BigInteger(d), domainParams);
            Org.BouncyCastle.Math.BigInteger bobYInt = y.Length == 0 ? new Org.BouncyCastle.Math.BigInteger(GetYFromX(ecParams.Curve, x)) : new Org.BouncyCastle.Math.BigInteger(y);
            var bobPublicKey = new ECPublicKeyParameters(ecParams.Curve.CreatePoint(new Org.BouncyCastle.Math.BigInteger(x), bobYInt), domainParams);
            return GenerateSharedKey(bobPublicKey, alicePrivateKey);
        }

        private static byte[] GenerateSharedKey(ECPublicKeyParameters bobPublicKey, AsymmetricKeyParameter alicePrivateKey)
        {
            // Calculate shared secret
            var agreement = AgreementUtilities.GetBasicAgreement("ECDH");
            agreement.Init(alicePrivateKey);
            var bytesOut = agreement.CalculateAgreement(bobPublicKey).ToByteArray();
            int expectedCount = agreement.GetFieldSize();
            byte[] bytes;
            if (bytesOut.Length == expectedCount)
            {
                bytes = bytesOut;
            }
            else
            {
                // raw agreement output may have leading zeros chopped off
                bytes = new byte[expectedCount];
                Buffer.BlockCopy(bytesOut, 0, bytes, expectedCount - bytesOut.Length, bytesOut.Length);
            }

            // Create the KDF and derive the AES key
            IDigest hash = new Sha256Digest();
            var sharedkey = new byte[hash.GetDigestSize()];
            hash.BlockUpdate(bytes, 0, bytes.Length);
            hash.DoFinal(sharedkey, 0);
            return sharedkey;
        }

        private static byte[] GetYFromX(ECCurve curve, byte[] x)
        {
            ECFieldElement xx = curve.FromBigInteger(new Org.BouncyCastle.Math.BigInteger(x));
            ECFieldElement yy = xx.Square().Add(curve.A).Multiply(xx).Add(curve.B).Sqrt(); // A and B are constants
            if (yy is null)
                throw new Exception("Invalid point compression");
            var yy1 = yy.ToBigInteger();
            var yy2 = yy.Negate().ToBigInteger();
            var result = yy1.CompareTo(yy2) == -1 ? yy1 : yy2;
            return result.ToByteArray();
        }
    }
}
