/*
 * Applies the localized entry for id to a UI Text, along with the entry's optional font size,
 * scale and alignment overrides. A global font override is applied first. Negative override values
 * leave the current setting alone. If no entry is found, the text stays as it is, though the font
 * may already have changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizableText : LocalizableElement
{
	public Text text;
	public bool canOverrideAlignment;
	public bool log;
	
	[HideInInspector]
	public Vector3 defaultScale;
	[HideInInspector]
	public int defaltFontSize;
	[HideInInspector]
	public TextAnchor defaultAlignment;

	void Update()
	{
		
	}

	public override void UpdateText()
	{
		// Falls back to a Text on the same object. Without one, nothing is changed.
		if (text == null)
		{
			text = GetComponent<Text>();
			if (text == null)
			{
				return;
			}
		}

		if (LocalizationDatabase.DoOverrideFont)
		{
			text.font = LocalizationDatabase.OverrideFont;
		}
		
		LocalizationEntry entry = LocalizationDatabase.GetLocalizedEntry(id);
		if (entry != null)
		{
			text.text = entry.text;
			if (entry.fontSizeOverride >= 0)
			{	
				text.fontSize = entry.fontSizeOverride;
			}
			if (entry.scaleOverride >= 0f)
			{
				// Scales uniformly: a scaleOverride of 0.8 gives (0.8, 0.8, 0.8).
				transform.localScale = Vector3.one * entry.scaleOverride;
			}
			// Alignment changes only when the database allows it globally and this element opts
			// in.
			if (LocalizationDatabase.DoOverrideAlignment && canOverrideAlignment)
			{
				text.alignment = entry.alignmentOverride;
			}
		}
	}
}
