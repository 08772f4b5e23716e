// Stand-in for the outside ComponenteFiscal library, written from this project's calls: reads a
// certificate and signs with .NET's own cryptography.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ComponenteFiscal.Domain;

namespace ComponenteFiscal.Domain
{
	public class CertificateDetails
	{
		/// <summary>True when the subject has no OU: a SAT CSD names its branch there.</summary>
		public bool IsFiel { get; set; }

		/// <summary>The first RFC of the subject's x500UniqueIdentifier, empty when absent.</summary>
		public string IdTributario { get; set; }

		public DateTime? EndDate { get; set; }
	}

	public class ActionResult
	{
		public string Error { get; set; }
	}
}

namespace ComponenteFiscal
{
	public class ComponentManager
	{
		public CertificateDetails getCertificateDetails(string base64Certificate, bool fiel)
		{
			using var cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(base64Certificate));
			var names = cert.SubjectName.EnumerateRelativeDistinguishedNames()
				.Where(n => !n.HasMultipleElements).ToList();
			string uniqueId = names.FirstOrDefault(n => n.GetSingleElementType().Value == "2.5.4.45")?.GetSingleElementValue();
			return new CertificateDetails
			{
				IsFiel = !names.Any(n => n.GetSingleElementType().Value == "2.5.4.11"),
				IdTributario = (uniqueId ?? string.Empty).Split('/')[0].Trim(),
				EndDate = cert.NotAfter
			};
		}

		/// <summary>
		/// Opens the password-encrypted PKCS#8 key, signs text with SHA-256 RSA and checks the
		/// signature with the certificate; Error holds the message of any failure.
		/// </summary>
		public ActionResult Sign(byte[] cer, byte[] key, string password, string text)
		{
			try
			{
				using var rsa = RSA.Create();
				rsa.ImportEncryptedPkcs8PrivateKey(password, key, out _);
				byte[] data = Encoding.UTF8.GetBytes(text);
				byte[] signature = rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				using var cert = X509CertificateLoader.LoadCertificate(cer);
				using var publicKey = cert.GetRSAPublicKey();
				bool valid = publicKey.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				return new ActionResult { Error = valid ? null : "La llave no corresponde con el certificado" };
			}
			catch (Exception e)
			{
				return new ActionResult { Error = e.Message };
			}
		}
	}
}
