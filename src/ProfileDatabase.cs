using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's own profile id (kept in PlayerPrefs "ppid") and a cache of profiles loaded from the
/// server with their avatars, plus the player's Facebook friends that have profiles.
/// </summary>
public class ProfileDatabase
{
	protected static Dictionary<long, ProfileDatabaseEntry> entries = new Dictionary<long, ProfileDatabaseEntry>();
	// Ids being loaded, with everyone waiting for them.
	protected static Dictionary<long, DataChangedCallback> loading = new Dictionary<long, DataChangedCallback>();

	protected static List<long> facebookFriends = new List<long>();
	public static bool didLoadFacebookFriends;

	protected static Sprite defaultAvatar;

	public static Sprite DefaultAvatar
	{
		get
		{
			if (defaultAvatar == null)
			{
				defaultAvatar = Resources.Load<Sprite>("DefaultAvatar");
			}
			return defaultAvatar;
		}
	}

	#region Own profile

	public static long GetProfileId()
	{
		long id;
		if (PlayerPrefs.HasKey("ppid") && long.TryParse(PlayerPrefs.GetString("ppid"), out id))
		{
			return id;
		}
		return -1;
	}

	public static void SetProfileId(long id)
	{
		PlayerPrefs.SetString("ppid", id.ToString());
	}

	#endregion

	#region Profiles

	public static void GetProfileDataAsync(long id)
	{
		GetProfileDataAsync(id, null);
	}

	/// <summary>
	/// Calls back once the profile's entry exists (at once when it is already loaded); its avatar
	/// may still be downloading then and is set on the entry when it arrives.
	/// </summary>
	public static void GetProfileDataAsync(long id, DataChangedCallback callback)
	{
		if (entries.ContainsKey(id))
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}

		if (loading.ContainsKey(id))
		{
			loading[id] += callback;
			return;
		}

		loading.Add(id, callback);
		Server.instance.GetProfileInfo(id, a => OnProfileInfoReceived(id, a));
	}

	protected static void OnProfileInfoReceived(long id, NetworkEventArgs a)
	{
		DataChangedCallback waiting = loading[id];
		loading.Remove(id);

		ProfileDataArgs e = a as ProfileDataArgs;
		if (e == null || e.id == -1)
		{
			// Nobody is called; a later request asks the server again.
			Logger.LogError("Invalid args : profile info " + id);
			return;
		}

		ProfileDatabaseEntry entry = new ProfileDatabaseEntry(id, e.name, e.pictureLink, e.frame, null, e.facebookId);
		entries[id] = entry;
		DownloadAvatar(entry);

		if (waiting != null)
		{
			waiting();
		}
	}

	protected static void DownloadAvatar(ProfileDatabaseEntry entry)
	{
		if (string.IsNullOrEmpty(entry.spriteUrl))
		{
			return;
		}

		string url = entry.spriteUrl;
		DelayManager.instance.StartCoroutine(ImageManager.DownloadImageCoroutine(url, (Sprite s) =>
		{
			// A newer picture may have been set while this one was downloading.
			if (entry.spriteUrl == url)
			{
				entry.sprite = s;
			}
		}));
	}

	public static bool HasProfileData(long id)
	{
		return entries.ContainsKey(id);
	}

	public static ProfileDatabaseEntry GetProfileEntry(long id)
	{
		ProfileDatabaseEntry entry;
		entries.TryGetValue(id, out entry);
		return entry;
	}

	/// <summary>
	/// Applies a name and picture the player just changed, without waiting for the server.
	/// </summary>
	public static void UpdatePlayerEntry(long id, string name, string spriteUrl)
	{
		ProfileDatabaseEntry entry = GetProfileEntry(id);
		if (entry == null)
		{
			return;
		}

		bool pictureChanged = entry.spriteUrl != spriteUrl;
		entry.UpdateData(name, spriteUrl);
		if (pictureChanged)
		{
			DownloadAvatar(entry);
		}
	}

	public static void UpdatePlayerEntryFrame(long id, int frameId)
	{
		ProfileDatabaseEntry entry = GetProfileEntry(id);
		if (entry != null)
		{
			entry.frameId = frameId;
		}
	}

	public static Sprite GetFrame(int frameId)
	{
		return Resources.Load<Sprite>("Frames/frame_" + frameId);
	}

	#endregion

	#region Facebook friends

	/// <summary>
	/// Takes the profile id found for one Facebook friend; -1 (a friend with no profile) is skipped.
	/// </summary>
	public static void AddFacebookFriend(long profileId)
	{
		didLoadFacebookFriends = true;
		if (profileId > 0 && !facebookFriends.Contains(profileId))
		{
			facebookFriends.Add(profileId);
		}
	}

	public static void OnEmptyFriendListLoaded()
	{
		didLoadFacebookFriends = true;
	}

	public static long[] GetFacebookFriends()
	{
		return facebookFriends.ToArray();
	}

	#endregion
}
