// Stand-in for the maker's COM client library ATLREQUESTLib: builds a recorder-server request as
// plain text, a "Command=<name>" line and then one "key=value" line per parameter (in values, a
// backslash is written "\\" and a line break "\n"). ATLPARSERLib.Parser reads the same format.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ATLREQUESTLib
{
    public enum eCommand
    {
        eCheckServer,
        eLogin,
        eGetCameraNames,
        eGetIPCameraSettings,
        eGetServerSettings,
        eOnvifCommand
    }

    public class Request
    {
        private readonly StringBuilder _params = new StringBuilder();

        public eCommand ServerCommand { get; set; }

        public static string Escape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n");
        }

        public string CommandString(eCommand command)
        {
            return command.ToString().Substring(1);
        }

        public eCommand CommandEnum(string command)
        {
            return (eCommand)Enum.Parse(typeof(eCommand), "e" + command, true);
        }

        public string Data()
        {
            return "Command=" + CommandString(ServerCommand) + "\n" + _params;
        }

        public void AddParam(string key, string value)
        {
            _params.Append(key).Append('=').Append(Escape(value)).Append('\n');
        }

        public void AddParamFromFile(string key, string fileName, bool base64Encode)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            AddParam(key, base64Encode ? Convert.ToBase64String(bytes) : Encoding.UTF8.GetString(bytes));
        }

        /// <summary>Embeds another command's request data as one parameter of this request.</summary>
        public void AddEmbeddedRequestData(eCommand command, string requestData)
        {
            AddParam("EmbeddedRequest", "Command=" + CommandString(command) + "\n" + requestData);
        }

        /// <summary>The request data deflated, after a "[[length]]" prefix of the compressed size.</summary>
        public object CompressedDataEx(int compressionLevel)
        {
            byte[] data = Encoding.UTF8.GetBytes(Data());
            var output = new MemoryStream();
            using (var deflate = new DeflateStream(output, compressionLevel > 0 ? CompressionLevel.Optimal : CompressionLevel.NoCompression, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            byte[] prefix = Encoding.ASCII.GetBytes("[[" + output.Length.ToString("0000000000") + "]]");
            var result = new byte[prefix.Length + output.Length];
            prefix.CopyTo(result, 0);
            Array.Copy(output.ToArray(), 0, result, prefix.Length, output.Length);
            return result;
        }
    }
}
