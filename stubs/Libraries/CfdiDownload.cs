// Stand-in for the outside IxreNex.SATWS.CfdiDownload client, written from this project's calls:
// HTTP calls to the CFDI download platform (stubs/PlatformService stands in for it).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using IxreNex.SATWS.CfdiDownload.Models;
using Newtonsoft.Json;

namespace IxreNex.SATWS.CfdiDownload.Models
{
	public class GetStatusResultDto
	{
		public string RequestID { get; set; }
		public int StatusID { get; set; }
		public string Status { get; set; }
		public string ErrorMessage { get; set; }
	}
}

namespace IxreNex.SATWS.CfdiDownload
{
	public class CfdiDownloadParameter
	{
		public string Url { get; set; }
		public string UrlCriptoGateway { get; set; }
		public string Rfc { get; set; }
		public string Token { get; set; }
		public string PathCert { get; set; }
		public string PathKey { get; set; }
		public string Password { get; set; }
	}

	public class CfdiRequestConfig
	{
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public string TypeRequest { get; set; }
	}

	public class Client
	{
		private readonly CfdiDownloadParameter _parameter;

		public Client(CfdiDownloadParameter parameter)
		{
			_parameter = parameter;
		}

		public Guid SendRequest(CfdiRequestConfig config)
		{
			return Call<Guid>(HttpMethod.Post, "requests", new { _parameter.Rfc, config.StartDate, config.EndDate, config.TypeRequest });
		}

		public List<GetStatusResultDto> GetStatusOfCollection(List<Guid> requestIds)
		{
			return Call<List<GetStatusResultDto>>(HttpMethod.Post, "status", requestIds);
		}

		public List<string> GetInfoRequest(Guid requestId)
		{
			return Call<List<string>>(HttpMethod.Get, "requests/" + requestId, null);
		}

		/// <summary>Throws, with the status code in the message, when the status is not success.</summary>
		private T Call<T>(HttpMethod method, string path, object body)
		{
			using var http = new HttpClient();
			using var request = new HttpRequestMessage(method, _parameter.Url + path);
			request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _parameter.Token);
			if (body != null)
			{
				request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
			}
			using var response = http.SendAsync(request).GetAwaiter().GetResult();
			response.EnsureSuccessStatusCode();
			return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
		}
	}
}
