/*
 * Shows a scrollable grid of friend tiles, lets the player pick four, and hands their profile ids
 * to gameUI when Next is pressed. Awake wires each prebuilt tile's press to OnPlayerPressed and
 * records the header's resting position. Init waits for the friend list, grows the tile pool to
 * fit it, sizes the grid and clears the selection. selectedPlayers holds tile indexes, not ids,
 * and is turned into ids only on Next. Hide animates everything away and turns off the scroll
 * clamp that LateUpdate otherwise applies each frame, so the hide tween can push the scroll
 * position past its normal range.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FriendsInviteUI : MonoBehaviour {
	public List<PlayerView> views;
	public PlayerView prefab;
	public ScrollRect scroller;
	public GridLayoutGroup grid;

	public Button nextButton;

	public RectTransform headerPanel;
	public Text headerText;

	[SerializeField] protected Vector3 hideOffset;
	protected Vector3 initialPosition;
	/// <summary>
	/// Indexes into views of the picked tiles, in pick order; OnPlayerPressed caps it at four.
	/// </summary>
	protected List<int> selectedPlayers = new List<int>();

	public RandomGameUI gameUI;
	public Button inviteButton;
	
	/// <summary>
	/// While true, LateUpdate holds the scroll position inside 0..1; Hide clears it so its tween
	/// can go past that range, and Init sets it again.
	/// </summary>
	protected bool clampScroller = true;

	void Update() {
		
	}

	/// <summary>
	/// Collapses the panel, tiles, Next button and header to zero scale at once, with no tween, and
	/// returns the header to its recorded resting spot.
	/// </summary>
	public void SetHidden() {
		transform.localScale = Vector3.zero;
		
		nextButton.transform.localScale = Vector3.zero;
		nextButton.interactable = false;
		for(int i = 0; i < views.Count; i++) {
			views[i].Reset();
			views[i].transform.localScale = Vector3.zero;
		}
		
		headerPanel.anchoredPosition = initialPosition;
		headerPanel.transform.localScale = Vector3.zero;
	}

	void Awake() {
		for(int i = 0; i < views.Count; i++) {
			views[i].Reset();
			views[i].maxScale = Vector3.one * 0.65f;
			views[i].transform.localScale = Vector3.zero;
			views[i].playerNumber = i;
			views[i].onPressed += OnPlayerPressed;
		}
		// Recorded once here; Init, SetHidden and Hide all place the header relative to this spot.
		initialPosition = headerPanel.anchoredPosition;
	}

	/// <summary>
	/// Maps the selected tile indexes to the profile ids now on those tiles, in pick order; an
	/// empty selection gives an empty array.
	/// </summary>
	protected long[] selectedPlayerIds {
		get {
			long[] ids = new long[selectedPlayers.Count];
			for(int i = 0; i < ids.Length; i++) {
				ids[i] = views[selectedPlayers[i]].profileId;
				Logger.Log(views[selectedPlayers[i]].profileId);
			}
			return ids;
		}
	}

	/// <summary>
	/// Toggles a tile: a picked tile is unpicked, and an unpicked one is added only while fewer
	/// than four are chosen. E.g. with three picked, pressing a new tile makes four, enables Next
	/// and passes 0 as the remaining count.
	/// </summary>
	public void OnPlayerPressed(int playerNumber) {
		Logger.Log(playerNumber + " " + views[playerNumber].profileId);
		if(selectedPlayers.Contains(playerNumber)) {
			views[playerNumber].selectionOverlay.alpha = 0f;
			selectedPlayers.Remove(playerNumber);
		} else if(selectedPlayers.Count < 4) {
			views[playerNumber].selectionOverlay.alpha = 1f;
			selectedPlayers.Add(playerNumber);
		}

		// A fifth pick is refused, so Next is enabled at exactly four.
		nextButton.interactable = selectedPlayers.Count >= 4;
		// The localized string takes the remaining count as {0}.
		headerText.text = string.Format(LocalizationDatabase.GetLocalizedString("lobby_invite_friends"), 4 - selectedPlayers.Count);
	}

	public void Init() {
		for(int i = 0; i < views.Count; i++) {
			views[i].Reset();
			views[i].transform.localScale = Vector3.zero;
		}
		transform.localScale = Vector3.one;
		headerPanel.anchoredPosition = initialPosition;
		headerPanel.transform.localScale = Vector3.one * 0.5f;


		((RectTransform)grid.transform).sizeDelta = new Vector2(((RectTransform)grid.transform).sizeDelta.x, ((RectTransform)inviteButton.transform).sizeDelta.y * 1.2f);

		if(!ProfileDatabase.didLoadFacebookFriends) {
			Logger.Log("I'll wait");
			// Polls once a second by rescheduling itself, and each retry repeats the resets above.
			Invoke("Init", 1f);
			return;
		}

		long[] friends = ProfileDatabase.GetFacebookFriends();
		if(friends == null) {
			friends = new long[0];
		}

		// Runs to the larger of the pool size and the friend count: missing tiles are cloned from
		// prefab, and surplus tiles are kept but disabled.
		for(int i = 0; i < Mathf.Max(views.Count, friends.Length); i++) {
			if(i >= views.Count) {
				PlayerView pv = Instantiate(prefab);
				// Clones take the first tile's parent and scale, so views must start with at least
				// one tile.
				pv.transform.SetParent(views[0].transform.parent);
				pv.transform.localScale = views[0].transform.localScale;
				pv.transform.localPosition = Vector3.zero;

				pv.maxScale = Vector3.one * 0.65f;

				views.Add(pv);
				views[i].playerNumber = i;
				pv.onPressed += OnPlayerPressed;
				pv.transform.SetAsLastSibling();
				// Keeps the invite button after every tile in the sibling order.
				inviteButton.transform.SetAsLastSibling();
			}
			if(i < friends.Length) {
				views[i].enabled = true;
				views[i].profileId = friends[i];
			} else {
				views[i].enabled = false;
			}
		}

		// Ceiling of friends / 4: 5 friends gives (4/4)+1 = 2 rows, and 0 friends gives (-1/4)+1 =
		// 1, because integer division truncates toward zero.
		int rows = ((friends.Length - 1) / 4) + 1;

		Logger.Log("ROWS " + rows);

		((RectTransform)grid.transform).sizeDelta = new Vector2(((RectTransform)grid.transform).sizeDelta.x, rows * grid.cellSize.y + ((RectTransform)inviteButton.transform).sizeDelta.y * 1.6f + grid.padding.top);

		scroller.verticalNormalizedPosition = 1f;
		clampScroller = true;
		
		// The selection is cleared on every open, so Next starts disabled and the header shows 4
		// remaining.
		selectedPlayers.Clear();
		nextButton.interactable = false;
		nextButton.transform.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack);
		headerText.text = string.Format(LocalizationDatabase.GetLocalizedString("lobby_invite_friends"), 4 - selectedPlayers.Count);
	}

	public void OnNextPressed() {
		gameUI.OnFriendsInvited(selectedPlayerIds);
		Hide();
	}

	public void OnInvitePressed() {
		gameUI.box.gameController.InviteFriends();
	}

	public void Hide() {
		headerPanel.DOAnchorPos(initialPosition + hideOffset, 0.4f).OnComplete(()=>{headerPanel.transform.localScale = Vector3.zero;});

		clampScroller = false;

		nextButton.transform.DOScale(Vector3.zero, 0.3f);
		
		// Tweens the scroll position from its current value to 10 over 0.75 s, far outside 0..1,
		// and collapses the whole panel at the end.
		DOTween.To(()=>{return scroller.verticalNormalizedPosition;}, (x)=>{scroller.verticalNormalizedPosition = x;}, 10f, 0.75f)
			.OnComplete(()=>{transform.localScale = Vector3.zero;});
	}

	void LateUpdate() {
		if(clampScroller) {
			scroller.verticalNormalizedPosition = Mathf.Clamp01(scroller.verticalNormalizedPosition);
		}
	}
}
