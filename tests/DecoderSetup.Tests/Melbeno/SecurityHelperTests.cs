/*
 * Checks the encoding used for stored decoder passwords: EncodeText output must not contain the
 * password and must decode back to it. DecodeText returns an empty string, rather than throwing,
 * both for text that is not Base64 and for Base64 text that is not a stored value.
 */
using Melbeno.LockedRecord.Common;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    /// <summary>
    /// The decoder passwords that the decoder list keeps in pwd.json.
    /// </summary>
    public class SecurityHelperTests
    {
        [Fact]
        public void StoredPasswordReadsBack_AndIsNotThePassword()
        {
            string stored = SecurityHelper.EncodeText("Secret123");

            Assert.NotEqual("Secret123", stored);
            Assert.DoesNotContain("Secret123", stored);
            Assert.Equal("Secret123", SecurityHelper.DecodeText(stored));
        }

        [Fact]
        public void UnreadableStoredText_GivesEmptyPassword()
        {
            Assert.Equal("", SecurityHelper.DecodeText("not base64 !"));
            Assert.Equal("", SecurityHelper.DecodeText("AAAA"));
        }
    }
}
