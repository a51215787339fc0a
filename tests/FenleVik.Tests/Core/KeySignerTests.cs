/*
 * Signs a text with an encrypted private key from KeyGenerator and checks the signature with the
 * standard ECDsa API. The signature must be a DER sequence over SHA-256 of the UTF-8 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using FenleVik.Core.Security.Cryptography;
using Xunit;

namespace FenleVik.Tests.Core
{
    public class KeySignerTests
    {
        [Fact]
        public void Signature_VerifiesWithPublicKey_OnlyForSameContent()
        {
            KeyPair keyPair = KeyGenerator.Create().GenerateKeyPair();
            // The private key is exported as PEM encrypted with the passphrase.
            string privateKey = keyPair.ToEncryptedPrivateKeyString("secret");
            Assert.Contains("ENCRYPTED PRIVATE KEY", privateKey);

            string content = "1;10;100;key;sign;2024-01-01T00:00:00Z";
            byte[] signature = Convert.FromBase64String(KeySigner.Sign(content, privateKey, "secret"));

            using (var ecdsa = ECDsa.Create())
            {
                ecdsa.ImportFromPem(keyPair.ToPublicKeyString());
                Assert.True(ecdsa.VerifyData(Encoding.UTF8.GetBytes(content), signature, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence));
                // Adding one character to the content makes the same signature fail.
                Assert.False(ecdsa.VerifyData(Encoding.UTF8.GetBytes(content + "0"), signature, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence));
            }
            // A wrong passphrase makes signing throw.
            Assert.ThrowsAny<Exception>(() => KeySigner.Sign(content, privateKey, "wrong"));
        }
    }
}
