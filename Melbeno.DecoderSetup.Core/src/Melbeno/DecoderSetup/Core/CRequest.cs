using ATLREQUESTLib;
using ATLSOCKETLib;
using System;
using System.Runtime.InteropServices;

namespace Melbeno.DecoderSetup.Core
{
    /// <summary>
    /// Wraps the COM request object so it can be released by Dispose or, failing that, by the
    /// finalizer.
    /// </summary>
    public class CRequest : IDisposable
    {
        #region Cleanup

        Request m_oRequest;

        public bool IsDisposed;

        public CRequest()
        {
            m_oRequest = new Request();
        }

        public void Dispose()
        {           
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls, and a finalizer after Dispose, do nothing.
            if (!IsDisposed)
            {
  
                if (m_oRequest != null)
                {
                    // Releases the COM reference at once rather than waiting for the runtime
                    // wrapper to be collected; the request must not be used afterwards.
                    if (Marshal.IsComObject(m_oRequest)) Marshal.ReleaseComObject(m_oRequest);
                    m_oRequest = null;
                }                
                IsDisposed = true;
            }
        }

        ~CRequest()
        {
           
            Dispose(false);
          
        }

        #endregion

        #region Request
        /// <summary>
        /// Returns a string represenation of the specified eCmd
        /// </summary>        
        public string CommandString(eCommand eCmd)
        {
            return m_oRequest.CommandString(eCmd);
        }

        /// <summary>
        /// Returns the enumeration value of a specifid command string.
        /// </summary>        
        public eCommand CommandEnum(string sCommand)
        {
            return m_oRequest.CommandEnum(sCommand);
        }

        public eCommand ServerCommand
        {
            get { return m_oRequest.ServerCommand; }
            set { m_oRequest.ServerCommand = value; }
        }
        /// <summary>
        /// Regular command data
        /// </summary>
        public string Data()
        {
            return m_oRequest.Data();
        }
        /// <summary>
        /// Prefixes a [[0000000000]] (number of zeros in the length of Data())
        /// </summary>        
        public string DataEx()
        {
            string data = m_oRequest.Data();
            // The length is padded to ten digits, so 42 characters of data give "[[0000000042]]"
            // followed by the data.
            return "[[" + data.Length.ToString("0000000000") + "]]" + data;
        }
        /// <summary>
        /// Compressed, and Prefixes a [[0000000000]] (number of zeros in the length of Data())
        /// </summary>        
        public byte[] CompressedDataEx(int nCompressionLevel)
        {
            return (byte[])m_oRequest.CompressedDataEx(nCompressionLevel);
        }
        /// <summary>
        /// Add a param to the current request.
        /// </summary>        
        public void AddParam(string sKey, string sValue)
        {
            m_oRequest.AddParam(sKey, sValue);
        }
        /// <summary>
        /// Reads a file in, and adds the data to the current request.
        /// </summary>        
        public void AddParamFromFile(string sKey, string sFileName, bool bBase64Encode = false)
        {
            m_oRequest.AddParamFromFile(sKey, sFileName, bBase64Encode);
        }
        /// <summary>
        /// Adds an embedded request to the current request.
        /// </summary>        
        public void AddEmbeddedRequest(eCommand cmd2Embedded, string requestData)
        {
            m_oRequest.AddEmbeddedRequestData(cmd2Embedded,requestData);
        }
        #endregion
    }
}
