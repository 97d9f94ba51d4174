/*
 * Creates NIST curve key pairs with .NET ECDsa and packs their parameters into Base64 strings. The
 * private string is Base64 of ASCII JSON holding the curve OID (itself JSON-serialized), D, X and
 * Y. CreateECParameters reverses that packing, and CreateECDiffieHellmanCngInstance imports the
 * result into a CNG ECDH object that derives keys by SHA-256 hashing. The public string is the
 * Base64 of that object's exported public key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Melbeno.Crypto
{
    public class ECDHKeyExchangeBak
	{
        internal class _ECParameter
        {
            public string Oid { get; set; }
            public byte[] D { get; set; }
            public byte[] X { get; set; }
            public byte[] Y { get; set; }
        }

		public static string[] GenerateECDHKeyPair(string curveName = "nistP521")
		{
			ECParameters keys;
			ECDsa ecdsa;
			// Any unrecognised curve name falls back to P-521.
			switch (curveName)
			{
				case "nistP521":
					ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP521);
					break;

				case "nistP384":
					ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP384);
					break;

				case "nistP256":
					ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP256);
					break;

				default:
					ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP521);
					break;
			}

			// Passing true includes the private scalar D in the export.
			keys = ecdsa.ExportParameters(true);
            _ECParameter p = new()
            {
                Oid = JsonSerializer.Serialize(keys.Curve.Oid),
                D = keys.D,
                X = keys.Q.X,
                Y = keys.Q.Y
            };
			// System.Text.Json writes the byte arrays as Base64 strings inside the JSON.
			string priv = Convert.ToBase64String(Encoding.ASCII.GetBytes(JsonSerializer.Serialize(p)));
			// The public key is obtained by re-importing the private string just built, so the two
			// strings always describe one key pair.
			string pub = Convert.ToBase64String(CreateECDiffieHellmanCngInstance(priv).PublicKey.ToByteArray());
			return [priv, pub];
		}

		public static ECParameters CreateECParameters(string jsonECDH)
		{
			// Expects exactly the format produced by GenerateECDHKeyPair.
			_ECParameter? p = JsonSerializer.Deserialize<_ECParameter>(Encoding.ASCII.GetString(Convert.FromBase64String(jsonECDH)));
            Oid oid = JsonSerializer.Deserialize<Oid>(p.Oid);
            byte[] d = p.D;
            byte[] x = p.X;
            byte[] y = p.Y;
            return new()
            {
                Curve = ECCurve.CreateFromOid(oid),
                D = d,
                Q = new()
                {
                    X = x,
                    Y = y
                },
            };
        }

		public static ECDiffieHellmanCng CreateECDiffieHellmanCngInstance(string jsonECDH)
		{
			// Hash derivation with SHA-256 means derived keys are SHA-256 digests of the shared
			// secret.
			ECDiffieHellmanCng dhKey = new()
			{
				KeyDerivationFunction = ECDiffieHellmanKeyDerivationFunction.Hash,
				HashAlgorithm = CngAlgorithm.Sha256
			};
			dhKey.ImportParameters(CreateECParameters(jsonECDH));
			return dhKey;
		}
	}
}
