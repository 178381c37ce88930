/*
 * Keeps record stores on disk: each store is a directory named by the base64 of its name, each
 * record is a file named by its decimal ID, and next.txt holds the ID the next added record gets.
 * Every call finds the directory again through store and storeExists, so nothing is cached between
 * calls. TakeSnapshot reads every store into an in-memory VirtualRms, and Apply deletes all stores
 * and writes one back.
 */
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoTrans.Abstractions;
using MahoTrans.ToolkitImpls.Rms;
using MahoTrans.Utils;
using osu.Framework.Extensions;
using osu.Framework.Platform;
using System.Text;

namespace MahoLator.Game.Toolkits.Rms;

public class StorageRms : ISnapshotableRecordStore
{
	private const string readme =
		"""
		This is a storage for midlet's records.
		Each folder is named as base64 of name of represented record store.
		Each folder contains files with records' content. The data is stored on disk exactly as midlet writes/reads it.
		"next.txt" file contains ID for next created record in text format. See MIDP docs to understand how it works. If you delete it or write not a number to it, midlet will crash while attempting to use this store.
		""";
	
	private readonly Storage _storage;

	public StorageRms(GameHost host, MIDletInfo midlet)
	{
		_storage = StorageStructure.GetRmsFolder(midlet, host);
	}

	public StorageRms(Storage storage)
	{
		_storage = storage;
	}

	public string[] ListStores() => _storage.GetDirectories("").Select(x => x.DecodeBase64()).ToArray();
	
	public bool OpenStore(string name, bool createIfNotExists)
	{
		if (storeExists(name))
			return true;
		if (!createIfNotExists)
			return false;

		// A new store starts with next.txt at 1, so its first record gets ID 1, plus a readme
		// describing the layout.
		var s = store(name);
		using (var stream = s.GetStream("next.txt", FileAccess.Write, FileMode.Create))
			stream.Write(Encoding.UTF8.GetBytes("1"));
		writeReadme(s);
		return true;
	}

	private static void writeReadme(Storage s)
	{
		using var stream = s.GetStream("readme.txt", FileAccess.Write, FileMode.Create);
		stream.Write(Encoding.UTF8.GetBytes(readme));
	}

	public void CloseStore(string name)
	{
	}
	
	public bool DeleteStore(string name)
	{
		if (!storeExists(name))
			return false;
		_storage.DeleteDirectory(name.AsBase64());
		return true;
	}

	/// <summary>
	/// Takes the ID from next.txt, writes the record file, then advances the counter; e.g. next 5
	/// writes file 5 and stores 6. A missing store throws from GetNextId.
	/// </summary>
	public int AddRecord(string name, ReadOnlySpan<byte> data)
	{
		var id = GetNextId(name);
		using (var stream = store(name).GetStream(id.ToString(), FileAccess.Write, FileMode.Create))
			stream.Write(data);
		writeNextId(name, id + 1);
		return id;
	}

	private void writeNextId(string name, int id)
	{
		using var stream = store(name).GetStream("next.txt", FileAccess.Write, FileMode.Create);
		stream.Write(Encoding.UTF8.GetBytes(id.ToString()));
	}

	public bool DeleteRecord(string name, int id)
	{
		if (!storeExists(name))
			return false;

		// Returns true whenever the store exists; next.txt is untouched, so deleted IDs are not
		// handed out again.
		store(name).Delete(id.ToString());
		return true;
	}

	/// <summary>
	/// A fixed size is reported regardless of contents.
	/// </summary>
	public int GetSize(string name) => 24;

	public int? GetSize(string name, int id)
	{
		if (!storeExists(name)) return null;
		using var stream = store(name).GetStream(id.ToString(), FileAccess.Read, FileMode.Open);
		return stream is null ? null : (int) stream.Length;
	}

	public byte[]? GetRecord(string name, int id)
	{
		if (!storeExists(name))
			return null;
		using var stream = store(name).GetStream(id.ToString(), FileAccess.Read, FileMode.Open);
		return stream?.ReadAllBytesToArray();
	}

