// Stand-in for the outside SyvaTec.Storage libraries, written from this project's calls: rows kept
// as JSON text, one JSON file per store in the folder Storage beside the program, keyed by Id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyvaTec.Storage.Interfaces
{
	public interface ILocalStorage
	{
		void Save(object data);
		dynamic GetData(string id);
		void Update(object data);
		void Delete(string id);
		IEnumerable<object> GetAllData();
	}
}

namespace SyvaTec.Storage
{
	/// <summary>
	/// A store of JSON rows in Storage/{name}.json; Ids are compared ignoring case.
	/// </summary>
	public abstract class JsonFileStore
	{
		private readonly string _path;

		protected JsonFileStore(string name)
		{
			_path = Path.Combine(AppContext.BaseDirectory, "Storage", name + ".json");
		}

		protected Dictionary<string, string> Rows()
		{
			var rows = File.Exists(_path)
				? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path))
				: null;
			return new Dictionary<string, string>(rows ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
		}

		private void Write(Dictionary<string, string> rows)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_path));
			File.WriteAllText(_path, JsonConvert.SerializeObject(rows));
		}

		private static JObject ToRow(object data, out string id)
		{
			JObject row = data is string text ? JObject.Parse(text) : JObject.FromObject(data);
			id = (string)row["Id"];
			if (string.IsNullOrWhiteSpace(id)) throw new ArgumentException("El registro no tiene Id");
			return row;
		}

		public void Save(object data)
		{
			var row = ToRow(data, out string id);
			var rows = Rows();
			if (rows.ContainsKey(id)) throw new InvalidOperationException("Ya existe el registro " + id);
			rows[id] = row.ToString(Formatting.None);
			Write(rows);
		}

		public void Update(object data)
		{
			var row = ToRow(data, out string id);
			var rows = Rows();
			if (!rows.ContainsKey(id)) throw new KeyNotFoundException("No existe el registro " + id);
			rows[id] = row.ToString(Formatting.None);
			Write(rows);
		}

		public void Delete(string id)
		{
			var rows = Rows();
			if (rows.Remove(id)) Write(rows);
		}

		protected string Get(string id)
		{
			return id != null && Rows().TryGetValue(id, out string row) ? row : null;
		}
	}

	public class FIELData : JsonFileStore, Interfaces.ILocalStorage
	{
		public FIELData() : base("FIELData") { }

		public dynamic GetData(string id)
		{
			return Get(id);
		}

		public IEnumerable<object> GetAllData()
		{
			return Rows().Values.ToList();
		}
	}

	public class QueryData : JsonFileStore
	{
		public QueryData() : base("QueryData") { }

		public object GetData(string id)
		{
			return Get(id);
		}

		public IEnumerable<string> GetAllDataByRfc(string rfc)
		{
			return Rows().Values
				.Where(r => rfc != null && string.Equals((string)JObject.Parse(r)["Rfc"], rfc, StringComparison.OrdinalIgnoreCase))
				.ToList();
		}

		public int CreateNextId()
		{
			return Rows().Keys.Select(int.Parse).DefaultIfEmpty(0).Max() + 1;
		}
	}
}
