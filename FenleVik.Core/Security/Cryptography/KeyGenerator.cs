using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace FenleVik.Core.Security.Cryptography
{
    /// <summary>
    ///     Generates ECDSA key pairs on the P-256 curve.
    /// </summary>
    public class KeyGenerator
    {
        private static readonly SecureRandom Random = new SecureRandom();

        public static KeyGenerator Create()
        {
            return new KeyGenerator();
        }

        public KeyPair GenerateKeyPair()
        {
            var generator = new ECKeyPairGenerator("ECDSA");
            generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, Random));
            return new KeyPair(generator.GenerateKeyPair());
        }
    }
}
