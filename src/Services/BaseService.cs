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
		protected CfdiDownloadParameter CfdiDownloadParameter { get; set; }

		public T Execute<T>(Func<T> action, TokenDto request)
		{
			string token = string.Empty;
			// Sets a static RFC, so concurrent calls for different taxpayers share this value.
			AppKeyGenerator.Rfc = request.Rfc;
			// Throws NullReferenceException if either app setting is missing from configuration.
			request.UrlCertificate = ConfigurationManager.AppSettings["urlplatformservicescertificate"].ToString();
			request.Url = ConfigurationManager.AppSettings["urlplatformservicescfdi"].ToString();
			try
			{

				// token is always empty here, so the token always comes from AppKeyGenerator.
				if (string.IsNullOrEmpty(token))
				{
					token = AppKeyGenerator.Token;
				}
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
