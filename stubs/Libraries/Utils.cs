// Stand-in for the outside SyvaTec.Utils libraries, written from this project's calls: only the
// members that the code uses.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace SyvaTec.Utils
{
	/// <summary>
	/// Plain stand-in for the sign-in that issues the platform's token: a random token.
	/// </summary>
	public static class AppKeyGenerator
	{
		private static string _token;

		public static string Rfc { get; set; }

		public static string Token => _token ?? UpdateToken();

		public static string UpdateToken()
		{
			return _token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
		}
	}

	/// <summary>
	/// AES encryption of a text; the ciphertext is Base64 of the IV followed by the encrypted bytes.
	/// </summary>
	public static class EncryptAndDecrypt
	{
		private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("SyvaTec.Utils.EncryptAndDecrypt"));

		public static string Encrypt(string text)
		{
			using var aes = Aes.Create();
			aes.Key = Key;
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
			byte[] result = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(result, 0);
			cipher.CopyTo(result, aes.IV.Length);
			return Convert.ToBase64String(result);
		}

		/// <summary>Throws when the text is not ciphertext made by Encrypt.</summary>
		public static string Decrypt(string text)
		{
			byte[] data = Convert.FromBase64String(text);
			using var aes = Aes.Create();
			aes.Key = Key;
			return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
		}
	}

	public class CommonException : Exception
	{
		public CommonException(int code, string message) : base(message)
		{
			Code = code;
		}

		public int Code { get; }
	}

	public class FileDownloader
	{
		/// <summary>
		/// Writes the URL's body to destPath/fileName.ext, telling refreshAction the bytes received
		/// so far as they arrive.
		/// </summary>
		public void DownloadFile(string url, string ext, string fileName, string destPath, Action<long> refreshAction)
		{
			Directory.CreateDirectory(destPath);
			using var http = new HttpClient();
			using var response = http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
			response.EnsureSuccessStatusCode();
			using var input = response.Content.ReadAsStream();
			using var output = File.Create(Path.Combine(destPath, fileName + "." + ext));
			byte[] buffer = new byte[81920];
			long total = 0;
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, read);
				total += read;
				refreshAction?.Invoke(total);
			}
		}
	}

	public static class Zip
	{
		public static void UnzipAndMove(string zipPath, string destPath)
		{
			Directory.CreateDirectory(destPath);
			ZipFile.ExtractToDirectory(zipPath, destPath, true);
		}
	}
}

namespace SyvaTec.Utils.Extensions
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// Reads a string as JSON into type; any other object is converted to type through JSON.
		/// </summary>
		public static object ToType<T>(this object value, Type type)
		{
			if (value == null) return null;
			return JsonConvert.DeserializeObject(value as string ?? JsonConvert.SerializeObject(value), type);
		}
	}
}
