using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;

namespace FenleVik.Core.Security.Cryptography
{
    /// <summary>
    ///     Key pair exported as PEM: the private key as encrypted PKCS#8, the public key as SubjectPublicKeyInfo.
    /// </summary>
    public class KeyPair
    {
        private readonly AsymmetricCipherKeyPair keyPair;

        public KeyPair(AsymmetricCipherKeyPair keyPair)
        {
            this.keyPair = keyPair;
        }

        public string ToEncryptedPrivateKeyString(string passphrase)
        {
            return ToPem(new Pkcs8Generator(keyPair.Private, Pkcs8Generator.PbeSha1_3DES) { Password = passphrase.ToCharArray() });
        }

        public string ToPublicKeyString()
        {
            return ToPem(keyPair.Public);
        }

        private static string ToPem(object value)
        {
            using (var writer = new StringWriter())
            {
                var pem = new PemWriter(writer);
                if (value is Org.BouncyCastle.Utilities.IO.Pem.PemObjectGenerator generator)
                    pem.WriteObject(generator);
                else
                    pem.WriteObject(value);
                return writer.ToString();
            }
        }
    }
}
