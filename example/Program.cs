/*
 * Command-line walk-through of the Manager. It registers or refreshes one taxpayer's FIEL from the
 * seven arguments, then sends a Metadata request and a CFDI request for the same date range and
 * saves each one. It then prints the requests' statuses and downloads both into the destination
 * folder. Errors raised through the two Manager events are printed as they arrive, while a
 * CommonException on the FIEL ends the run early. The operation ids that SendRequest returns are
 * kept in order and reused for the status query and the downloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxreNex.SATWebServices.Entities.Dto;
using IxreNex.SATWebServices.Entities.Status;
using IxreNex.Schemas.SATWebService;
using IxreNex.Schemas.Storage;
using Newtonsoft.Json;
using SyvaTec.Utils;

namespace IxreNex.SATWebServices.Example
{
	/// <summary>
	/// Keeps a FIEL, sends a "Metadata" and a "CFDI" request, prints their status and downloads both.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			// The arguments are read only by position, so with any other count just the usage line
			// is printed.
			if (args.Length != 7)
			{
				Console.WriteLine("Uso: <RFC> <archivo .cer> <archivo .key> <contraseña> <fecha inicial> <fecha final> <carpeta destino>");
				return;
			}
			string rfc = args[0], cer = args[1], key = args[2], password = args[3];
			Manager manager = Manager.Instance;
			manager.LocalStorageErrorEventHandler += (s, e) => Console.WriteLine("Error de almacenamiento: " + e.Error);
			manager.ServicesErrorEventHandler += (s, e) => Console.WriteLine("Error del servicio: " + e.Error);

			var fiel = new FielRow { Id = rfc, CertificateFullPath = cer, KeyFullPath = key, Password = password };
			try
			{
				// A null from GetDataFiel counts as "not stored yet" and leads to AddNewFiel; any
				// other result goes to UpdateDataFiel instead.
				if (manager.GetDataFiel(rfc) == null) manager.AddNewFiel(fiel);
				else manager.UpdateDataFiel(fiel);
			}
			catch (CommonException e)
			{
				Console.WriteLine("FIEL rechazada " + e.Code + ": " + e.Message);
				return;
			}
			Console.WriteLine("FIEL guardadas: " + string.Join(", ", manager.GetAllUserData().Select(f => f.Id)));

			// In the tests, GetAllRequestData lists only rows whose Rfc matches RfcForDownloads,
			// so this setting decides what the saved-request listing below prints.
			manager.RfcForDownloads = rfc;
			var ids = new List<string>();
			foreach (string type in new[] { "Metadata", "CFDI" })
			{
				// Both dates are read with DateTime.Parse under the current culture, and text it
				// can't read throws a FormatException that nothing here catches.
				string id = manager.SendRequest(new RequestServiceParameters
				{
					Rfc = rfc,
					PathCert = cer,
					PathKey = key,
					Password = password,
					TypeRequest = type,
					StartDate = DateTime.Parse(args[4]),
					EndDate = DateTime.Parse(args[5])
				}).OperationID;
				Console.WriteLine("Solicitud " + type + ": " + id);
				ids.Add(id);
				// The row is saved as JSON text with an Id from GetNewId; in the tests that id
				// counts 1, then 2, as rows are saved.
				manager.AddNewRequest(JsonConvert.SerializeObject(new { Id = manager.GetNewId(), Rfc = rfc, OperationID = id, TypeRequest = type }));
			}
			foreach (var row in manager.GetAllRequestData())
			{
				Console.WriteLine("Solicitud guardada " + row.Id + " de " + row.Rfc);
			}

			// Guid.Parse throws if an operation id is not GUID text, so this step needs
			// SendRequest to have returned one.
			foreach (var status in manager.GetStatus(new StatusRequest { Rfc = rfc, RequestIDs = ids.Select(Guid.Parse).ToList() }))
			{
				Console.WriteLine("Estado " + status.RequestID + ": " + status.StatusID + " " + status.Status + " " + status.ErrorMessage);
			}

			foreach (string id in ids)
			{
				// The callback overwrites received with each count it gets, so afterwards the
				// variable holds the last count reported, or 0 if none came.
				long received = 0;
				// In the tests a CFDI request returns no metadata and leaves its XML files in
				// DestPath, while a Metadata request returns one row per CFDI.
				var metadata = manager.DownloadRequest(new CfdiDownloadDto
				{
					Rfc = rfc,
					IdRequest = id,
					Certpath = cer,
					Keypath = key,
					Password = password,
					TempPath = Path.Combine(Path.GetTempPath(), "IxreNex.SATWebServices"),
					DestPath = args[6]
				}, bytes => received = bytes);
				foreach (var m in metadata)
				{
					Console.WriteLine("CFDI " + m.Uuid + " " + m.FechaEmision + " " + m.RfcEmisor + " -> " + m.RfcReceptor + " " + m.Monto);
				}
				Console.WriteLine("Descarga " + id + ": " + received + " bytes");
			}
		}
	}
}
