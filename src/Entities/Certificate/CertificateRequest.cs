/*
 * Carries an encrypted private key, certificate and pass phrase as strings, plus the name of a
 * wrapping algorithm type.
 */
namespace IxreNex.SATWebServices.Entities.Certificate
{
    public class CertificateRequest
    {
        public string EncryptedPrivateKey { get; set; }

        public string EncryptedCertificate { get; set; }

        public string EncryptedPassPhrase { get; set; }

        public string WrappingAlgorithmType { get; set; }

    }
}
