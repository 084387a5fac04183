/*
 * Checks that Cyrillic text comes back whole through Encrypt and Decrypt, and that Decrypt rejects
 * input Encrypt did not make.
 */
using System;
using Xunit;

namespace Helper.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void CyrillicTextComesBackWhole()
        {
            const string text = "Парола за сървъра: Тест 123!";
            string encrypted = Cryptography.Encrypt(text);

            Assert.NotEqual(text, encrypted);
            Assert.Equal(text, Cryptography.Decrypt(encrypted));
        }

        [Theory]
        [InlineData("парола")]
        [InlineData("abcd")]
        public void DecryptOfPlainTextThrows(string text)
        {
            // "парола" is not base64; "abcd" decodes to 3 bytes, too few for the 16-byte IV.
            Assert.ThrowsAny<Exception>(() => Cryptography.Decrypt(text));
        }
    }
}
