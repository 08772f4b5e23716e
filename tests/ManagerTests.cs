/*
 * xUnit tests of the Manager's local features: FIEL storage and validation, request rows, and
 * polling scheduling. Errors raised by the two error events are gathered into lists so the tests
 * can count them. The constructor runs before each test and deletes the Storage folder beside the
 * test binaries, so every test starts with no stored FIEL or request rows. This sharing is why
 * test parallelization is turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxreNex.SATWebServices.Events;
using IxreNex.SATWebServices.PoolingManager;
using IxreNex.Schemas.Storage;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using SyvaTec.Utils;
using Xunit;

namespace IxreNex.SATWebServices.Tests
{
	public class ManagerTests
	{
		private const string Rfc = "AAA010101AAA";
		private readonly Manager _manager = new Manager();
		private readonly List<ManagerErrorEventArgs> _storageErrors = new List<ManagerErrorEventArgs>();
		private readonly List<ManagerErrorEventArgs> _serviceErrors = new List<ManagerErrorEventArgs>();
		/// <summary>
		/// NewFolder deletes and remakes one fixed temp folder, so each new ManagerTests instance
		/// wipes the FIEL files that earlier tests made.
		/// </summary>
		private readonly string _folder = TestFiles.NewFolder("fiel");

		public ManagerTests()
		{
			string storage = Path.Combine(AppContext.BaseDirectory, "Storage");
			if (Directory.Exists(storage)) Directory.Delete(storage, true);
			_manager.LocalStorageErrorEventHandler += (s, e) => _storageErrors.Add(e);
			_manager.ServicesErrorEventHandler += (s, e) => _serviceErrors.Add(e);
		}

		[Fact]
		public void Fiel_IsKeptEncrypted_UpdatedAndDeleted()
		{
			var (cer, key) = TestFiles.MakeFiel(_folder, Rfc, "clave123");
			_manager.AddNewFiel(new FielRow { Id = Rfc, CertificateFullPath = cer, KeyFullPath = key, Password = "clave123" });
			// The lookup with the lower-case RFC must still find the row stored under upper case,
			// and the password must come back encrypted by EncryptAndDecrypt.
			FielRow stored = _manager.GetDataFiel(Rfc.ToLower());
			Assert.NotEqual("clave123", stored.Password);
			Assert.Equal("clave123", EncryptAndDecrypt.Decrypt(stored.Password));
			Assert.Equal(new[] { Rfc }, _manager.GetAllUserData().Select(f => f.Id));

			var (newCer, newKey) = TestFiles.MakeFiel(_folder, Rfc, "clave123");
			// The update passes the password already encrypted from the stored row, and the next
			// assert expects it kept as is, not encrypted a second time.
			_manager.UpdateDataFiel(new FielRow { Id = Rfc, CertificateFullPath = newCer, KeyFullPath = newKey, Password = stored.Password });
			FielRow updated = _manager.GetDataFiel(Rfc);
			Assert.Equal(newCer, updated.CertificateFullPath);
			Assert.Equal(stored.Password, updated.Password);

			// RfcForDownloads is set in lower case, so deleting the upper-case RFC must clear it
			// regardless of case.
			_manager.RfcForDownloads = Rfc.ToLower();
			_manager.DeleteDataFiel(Rfc);
			Assert.Null(_manager.GetDataFiel(Rfc));
			Assert.Null(_manager.RfcForDownloads);
			Assert.Empty(_storageErrors);

			// A whitespace RFC does not throw; it must raise exactly one storage error event with
			// this message.
			_manager.DeleteDataFiel(" ");
			Assert.Equal("RFC No Valido", Assert.Single(_storageErrors).Error);
		}

		/// <summary>
		/// Each row makes a FIEL for Rfc and breaks one check: a blank RFC, a certificate with an
		/// OU, a different RFC, a wrong password, an expired certificate. The last column is the
		/// CommonException code each one must give.
		/// </summary>
		[Theory]
		[InlineData(" ", false, false, "clave123", 220501)]
		[InlineData(Rfc, true, false, "clave123", 220502)]
		[InlineData("BBB010101BBB", false, false, "clave123", 220503)]
		[InlineData(Rfc, false, false, "otra", 220504)]
		[InlineData(Rfc, false, true, "clave123", 220505)]
		public void ValidateRFCAndCertificate_RejectsWithItsCode(string rfc, bool withOu, bool expired, string password, int code)
		{
			var (cer, key) = TestFiles.MakeFiel(_folder, Rfc, "clave123", withOu, expired);
			var e = Assert.Throws<CommonException>(() => _manager.ValidateRFCAndCertificate(rfc, cer, key, password));
			Assert.Equal(code, e.Code);
		}

		[Fact]
		public void Requests_AreKeptAndListedForRfcForDownloads()
		{
			_manager.RfcForDownloads = Rfc;
			int first = _manager.GetNewId();
			_manager.AddNewRequest("{\"Id\":" + first + ",\"Rfc\":\"" + Rfc + "\"}");
			int second = _manager.GetNewId();
			_manager.AddNewRequestByDynamic(new { Id = second, Rfc = "BBB010101BBB" });
			// GetNewId must give 1 on an empty store and 2 after one row has been saved.
			Assert.Equal((1, 2), (first, second));
			Assert.Equal("BBB010101BBB", _manager.GetDataRequest("2").Rfc);
			// Both rows are stored, but only the row of RfcForDownloads is listed.
			Assert.Equal(new[] { 1 }, _manager.GetAllRequestData().Select(r => r.Id));

			// Changing the second row's Rfc to the lower-case RFC makes it listed too, which shows
			// the match ignores case.
			_manager.UpdateDataRequest(new { Id = second, Rfc = Rfc.ToLower() });
			Assert.Equal(new[] { 1, 2 }, _manager.GetAllRequestData().Select(r => r.Id).OrderBy(i => i));
			_manager.DeleteDataRequest("1");
			Assert.Equal(new[] { 2 }, _manager.GetAllRequestData().Select(r => r.Id));
			Assert.Empty(_storageErrors);

			// Text that is not JSON must be reported through one storage error event rather than
			// thrown.
			_manager.AddNewRequest("no es JSON");
			Assert.Single(_storageErrors);
		}

		[Fact]
		public async Task SendPolling_SchedulesOneMinuteJob_AndReportsZeroMinutes()
		{
			var token = TestContext.Current.CancellationToken;
			IScheduler scheduler = await StdSchedulerFactory.GetDefaultScheduler(token);
			// The default scheduler is shared across the process, so it is cleared first to leave
			// SendPolling's job as the only one.
			await scheduler.Clear(token);
			_manager.SendPolling("{\"minutes\":1}");
			JobKey job = (await scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup(), token)).Single();
			Assert.Equal(typeof(PollingJob), (await scheduler.GetJobDetail(job, token)).JobType);
			var trigger = (ISimpleTrigger)(await scheduler.GetTriggersOfJob(job, token)).Single();
			Assert.Equal(TimeSpan.FromMinutes(1), trigger.RepeatInterval);
			Assert.Empty(_serviceErrors);

			// An interval of zero minutes must be refused through one services error event.
			_manager.SendPolling("{\"minutes\":0}");
			Assert.Single(_serviceErrors);
		}
	}
}
