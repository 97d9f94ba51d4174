/*
 * Contract for the crypto classes: text encoding, output text mode, and string Encrypt/Decrypt;
 * CryptoBase treats mode 0 as Base64.
 */
using System.Text;

namespace Melbeno.Crypto
{
    public enum EncoderMode
    {
        Base64Encoder = 0,
        HexEncoder = 1
    }

    public interface ICryptoBase
    {
        Encoding Encode { get; set; }
        EncoderMode Mode { get; set; }
        string Encrypt(string data);
        string Decrypt(string data);
    } // End of interface ICryptoBase
}
