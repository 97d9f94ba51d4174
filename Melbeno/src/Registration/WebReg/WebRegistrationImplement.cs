/*
 * Talks to the web registration service over HTTP. FetchHtmlXmlOnline sends an MD5 of the serial
 * number combined with a salt constant, never the plain serial, and returns the response body as
 * text. CheckWebConnection only tests whether WEB_UTC_TIMESTAMP_URL can be opened. Both report
 * failure through their return value instead of throwing.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Melbeno.Registration.WebReg
{
    public class WebRegistrationImplement
    {
        private const string SECRECT_SALT_STRING = "<SALT_PLACEHOLDER>";
        private const string WEB_REG_URL_FORMAT = "https://webreg.example/melbeno-get-registration-information.aspx?sn=";
        private const string WEB_UTC_TIMESTAMP_URL = "https://webreg.example/utc.aspx";

        public string FetchHtmlXmlOnline(string serialNumber)
        {
            // The serial comes first and the salt second, so the same serial always produces the
            // same 32-character uppercase hex value in the query string.
            string saltString = CalculateMD5Hash(serialNumber + SECRECT_SALT_STRING);
            string url = WEB_REG_URL_FORMAT + saltString;

            return FetchHtmlByUrl(url);
        }

        private string FetchHtmlByUrl(string url)
        {
            string htmlString = string.Empty;
            try
            {
                WebRequest request = WebRequest.Create(url);
                if (request != null)
                {
                    WebResponse response = request.GetResponse();
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                        {
                            htmlString = streamReader.ReadToEnd();
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Any failure, including a network error or an HTTP error status, yields an empty
                // string, which callers cannot tell apart from an empty response body.
                htmlString = string.Empty;
            }
            return htmlString;
        }

        private string CalculateMD5Hash(string combinedString)
        {
            MD5 md5Hasher = MD5.Create();
            // ASCII encoding turns each non-ASCII character into '?', so two serials that differ
            // only in such characters produce the same hash.
            byte[] dataCombined = Encoding.ASCII.GetBytes(combinedString);
            byte[] hashValue = md5Hasher.ComputeHash(dataCombined);

            StringBuilder builder = new StringBuilder();
            for (int index = 0; index < hashValue.Length; index++)
            {
                // "X2" writes each of the 16 hash bytes as two uppercase hex digits; e.g. the byte
                // 10 becomes "0A".
                builder.Append(hashValue[index].ToString("X2"));
            }
            return builder.ToString().ToUpper();
        }

        public static bool CheckWebConnection()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // The stream is opened and disposed without being read, so a successful open
                    // alone returns true.
                    using (client.OpenRead(WEB_UTC_TIMESTAMP_URL))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
