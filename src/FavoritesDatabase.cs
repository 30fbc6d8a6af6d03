using System.Collections.Generic;
using WyrmTale;

/// <summary>
/// The player's liked question and answer pairs, loaded from the server and kept in step with it.
/// </summary>
public class FavoritesDatabase
{
	public static DataChangedCallback onDatabaseLoaded;

	protected static List<FavoritesEntry> entries = new List<FavoritesEntry>();

	public static int itemCount
	{
		get { return entries.Count; }
	}

	public static void Init()
	{
		Server.instance.GetFavorites(ProfileDatabase.GetProfileId(), OnFavoritesReceived);
	}

	protected static void OnFavoritesReceived(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if (e == null)
		{
			Logger.LogError("Invalid args : favorites");
			return;
		}

		JSON json = new JSON();
		json.serialized = "{\"items\":" + e.val + "}";
		JSON[] items = json.ToArray<JSON>("items");

		entries = new List<FavoritesEntry>();
		foreach (JSON item in items)
		{
			entries.Add(new FavoritesEntry(item.ToLong("question_id"), item.ToLong("answer_id")));
		}

		// The pages are built from the card texts: until they are in, TextsDatabase calls this.
		if (onDatabaseLoaded != null && TextsDatabase.isLoaded)
		{
			onDatabaseLoaded();
		}
	}

	public static bool ContainsEntry(FavoritesEntry entry)
	{
		return entries.Contains(entry);
	}

	public static void AddEntry(FavoritesEntry entry)
	{
		if (entries.Contains(entry))
		{
			return;
		}
		entries.Add(entry);
		Server.instance.AddFavoritesItem(ProfileDatabase.GetProfileId(), entry.questionId, entry.answerId);
	}

	public static void RemoveEntry(FavoritesEntry entry)
	{
		entries.Remove(entry);
		Server.instance.RemoveFavoritesItem(ProfileDatabase.GetProfileId(), entry.questionId, entry.answerId);
	}

	public static FavoritesEntry GetEntry(int index)
	{
		return entries[index];
	}

	/// <summary>
	/// Reorders the local list only (the favorites pages fill gaps with it).
	/// </summary>
	public static void SwapItems(int i, int j)
	{
		FavoritesEntry entry = entries[i];
		entries[i] = entries[j];
		entries[j] = entry;
	}
}
