// Stand-in for the CFDI download platform, a server that can't be had here: it makes the requested
// packages from a folder of CFDI XML files and serves them over HTTP (HttpListener).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformService
{
	public class PlatformServer
	{
		private readonly HttpListener _listener = new HttpListener();
		private readonly string _baseUrl;
		private readonly string _folder;
		// Package name of each request id; null when nothing matched.
		private readonly Dictionary<string, string> _requests = new Dictionary<string, string>();
		private readonly Dictionary<string, byte[]> _packages = new Dictionary<string, byte[]>();

		public PlatformServer(string baseUrl, string folder)
		{
			_baseUrl = baseUrl;
			_folder = folder;
			_listener.Prefixes.Add(baseUrl);
		}

		public static void Main(string[] args)
		{
			new PlatformServer(args[0], args[1]).Start();
			Console.WriteLine("Plataforma de descarga en " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			_listener.Start();
			new Thread(() =>
			{
				while (_listener.IsListening)
				{
					var context = _listener.GetContext();
					try
					{
						Handle(context.Request, context.Response);
					}
					catch (Exception e)
					{
						Answer(context.Response, 500, e.Message);
					}
				}
			}) { IsBackground = true }.Start();
		}

		private void Handle(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath.Substring(new Uri(_baseUrl).AbsolutePath.Length);
			if (request.HttpMethod == "GET" && path.StartsWith("packages/"))
			{
				if (_packages.TryGetValue(path.Substring(9), out byte[] package)) Write(response, 200, package);
				else Answer(response, 404, "Paquete no encontrado");
				return;
			}
			if (request.Headers["Authorization"]?.StartsWith("Bearer ") != true)
			{
				Answer(response, 401, "No autorizado");
				return;
			}
			string body = new StreamReader(request.InputStream).ReadToEnd();
			if (request.HttpMethod == "POST" && path == "requests")
			{
				Answer(response, 200, CreateRequest(JObject.Parse(body)));
			}
			else if (request.HttpMethod == "POST" && path == "status")
			{
				Answer(response, 200, JsonConvert.DeserializeObject<List<string>>(body).Select(id =>
					!_requests.TryGetValue(id, out string name) ? Status(id, 0, null, "Solicitud no encontrada")
					: name == null ? Status(id, 5, "Rechazada", "No se encontró la información")
					: Status(id, 3, "Terminada", null)));
			}
			else if (request.HttpMethod == "GET" && path.StartsWith("requests/") && _requests.TryGetValue(path.Substring(9), out string package))
			{
				Answer(response, 200, package == null ? new string[0] : new[] { _baseUrl + "packages/" + package });
			}
			else
			{
				Answer(response, 404, "Solicitud no encontrada");
			}
		}

		/// <summary>
		/// Makes one package of the folder's CFDI issued or received by the RFC between the dates:
		/// a JSON array of metadata, or a zip of the XML files.
		/// </summary>
		private string CreateRequest(JObject query)
		{
			string rfc = (string)query["Rfc"];
			DateTime start = (DateTime)query["StartDate"], end = (DateTime)query["EndDate"];
			var found = Directory.GetFiles(_folder, "*.xml").Select(f => (File: f, Xml: XDocument.Load(f))).Where(c =>
			{
				DateTime date = DateTime.Parse(Attr(c.Xml, "Comprobante", "Fecha"));
				return date >= start && date <= end && new[] { Attr(c.Xml, "Emisor", "Rfc"), Attr(c.Xml, "Receptor", "Rfc") }
					.Any(r => string.Equals(r, rfc, StringComparison.OrdinalIgnoreCase));
			}).ToList();
			string id = Guid.NewGuid().ToString();
			_requests[id] = null;
			if (found.Count == 0) return id;
			if ((string)query["TypeRequest"] == "Metadata")
			{
				_requests[id] = id + "_1.json";
				_packages[_requests[id]] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(found.Select(c => new
				{
					Uuid = Attr(c.Xml, "TimbreFiscalDigital", "UUID"),
					RfcEmisor = Attr(c.Xml, "Emisor", "Rfc"),
					NombreEmisor = Attr(c.Xml, "Emisor", "Nombre"),
					RfcReceptor = Attr(c.Xml, "Receptor", "Rfc"),
					NombreReceptor = Attr(c.Xml, "Receptor", "Nombre"),
					RfcPac = Attr(c.Xml, "TimbreFiscalDigital", "RfcProvCertif"),
					FechaEmision = Attr(c.Xml, "Comprobante", "Fecha"),
					FechaCertificacionSat = Attr(c.Xml, "TimbreFiscalDigital", "FechaTimbrado"),
					Monto = Attr(c.Xml, "Comprobante", "Total"),
					EfectoComprobante = Attr(c.Xml, "Comprobante", "TipoDeComprobante"),
					Estatus = "1"
				})));
				return id;
			}
			var zip = new MemoryStream();
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
			{
				foreach (var c in found)
				{
					archive.CreateEntryFromFile(c.File, Attr(c.Xml, "TimbreFiscalDigital", "UUID") + ".xml");
				}
			}
			_requests[id] = id + "_1.zip";
			_packages[_requests[id]] = zip.ToArray();
			return id;
		}

		private static object Status(string id, int statusId, string status, string error)
		{
			return new { RequestID = id, StatusID = statusId, Status = status, ErrorMessage = error };
		}

		private static string Attr(XDocument xml, string element, string attribute)
		{
			return (string)xml.Descendants().FirstOrDefault(e => e.Name.LocalName == element)?.Attribute(attribute);
		}

		private static void Answer(HttpListenerResponse response, int status, object value)
		{
			response.ContentType = "application/json";
			Write(response, status, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
		}

		private static void Write(HttpListenerResponse response, int status, byte[] body)
		{
			response.StatusCode = status;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
	}
}
