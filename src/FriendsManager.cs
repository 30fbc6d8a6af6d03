using UnityEngine;
using WyrmTale;

/// <summary>
/// The player's friends and friendship requests as the server lists them (profile ids).
/// </summary>
public class FriendsManager : MonoBehaviour
{
	public long[] friends = new long[0];
	public long[] friendRequests = new long[0];

	public void UpdateData()
	{
		long profileId = ProfileDatabase.GetProfileId();
		Server.instance.GetFriends(profileId, (NetworkEventArgs a) => { friends = ReadIds(a); });
		Server.instance.GetFriendRequests(profileId, (NetworkEventArgs a) => { friendRequests = ReadIds(a); });
	}

	/// <summary>
	/// Reads a reply such as [3,4].
	/// </summary>
	protected static long[] ReadIds(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if (e == null)
		{
			Logger.LogError("Invalid args : friends");
			return new long[0];
		}

		JSON json = new JSON();
		json.serialized = "{\"items\":" + e.val + "}";
		return json.ToArray<long>("items");
	}
}
