/*
 * Turns a two-column CSV text asset into a localization table and hands translated strings to the
 * scene's localizable elements. Start runs Init, which gathers elements from the active scene,
 * parses the CSV and refreshes the elements. Parsing shields quoted cells, builds JSON under the
 * English key, stores it in PlayerPrefs and reloads it through LoadData, which builds one
 * Localization per language plus any font override. Static accessors reach the shared instance,
 * which is created on demand, and fall back from the current language to the default language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


using WyrmTale;

public class LocalizationDatabase : MonoBehaviour
{
	protected static LocalizationDatabase _instance;
	
	public static string NotLoadedText
	{
		get { return "_not_loaded_"; }
	}
		
	/// <summary>
	/// Lazily finds an existing component in the loaded scenes, or creates a GameObject named
	/// Localization to host one, so static callers never need a scene reference.
	/// </summary>
	protected static LocalizationDatabase instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<LocalizationDatabase>();

				if(_instance == null)
					_instance = new GameObject("Localization").AddComponent<LocalizationDatabase>();
			}

			return _instance;
		}
	}

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Filled by LoadData and keyed by the language parsed from each top-level JSON field; it stays
    /// null until data loads, which the static getters treat as the not-loaded state.
    /// </summary>
    public Dictionary<SystemLanguage, Localization> localizations;
	public SystemLanguage defaultLanguage = SystemLanguage.English;
	/// <summary>
	/// Changing this through currentLanguage does not refresh elements by itself; UpdateElements
	/// runs only after loading.
	/// </summary>
	protected SystemLanguage _currentLanguage = SystemLanguage.English;

    public TextAsset defaultData;
    public TextAsset defaultCSV;
    public Font defaultFont;

    public List<LocalizableElement> elements = new List<LocalizableElement>();
	
	protected Dictionary<SystemLanguage, Font> overrideFonts = new Dictionary<SystemLanguage, Font>();

    /// <summary>
    /// Order matters: elements must be collected before loading, because loading calls
    /// UpdateElements on the collected list. The final call repeats that refresh.
    /// </summary>
    public void Init()
    {
        FindElements();

        LoadDataOnline();

        UpdateElements();
    }

	// Elements
	protected void FindElements()
	{
		// Rebuilt from scratch on each call, so elements from an earlier scene are dropped. Only
		// active objects in the active scene are found, since GetComponentsInChildren skips
		// inactive ones by default.
		this.elements = new List<LocalizableElement>();

		var rootObjects = SceneManager.GetActiveScene().GetRootGameObjects();

        for(var i = 0; i < rootObjects.Length; i++)
        {
            var elements = rootObjects[i].GetComponentsInChildren<LocalizableElement>();

            for(var e = 0; e < elements.Length; e++)
				this.elements.Add(elements[e]);
        }
	}

	protected void UpdateElements()
	{
		for(var i = 0; i < elements.Count; i++)
			elements[i].UpdateText();
	}

    protected void LoadDataOnline()
    {
        OnLanguageDatabaseLoaded(defaultCSV.text);
    }

    public void OnLanguageDatabaseLoaded(string response)
    {

        // Clean up comma separated data:

        /*
         * The CSV data will contain a bunch of different commas, nested inside quoted text, which will ruin things.
         * Therefore, the first step is to escape all commas within quotes, substituting different text, that will later be replaced.
         */

        Dictionary<string, string> escapeMap = new Dictionary<string, string>();

        // Pairs each opening quote with the next quote, so a quoted cell that contains commas or
        // newlines becomes one span from quote to quote, inclusive.
        bool quoteOpen = false;
        int lastQuoteStart = -1;
        int count = 0;
        for (int i = 0; i < response.Length; i++)
        {
            if (response[i] == '"')
            {
                if (!quoteOpen)
                {
                    quoteOpen = true;
                    lastQuoteStart = i;
                }
                else
                {
                    quoteOpen = false;
                    string original = response.Substring(lastQuoteStart, i - lastQuoteStart + 1);

                    if (!escapeMap.ContainsValue(original))
                    {
                        string newText = string.Format("_({0})_", count);
                        count++;

                        // The map goes from placeholder to text without its quotes, so the Trim('"') in
                        // the token loop below and this lookup agree on the form of the key.
                        escapeMap.Add(newText.Trim('"'), original.Trim('"'));
                    }
                }
            }
        }

        /*
         * Perform the substitutions
         */
        foreach(KeyValuePair<string, string> entry in escapeMap)
        {
            // Placeholders have the form "_(n)_" and hold no comma or newline, so the split below
            // cannot cut a quoted cell apart. The quotes are replaced too, so a cell's text is never
            // replaced inside another cell.
            response = response.Replace("\"" + entry.Value + "\"", entry.Key);
        }

        /*
         * Build the JSON
         */

        List<JSON> items = new List<JSON>();
        JSON item = new JSON();
        // After substitution every cell is a single token, so splitting on commas and newlines
        // yields the cells in row order; a trailing carriage return is removed by Trim below.
        string[] lines = response.Split(new char[]{',', '\n'});
        for (int i = 0; i < lines.Length; i++)
		{
            lines[i] = lines[i].Trim();
            lines[i] = lines[i].Trim('"');
            // Placeholders are swapped back for the cell text. For example, the row hello,"Hi,
            // there" became hello,_(0)_, and here _(0)_ maps back to Hi, there.
            if (escapeMap.ContainsKey(lines[i]))
            {
                lines[i] = escapeMap[lines[i]];
            }

            // Tokens 0 and 1 are the header row and are skipped. The rest must alternate id and
            // text, so tokens 2 and 3 give one item, 4 and 5 the next. A row with more or fewer
            // than two cells shifts every later pair.
            if(i > 1)
            {
                switch(i % 2)
                {
                    case 0:
                        item = new JSON();
                        item["id"] = lines[i];
                        break;
                    case 1:
                        item["string"] = lines[i];
                        item["size"] = -1;
                        item["scale"] = -1;
                        // Size and scale of -1 and middle-left alignment are stored as fixed
                        // values for every item.
                        item["alignment"] = TextAnchor.MiddleLeft.ToString();
                        items.Add(item);
                        break;
                }
            }
        }

        JSON languageJSON = new JSON();
        languageJSON["font"] = string.Empty;
        languageJSON["alignment"] = false;
        languageJSON["items"] = items.ToArray();

        JSON fullLanguageJSON = new JSON();
        // Everything goes under English whatever the CSV holds, so this path only ever produces
        // that one language.
        fullLanguageJSON["English"] = languageJSON;

        // Saved to PlayerPrefs and then read straight back, so LoadDatabaseOffline finds the key
        // here and defaultData is not used on this path.
        PlayerPrefs.SetString("locale", fullLanguageJSON.serialized);
        LoadDatabaseOffline();

        UpdateElements();
    }
	
	protected void LoadDatabaseOffline()
	{
		// Load from preferences or resources
		string data;

		if(PlayerPrefs.HasKey("locale"))
            data = PlayerPrefs.GetString("locale");
		else
			data = defaultData.text;

		LoadData(data);
	}

	public void LoadData(string dataString)
	{
		JSON data = new JSON();
		data.serialized = dataString;

		localizations = new Dictionary<SystemLanguage, Localization>();
		overrideFonts = new Dictionary<SystemLanguage, Font>();

		foreach(KeyValuePair<string, object> kvp in data.fields)
		{
			JSON languageJSON = data.ToJSON(kvp.Key);
			// Each top-level field name must match a SystemLanguage name exactly, as Enum.Parse
			// requires.
			SystemLanguage lang = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), kvp.Key);

			if(!localizations.ContainsKey(lang))
				localizations.Add(lang, new Localization(lang, languageJSON));
			else
				localizations[lang].Init(languageJSON);

			// The font is looked up under Resources/Fonts. A name with no matching font still
			// leaves DoOverrideFont true, while OverrideFont returns defaultFont.
			if(localizations[lang].fontOverride != string.Empty)
			{
				var font = Resources.Load<Font>("Fonts/" + localizations[lang].fontOverride);
				if(font != null)
					overrideFonts.Add(lang, font);
			}
		}
	}
		
	public static SystemLanguage currentLanguage
	{
		get { return instance._currentLanguage; }
		set { instance._currentLanguage = value; }
	}

	protected static Localization currentLocalization
	{
		get
		{
			if(instance.localizations == null)
				return Localization.Blank;

			// Uses the current language's table if present, else the default language's, which
			// must then exist in the loaded data.
			return instance.localizations.ContainsKey(currentLanguage) ? instance.localizations[currentLanguage] : instance.localizations[instance.defaultLanguage];
		}
	}

	protected static Localization defaultLocalization
	{
		get
		{
			return instance.localizations[instance.defaultLanguage];
		}
	}

	public static LocalizationEntry GetLocalizedEntry(string id)
	{
		// Falls back to the default table only when the current lookup yields null.
		LocalizationEntry entry = currentLocalization.GetEntry(id);

		if(entry == null)
			entry = defaultLocalization.GetEntry(id);

		return entry;
	}

	public static string GetLocalizedString(string id)
	{
		LocalizationEntry entry = currentLocalization.GetEntry(id);

		// GetEntry gives Blank for an unknown id: once data is loaded the default table is tried,
		// and an id missing from both is logged and returned. Before loading Blank's text is given.
		if(entry == LocalizationEntry.Blank && instance.localizations != null)
			entry = defaultLocalization.GetEntry(id);

		if(entry != LocalizationEntry.Blank || instance.localizations == null)
			return entry.text;

		Logger.LogError("No text for key " + id, LoggingType.Regular);
		return id;
	}

	public static bool DoOverrideAlignment
	{
		get { return currentLocalization.overrideAlignment; }
	}

	public static bool DoOverrideFont
	{
		get { return currentLocalization.fontOverride != string.Empty; }
	}

	public static Font OverrideFont
	{
		get
		{
			// Falls back to defaultFont when the current language has no font loaded.
			return instance.overrideFonts.ContainsKey(currentLanguage) ? instance.overrideFonts[currentLanguage] : instance.defaultFont;
		}
	}
}

