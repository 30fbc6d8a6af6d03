// Rules of the first commit's gameplay pieces, run on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RuleTests
{
	/// <summary>
	/// Opens the protected rounds table so a fact can set a round's data without a server.
	/// </summary>
	class ProbeGameplay : GameplayManager
	{
		public void SetRound(int number, RoundPhase phase)
		{
			// Writes minimal round JSON: round 1 at Aftermath becomes id 1, roundNumber 1 and
			// Aftermath's number as phase.
			rounds[number] = new RoundGameData(new RoundDataArgs("{\"id\":1,\"roundNumber\":" + number + ",\"phase\":" + (int)phase + "}"), null);
		}
	}

	// Sets the phase as the player and judge managers do, and records each switch.
	class ProbeRound : RoundManager
	{
		public List<RoundPhase> switches = new List<RoundPhase>();
		/// <summary>
		/// Passes 1 to the base; the fact below shows that round 2's data does not move this probe.
		/// </summary>
		public ProbeRound(GameplayManager g) : base(g, 1) { }
		public RoundPhase Phase { get { return phase; } }
		/// <summary>
		/// Each override only sets the phase and records it, in place of the real phase starts.
		/// </summary>
		public override void StartAnswerPhase(int n) { phase = RoundPhase.Answering; switches.Add(phase); }
		public override void StartJudgePhase(int n) { phase = RoundPhase.Judging; switches.Add(phase); }
		public override void StartAftermathPhase(int n) { phase = RoundPhase.Aftermath; switches.Add(phase); }
	}

	class ProbeCard : DraggableCard
	{
		/// <summary>
		/// The area the card has taken so far; null when none.
		/// </summary>
		public DraggableArea Area { get { return currentArea; } }
	}

	public class PlayRuleTests
	{
		public PlayRuleTests() { Stand.UsePrefs("play"); }

		/// <summary>
		/// Normalises an angle to [-180, 180): 350 gives (350+540) % 360 - 180 = -10, and 32 stays
		/// 32.
		/// </summary>
		static float Z(Transform t) { return ((t.localEulerAngles.z % 360f) + 540f) % 360f - 180f; }

		[Fact]
		public void RoundPhaseAdvancesOneStepPerRoundData()
		{
			Host.Reset();
			ProbeGameplay gameplay = null;
			Host.BuildScene(() =>
			{
				var idle = new GameObject("Gameplay");
				idle.SetActive(false);
				gameplay = idle.AddComponent<ProbeGameplay>();
				gameplay.hand = idle.AddComponent<Hand>();
				gameplay.sessionTimer = idle.AddComponent<Timer>();
			});
			var round = new ProbeRound(gameplay);
			// A new round has no phase yet.
			Assert.Equal(RoundPhase.None, round.Phase);

			// data two phases ahead moves one step per call, then settles
			gameplay.SetRound(1, RoundPhase.Aftermath);
			// Five calls with data at Aftermath make only three switches: None to Answering, then
			// Judging, then Aftermath, then nothing.
			for (int i = 0; i < 5; i++)
				round.OnRoundDataChanged(1);
			Assert.Equal(new[] { RoundPhase.Answering, RoundPhase.Judging, RoundPhase.Aftermath }, round.switches);
			// after Aftermath nothing follows, whatever the data says
			gameplay.SetRound(1, RoundPhase.Answering);
			// Older data after Aftermath leaves the phase as it is.
			round.OnRoundDataChanged(1);
			Assert.Equal(RoundPhase.Aftermath, round.Phase);
			Assert.Equal(3, round.switches.Count);

			// another round's data does not switch this round
			var other = new ProbeRound(gameplay);
			gameplay.SetRound(2, RoundPhase.Judging);
			// Both probes were built with 1, so round 2's Judging data is ignored.
			other.OnRoundDataChanged(2);
			Assert.Empty(other.switches);

			// isNextPhase is true only for the direct successor: Answering to Aftermath skips
			// Judging, and Aftermath does not wrap to None.
			Assert.True(round.isNextPhase(RoundPhase.None, RoundPhase.Answering));
			Assert.True(round.isNextPhase(RoundPhase.Judging, RoundPhase.Aftermath));
			Assert.False(round.isNextPhase(RoundPhase.Answering, RoundPhase.Aftermath));
			Assert.False(round.isNextPhase(RoundPhase.Aftermath, RoundPhase.None));
			Host.Reset();
		}

		[Fact]
		public void TimerCountsDownByFramesAndTimesOutOnce()
		{
			Host.Reset();
			Timer timer = null;
			Host.BuildScene(() => timer = new GameObject("Timer").AddComponent<Timer>());
			var calls = new List<bool>();
			// Whole seconds are shown: 61.9 reads as 1:01, then 1:00 and 0:59 after each
			// one-second step.
			timer.StartTimer(61.9f, done => calls.Add(done));
			Assert.Equal(" 1:01", timer.label.text);
			Host.Step(1f);
			Assert.Equal(" 1:00", timer.label.text);
			Host.Step(1f);
			Assert.Equal(" 0:59", timer.label.text);
			// Seventy more seconds run far past zero, yet the callback fires once with true and
			// the time stays at 0.
			for (int i = 0; i < 70; i++)
				Host.Step(1f);
			Assert.Equal(new[] { true }, calls);
			Assert.Equal(0f, timer.timeRemaining);
			Assert.Equal(" 0:00", timer.label.text);

			// a restart while counting reports cancellation (false) to the running callback
			var first = new List<bool>();
			// Restarting while the timer counts calls the running callback with false.
			timer.StartTimer(10f, done => first.Add(done));
			timer.StartTimer(10f, done => calls.Add(done));
			Assert.Equal(new[] { false }, first);
			Host.Reset();
		}

		[Fact]
		public void DraggedCardTakesTheNearestFreeArea()
		{
			Host.Reset();
			ProbeCard card = null;
			DraggableArea near = null, mid = null, far = null, taken = null;
			Host.BuildScene(() =>
			{
				card = new GameObject("Card").AddComponent<ProbeCard>();
				// Places an area at x on the horizontal axis; the card sits at the origin, so x is
				// its distance.
				DraggableArea Area(float x)
				{
					var a = new GameObject("Area" + x).AddComponent<DraggableArea>();
					a.transform.position = new Vector3(x, 0, 0);
					return a;
				}
				near = Area(2); mid = Area(5); far = Area(150); taken = Area(1);
				// The area at 1 is the closest but already holds a card.
				taken.card = new GameObject("Other").AddComponent<DraggableCard>();
			});
			card.OverlapDraggableObject(far);
			Assert.Null(card.Area); // over 100 away with no area yet
			// mid is 5 away, within range, so the card takes it and reports true.
			Assert.True(card.OverlapDraggableObject(mid));
			Assert.Same(mid, card.Area);
			// near, at 2, is closer than mid, at 5, so it replaces it.
			card.OverlapDraggableObject(near);
			Assert.Same(near, card.Area);
			card.OverlapDraggableObject(mid);
			Assert.Same(near, card.Area); // farther one doesn't replace it
			// A held area is refused even though it is the nearest.
			Assert.False(card.OverlapDraggableObject(taken));
			Assert.Same(near, card.Area);
			// The card's own object is refused as a target.
			Assert.False(card.OverlapDraggableObject(card));
			card.ResetDraggableObject();
			Assert.Null(card.Area);
			Host.Reset();
		}

		[Fact]
		public void DraggablesSortHighestPriorityFirst()
		{
			Host.Reset();
			var list = new List<DraggableObject>();
			foreach (int p in new[] { 0, 5, -1, 2 })
			{
				var o = new GameObject("P" + p).AddComponent<DraggableObject>();
				o.priority = p;
				list.Add(o);
			}
			// Sort uses the objects' own comparison, which puts higher priority first and
			// negatives last.
			list.Sort();
			Assert.Equal(new[] { 5, 2, 0, -1 }, list.Select(o => o.priority));
			Host.Reset();
		}

		// An empty hand whose cards come from a card prefab through the pool.
		static Hand MakeHand(float halfScreen)
		{
			Host.Reset();
			Hand hand = null;
			Host.BuildScene(() =>
			{
				new GameObject("Sound").AddComponent<SoundManager>().sounds = new Sound[0];
				var pool = new GameObject("Pool").AddComponent<CardPool>();
				// The card prefab is a CardTransform root with a Card child whose DraggableCard
				// points back to it; the pool builds each dealt card from it.
				var root = new GameObject("CardRoot");
				var ct = root.AddComponent<CardTransform>();
				var cardGo = new GameObject("Card");
				cardGo.transform.SetParent(root.transform);
				ct.root = root.transform;
				ct.card = cardGo.AddComponent<Card>();
				ct.card.transformManager = ct;
				ct.card.draggableCard = cardGo.AddComponent<DraggableCard>();
				ct.card.draggableCard.card = ct.card;
				pool.cardPrefab = Host.MakePrefab(root);

				// The gameplay manager and question block only need to exist, so they sit on an
				// inactive object.
				var idle = new GameObject("Idle");
				idle.SetActive(false);
				hand = new GameObject("Hand").AddComponent<Hand>();
				hand.gameplayManager = idle.AddComponent<GameplayManager>();
				hand.questionsBlock = idle.AddComponent<QuestionBlock>();
				hand.questionsBlock.frontCard = idle.AddComponent<Card>();
				hand.draggableHand = new GameObject("DragHand").AddComponent<DraggableHand>();
				hand.answersBlock = new GameObject("Answers").AddComponent<AnswersBlock>();
				hand.answersBlock.area = new GameObject("Area").AddComponent<DraggableArea>();
				// Cards are spaced 10° apart on a radius of 5.
				hand.radius = 5;
				hand.angleStep = 10;
			});
			hand.halfScreenAngle = halfScreen;
			return hand;
		}

		static void Deal(Hand hand, long[] ids, long[] newCards, bool movable)
		{
			// Texts are an array of nulls of the same length; newCards lists the ids dealt face
			// down.
			hand.ChangeCardsAnimated(ids, new string[ids.Length], movable, newCards);
			// Input stays off while the cards animate, and the transition is given up to 5 seconds
			// of frames to end.
			Assert.True(hand.isTransitionInProgress);
			Assert.False(hand.draggableHand.isActive);
			Assert.True(Host.RunUntil(() => !hand.isTransitionInProgress, 5));
		}

		/// <summary>
		/// Five cards 10° apart span 40°. With halfScreen 15 the rotation is clamped to [8, 32], so
		/// 90 ends at 32, -90 at 8, and 20 stays. With 40 the fan fits and is held at 20 whatever z
		/// is.
		/// </summary>
		[Theory]
		[InlineData(15f, 90f, 32f)]   // 5 cards 10° apart need 40°, more than the screen: z in [8, 32]
		[InlineData(15f, -90f, 8f)]
		[InlineData(15f, 20f, 20f)]
		[InlineData(40f, 90f, 20f)]   // the fan fits: it is held centred
		[InlineData(40f, -60f, 20f)]
		public void HandRotationIsClampedToTheFan(float halfScreen, float z, float expected)
		{
			Hand hand = MakeHand(halfScreen);
			Deal(hand, new long[] { 1, 2, 3, 4, 5 }, null, true);
			hand.transform.localEulerAngles = new Vector3(0, 0, z);
			// A few frames let the hand pull its rotation back within range.
			Host.Run(0.2f);
			// Z reads the angle in [-180, 180), so 8 and 32 compare directly; 0.01 absorbs float
			// error.
			Assert.InRange(Z(hand.transform), expected - 0.01f, expected + 0.01f);
			Host.Reset();
		}

		[Fact]
		public void ChangedHandDealsNewCardsFaceDownAndGivesInputBack()
		{
			Hand hand = MakeHand(40);
			// Only 12 is new, listed twice, and only that card is face down (y 180), while 11 and
			// 13 are face up.
			Deal(hand, new long[] { 11, 12, 13 }, new long[] { 12, 12 }, true);
			Assert.Equal(new long[] { 11, 12, 13 }, hand.cards.Select(c => c.card.id));
			Assert.Equal(new[] { 0f, 180f, 0f }, hand.cards.Select(c => MathF.Round(c.card.flipOrigin.localEulerAngles.y)));
			// After the transition input comes back, and each card can be dragged.
			Assert.True(hand.draggableHand.isActive);
			Assert.All(hand.cards, c => Assert.True(c.card.draggableCard.isActive));
			// a touch released where it started is a tap: the face-down card turns up
			DraggableCard tapped = hand.cards[1].card.draggableCard;
			// The card accepts the touch start.
			Assert.True(tapped.OnTouchEvent(TouchEvent.TouchStart, tapped.transform.position));
			tapped.OnTouchEvent(TouchEvent.TouchEnd, tapped.transform.position);
			// One second lets the flip finish.
			Host.Run(1f);
			Assert.Equal(0f, MathF.Round(tapped.card.flipOrigin.localEulerAngles.y));

			// the judge's call: no new cards, not movable
			Deal(hand, new long[] { 21, 22 }, null, false);
			Assert.Equal(new long[] { 21, 22 }, hand.cards.Select(c => c.card.id));
			// With no new cards every card is face up.
			Assert.All(hand.cards, c => Assert.Equal(0f, MathF.Round(c.card.flipOrigin.localEulerAngles.y)));
			Assert.True(hand.draggableHand.isActive);
			// Not movable: the hand takes input, but no card can be dragged.
			Assert.All(hand.cards, c => Assert.False(c.card.draggableCard.isActive));
			Host.Reset();
		}

		[Fact]
		public void WaitingCaptionsRingWithoutRepeats()
		{
			Host.Reset();
			WaitingBlock block = null;
			Host.BuildScene(() =>
			{
				var db = new GameObject("Localization").AddComponent<LocalizationDatabase>();
				// defaultCSV lets the hint keys resolve once the database has loaded.
				db.defaultCSV = Resources.Load<TextAsset>("Localization/default");
				block = new GameObject("Waiting").AddComponent<WaitingBlock>();
				// Four blocks, each with its own Text on the same object.
				block.blocks = new RectTransform[4];
				block.captions = new Text[4];
				for (int i = 0; i < 4; i++)
				{
					var b = new GameObject("Block" + i);
					block.blocks[i] = b.AddComponent<RectTransform>();
					block.captions[i] = b.AddComponent<Text>();
				}
				block.captionTexts = new[] { "hint_1", "hint_2", "hint_3", "hint_4" };
				block.rotateTime = 0.1f;
			});
			// One frame lets the database load; the next assertion checks that no hint came back
			// as the not-loaded text.
			Host.Step();
			string[] text = block.captionTexts.Select(LocalizationDatabase.GetLocalizedString).ToArray();
			Assert.DoesNotContain(LocalizationDatabase.NotLoadedText, text);
			Func<int, string> caption = i => block.captions[i].text;

			block.Show(true);
			Assert.Equal(text[0], caption(0));
			// the others come from index 2 up, never the same twice in a row: with two to pick from
			// they alternate
			Assert.Contains(caption(1), new[] { text[2], text[3] });
			Assert.NotEqual(caption(1), caption(2));
			Assert.NotEqual(caption(2), caption(3));

			// after SwitchToJudge the next block shown carries caption 1
			block.SwitchToJudge();
			// Frames run until block 2 shows text[1], for at most 2 seconds, while block 0 keeps
			// text[0].
			Assert.True(Host.RunUntil(() => caption(2) == text[1], 2));
			Assert.Equal(text[0], caption(0));

			// with one caption past index 1 every other block shows it
			block.captionTexts = block.captionTexts.Take(3).ToArray();
			// With one candidate past index 1, no pick can differ from the last one. Show
			// therefore runs on a worker thread with a 5-second limit, so a pick that kept
			// retrying would fail the fact instead of hanging it.
			Assert.True(System.Threading.Tasks.Task.Run(() => block.Show(true)).Wait(5000));
			// All three blocks show text[2].
			Assert.Equal(new[] { text[2], text[2], text[2] }, new[] { caption(1), caption(2), caption(3) });
			Host.Reset();
		}
	}
}
