using System;
using System.Security.Cryptography;
using System.Text;

namespace Melbeno.LockedRecord.Common
{
    /// <summary>
    /// Protects stored passwords with the current user's data protection key; the stored text is
    /// Base64 and can be read back only by the same user.
    /// </summary>
    public static class SecurityHelper
    {
        public static string EncodeText(string text)
        {
            byte[] protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(text ?? ""), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedBytes);
        }

        /// <summary>
        /// Text that cannot be read back (not Base64, or protected by another user) gives an empty
        /// string, so a stored password that is no longer valid is simply asked for again.
        /// </summary>
        public static string DecodeText(string text)
        {
            try
            {
                byte[] plainBytes = ProtectedData.Unprotect(Convert.FromBase64String(text ?? ""), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