public class Localization
{
	protected SystemLanguage language;
	protected Dictionary<string, LocalizationEntry> entries;

	public bool overrideAlignment;
	public string fontOverride;

	public Localization(SystemLanguage language, JSON data)
	{
		this.language = language;
		this.entries = new Dictionary<string, LocalizationEntry>();
		Init(data);
	}

	protected Localization(SystemLanguage language)
	{
		this.language = language;
		this.entries = new Dictionary<string, LocalizationEntry>();
	}

	// LOAD DATA
	public void Init(JSON data)
	{
		// Cleared first so a reload replaces all entries; when an id repeats, the last item's
		// entry wins.
		entries.Clear();

		overrideAlignment = data.ToBoolean("alignment");
		fontOverride = data.ToString("font");

		JSON[] jsonEntries = data.ToArray<JSON>("items");
		for(int i = 0; i < jsonEntries.Length; i++)
			entries[jsonEntries[i].ToString("id")] = new LocalizationEntry(jsonEntries[i]);
	}

	public static Localization Blank
	{
		// Each access builds a new empty English table, so every GetEntry on it returns
		// LocalizationEntry.Blank.
		get { return new Localization(SystemLanguage.English); }
	}

	//GET DATA
	public LocalizationEntry GetEntry(string id)
	{
		if(entries.ContainsKey(id))
			return entries[id];

		return LocalizationEntry.Blank;
	}
}
