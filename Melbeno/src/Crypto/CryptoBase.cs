/*
 * Base class that turns text encryption into byte encryption. Encrypt converts text to bytes with
 * Encode, calls EncryptEx, and renders the result as Base64 or uppercase hex; Decrypt runs those
 * steps in reverse. Subclasses override EncryptEx/DecryptEx, whose base versions return null, and
 * reuse MergeArrays to build framed output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Melbeno.Crypto
{
    public class CryptoBase : ICryptoBase
    {
        public EncoderMode Mode { get; set; }
        public Encoding Encode { get; set; } = Encoding.Default;

        /// <summary>
        /// Returns null for empty or odd-length input or any non-hex character.
        /// </summary>
        protected static byte[] HexToByte(string szHex)
        {
            int nLen = szHex.Length;

            if (nLen <= 0 || nLen % 2 != 0)
            {
                return null;
            }

            int ByteLen = nLen / 2;
            uint B, L;
            byte[] pByte = new byte[ByteLen];

            for (int nCnt = 0; nCnt < ByteLen; nCnt++)
            {
                // Characters from 'A' upward subtract 'A' - 10, so 'A'..'F' map to 10..15;
                // lowercase letters land at 16 or above and are rejected, as are characters below
                // '0', which wrap to large unsigned values.
                B = szHex[nCnt * 2] - (uint)(szHex[nCnt * 2] >= 'A' ? 'A' - 10 : '0');

                if (B >= 16)
                {
                    return null;
                }

                L = szHex[nCnt * 2 + 1] - (uint)(szHex[nCnt * 2 + 1] >= 'A' ? 'A' - 10 : '0');

                if (L >= 16)
                {
                    return null;
                }

                // Example: "3F" gives B = 3, L = 15, byte 0x3F = 63.
                pByte[nCnt] = (byte)((B << 4) | L);
            }

            return pByte;
        } // End of HexToByte

        protected static string ByteToHex(byte[] vByte)
        {
            // Null or empty input yields null, not an empty string.
            if (vByte == null || vByte.Length < 1)
            {
                return null;
            }

            StringBuilder szHex = new StringBuilder(vByte.Length * 2);

            for (int nCnt = 0; nCnt < vByte.Length; nCnt++)
            {
                if (vByte[nCnt] < 0)
                {
                    return null;
                }

                uint temp = (uint)(vByte[nCnt] / 16);
                // Emits uppercase digits: 0xAB gives 10 then 11, so "AB", which HexToByte accepts
                // back.
                szHex.Append((char)(temp + (char)(temp <= 9 ? '0' : 'A' - 10)));

                temp = (uint)(vByte[nCnt] % 16);
                szHex.Append((char)(temp + (char)(temp <= 9 ? '0' : 'A' - 10)));
            }

            return szHex.ToString();
        } // End of ByteToHex

        protected byte[] MergeArrays(params byte[][] arrays)
        {
            // Concatenates the arrays in argument order into one buffer sized to their total
            // length.
            byte[] arrCombined = new byte[arrays.Sum(a => a.Length)];
            var offset = 0;

            for(int i = 0; i < arrays.GetLength(0); i++)
            {
                arrays[i].CopyTo(arrCombined, offset);
                offset += arrays[i].Length;
            }

            return arrCombined;
        } // End of MergeArrays

        public string Encrypt(string data, EncoderMode em)
        {
            // Zero is Base64Encoder; every other mode value produces hex.
            if (em == 0)
            {
                return Convert.ToBase64String(EncryptEx(Encode.GetBytes(data)));
            }
            else 
            {
                return ByteToHex(EncryptEx(Encode.GetBytes(data)));
            }
        } // End of Encrypt

        public string Decrypt(string data, EncoderMode em)
        {
            // In hex mode, invalid hex makes HexToByte return null, and that null is passed on to
            // DecryptEx.
            return Encode.GetString(em == 0 ?
                DecryptEx(Convert.FromBase64String(data)) : DecryptEx(HexToByte(data)));
        } // End of Decrypt

        /// <summary>
        /// These overloads use the instance's configured Mode.
        /// </summary>
        public string Encrypt(string data) => Encrypt(data, Mode);
        public string Decrypt(string data) => Decrypt(data, Mode);

        protected virtual byte[] EncryptEx(byte[] toEncrypt)
        {
            return null;
        } // End of EncryptEx

        protected virtual byte[] DecryptEx(byte[] ToDecrypt)
        {
            return null;
        } // End of DecryptEx
    }
}
