using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using IxreNex.SATWebServices.Entities.Dto;
using IxreNex.SATWebServices.Entities.Status;
using IxreNex.Schemas.SATWebService;
using PlatformService;
using Xunit;

namespace IxreNex.SATWebServices.Tests
{
	/// <summary>
	/// Starts the stand-in platform at App.config's URL on CFDI that it writes: two of the RFC
	/// inside the dates (as issuer and as receiver), one outside them and one of another RFC.
	/// </summary>
	public class PlatformFixture
	{
		public PlatformFixture()
		{
			string folder = TestFiles.NewFolder("cfdi");
			TestFiles.WriteCfdi(folder, "11111111-1111-1111-1111-111111111111", "AAA010101AAA", "CCC010101CCC", "2024-03-10T10:00:00", "1160.00");
			TestFiles.WriteCfdi(folder, "22222222-2222-2222-2222-222222222222", "DDD010101DDD", "AAA010101AAA", "2024-06-20T12:30:00", "580.50");
			// This CFDI falls outside a 2024 request. Even a 2023 request would leave it out:
			// EndDate is midnight at the start of 31 December, and the server keeps only dates up
			// to and including it.
			TestFiles.WriteCfdi(folder, "33333333-3333-3333-3333-333333333333", "AAA010101AAA", "CCC010101CCC", "2023-12-31T23:00:00", "100.00");
			TestFiles.WriteCfdi(folder, "44444444-4444-4444-4444-444444444444", "DDD010101DDD", "EEE010101EEE", "2024-03-10T10:00:00", "200.00");
			// The server is never stopped; its listener runs on a background thread, which ends
			// with the test process. The URL comes from App.config's urlplatformservicescfdi.
			new PlatformServer(ConfigurationManager.AppSettings["urlplatformservicescfdi"], folder).Start();
		}
	}

	public class PlatformTests : IClassFixture<PlatformFixture>
	{
		private readonly Manager _manager = new Manager();
		private readonly string _temp = TestFiles.NewFolder("temp");
		private readonly string _dest = TestFiles.NewFolder("dest");

		private string Send(string type, int year)
		{
			return _manager.SendRequest(new RequestServiceParameters
			{
				Rfc = "AAA010101AAA",
				TypeRequest = type,
				StartDate = new DateTime(year, 1, 1),
				EndDate = new DateTime(year, 12, 31)
			}).OperationID;
		}

		private List<Entities.Metadata> Download(string id, Action<long> refreshAction = null)
		{
			return _manager.DownloadRequest(new CfdiDownloadDto
			{
				Rfc = "AAA010101AAA",
				IdRequest = id,
				TempPath = _temp,
				DestPath = _dest
			}, refreshAction);
		}

		[Fact]
		public void SendRequest_AndGetStatus()
		{
			string found = Send("Metadata", 2024), none = Send("CFDI", 2020);
			var status = _manager.GetStatus(new StatusRequest
			{
				Rfc = "AAA010101AAA",
				RequestIDs = new List<Guid> { Guid.Parse(found), Guid.Parse(none) }
			}).ToList();
			// Statuses must come back in the order of the ids sent: 3 "Terminada" for the request
			// that found CFDI and 5 "Rechazada" for the one that found none.
			Assert.Equal((found, 3, "Terminada"), (status[0].RequestID, status[0].StatusID, status[0].Status));
			Assert.Equal((none, 5, "Rechazada"), (status[1].RequestID, status[1].StatusID, status[1].Status));
		}

		[Fact]
		public void DownloadRequest_OfMetadata_GivesTheMatchingCfdi()
		{
			long received = 0;
			var metadata = Download(Send("Metadata", 2024), bytes => received = bytes);
			// Only the RFC's two 2024 CFDI are expected; the server filters out the 2023 one and
			// the one between two other RFCs.
			Assert.Equal(new[] { "11111111-1111-1111-1111-111111111111", "22222222-2222-2222-2222-222222222222" },
				metadata.Select(m => m.Uuid).OrderBy(u => u));
			var issued = metadata.Single(m => m.RfcEmisor == "AAA010101AAA");
			Assert.Equal(("CCC010101CCC", "1160.00"), (issued.RfcReceptor, issued.Monto));
			Assert.True(received > 0);
		}

		[Fact]
		public void DownloadRequest_OfCfdi_PutsTheXmlInDestPath()
		{
			// A CFDI request returns no metadata. Its zip must end up unpacked in DestPath as
			// UUID-named XML files, with the temp folder left empty.
			Assert.Empty(Download(Send("CFDI", 2024)));
			Assert.Equal(new[] { "11111111-1111-1111-1111-111111111111.xml", "22222222-2222-2222-2222-222222222222.xml" },
				Directory.GetFiles(_dest).Select(Path.GetFileName).OrderBy(f => f));
			Assert.Empty(Directory.GetFileSystemEntries(_temp));
		}

		[Fact]
		public void DownloadRequest_OfUnknownId_Throws()
		{
			var e = Assert.Throws<Exception>(() => Download(Guid.NewGuid().ToString()));
			Assert.Contains("404", e.Message);
		}
	}
}
