/*
 * Holds the fields of a service status text, which Parse fills in. Parse splits the text on
 * newlines and stops at the first blank line. It stores the first line as the name, splits each
 * later line that has a colon into a label and a value, and copies known labels into the matching
 * field. Fields start as empty strings and false, and a repeated Parse overwrites only the fields
 * whose labels appear again.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;

namespace ServiceUtil
{
    class SystemCtlStatus
    {
        /// <summary>
        /// These two are derived from the Loaded and Active texts rather than stored as raw text.
        /// </summary>
        private bool actived = false;
        private bool enabled = false;

        /// <summary>
        /// Read-only views; Parse is the only code that sets the backing fields.
        /// </summary>
        public string Name { get { return name; } }
        public string Loaded { get { return loaded; } }
        public bool Actived { get { return actived; } }
        public bool Enabled { get { return enabled; } }
        public string Pid { get { return pid; } }
        public string Process { get { return process; } }
        public string Tasks { get { return tasks; } }
        public string Memory { get { return memory; } }
        public string Cpu { get { return cpu; } }
        public string CGroup { get { return cgroup; } }

        private string name = "";
        private string loaded = "";
        private string pid = "";
        private string process = "";
        private string tasks = "";
        private string memory = "";
        private string cpu = "";
        private string cgroup = "";

        public void Parse(string statusText)
        {
            // Splitting only on '\n' leaves a trailing '\r' on each line of CRLF text, and it
            // stays in the stored values.
            var lines = statusText.Split('\n');
            int i = 0;
            
            foreach(var line in lines)
            {
                // Anything after the first blank or whitespace-only line is ignored, even lines
                // with known labels.
                if (line.Trim().Length == 0)
                {
                    break;
                }

                // i counts every line, including lines without a colon, so only the very first
                // line becomes the name, stored untrimmed.
                if (i == 0)
                {
                    name = line;
                }
                else
                {
                    string parameter = "";
                    string value = "";
                    // Splits on every colon, so the value is only the text between the first and
                    // second colon. "Memory: 12.3M" gives " 12.3M" with its leading space, and a
                    // value that contains its own colon is cut there.
                    var arrayParams = line.Split(':');
                    if (arrayParams.Count() > 1)
                    {
                        // The label is trimmed, so indentation does not matter. Matching below is
                        // exact and case-sensitive, and unknown labels are ignored.
                        parameter = arrayParams[0].Trim();
                        try
                        {
                            value = arrayParams[1];
                        }
                        catch (IndexOutOfRangeException)
                        {
                        }

                        switch (parameter)
                        {
                            case "Loaded":
                                loaded = value;
                                // A unit is treated as enabled unless the Loaded text mentions
                                // "disabled", "masked" or "static".
                                if (value.Contains("disabled") || value.Contains("masked") || value.Contains("static")) { enabled = false; }
                                else { enabled = true; }
                                break;

                            case "Active":
                                // Only an Active text that starts with "active" counts as active;
                                // "failed", "activating" and "inactive" do not.
                                if (value.Trim().StartsWith("active")) { actived = true; }
                                else { actived = false; }
                                break;

                            case "Process":
                                process = value;
                                break;

                            // The label includes its inner space, and the PID is kept as raw text
                            // rather than a number.
                            case "Main PID":
                                pid = value;
                                break;

                            case "Tasks":
                                tasks = value;
                                break;

                            case "Memory":
                                memory = value;
                                break;
                            case "CPU":
                                cpu = value;
                                break;

                            case "CGroup":
                                cgroup = value;
                                break;

                        }
                    }
                }
                i++;
            }
        }

    }
}