	public bool SetRecord(string name, int id, ReadOnlySpan<byte> data)
	{
		if (id < 0)
			return false;
		// IDs above the next ID are rejected, and so is an ID with no record, before the counter
		// is touched; only an existing record at exactly the next ID advances it.
		var nextId = GetNextId(name);
		if (id > nextId)
			return false;
		if (!store(name).Exists(id.ToString()))
			return false;
		if (id == nextId)
			writeNextId(name, nextId + 1);

		// FileMode.Create truncates, so the new data fully replaces the old record.
		using var stream = store(name).GetStream(id.ToString(), FileAccess.Write, FileMode.Create);
		stream?.Write(data);
		return true;
	}

	/// <summary>
	/// Throws InvalidOperationException if the store is absent, next.txt is missing, or its trimmed
	/// text is not an integer.
	/// </summary>
	public int GetNextId(string name)
	{
		if (!storeExists(name))
			throw new InvalidOperationException("Attempt to get next ID for non-existing store");
		try
		{
			using var stream = store(name).GetStream("next.txt", FileAccess.Read, FileMode.Open);
			if (stream is null)
				throw new InvalidOperationException($"Record store \"{name}\" is corrupted and has no next.txt file.");
			var data = stream.ReadAllBytesToArray();
			return (int.TryParse(Encoding.UTF8.GetString(data).Trim(), out var result))
				? result
				: throw new InvalidOperationException($"Record store \"{name}\" is corrupted and has broken next.txt file.");
		}
		catch (FileNotFoundException)
		{
			throw new InvalidOperationException($"Record store \"{name}\" is corrupted and has no next.txt file.");
		}
	}

	public int GetCount(string name)
	{
		if (!storeExists(name))
			return 0;
		// Files ending in .txt are skipped, which excludes next.txt and readme.txt.
		return store(name).GetFiles("", "*").Where(x => !x.EndsWith(".txt")).Count();
	}

	public int[] GetAllRecordIds(string name)
	{
		if (!storeExists(name))
			return [];
		var list = new List<int>();
		foreach (var s in store(name).GetFiles("", "*"))
		{
			if (s.EndsWith(".txt"))
				continue;
			// Every other file name must be a decimal ID, otherwise int.Parse throws.
			list.Add(int.Parse(s));
		}

		return list.ToArray();
	}

	public int AvailableMemory => 1024*1024*1024;

	public VirtualRms TakeSnapshot()
	{
		var items = ListStores();
		var snap = new SortedDictionary<string, List<byte[]>>();
		foreach (var item in items)
		{
			var nextId = GetNextId(item);
			var list = new List<byte[]>();
			// List index i-1 holds record i for every ID below next; an entry is null where
			// GetRecord returns null.
			for (var i = 1; i < nextId; i++)
				list.Add(GetRecord(item, i)!);
			snap.Add(item, list);
		}
		
		return new VirtualRms(snap);
	}

	public void Apply(VirtualRms snapshot)
	{
		// All existing stores go first, so stores absent from the snapshot do not survive.
		foreach (var store in ListStores()) DeleteStore(store);

		foreach ((var storeName, var items) in snapshot.Storage)
		{
			var s = store(storeName);
			writeReadme(s);
			using (var stream = s.GetStream("next.txt", FileAccess.Write, FileMode.Create))
				stream.Write(Encoding.UTF8.GetBytes((items.Count+1).ToString()));
			for (var i = 0; i < items.Count; i++)
			{
				if (items[i] == null)
					continue;
				using var stream = s.GetStream((i+1).ToString(), FileAccess.Write, FileMode.Create);
				stream?.Write(items[i]);
			}
		}
	}

	private Storage store(string name) => _storage.GetStorageForDirectory(name.AsBase64());

	private bool storeExists(string name) => _storage.ExistsDirectory(name.AsBase64());
}
