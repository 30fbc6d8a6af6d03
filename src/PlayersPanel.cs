/*
 * Routes player ids, statuses and scores to a fixed array of PlayerView slots, matching each slot
 * by profile id.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PlayersPanel : MonoBehaviour 
{
	public PlayerView[] playerViews;

	public void Init()
	{
		for (int i = 0; i < playerViews.Length; i++)
		{
			playerViews[i].transform.localScale = Vector3.one*0.58f;
			// isInGame makes later profile loads show the score block and skip the scale-in.
			playerViews[i].isInGame = true;
			playerViews[i].Reset();
		}
	}


	public void ClearPlayers()
	{
		for (int i = 0; i < playerViews.Length; i++)
		{
			playerViews[i].Reset();
		}
	}


	public void SetPlayers(long[] playerIds)
	{
		string s = string.Empty;
		for (int i = 0; i < playerIds.Length; ++i)
		{
			s += playerIds[i] + " ";
		}

		Logger.Log(s, LoggingType.Regular);

		for (int i = 0; i < playerViews.Length; ++i)
		{
			// Slots beyond the number of ids are hidden, and ids beyond the number of slots are
			// dropped; for example, two ids fill slots 0 and 1.
			if (playerIds.Length > i)
			{
				playerViews[i].gameObject.SetActive(true);
				playerViews[i].profileId = playerIds[i];
			}
			else
			{
				playerViews[i].gameObject.SetActive(false);
			}
		}
	}


	public void SetPlayerStatus(long playerId, PlayerStatus status)
	{
		for (int i = 0; i < playerViews.Length; i++)
		{
			// Every slot holding that id is updated, and an unknown id changes nothing.
			if (playerViews[i].profileId == playerId)
			{
				playerViews[i].status = status;
			}
		}
	}


	public void SetPlayerScore(long playerId, int score)
	{
		Logger.Log("Set score " + playerId + " : " + score, LoggingType.Regular);
		for (int i = 0; i < playerViews.Length; i++)
		{
			if (playerViews[i].profileId == playerId)
			{
				playerViews[i].score = score;
			}
		}
	}
}
