using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace FenleVik.Core.Security.Cryptography
{
    /// <summary>
    ///     Signs content (UTF-8) with SHA-256/ECDSA; the signature is DER, Base64-encoded.
    /// </summary>
    public static class KeySigner
    {
        public static string Sign(string content, string encryptedPrivateKey, string passphrase)
        {
            var key = (AsymmetricKeyParameter) new PemReader(new StringReader(encryptedPrivateKey), new PassphraseFinder(passphrase)).ReadObject();

            ISigner signer = SignerUtilities.GetSigner("SHA-256withECDSA");
            signer.Init(true, key);
            byte[] data = Encoding.UTF8.GetBytes(content);
            signer.BlockUpdate(data, 0, data.Length);

            return Convert.ToBase64String(signer.GenerateSignature());
        }

        private class PassphraseFinder : IPasswordFinder
        {
            private readonly string passphrase;

            public PassphraseFinder(string passphrase)
            {
                this.passphrase = passphrase;
            }

            public char[] GetPassword()
            {
                return passphrase.ToCharArray();
            }
        }
    }
}
