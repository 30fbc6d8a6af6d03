/*
 * Holds one cached profile's id, name, avatar URL, frame, sprite and Facebook id, which
 * ProfileDatabase creates and later updates in place.
 */
using UnityEngine;

public class ProfileDatabaseEntry
{
    public ProfileDatabaseEntry(
        long id, string name,
        string spriteUrl, int frameId,
        Sprite sprite = null, string facebookId = "")
    {
        this.id = id;
        this.name = name;
        this.spriteUrl = spriteUrl;
        this.frameId = frameId;
        this.sprite = sprite;
        this.facebookId = facebookId;
    }

    /// <summary>
    /// The sprite is left as it is, so the caller must start a new avatar download when the URL
    /// changes.
    /// </summary>
    public void UpdateData(string name, string spriteUrl)
    {
        this.name = name;
        this.spriteUrl = spriteUrl;
    }

    public long id;
    public string name;
    public string spriteUrl;
    public int frameId;
    public Sprite sprite;
    public string facebookId;
}
