/*
 * Displays one player slot, made of avatar, frame, name, score and a status cloud, filled from
 * ProfileDatabase for the assigned profile id. Setting a new profileId other than -1 resets the
 * visuals and requests the profile asynchronously. OnProfileDataUpdated applies whatever has
 * arrived and polls through WaitForAvatar while the sprite is missing. Outside a game, it scales
 * the view in once the name is known.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

public class PlayerView : MonoBehaviour 
{
	public Button playerButton;
	public Image playerAvatar;
	public Text playerName;
	public Image scoreBlock;
	public Text scoreLabel;
	public Image frameImage;
	public CanvasGroup selectionOverlay;
	public Vector3 maxScale;
	public StatusCloud statusImage;

	public int playerNumber;
	public bool isInGame;

	public delegate void PlayerViewPressCallback(int playerNumber);
	public PlayerViewPressCallback onPressed;

	protected long _profileId;
	protected bool isAvatarLoaded;
	protected bool isNameLoaded;

	protected bool isVisible;

	protected int _score;

	protected PlayerStatus _status = PlayerStatus.Disconnected;

	public void OnButtonPressed()
	{
		if (onPressed != null)
		{
			onPressed(playerNumber);
		}
	}

	public long profileId
	{
		set
		{
			if (_profileId != value)
			{
				_profileId = value;
				
				// -1 marks an empty slot. ClearProfileId sets it without reloading, so assigning
				// the same id again counts as a change and reloads.
				if (_profileId != -1)
				{
					Init(_profileId);
				}
			}
		}
		get { return _profileId; }
	}
		

	public void ClearProfileId()
	{
		_profileId = -1;
	}


	public void Reset()
	{
		ClearProfileId();

		isAvatarLoaded = false;
		isNameLoaded = false;
		playerAvatar.sprite = ProfileDatabase.DefaultAvatar;
		playerName.text = string.Empty;
		isVisible = false;

		selectionOverlay.alpha = 0;

		_score = 0;
		scoreLabel.text = _score.ToString();

		// This writes the field directly, so the status setter does not run and statusImage is not
		// notified.
		_status = PlayerStatus.Ready;
	}


	protected void Init(long id)
	{
		isAvatarLoaded = false;
		isNameLoaded = false;
		playerAvatar.sprite = ProfileDatabase.DefaultAvatar;
		playerName.text = string.Empty;

		SetScoreVisible(isInGame);

		statusImage.Init();

		ProfileDatabase.GetProfileDataAsync(profileId, OnProfileDataUpdated);
	}


	public void SetScoreVisible(bool visible)
	{
		scoreBlock.enabled = visible;
		scoreLabel.enabled = visible;
	}


	public void OnProfileDataUpdated()
	{
		ProfileDatabaseEntry entry = ProfileDatabase.GetProfileEntry(profileId);
		if (entry == null)
		{
			Logger.LogError("Invald data : profile entry " + profileId, LoggingType.Regular);
			return;
		}

		// Name and avatar are each applied once per id; later updates do not overwrite them.
		if (!isNameLoaded && entry.name != string.Empty)
		{
			playerName.text = entry.name;
			isNameLoaded = true;
		}
		
		if (!isAvatarLoaded && entry.sprite != null)
		{
			playerAvatar.sprite = entry.sprite;
			isAvatarLoaded = true;

			//set frame
			Sprite frame = ProfileDatabase.GetFrame(entry.frameId);
			if (frame != null)
			{
				frameImage.sprite = frame;
			}
		}
		else if (entry.sprite == null)
		{
			StartCoroutine(WaitForAvatar());
		}

		// Outside a game, the view scales in to maxScale once, on the first update that brings a
		// name.
		if (isNameLoaded && !isVisible && !isInGame)
		{
			isVisible = true;
			transform.DOScale(maxScale, 0.35f);
		}
	}


	protected IEnumerator WaitForAvatar()
	{
		ProfileDatabaseEntry entry = ProfileDatabase.GetProfileEntry(profileId);
		// Polls every half second and calls OnProfileDataUpdated again once the sprite appears;
		// stops when the view is cleared.
		while (entry.sprite == null)
		{
			entry = ProfileDatabase.GetProfileEntry(profileId);
			if (entry == null) yield break;

			yield return new WaitForSeconds(0.5f);
		}

		OnProfileDataUpdated();
	}

	public int score
	{
		get { return _score; }
		set
		{
			// The score only rises. With 3 shown, setting 2 is ignored; setting 5 shows 5 and, in
			// a game, pulses the block to 1.2× and back over 0.6 s.
			if (_score < value)
			{
				_score = value;
				scoreLabel.text = _score.ToString();

				if (isInGame)
				{
					scoreBlock.transform.DOScale(Vector3.one*1.2f, 0.3f).SetLoops(2, LoopType.Yoyo);
				}
			}
		}
	}


	public PlayerStatus status
	{
		set
		{
			// statusImage is told only when the status actually changes.
			if (_status != value)
			{
				_status = value;

				statusImage.OnStatusChanged(playerNumber, value);
			}
		}

		get { return _status; }
	}


	public void OnPlayerButtonPressed()
	{
	}
}
