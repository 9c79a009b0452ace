/*
 * Keeps Google auth library data in memory as key-to-JSON strings and moves it in and out of an
 * XML byte array. The constructor reads bytes written by ToXmlBytes. Both sides build the same
 * TokenMap/Pair/Key/Value layout through CreateXmlDataSet. Every store, delete or clear sets
 * Modified, which tells the senders to save ToXmlBytes again.
 */
using Google.Apis.Json;
using Google.Apis.Util.Store;
using System.Data;

namespace BlackBoxEmail.Providers;

// Based on the Google FileDataStore
internal class TokenDataStore : IDataStore
{
	public bool Modified { get; private set; }

	readonly Dictionary<string, string> _data = [];

	public TokenDataStore(object? data)
	{
		if (data is null) return;

		// Null gives an empty store, but any value that is not a byte array throws.
		if (data is not byte[] bytes)
			throw new ArgumentException("Could not cast auth token info object to byte array", nameof(data));
		var (dataSet, table) = CreateXmlDataSet();

		using (dataSet)
		using (table)
		{
			try
			{
				using var memoryStream = new MemoryStream(bytes);
				dataSet.ReadXml(memoryStream);

				foreach (DataRow tableRow in table.Rows)
				{
					// A repeated key keeps the last row's value.
					_data[(string)tableRow["Key"]] = (string)tableRow["Value"];
				}
			}
			catch
			{
				// Auth token byte is probably in a different format so request this data from the user again
				return;
			}
		}
	}

	public Task ClearAsync()
	{
		_data.Clear();
		Modified = true;
		return Task.CompletedTask;
	}

	public Task DeleteAsync<T>(string key)
	{
		_data.Remove(key);
		Modified = true;
		return Task.CompletedTask;
	}

	// Based on the Google FileDataStore
	public Task<T?> GetAsync<T>(string key)
	{
		// A missing key gives default(T), which is null for reference types.
		if (_data.TryGetValue(key, out var value)) return Task.FromResult(NewtonsoftJsonSerializer.Instance.Deserialize<T>(value));
		return Task.FromResult(default(T));
	}

	// Based on the Google FileDataStore
	public Task StoreAsync<T>(string key, T value)
	{
		_data[key] = NewtonsoftJsonSerializer.Instance.Serialize(value);
		Modified = true;
		return Task.CompletedTask;
	}

	public byte[] ToXmlBytes()
	{
		var (dataSet, table) = CreateXmlDataSet();

		using (dataSet)
		using (table)
		{
			foreach (var (key, value) in _data)
			{
				var tableRow = table.NewRow();
				tableRow["Key"] = key;
				tableRow["Value"] = value;
				table.Rows.Add(tableRow);
			}

			using var memoryStream = new MemoryStream();
			dataSet.WriteXml(memoryStream);
			return memoryStream.ToArray();
		}
	}

	/// <summary>
	/// Read and write share this layout, so renaming the set, table or columns means earlier saved
	/// bytes no longer load into the store.
	/// </summary>
	static Tuple<DataSet, DataTable> CreateXmlDataSet()
	{
		var dataSet = new DataSet("TokenMap");
		var table = new DataTable("Pair");

		table.Columns.Add("Key", typeof(string));
		table.Columns.Add("Value", typeof(string));

		dataSet.Tables.Add(table);

		return Tuple.Create(dataSet, table);
	}
}
