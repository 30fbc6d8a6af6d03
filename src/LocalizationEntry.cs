using System;
using UnityEngine;
using WyrmTale;

/// <summary>
/// One localized text with its optional size, scale and alignment overrides (-1 keeps the
/// element's own size or scale).
/// </summary>
public class LocalizationEntry
{
	public string text = string.Empty;
	public int fontSizeOverride = -1;
	public float scaleOverride = -1f;
	public TextAnchor alignmentOverride = TextAnchor.MiddleLeft;

	public static readonly LocalizationEntry Blank = new LocalizationEntry() { text = LocalizationDatabase.NotLoadedText };

	protected LocalizationEntry()
	{
	}

	public LocalizationEntry(JSON data)
	{
		text = data.ToString("string");
		if (data.fields.ContainsKey("size"))
		{
			fontSizeOverride = data.ToInt("size");
		}
		if (data.fields.ContainsKey("scale"))
		{
			scaleOverride = data.ToFloat("scale");
		}
		TextAnchor alignment;
		if (Enum.TryParse(data.ToString("alignment"), out alignment))
		{
			alignmentOverride = alignment;
		}
	}
}
