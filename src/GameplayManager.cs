using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hub of the gameplay scene: keeps each round's data as the server reports it, runs one round
/// manager (player or judge) per round and gives the managers the scene's blocks.
/// </summary>
public class GameplayManager : MonoBehaviour
{
	public GameController gameController;
	public Hand hand;
	public QuestionBlock question;
	public AnswersBlock answer;
	public WaitingBlock waitBlock;
	public Timer sessionTimer;
	public CurrencyPanel currencyPanel;
	public PlayersPanel playersPanel;
	public WinnerLabel winnerLabel;
	public RewardsManager rewards;
	public BackgroundManager background;
	public GameObject nextRoundButton;

	/// <summary>
	/// Seconds the last round's aftermath is shown before returning to the lobby.
	/// </summary>
	public float gameOverDelay = 6f;

	public bool isGameOver { get; protected set; }

	public bool isReverseMode
	{
		get { return session != null && session.data.mode == GameMode.Reverse; }
	}

	protected Session session;
	protected RoundManager roundManager;
	protected Dictionary<int, RoundGameData> rounds = new Dictionary<int, RoundGameData>();
	protected GameInfoArgs gameInfo;
	/// <summary>
	/// The lowest round a new round manager may be made for.
	/// </summary>
	protected int nextRound;

	#region Session

	public void OnSessionStarted(Session session)
	{
		this.session = session;
		isGameOver = false;
		rounds.Clear();
		gameInfo = null;
		roundManager = null;
		nextRound = 1;

		background.Init();
		playersPanel.Init();
		waitBlock.Init();
		rewards.Init();
		winnerLabel.ResetTransform();
		answer.ClearAnswerImmediately();
		if (hand.cards.Count > 0)
		{
			hand.ClearCards();
		}
		SetNextRoundVisible(false);
		SetTimerVisible(false);
		currencyPanel.mayUpdate = true;

		Server.instance.SubscribeForRoundUpdates(OnRoundEvent);
		RequestGameInfo();
		gameController.ShowGameplay();
	}

	public void OnSessionEnded(Session session)
	{
		isGameOver = true;
		Server.instance.UnsubscribeFromRoundUpdates(OnRoundEvent);
		EventManager.OnEvent(GameEvent.SessionEnded);

		// The last round's aftermath still plays, then the game closes.
		if (roundManager != null)
		{
			roundManager.OnGameEnded();
		}
		StartCoroutine(CloseAfterGameCoroutine(session));
	}

	protected IEnumerator CloseAfterGameCoroutine(Session endedSession)
	{
		yield return new WaitForSeconds(gameOverDelay);
		if (session == endedSession)
		{
			CloseGame();
		}
	}

	/// <summary>
	/// Leave button: asks first, then tells the server and returns to the lobby.
	/// </summary>
	public void OnLeavePressed()
	{
		gameController.popupMessage.Show(GoatMessageType.LeaveSession, OnLeaveConfirmed);
	}

	public void OnLeaveConfirmed()
	{
		EventManager.OnEvent(GameEvent.LeftGame);
		CloseGame();
	}

	protected void CloseGame()
	{
		Server.instance.UnsubscribeFromRoundUpdates(OnRoundEvent);
		session = null;
		roundManager = null;
		SetNextRoundVisible(false);
		gameController.ReturnToLobby();
	}

	#endregion

	#region Round data

	/// <summary>
	/// Every round message arrives without data (-1), so the current game info is read each time.
	/// </summary>
	protected void OnRoundEvent(NetworkEventArgs a)
	{
		RequestGameInfo();
	}

	protected void RequestGameInfo()
	{
		Server.instance.GetCurrentGameInfo(session.id, OnGameInfoReceived);
	}

	protected void OnGameInfoReceived(NetworkEventArgs a)
	{
		GameInfoArgs e = a as GameInfoArgs;
		if (e == null || session == null || e.sessionId != session.id)
		{
			return;
		}
		gameInfo = e;
		rounds[e.roundNumber] = new RoundGameData(e, gameController.profileId);

		long[] ids = new long[e.players.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			ids[i] = e.players[i].profileId;
		}
		playersPanel.SetPlayers(ids);

		OnRoundInfoChanged(e.roundNumber);
	}

	/// <summary>
	/// Reads one round's data; a round manager asks for its own round when the game has moved on.
	/// </summary>
	public void UpdateRoundInformation(int roundNumber)
	{
		if (session != null)
		{
			Server.instance.GetRoundInfo(session.id, roundNumber, OnRoundDataReceived);
		}
	}

	protected void OnRoundDataReceived(NetworkEventArgs a)
	{
		RoundDataArgs e = a as RoundDataArgs;
		if (e == null || e.id == 0 || session == null || e.sessionId != session.id)
		{
			return;
		}
		RoundGameData old = GetRoundInfo(e.number);
		rounds[e.number] = new RoundGameData(e, old != null ? old.playerHand : null);

		for (int i = 0; i < e.players.Length; i++)
		{
			playersPanel.SetPlayerScore(e.players[i].profileId, e.players[i].score);
		}

		OnRoundInfoChanged(e.number);
	}

