/*
 * Calls the remote CFDI download client for certificate requests, status queries and package
 * downloads. Each public method runs its work inside BaseService.Execute, which first fills
 * CfdiDownloadParameter with the URLs, RFC and token, so the lambdas only add certificate paths
 * and the password. Client calls run on Task.Run and are waited on, so a failure surfaces as an
 * AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxreNex.SATWebServices.Interfaces;
using IxreNex.SATWebServices.Entities;
using IxreNex.SATWebServices.Entities.Request;
using IxreNex.Schemas.SATWebService;
using IxreNex.SATWebServices.Entities.Status;
using IxreNex.SATWebServices.Entities.Dto;
using IxreNex.SATWS.CfdiDownload.Models;
using IxreNex.SATWS.CfdiDownload;
using SyvaTec.Utils;
using AutoMapper.QueryableExtensions;
using IxreNex.SATWebServices.Config;

namespace IxreNex.SATWebServices.Services
{
	public class CFDISATPlatformService : BaseService, ISendDownloadRequest
	{
		public CFDISATPlatformService()
		{
			MapConfig.Initialize();
		}
		public string SendCertificateRequest(RequestServiceParameters request)
		{
			return Execute(() =>
			{
				CfdiDownloadParameter.PathCert = request.PathCert;
				CfdiDownloadParameter.PathKey = request.PathKey;
				CfdiDownloadParameter.Password = request.Password;
				Client client = new Client(CfdiDownloadParameter);

				Guid idRequest = Guid.Empty;
				Task.Run(() =>
				{
					idRequest = client.SendRequest(new CfdiRequestConfig
					{
						EndDate = request.EndDate,
						StartDate = request.StartDate,
						TypeRequest = request.TypeRequest
					});
				}).Wait();

				return idRequest.ToString();
			}, request);
		}


		public IEnumerable<StatusResponseItem> GetStatus(StatusRequest request)
		{
			return Execute(() =>
			{
				Client client = new Client(CfdiDownloadParameter);
				List<GetStatusResultDto> result = null;
				Task.Run(() =>
				{
					result = client.GetStatusOfCollection(request.RequestIDs);
				}).Wait();

				if (result != null)
				{
					return result.AsQueryable().ProjectTo<StatusResponseItem>().ToList();
				}
				return null;
			}, request);
		}

		public List<Metadata> SendDownloadRequest(CfdiDownloadDto request, Action<long> refreshAction)
		{
			return Execute(() =>
			{
				CfdiDownloadParameter.Password = request.Password;
				CfdiDownloadParameter.PathCert = request.Certpath;
				CfdiDownloadParameter.PathKey = request.Keypath;
				Client client = new Client(CfdiDownloadParameter);
				List<string> response = new List<string>();

				Task.Run(() =>
				{
					response = client.GetInfoRequest(Guid.Parse(request.IdRequest));
				}).Wait();
				List<Metadata> metadatas = new List<Metadata>();
				List<string> files = new List<string>();

				// A fresh GUID folder under TempPath keeps each call's files apart; it is deleted
				// at the end.
				string folderTemp = Guid.NewGuid().ToString();
				string destpath = System.IO.Path.Combine(request.TempPath, folderTemp);
				int i = 1;
				foreach (string r in response)
				{
					// Names number the URLs from 1: a JSON URL in first place becomes
					// metadata_1.json, and a ZIP URL in second place becomes documents__2.zip
					// because the replacement already ends in an underscore. A URL containing
					// neither is still downloaded, as <tag>_n with no extension, but is not added
					// to files, so it is neither unzipped nor parsed.
					var filename = "<tag>_" + i.ToString();
					var ext = string.Empty;
					if (r.Contains(".json"))
					{
						filename = filename.Replace("<tag>", "metadata");
						ext = "json";
						files.Add(System.IO.Path.Combine(destpath, filename + "." + ext));
					}
					if (r.Contains(".zip"))
					{
						filename = filename.Replace("<tag>", "documents_");
						ext = "zip";
						files.Add(System.IO.Path.Combine(destpath, filename + "." + ext));
					}

					FileDownloader downloader = new FileDownloader();
					downloader.DownloadFile(r, ext, filename, destpath, refreshAction);
					i++;

				}
				// Archives are extracted to DestPath before the metadata files are read.
				var zips = files.Where(p => p.Contains(".zip"));
				foreach (var f in zips)
				{
					Zip.UnzipAndMove(f, request.DestPath);

				}
				var jsons = files.Where(p => p.Contains(".json"));
				foreach (var j in jsons)
				{
					byte[] jsonBytes = System.IO.File.ReadAllBytes(j);
					var json = System.Text.Encoding.UTF8.GetString(jsonBytes);
					// Each metadata file must hold a JSON array of Metadata; the arrays from all
					// files are joined into one list.
					var fileMetadata = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Metadata>>(json);
					metadatas.AddRange(fileMetadata);
				}

				try
				{
					// Cleanup failures are ignored so that the parsed metadata is still returned.
					System.IO.Directory.Delete(destpath, true);
				}
				catch (Exception)
				{
				}
				return metadatas;
			}, request);
		}
	}
}
