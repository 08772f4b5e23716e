using System;
using System.Configuration;
using IxreNex.Schemas.SATWebService;
using IxreNex.SATWS.CfdiDownload;
using SyvaTec.Utils;

namespace IxreNex.SATWebServices.Services
{
	/// <summary>
	/// Base for service calls: fills the token and both endpoint URLs before running the action.
	/// </summary>
	public class BaseService
	{
		private static readonly object tokenLock = new object();

		protected CfdiDownloadParameter CfdiDownloadParameter { get; set; }

		public T Execute<T>(Func<T> action, TokenDto request)
		{
			string token = string.Empty;
			// The RFC is static and shared by concurrent calls, so it is set and its token read under
			// one lock: a call for another taxpayer cannot change it in between.
			lock (tokenLock)
			{
				AppKeyGenerator.Rfc = request.Rfc;
				// token is always empty here, so the token always comes from AppKeyGenerator.
				if (string.IsNullOrEmpty(token))
				{
					token = AppKeyGenerator.Token;
				}
			}
			// Throws NullReferenceException if either app setting is missing from configuration.
			request.UrlCertificate = ConfigurationManager.AppSettings["urlplatformservicescertificate"].ToString();
			request.Url = ConfigurationManager.AppSettings["urlplatformservicescfdi"].ToString();
			try
			{

				request.Token = token;
				CfdiDownloadParameter = new CfdiDownloadParameter()
				{
					Url = request.Url,
					UrlCriptoGateway = request.UrlCertificate,
					Rfc = request.Rfc,
					Token = request.Token,
				};

				return action();
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
