// Stand-in for the maker's COM client library ATLPARSERLib: reads the "key=value" lines of a
// recorder server's reply (the format ATLREQUESTLib.Request writes).
using System.Collections.Generic;
using System.Text;

namespace ATLPARSERLib
{
    public class Parser
    {
        private readonly StringBuilder _data = new StringBuilder();
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        /// <summary>The text to parse, whole; DataEnd parses it.</summary>
        public string Data
        {
            get { return _data.ToString(); }
            set { _data.Clear().Append(value); }
        }

        public int Length => _data.Length;

        public void DataChunk(string chunk)
        {
            _data.Append(chunk);
        }

        public void DataEnd()
        {
            _fields.Clear();
            foreach (string line in _data.ToString().Split('\n'))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                {
                    _fields[line.Substring(0, index)] = Unescape(line.Substring(index + 1).TrimEnd('\r'));
                }
            }
        }

        public string Field(string name)
        {
            return Field(name, "");
        }

        public string Field(string name, string defaultValue)
        {
            string value;
            return _fields.TryGetValue(name, out value) ? value : defaultValue ?? "";
        }

        private static string Unescape(string value)
        {
            var text = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                    text.Append(value[i] == 'n' ? '\n' : value[i]);
                }
                else
                {
                    text.Append(value[i]);
                }
            }
            return text.ToString();
        }
    }
}
