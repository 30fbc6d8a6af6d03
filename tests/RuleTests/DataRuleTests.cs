// Rules of the first commit's data handling: favourites pages, localisation sheet, image matrices,
// held currency values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RuleTests
{
	public class DataRuleTests
	{
		/// <summary>
		/// xUnit makes a new instance for every fact, so each fact starts on a deleted and reloaded
		/// prefs file named after "data".
		/// </summary>
		public DataRuleTests() { Stand.UsePrefs("data"); }

		[Fact]
		public void FavoritesSplitIntoPagesByHeight()
		{
			Host.Reset();
			FavoritesManager manager = null;
			Host.BuildScene(() =>
			{
				manager = new GameObject("Favorites").AddComponent<FavoritesManager>();
				manager.content = new GameObject("Content").AddComponent<RectTransform>();
				manager.content.sizeDelta = new Vector2(200, 700);
			});
			try
			{
				manager.sampleText.fontSize = 20; // 20 characters a line, 20 high
				// With no favourites, the first GeneratePages call yields no pages at all.
				FavoritesProbe.Set(new List<FavoritesEntry>());
				// 10 above plus 10 below each item gives the 20 gap used in the page sums below.
				manager.itemOuterLayout.padding = new RectOffset(0, 0, 10, 10); // 20 between items
				manager.maxHeight = 300;
				// answers are unknown (empty), so each phrase is its question
				TextsProbe.SetQuestions(new Dictionary<long, string>
				{
					{ 1, "Short ___" },
					{ 2, string.Join(" ", Enumerable.Repeat("abcd", 40)) + " ___" },
				});
				manager.GeneratePages();
				// With no entries, pages 0 to 4 are all null and the empty-state placeholder is
				// shown instead.
				Assert.Empty(Enumerable.Range(0, 5).Select(manager.GetPage).Where(p => p != null));
				Assert.True(manager.placeholder.activeSelf);

				long[] questions = { 1, 1, 2, 1, 1, 1 };
				// Entry i gets question questions[i] and answer 100 + i, so entries 0, 1, 3, 4 and
				// 5 are short and entry 2 is the tall one.
				FavoritesProbe.Set(questions.Select((q, i) => new FavoritesEntry(q, 100 + i)).ToList());
				// The short phrase measures 80 high; the long one, 40 repeats of abcd plus the
				// blank, measures 200.
				Assert.Equal(80f, manager.GetItemHeight(FavoritesManager.GetFavoritesPhrase(FavoritesDatabase.GetEntry(0))));
				Assert.Equal(200f, manager.GetItemHeight(FavoritesManager.GetFavoritesPhrase(FavoritesDatabase.GetEntry(2))));
				manager.GeneratePages();
				// 80+20+80+20 fits 300; the tall one starts page 1 (200+20+80 = 300 fits exactly)
				var pages = Enumerable.Range(0, 5).Select(manager.GetPage).Where(p => p != null).ToList();
				// Tuples are (pageNumber, firstItem, lastItem, itemsCount). Page 0 holds items 0-1
				// (80+20+80 = 180, and adding 20+200 would pass 300). Page 1 holds items 2-3, and
				// page 2 holds items 4-5.
				Assert.Equal(new[] { (0, 0, 1, 2), (1, 2, 3, 2), (2, 4, 5, 2) },
					pages.Select(p => (p.pageNumber, p.firstItem, p.lastItem, p.itemsCount)));
				Assert.False(manager.placeholder.activeSelf);
				// Paging leaves the entries in their order and keeps each answer id.
				Assert.Equal(new long[] { 100, 101, 102, 103, 104, 105 }, Enumerable.Range(0, 6).Select(i => FavoritesDatabase.GetEntry(i).answerId));
			}
			finally
			{
				// The static load event would otherwise keep calling Init on this fact's destroyed
				// manager. The static favourites and questions are emptied for the same reason,
				// even when an assertion failed.
				FavoritesDatabase.onDatabaseLoaded -= manager.Init;
				FavoritesProbe.Set(new List<FavoritesEntry>());
				TextsProbe.SetQuestions(new Dictionary<long, string>());
				Host.Reset();
			}
		}

		/// <summary>
		/// Builds a fresh scene with one LocalizationDatabase and hands it the CSV text directly;
		/// callers read the result through the static GetLocalizedString.
		/// </summary>
		static LocalizationDatabase LoadSheet(string csv)
		{
			Host.Reset();
			LocalizationDatabase db = null;
			Host.BuildScene(() => db = new GameObject("Localization").AddComponent<LocalizationDatabase>());
			db.OnLanguageDatabaseLoaded(csv);
			return db;
		}

		[Fact]
		public void LocalizationSheetKeepsQuotedCommas()
		{
			string file = Resources.Load<TextAsset>("Localization/default").text;
			LoadSheet(file);
			// This row's text has a comma inside quotes, so splitting on every comma would cut it
			// short.
			Assert.Equal("The judge picks the funniest answer, so make them laugh.", LocalizationDatabase.GetLocalizedString("hint_2"));
			Assert.Equal("Drag a card onto the empty slot to play it.", LocalizationDatabase.GetLocalizedString("hint_1"));

			// The header is id,text and rows end in CRLF. Two rows share one quoted value, one
			// value contains that value plus more commas, and the last row has no line end. Asking
			// for id, the header's first cell, returns id itself, so the header row is not stored
			// as an entry.
			LoadSheet("id,text\r\nplain,Just text\r\ncommas,\"One, two, three\"\r\nsame,\"One, two, three\"\r\nlonger,\"Count: One, two, three, four\"\r\nlast,\"x,y\"");
			Assert.Equal("Just text", LocalizationDatabase.GetLocalizedString("plain"));
			Assert.Equal("One, two, three", LocalizationDatabase.GetLocalizedString("commas"));
			Assert.Equal("One, two, three", LocalizationDatabase.GetLocalizedString("same"));
			Assert.Equal("Count: One, two, three, four", LocalizationDatabase.GetLocalizedString("longer"));
			Assert.Equal("x,y", LocalizationDatabase.GetLocalizedString("last"));
			// an id the sheet lacks comes back as itself
			Assert.Equal("id", LocalizationDatabase.GetLocalizedString("id"));
			// kept in the prefs: a restart reads the same table
			PlayerPrefs.Reload();
			// Reload rereads the file set by UsePrefs, so this reads what was saved rather than
			// what is held in memory.
			Assert.Contains("One, two, three", PlayerPrefs.GetString("locale"));
			Host.Reset();
		}

		[Fact]
		public void ImageMatricesRotateAndFlip()
		{
			// 0 1 2 / 3 4 5 / 6 7 8, one colour per cell
			Color[] m = Enumerable.Range(0, 9).Select(i => new Color(i, 0, 0)).ToArray();
			// Each colour's red channel holds its cell index, so reading it back as an int shows
			// where every cell of the 3-wide, row-major array moved.
			Func<Color[], int[]> cells = c => c.Select(x => (int)x.r).ToArray();
			// Clockwise: the new top row is the old left column read bottom to top (6, 3, 0).
			Assert.Equal(new[] { 6, 3, 0, 7, 4, 1, 8, 5, 2 }, cells(ImageManager.RotateMatrixCW(m, 3)));
			// Anticlockwise: the new top row is the old right column read top to bottom (2, 5, 8).
			Assert.Equal(new[] { 2, 5, 8, 1, 4, 7, 0, 3, 6 }, cells(ImageManager.RotateMatrixCCW(m, 3)));
			// The flip mirrors each row left to right and leaves row order alone.
			Assert.Equal(new[] { 2, 1, 0, 5, 4, 3, 8, 7, 6 }, cells(ImageManager.FlipMatrix(m, 3)));
			Assert.Equal(cells(m), cells(ImageManager.RotateMatrixCCW(ImageManager.RotateMatrixCW(m, 3), 3)));
		}

		[Fact]
		public void CurrencyPanelHoldsValuesWhileUpdatesAreOff()
		{
			Host.Reset();
			CurrencyPanel panel = null;
			Host.BuildScene(() => panel = new GameObject("Currency").AddComponent<CurrencyPanel>());
			try
			{
				panel.OnCoffeeUpdated(new LongValueArgs(10));
				panel.OnCupsUpdated(new LongValueArgs(2));
				Assert.Equal(("10", "2"), (panel.coffeeLabel.text, panel.cupsLabel.text));

				panel.mayUpdate = false;
				// While updates are off the panel still records values; only the latest, 30, is
				// applied later.
				panel.OnCoffeeUpdated(new LongValueArgs(20));
				panel.OnCoffeeUpdated(new LongValueArgs(30));
				panel.OnCupsUpdated(new LongValueArgs(5));
				Assert.Equal(("10", "2"), (panel.coffeeLabel.text, panel.cupsLabel.text));

				// Turning updates back on puts the held values on the labels straight away, with
				// no frame stepped.
				panel.mayUpdate = true;
				Assert.Equal(("30", "5"), (panel.coffeeLabel.text, panel.cupsLabel.text));
				Assert.Equal((30, 5), (panel.lastCoffeeCount, panel.lastCupsCount));

				// a destroyed panel hears no more balances
				UnityEngine.Object.Destroy(panel.gameObject);
				// Destroy takes effect at the end of the frame, so one step is needed before the
				// handlers are checked.
				Host.Step();
				// True when any handler on the delegate belongs to the panel.
				Func<Delegate, bool> hears = d => d != null && d.GetInvocationList().Any(h => ReferenceEquals(h.Target, panel));
				Assert.False(hears(CurrencyManager.coffeeChangedDelegate) || hears(CurrencyManager.cupsChangedDelegate));
			}
			finally
			{
				// Removes the handlers even when an assertion failed, so the static delegates
				// don't reach this panel in later facts.
				CurrencyManager.coffeeChangedDelegate -= panel.OnCoffeeUpdated;
				CurrencyManager.cupsChangedDelegate -= panel.OnCupsUpdated;
				Host.Reset();
			}
		}
	}
}
