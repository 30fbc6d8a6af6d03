using WyrmTale;

/// <summary>
/// A profile's public data; an unknown profile ("{}") gives id -1.
/// </summary>
public class ProfileDataArgs : NetworkEventArgs
{
	public long id;
	public string name;
	public string pictureLink;
	public int frame;
	public string facebookId;

	public ProfileDataArgs(string data)
	{
		JSON json = new JSON();
		json.serialized = data;

		id = json.fields.ContainsKey("id") ? json.ToLong("id") : -1;
		name = json.ToString("username");
		pictureLink = json.ToString("picture_link");
		frame = json.ToInt("frame");
		// A profile with no linked Facebook account may send null.
		facebookId = json["facebook_id"] == null ? string.Empty : json.ToString("facebook_id");
	}
}
