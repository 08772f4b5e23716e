// Stand-in for the outside IxreNex.Schemas libraries, written from this project's calls: only the
// members that the code uses.
using System;

namespace IxreNex.Schemas.SATWebService
{
	public class TokenDto
	{
		public string Token { get; set; }
		public string Rfc { get; set; }
		public string Url { get; set; }
		public string UrlCertificate { get; set; }
	}

	public class RequestServiceParameters : TokenDto
	{
		public string PathCert { get; set; }
		public string PathKey { get; set; }
		public string Password { get; set; }
		/// <summary>"CFDI" or "Metadata".</summary>
		public string TypeRequest { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
	}
}

namespace IxreNex.Schemas.Storage
{
	/// <summary>A taxpayer's FIEL; Id is the RFC.</summary>
	public class FielRow
	{
		public string Id { get; set; }
		public string CertificateFullPath { get; set; }
		public string KeyFullPath { get; set; }
		public string Password { get; set; }
	}

	public class RequestRow
	{
		public int Id { get; set; }
		public string Rfc { get; set; }
	}
}

namespace IxreNex.Schemas.Configuration
{
	public class JsonContent
	{
	}

	public class DownloadProvider
	{
	}
}