	/// <summary>
	/// Feeds the round manager; a new round gets a judge or a player manager by its judge.
	/// </summary>
	public void OnRoundInfoChanged(int roundNumber)
	{
		if (session == null)
		{
			return;
		}

		if (roundManager == null)
		{
			RoundGameData data = GetRoundInfo(roundNumber);
			if (data == null || roundNumber < nextRound)
			{
				return;
			}

			if (data.judgeId == gameController.profileId)
			{
				roundManager = new JudgeRoundManager(this, roundNumber);
			}
			else
			{
				roundManager = new PlayerRoundManager(this, roundNumber);
			}
		}

		roundManager.OnRoundDataChanged(roundNumber);
	}

	public RoundGameData GetRoundInfo(int roundNumber)
	{
		RoundGameData data;
		rounds.TryGetValue(roundNumber, out data);
		return data;
	}

	public RoundGameData GetCurrentRoundInfo()
	{
		return GetRoundInfo(roundManager.roundNumber);
	}

	/// <summary>
	/// Cards of this round's hand that the previous round's hand did not hold.
	/// </summary>
	public long[] GetNewCards(int roundNumber)
	{
		RoundGameData data = GetRoundInfo(roundNumber);
		RoundGameData previous = GetRoundInfo(roundNumber - 1);
		List<long> newCards = new List<long>();
		if (data != null && previous != null)
		{
			List<long> oldCards = new List<long>(previous.playerHand);
			for (int i = 0; i < data.playerHand.Length; i++)
			{
				if (!oldCards.Contains(data.playerHand[i]))
				{
					newCards.Add(data.playerHand[i]);
				}
			}
		}
		return newCards.ToArray();
	}

	#endregion

	#region Rounds

	/// <summary>
	/// The given round is done: the next one starts once its data is here.
	/// </summary>
	public void OnRoundChanged(int roundNumber)
	{
		SetNextRoundVisible(false);
		if (isGameOver)
		{
			return;
		}

		roundManager = null;
		nextRound = roundNumber + 1;
		if (GetRoundInfo(nextRound) == null)
		{
			RequestGameInfo();
			return;
		}
		OnRoundInfoChanged(nextRound);
	}

	public void OnRoundOver(long winnerId)
	{
		ProfileDatabaseEntry entry = ProfileDatabase.GetProfileEntry(winnerId);
		winnerLabel.transform.localScale = Vector3.one;
		winnerLabel.Init(entry != null ? entry.name : string.Empty, !isGameOver);
		winnerLabel.Show(0, () => winnerLabel.Hide(winnerLabel.stayTime));
	}

	/// <summary>
	/// The round's winner sees the cup fill, the others get coffee beans.
	/// </summary>
	public void ShowRewards(long winnerId)
	{
		if (winnerId == gameController.profileId)
		{
			rewards.cup.ShowCup(OnRewardsShown);
		}
		else
		{
			rewards.bag.ShowBag(OnRewardsShown);
		}
	}

	protected void OnRewardsShown()
	{
		currencyPanel.mayUpdate = true;
		EventManager.OnEvent(GameEvent.RewardShown);
		SetNextRoundVisible(!isGameOver && session != null);
	}

	public void UpdateStatuses(int roundNumber, RoundPhase phase)
	{
		if (gameInfo == null)
		{
			return;
		}

		for (int i = 0; i < gameInfo.players.Length; i++)
		{
			PlayerArgs player = gameInfo.players[i];
			PlayerStatus status = PlayerStatus.Ready;
			if (!player.isConnected)
			{
				status = PlayerStatus.Disconnected;
			}
			else if (phase != RoundPhase.Aftermath && player.profileId == gameInfo.judge)
			{
				status = phase == RoundPhase.Answering ? PlayerStatus.WaitingToJudge : PlayerStatus.Judging;
			}
			else if (phase == RoundPhase.Answering && player.answer == 0)
			{
				status = PlayerStatus.Answering;
			}
			playersPanel.SetPlayerStatus(player.profileId, status);
			playersPanel.SetPlayerScore(player.profileId, player.score);
		}
	}

	public void SetTimerVisible(bool visible)
	{
		sessionTimer.gameObject.SetActive(visible);
	}

	public void SetNextRoundVisible(bool visible)
	{
		nextRoundButton.SetActive(visible);
	}

	/// <summary>
	/// Next round button.
	/// </summary>
	public void OnNextRoundPressed()
	{
		if (roundManager != null)
		{
			roundManager.OnNextPressed();
		}
	}

	#endregion

	#region Cards

	public void OnCardPlayed(Card card)
	{
		if (roundManager != null)
		{
			roundManager.OnCardPlayed(card.id);
		}
	}

	public void PlayAnswer(long answerId, int roundNumber)
	{
		Server.instance.PlayCard(session.id, gameController.profileId, answerId, roundNumber);
	}

	/// <summary>
	/// The judge picks a card; the server is told the player who played it.
	/// </summary>
	public void PlayWinner(long answerId, int roundNumber)
	{
		long winnerId = 0;
		for (int i = 0; i < gameInfo.answers.Length; i++)
		{
			if (gameInfo.answers[i].answerId == answerId)
			{
				winnerId = gameInfo.answers[i].playerId;
			}
		}
		Server.instance.SelectWinner(session.id, gameController.profileId, winnerId, roundNumber);
	}

	#endregion
}
