/*
 * Checks ECDH key agreement with ECDHKeyExchange. Key pairs come either as JSON or as string
 * arrays whose entries are used as own index 0 with peer indexes 1 and 2. The tests show that both
 * sides derive the same 32-byte key and that the Base64 JSON variant holds the same bytes. They
 * also show that a different peer gives a different key, that the peer's X alone gives the same
 * key as X and Y together, and that an altered Y throws.
 */
using System;
using global::Melbeno.Crypto;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    /// <summary>
    /// ECDH key exchange (P-521) with the BouncyCastle-based ECDHKeyExchange.
    /// </summary>
    public class KeyExchangeTests
    {
        [Fact]
        public void SharedKey_AgreesOnBothSides_AndDiffersForAnotherKey()
        {
            string alice = ECDHKeyExchange.GenerateKeyPairJson();
            string bob = ECDHKeyExchange.GenerateKeyPairJson();

            // Each side passes its own pair first and the other's second, and the two results must
            // match byte for byte.
            byte[] aliceKey = ECDHKeyExchange.GenerateSharedKey(alice, bob);
            byte[] bobKey = ECDHKeyExchange.GenerateSharedKey(bob, alice);

            Assert.Equal(32, aliceKey.Length);
            Assert.Equal(aliceKey, bobKey);
            Assert.Equal(aliceKey, Convert.FromBase64String(ECDHKeyExchange.GenerateSharedKeyJson(alice, bob)));
            // A fresh third key pair as peer must produce a different key.
            Assert.NotEqual(aliceKey, ECDHKeyExchange.GenerateSharedKey(alice, ECDHKeyExchange.GenerateKeyPairJson()));
        }

        [Fact]
        public void SharedKey_FromThePublicXAlone_IsTheSame()
        {
            string[] alice = ECDHKeyExchange.GenerateKeyPairStrings();
            string[] bob = ECDHKeyExchange.GenerateKeyPairStrings();

            byte[] full = ECDHKeyExchange.GenerateSharedKey(alice[0], bob[1], bob[2]);
            // An empty Y array with the peer's X bytes must give the same key as the full X and Y
            // strings.
            byte[] fromX = ECDHKeyExchange.GenerateSharedKey(alice[0], Convert.FromBase64String(bob[1]), new byte[0]);

            Assert.Equal(full, fromX);
            var parsed = ECDHKeyExchange.ECDHParametersBase64FromJson(ECDHKeyExchange.GenerateKeyPairJson());
            // The JSON parser must return at least one non-empty Base64 field out of D, X and Y.
            Assert.False(string.IsNullOrEmpty(parsed.D + parsed.X + parsed.Y));
        }

        [Fact]
        public void SharedKey_WithATamperedPublicKey_Fails()
        {
            string[] alice = ECDHKeyExchange.GenerateKeyPairStrings();
            string[] bob = ECDHKeyExchange.GenerateKeyPairStrings();
            byte[] y = Convert.FromBase64String(bob[2]);
            // Flipping the lowest bit of Y's last byte leaves an X and Y that no longer belong
            // together, and the key computation is expected to throw.
            y[y.Length - 1] ^= 1;

            Assert.ThrowsAny<Exception>(() => ECDHKeyExchange.GenerateSharedKey(alice[0], Convert.FromBase64String(bob[1]), y));
        }
    }
}
