// Stand-in for the Unity engine (UI/media): Text and its plain layout: every character is half the font size wide,
// lines are one font size high, words wrap at the rect's width.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Font : Object
	{
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		LowerLeft, LowerCenter, LowerRight
	}

	public struct UICharInfo
	{
		// Top-left of the character in the text's local space.
		public Vector2 cursorPos;
		public float charWidth;
	}

	public struct TextGenerationSettings
	{
		public Font font;
		public int fontSize;
		public float lineSpacing;
		public TextAnchor textAnchor;
		public Vector2 generationExtents;
		public Vector2 pivot;
		public bool generateOutOfBounds;
		public bool updateBounds;
	}

	public class TextGenerator
	{
		UICharInfo[] characters = new UICharInfo[0];
		string lastText;
		TextGenerationSettings lastSettings;

		int lineCount;

		// Lays the text out: one entry per character plus one for the cursor after the last.
		public bool Populate(string str, TextGenerationSettings settings)
		{
			str = str ?? string.Empty;
			if (str == lastText && settings.Equals(lastSettings))
				return true;
			lastText = str;
			lastSettings = settings;

			float cw = settings.fontSize * 0.5f;
			float lh = settings.fontSize * settings.lineSpacing;
			float width = settings.generationExtents.x;
			float height = settings.generationExtents.y;

			// Start index of each line: breaks at newlines, and before the word that would pass the width.
			var starts = new List<int> { 0 };
			int lineStart = 0, space = -1;
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				if (c == '\n')
				{
					lineStart = i + 1;
					starts.Add(lineStart);
					space = -1;
				}
				else if (c == ' ')
					space = i;
				else if (i > lineStart && (i - lineStart + 1) * cw > width)
				{
					lineStart = space > lineStart ? space + 1 : i;
					starts.Add(lineStart);
					space = -1;
				}
			}
			lineCount = starts.Count;

			int column = (int)settings.textAnchor % 3, row = (int)settings.textAnchor / 3;
			float x0 = -width * settings.pivot.x;
			float y0 = height * (1f - settings.pivot.y) - (height - lineCount * lh) * row * 0.5f;
			characters = new UICharInfo[str.Length + 1];
			for (int line = 0; line < lineCount; line++)
			{
				int s = starts[line];
				int e = line + 1 < lineCount ? starts[line + 1] : str.Length + 1;
				int visible = e - s;
				while (visible > 0 && s + visible - 1 < str.Length && char.IsWhiteSpace(str[s + visible - 1]))
					visible--;
				float offset = (width - visible * cw) * column * 0.5f;
				for (int i = s; i < e; i++)
				{
					characters[i].cursorPos = new Vector2(x0 + offset + (i - s) * cw, y0 - line * lh);
					characters[i].charWidth = i < str.Length ? cw : 0f;
				}
			}
			return true;
		}

		public UICharInfo[] GetCharactersArray()
		{
			return characters;
		}

		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			Populate(str, settings);
			return lineCount * settings.fontSize * settings.lineSpacing;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		readonly TextGenerator generator = new TextGenerator();

		public string text { get; set; } = string.Empty;
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings
			{
				font = font,
				fontSize = fontSize,
				lineSpacing = 1f,
				textAnchor = alignment,
				generationExtents = extents,
				pivot = rectTransform.pivot
			};
		}

		// Laid out for the current text and rect whenever it is read.
		public TextGenerator cachedTextGenerator
		{
			get
			{
				generator.Populate(text, GetGenerationSettings(rectTransform.rect.size));
				return generator;
			}
		}
	}
}
