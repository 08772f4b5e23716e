/*
 * Helpers that make the tests' inputs on disk: empty folders under the system temp path,
 * self-signed FIEL-like certificates with an encrypted key, and minimal CFDI 4 XML. The assembly
 * attribute turns off parallel test runs, because the tests share these folders and the Storage
 * folder.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxreNex.SATWebServices.Tests
{
	/// <summary>
	/// Files that the tests make at run time: FIELs (certificate and encrypted PKCS#8 key) and
	/// CFDI XML.
	/// </summary>
	internal static class TestFiles
	{
		public static string NewFolder(string name)
		{
			// Each name maps to one fixed folder that is deleted and remade, so a second call with
			// the same name wipes whatever the first call made.
			string folder = Path.Combine(Path.GetTempPath(), "satws-tests", name);
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static (string Cer, string Key) MakeFiel(string folder, string rfc, string password, bool withOu = false, bool expired = false)
		{
			using var rsa = RSA.Create(2048);
			var subject = new X500DistinguishedNameBuilder();
			subject.AddCommonName("CONTRIBUYENTE DE PRUEBA");
			subject.Add("2.5.4.45", rfc + " / XAXX010101000");
			if (withOu) subject.AddOrganizationalUnitName("Sucursal");
			var request = new CertificateRequest(subject.Build(), rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			var now = DateTimeOffset.Now;
			// An expired certificate ended yesterday; a valid one started yesterday and lasts a
			// year.
			using var cert = expired ? request.CreateSelfSigned(now.AddYears(-2), now.AddDays(-1)) : request.CreateSelfSigned(now.AddDays(-1), now.AddYears(1));
			string name = Path.Combine(folder, Guid.NewGuid().ToString());
			File.WriteAllBytes(name + ".cer", cert.RawData);
			// The key is written as encrypted PKCS#8 using AES-256-CBC and 1000 iterations of
			// SHA-256 key derivation, the form that ImportEncryptedPkcs8PrivateKey reads back with
			// the same password.
			File.WriteAllBytes(name + ".key", rsa.ExportEncryptedPkcs8PrivateKey(password,
				new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 1000)));
			return (name + ".cer", name + ".key");
		}

		public static void WriteCfdi(string folder, string uuid, string emisor, string receptor, string fecha, string total)
		{
			File.WriteAllText(Path.Combine(folder, uuid + ".xml"), $@"<cfdi:Comprobante xmlns:cfdi=""http://www.sat.gob.mx/cfd/4"" xmlns:tfd=""http://www.sat.gob.mx/TimbreFiscalDigital"" Fecha=""{fecha}"" Total=""{total}"" TipoDeComprobante=""I"">
  <cfdi:Emisor Rfc=""{emisor}"" Nombre=""EMISOR {emisor}"" />
  <cfdi:Receptor Rfc=""{receptor}"" Nombre=""RECEPTOR {receptor}"" />
  <cfdi:Complemento><tfd:TimbreFiscalDigital UUID=""{uuid}"" FechaTimbrado=""{fecha}"" RfcProvCertif=""SAT970701NN3"" /></cfdi:Complemento>
</cfdi:Comprobante>");
		}
	}
}
