/*
 * Drives a lobby panel through three preparation phases: mode selection, friend invitation and
 * waiting for players. The current phase is kept in preparationPhase so the back button can undo
 * one step at a time. Init resets the player views and picks the starting phase. OnModeSelected
 * and OnFriendsInvited join a session through box.gameController. SetPlayers matches the fixed
 * PlayerView slots to the latest id list: slots whose ids are gone shrink and clear first, then
 * new ids fill free slots, which hold profileId -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RandomGameUI : BoxUI
{
    /// <summary>
    /// Fixed pool of slots; UpdatePlayers and AddPlayers treat a profileId of -1 as an empty slot.
    /// </summary>
    public List<PlayerView> players;
    public float playerViewScale;
    public ModeSelector mode;
    public FriendsInviteUI inviteFriends;
    public Text waitingText;

    protected GamePreparationPhase preparationPhase;
    /// <summary>
    /// Stored by OnModeSelected so that OnFriendsInvited later joins a friendly session of the same
    /// mode.
    /// </summary>
    protected GameMode selectedMode;

    /// <summary>
    /// A friendly choice only opens the invite list, and joining waits for OnFriendsInvited.
    /// Otherwise the random session is joined at once, and the caption starts at one player, which
    /// shows four still to join.
    /// </summary>
    public void OnModeSelected(GameMode gameMode, bool friendly)
    {
        selectedMode = gameMode;
        if (friendly)
        {
            inviteFriends.Init();
            preparationPhase = GamePreparationPhase.InviteFriends;
        }
        else
        {
            box.gameController.JoinRandomSession(gameMode);
            preparationPhase = GamePreparationPhase.WaitForPlayers;
            UpdateWaitingCaption(1);
        }
    }

    public void OnFriendsInvited(long[] friends)
    {
        box.gameController.JoinFriendlySession(selectedMode, friends);
        preparationPhase = GamePreparationPhase.WaitForPlayers;
        UpdateWaitingCaption(1);
    }

    /// <summary>
    /// Every view is collapsed to zero scale and reset before use. When existingGame is true, mode
    /// selection is skipped and the panel starts directly in WaitForPlayers with the selector
    /// hidden.
    /// </summary>
    public virtual void Init(LobbyUI box, bool existingGame, bool friendly)
    {
        base.Init(box);
        for (int i = 0; i < players.Count; i++)
        {
            players[i].transform.localScale = Vector3.zero;
            players[i].Reset();
            players[i].maxScale = new Vector3(playerViewScale, playerViewScale, 1);
        }

        if (!existingGame)
        {
            mode.friendly = friendly;
            mode.SetInitialPosition();
            preparationPhase = GamePreparationPhase.ModeSelect;
        }
        else
        {
            mode.SetHiddenPosition();
            preparationPhase = GamePreparationPhase.WaitForPlayers;
        }
        inviteFriends.SetHidden();
        UpdateWaitingCaption(0);
    }
    public void SetPlayers(long[] playerIds)
    {
        UpdatePlayers(playerIds);
        UpdateWaitingCaption(playerIds.Length);
    }

    /// <summary>
    /// Assumes a table of five, so 3 players gives 2 to join. When exactly one remains, the plural
    /// is made singular only if the localized text contains the upper-case word PLAYERS.
    /// </summary>
    public void UpdateWaitingCaption(int playerLength)
    {
        int playersToJoinLength = 5 - playerLength;
        waitingText.text = string.Format(LocalizationDatabase.GetLocalizedString("lobby_header_waiting"), playersToJoinLength);
        if (playersToJoinLength == 1)
        {
            waitingText.text = waitingText.text.Replace("PLAYERS", "PLAYER");
        }
    }

    protected void UpdatePlayers(long[] playerIds)
    {

        // Indexes of occupied slots whose id no longer appears in playerIds.
        List<int> viewIndexesToClear = new List<int>();

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].profileId != -1)
            {
                bool recordLoaded = false;
                for (int j = 0; j < playerIds.Length; j++)
                {
                    // Once set to true, this stays true; the loop never stops early.
                    recordLoaded = players[i].profileId == playerIds[j] ? true : recordLoaded;
                }
                if (!recordLoaded)
                {
                    viewIndexesToClear.Add(i);
                }

            }

        }

        // If any view was cleared, adding waits 0.4 s, just longer than the 0.35 s shrink tween in
        // ClearView.
        bool shouldDelay = viewIndexesToClear.Count > 0;
        for (int i = viewIndexesToClear.Count - 1; i >= 0; i--)
        {
            ClearView(players[viewIndexesToClear[i]]);

        }

        if (!shouldDelay)
        {
            AddPlayers(playerIds);
        }
        else
        {
            DelayManager.RunActionWithDelay(delegate { AddPlayers(playerIds); }, 0.4f);
        }
    }

    /// <summary>
    /// Ids already shown in a slot are skipped. The rest fill free slots in slot order, and surplus
    /// ids are dropped. Example: with two new ids and one free slot, only the first id is placed.
    /// </summary>
    public void AddPlayers(long[] playerIds)
    {

        List<long> playerIdsToAdd = new List<long>();
        for (int j = 0; j < playerIds.Length; j++)
        {
            bool recordLoaded = false;
            for (int i = 0; i < players.Count; i++)
            {
                recordLoaded = players[i].profileId == playerIds[j] ? true : recordLoaded;
            }
            if (!recordLoaded)
            {
                playerIdsToAdd.Add(playerIds[j]);
            }

        }
        int playerToAdd = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].profileId == -1 && playerToAdd < playerIdsToAdd.Count)
            {
                players[i].profileId = playerIdsToAdd[playerToAdd];
                playerToAdd++;
            }
        }

    }

    public void ClearView(PlayerView view)
    {
        // The id is cleared at once, but Reset runs only when the shrink tween completes.
        view.ClearProfileId();
        view.transform.DOScale(Vector3.zero, 0.35f).SetEase(Ease.OutBack).OnComplete(view.Reset);
    }

    /// <summary>
    /// Each press steps one phase back. ModeSelect leaves the panel through box. WaitForPlayers
    /// leaves the session, clears every slot and returns to InviteFriends if friendly, otherwise to
    /// ModeSelect. InviteFriends returns to ModeSelect.
    /// </summary>
    public void OnBackPressed()
    {
        switch (preparationPhase)
        {
            case GamePreparationPhase.ModeSelect:
                box.OnBackPressed();
                RatePopup.ResetShownFlag();
                break;
            case GamePreparationPhase.WaitForPlayers:
                box.gameController.LeaveSession();
                // mode.friendly is set by Init only when existingGame is false.
                if (mode.friendly)
                {
                    for (int i = 0; i < players.Count; i++)
                    {
                        ClearView(players[i]);
                    }
                    inviteFriends.Init();
                    preparationPhase = GamePreparationPhase.InviteFriends;
                }
                else
                {
                    for (int i = 0; i < players.Count; i++)
                    {
                        ClearView(players[i]);
                    }
                    mode.ShowButtons();
                    mode.ReturnHeader();

                    preparationPhase = GamePreparationPhase.ModeSelect;
                }
                break;
            case GamePreparationPhase.InviteFriends:
                inviteFriends.Hide();
                mode.ShowButtons();
                preparationPhase = GamePreparationPhase.ModeSelect;
                break;
        }
    }
}
