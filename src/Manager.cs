/*
 * Gives the application one shared entry point, through the Instance property, to two local stores
 * and the remote CFDI download service. Certificate records are kept in FIELData, keyed by RFC,
 * and are validated with their passwords encrypted before they are saved. Download requests are
 * kept in QueryData and are listed for the RFC held in RfcForDownloads. Storage failures are
 * caught and passed to LocalStorageErrorEventHandler instead of being thrown. Service calls wrap
 * CFDISATPlatformService and turn an AggregateException into a plain Exception through
 * ManageException. Validation checks the RFC, certificate type, RFC match, password and expiry in
 * that order, each with its own CommonException code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyvaTec.Storage;
using SyvaTec.Storage.Interfaces;
using Quartz;
using Quartz.Impl;
using Newtonsoft.Json;
using IxreNex.SATWebServices.QueryProvider;
using SyvaTec.Utils;
using SyvaTec.Utils.Extensions;
using IxreNex.SATWebServices.Entities.CFDIRequest;
using IxreNex.SATWebServices.Services;
using IxreNex.SATWebServices.Entities.Dto;
using IxreNex.Schemas;
using IxreNex.Schemas.SATWebService;
using IxreNex.SATWebServices.Entities.Request;
using IxreNex.SATWebServices.Events;
using IxreNex.SATWebServices.Entities.Status;
using IxreNex.Schemas.Storage;
using IxreNex.Schemas.Configuration;
using ComponenteFiscal;
using ComponenteFiscal.Domain;

namespace IxreNex.SATWebServices
{
	public class Manager
	{
		/// <summary>
		/// Volatile, so a thread that reads it outside the lock in Instance sees a fully built
		/// Manager once another thread has assigned it.
		/// </summary>
		private static volatile Manager _instance;
		private ILocalStorage _localStorage;
		private QueryData _localStorageRequest;
		private IScheduler _scheduler;

		private JsonContent _jsonContent;

		private string _url;
		private static object syncRoot = new Object();

		public static Manager Instance
		{
			get
			{
				// Double-checked: the outer test avoids taking the lock on every read, and the
				// inner test under syncRoot stops two threads that both saw null from each
				// building a Manager.
				if (_instance == null)
				{

					lock (syncRoot)
					{
						if (_instance == null)
							_instance = new Manager();
					}
				}

				return _instance;
			}
		}

		public JsonContent jsonContent { get => _jsonContent; set => _jsonContent = value; }

		public string Url { get => _url; set => _url = value; }
		public string AddRfc { get; set; }
		public bool AddRfcIsLucene { get; set; }
		public string RfcForDownloads { get; set; }
		public DownloadProvider DownloadProvider { get; set; }
		public string Token { get; set; }
		public int TopPendingRows { get; set; }
		public int TopHistoryRows { get; set; }
		/// <summary>
		/// The constructor is public, so callers can also build separate instances; each one
		/// creates its own FIELData and QueryData objects rather than sharing those of Instance.
		/// </summary>
		public Manager()
		{
			_localStorage = new FIELData();
			_localStorageRequest = new QueryData();
		}



		#region Authentication

		/// <summary>
		/// Stores the password encrypted: a value that already decrypts and validates is kept as
		/// given, while a plain-text value is validated as it is and then encrypted. Storage errors
		/// after validation are reported through OnLocalStorageError and are not thrown.
		/// </summary>
		public void AddNewFiel(FielRow fiel)
		{
			string decryptedPass = string.Empty;
			try
			{
				// If decryption fails or the decrypted password is wrong, the catch treats the value
				// as plain text; any other check that fails reaches the caller as it is. A validation
				// failure there is not caught, so bad certificates or passwords throw to the caller
				// before anything is saved.
				decryptedPass = EncryptAndDecrypt.Decrypt(fiel.Password);
				ValidateRFCAndCertificate(fiel.Id, fiel.CertificateFullPath, fiel.KeyFullPath, decryptedPass);
			}
			catch (Exception e) when (!(e is CommonException ce) || ce.Code == 220504)
			{
				// A missing certificate or key file also lands here, because File.ReadAllBytes
				// throws an exception that is not a CommonException; this second call reads the
				// same paths and throws to the caller.
				ValidateRFCAndCertificate(fiel.Id, fiel.CertificateFullPath, fiel.KeyFullPath, fiel.Password);
				fiel.Password = EncryptAndDecrypt.Encrypt(fiel.Password);
			}
			try
			{
				_localStorage.Save(fiel);
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
		}

		/// <summary>
		/// Returns null for a blank RFC, for an RFC with no record, and when the store throws
		/// (after reporting the error), so callers cannot tell these cases apart by the result.
		/// </summary>
		public FielRow GetDataFiel(string RFC)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(RFC)) return null;
				var response = _localStorage.GetData(RFC);
				if (response == null) { return null; }
				return ((object)response).ToType<FielRow>(typeof(FielRow)) as FielRow;
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
			return null;

		}

		/// <summary>
		/// Follows the same decrypt-or-encrypt sequence as AddNewFiel, then replaces the stored
		/// record instead of adding one.
		/// </summary>
		public void UpdateDataFiel(FielRow fiel)
		{
			string decryptedPass = string.Empty;
			try
			{
				decryptedPass = EncryptAndDecrypt.Decrypt(fiel.Password);
				ValidateRFCAndCertificate(fiel.Id, fiel.CertificateFullPath, fiel.KeyFullPath, decryptedPass);
			}
			catch (Exception e) when (!(e is CommonException ce) || ce.Code == 220504)
			{
				ValidateRFCAndCertificate(fiel.Id, fiel.CertificateFullPath, fiel.KeyFullPath, fiel.Password);
				fiel.Password = EncryptAndDecrypt.Encrypt(fiel.Password);
			}


			try
			{
				_localStorage.Update(fiel);
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
		}

		/// <summary>
		/// A blank RFC is thrown inside the try, so it reaches the LocalStorageError event rather
		/// than the caller.
		/// </summary>
		public void DeleteDataFiel(string RFC)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(RFC))
				{
					throw new Exception("RFC No Valido");
				}
				_localStorage.Delete(RFC);
				// Compared ignoring case; once the download RFC's record is deleted it is cleared,
				// and GetAllRequestData then queries with a null RFC.
				if (RFC?.ToLower() == RfcForDownloads?.ToLower()) RfcForDownloads = null;
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
		}

		/// <summary>
		/// If the store throws partway through, the rows converted so far are returned after the
		/// error is reported.
		/// </summary>
		public List<FielRow> GetAllUserData()
		{
			List<FielRow> userData = new List<FielRow>();
			try
			{
				var response = _localStorage.GetAllData();
				foreach (var item in response)
				{
					userData.Add(item.ToType<FielRow>(typeof(FielRow)) as FielRow);
				}

			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
			return userData;
		}

		#endregion

		#region Local Storage
		/// <summary>
		/// Delegates to QueryData.CreateNextId; unlike the other storage members here, any
		/// exception reaches the caller.
		/// </summary>
		public int GetNewId()
		{
			return _localStorageRequest.CreateNextId();
		}

		public void AddNewRequest(string data)
		{
			try
			{
				_localStorageRequest.Save(data);
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
		}

		/// <summary>
		/// The dynamic argument makes the Save overload be chosen at run time from the value's
		/// actual type.
		/// </summary>
		public void AddNewRequestByDynamic(dynamic data)
		{
			try
			{
				this._localStorageRequest.Save(data);
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
		}
		/// <summary>
		/// The stored value is cast to string before conversion; a value that is not a string makes
		/// the cast throw, which is reported, and null is returned.
		/// </summary>
		public RequestRow GetDataRequest(string Id)
		{
			string edata = string.Empty;
			try
			{
				edata = (string)this._localStorageRequest.GetData(Id);
				return edata.ToType<RequestRow>(typeof(RequestRow)) as RequestRow;
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
			return null;
		}

		/// <summary>
		/// As with AddNewRequestByDynamic, the Update overload is chosen at run time from the
		/// argument's type.
		/// </summary>
		public void UpdateDataRequest(dynamic data)
		{
			try
			{
				this._localStorageRequest.Update(data);
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
		}

		public void DeleteDataRequest(string Id)
		{
			try
			{
				this._localStorageRequest.Delete(Id);
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
		}

		/// <summary>
		/// Lists only requests for RfcForDownloads; a null or empty result leaves the list empty,
		/// and an error partway through keeps the rows added before it.
		/// </summary>
		public List<RequestRow> GetAllRequestData()
		{
			List<RequestRow> reqData = new List<RequestRow>();
			try
			{
				var response = _localStorageRequest.GetAllDataByRfc(RfcForDownloads);
				if (response != null && response.Any())
				{
					foreach (var item in response)
					{
						reqData.Add(item.ToType<RequestRow>(typeof(RequestRow)) as RequestRow);
					}
				}
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "LocalStorage",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnLocalStorageError(this, ex);
			}
			return reqData;
		}

		public event System.EventHandler<ManagerErrorEventArgs> LocalStorageErrorEventHandler;
		/// <summary>
		/// With no subscriber the error is dropped, so the catching methods above neither throw nor
		/// otherwise signal the failure.
		/// </summary>
		public void OnLocalStorageError(object sender, ManagerErrorEventArgs e)
		{
			if (LocalStorageErrorEventHandler != null)
			{
				LocalStorageErrorEventHandler(sender, e);
			}
		}
		#endregion



		#region ServiceInvoke

		/// <summary>
		/// Returns the operation id on success; an AggregateException from the blocking service
		/// call goes to ManageException, which always throws, so a failed call never returns a
		/// result.
		/// </summary>
		public CFDIResponseParam SendRequest(RequestServiceParameters requestParams)
		{
			CFDIResponseParam ret = new CFDIResponseParam();
			try
			{
				CFDISATPlatformService client = new CFDISATPlatformService();
				ret.OperationID = client.SendCertificateRequest(requestParams);
			}
			catch (AggregateException ex1)
			{
				ManageException(ex1);
			}
			catch
			{
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Starts a Quartz schedule through WSSATCFDI; the returned PollingResponse is the empty
		/// object created here, and any error goes to ServicesErrorEventHandler instead of being
		/// thrown.
		/// </summary>
		public PollingResponse SendPolling(string pollingParams)
		{
			PollingResponse ret = new PollingResponse();
			try
			{
				WSSATCFDI queryServices = new WSSATCFDI();
				queryServices.Polling(pollingParams);
			}
			catch (Exception e)
			{
				var ex = new ManagerErrorEventArgs
				{
					Source = "ServiceInvoke",
					Error = e.Message,
					ExecptionObj = e
				};
				this.OnServicesError(this, ex);
			}
			return ret;
		}

		/// <summary>
		/// Downloads the request's packages and returns the metadata parsed from them;
		/// refreshAction is handed down to the file downloader.
		/// </summary>
		public List<Entities.Metadata> DownloadRequest(CfdiDownloadDto request, Action<long> refreshAction)
		{
			List<IxreNex.SATWebServices.Entities.Metadata> ret = new List<Entities.Metadata>();
			try
			{
				CFDISATPlatformService service = new CFDISATPlatformService();
				ret = service.SendDownloadRequest(request, refreshAction);
			}
			catch (AggregateException ex1)
			{
				ManageException(ex1);
			}
			catch
			{
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Returns null when the service has no result; failures take the same AggregateException
		/// path as SendRequest.
		/// </summary>
		public IEnumerable<IxreNex.SATWebServices.Entities.Status.StatusResponseItem> GetStatus(StatusRequest request)
		{
			IEnumerable<IxreNex.SATWebServices.Entities.Status.StatusResponseItem> ret = null;
			try
			{
				CFDISATPlatformService service = new CFDISATPlatformService();
				ret = service.GetStatus(request);
			}
			catch (AggregateException ex1)
			{
				ManageException(ex1);
			}
			catch
			{
				throw;
			}
			return ret;
		}

		public void StartPolling(int interval)
		{
		}



		public event System.EventHandler<ManagerErrorEventArgs> ServicesErrorEventHandler;
		public void OnServicesError(object sender, ManagerErrorEventArgs e)
		{
			ServicesErrorEventHandler?.Invoke(sender, e);
		}
		#endregion

		#region Validation
		/// <summary>
		/// File read errors, such as a missing path, are thrown as they are, before any check on
		/// the RFC.
		/// </summary>
		public void ValidateRFCAndCertificate(string rfc, string CertPath, string KeyPath, string password)
		{
			byte[] certBytes = File.ReadAllBytes(CertPath);
			byte[] keyBytes = File.ReadAllBytes(KeyPath);
			ValidateRFCAndCertificateBytes(rfc, certBytes, keyBytes, password);
		}

		/// <summary>
		/// Checks stop at the first failure: blank RFC 220501, certificate not a FIEL 220502, RFC
		/// differing from the certificate's (ignoring case) 220503, signing a test string failing
		/// 220504, certificate past its end date 220505. AddNewFiel and UpdateDataFiel rely on
		/// 220504 meaning a wrong password.
		/// </summary>
		public void ValidateRFCAndCertificateBytes(string rfc, byte[] cer, byte[] key, string password)
		{

			if (string.IsNullOrWhiteSpace(rfc))
			{
				throw new CommonException(220501, "RFC No Valido");
			}

			var componentManager = new ComponentManager();
			var cerDetails = componentManager.getCertificateDetails(Convert.ToBase64String(cer), true);


			if (!cerDetails.IsFiel)
			{
				throw new CommonException(220502, "El certificado no corresponde con una FIEL");
			}
			if (cerDetails.IdTributario.ToLower() != rfc?.ToLower())
			{
				throw new CommonException(220503, "El RFC seleccionado no corresponde con el de la FIEL");
			}
			// Signing with the key and password tests that the password opens the key; any error
			// in the result is reported as a wrong password, whatever its cause.
			ActionResult signResult = componentManager.Sign(cer, key, password, "demo string");
			if (signResult?.Error != null)
			{
				throw new CommonException(220504, "La contraseña ingresada es incorrecta");
			}

			// A certificate with no end date passes this check.
			if (cerDetails.EndDate.HasValue && cerDetails.EndDate.Value < DateTime.Now) throw new CommonException(220505, "El certificado ingresado no está vigente");
		}

		/// <summary>
		/// Never returns normally: it always throws a new Exception that carries only the inner
		/// exception's message.
		/// </summary>
		private string ManageException(AggregateException ex1)
		{
			if (ex1.InnerException != null)
			{
				// A message containing 401 triggers a token refresh so a later call can use a new
				// token; the current call still fails.
				if (ex1.InnerException.Message?.Contains("401") == true)
				{
					AppKeyGenerator.UpdateToken();
				}
				throw new Exception(ex1.InnerException.Message);
			}
			else { throw new Exception("El Token ha caducado o no es válido. Intente de nuevo"); }
		}
		#endregion

	}
}
