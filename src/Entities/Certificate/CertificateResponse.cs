/*
 * Holds a decrypted certificate as a single string.
 */
namespace IxreNex.SATWebServices.Entities.Certificate
{
    public class CertificateResponse
    {
        public string DecryptedCertificate { get; set; }
    }
}
