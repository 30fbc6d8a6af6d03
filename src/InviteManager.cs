/*
 * Finds pending friend game invitations and offers them one at a time through a popup. A server
 * notification triggers a fetch of invited session ids; each id is stored unchecked and its
 * session info is requested. Once every stored invitation is checked, the lowest session id is
 * offered after its inviter's profile loads. Accepting asks the server to accept before joining
 * that session. pendingInvitationId holds the offered session, and -1 means no offer is open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Handles friend game invites
/// </summary>
public class InviteManager
{

    public GameController gameController;
    public PopupMessage popupMessage;
    protected long pendingInvitationId = -1;
    protected Dictionary<long, FriendInvitation> invitations = new Dictionary<long, FriendInvitation>();

	// Use this for initialization
	public InviteManager () {
		
	}

    public void Init()
    {
        Server.instance.SubscribeForFriendInvited((a) => { CheckFriendGameInvites(); });
    }

    public void CheckFriendGameInvites()
    {
        Server.instance.GetSessionInvitations(ProfileDatabase.GetProfileId(), OnFriendGameInvitesReceived);
    }

    public void OnInviteSessionInfoReceived(NetworkEventArgs a)
    {
        SessionDataArgs sessionData = a as SessionDataArgs;
        if (sessionData == null)
        {
            Logger.LogError("Invalid args : check session data");
            return;
        }

        // Sessions with a non-zero status are dropped; otherwise the first listed player is taken
        // as the inviter. Info for sessions that are no longer stored is ignored.
        if (invitations.ContainsKey(sessionData.sessionId))
        {
            if (sessionData.status != 0)
            {
                invitations.Remove(sessionData.sessionId);
            }
            else
            {
                invitations[sessionData.sessionId].inviterId = sessionData.players[0];
                invitations[sessionData.sessionId].wasChecked = true;
            }
        }

        // If sessions 12 and 7 are both checked, minSession is 7. Nothing is offered while any
        // invitation is unchecked, or when none remains, because minSession then stays -1.
        bool allChecked = true;
        long minSession = -1;
        Logger.Log("Got session info, check invite list " + invitations.Count);
        foreach (KeyValuePair<long, FriendInvitation> invite in invitations)
        {
            if (invite.Value.wasChecked)
            {
                if (minSession == -1 || invite.Value.sessionId < minSession)
                {
                    minSession = invite.Value.sessionId;
                }
            }
            else
            {
                allChecked = false;
            }
        }

        if (allChecked && minSession >= 0)
        {
            Logger.Log("Get profile datasync " + invitations[minSession].inviterId);
            ProfileDatabase.GetProfileDataAsync(invitations[minSession].inviterId, () => 
            {
                // A refetch may have cleared the list meanwhile; it checks the invite again.
                if (invitations.ContainsKey(minSession))
                    ShowInvitationMessage(invitations[minSession].sessionId, invitations[minSession].inviterId);
            });
        }
    }

    public void ShowInvitationMessage(long sessionId, long inviter)
    {
        Logger.Log("Try to show invitation " + pendingInvitationId);
        // The popup opens only when no other offer is open, the player is in the lobby with no
        // running session, and the inviter's profile is loaded; otherwise nothing is shown.
        if (pendingInvitationId == -1 && gameController.lobby.isInLobby && 
            !gameController.hasRunningSessions && ProfileDatabase.HasProfileData(inviter))
        {
            ProfileDatabaseEntry entry = ProfileDatabase.GetProfileEntry(inviter);
            pendingInvitationId = sessionId;
            popupMessage.Show(GoatMessageType.GetInvitation, AcceptInvitation, DeclineInvitation, null, new string[] { entry.name });
        }
    }

    public void AcceptInvitation()
    {
        AcceptFriendGameInvite(pendingInvitationId);
    }

    public void DeclineInvitation()
    {
        pendingInvitationId = -1;
    }

    public void OnFriendGameInvitesReceived(NetworkEventArgs a)
    {
        StringValueArgs reply = a as StringValueArgs;
        if (reply == null)
        {
            Logger.LogError("Invalid args : friend invites");
            return;
        }

        if (invitations == null)
        {
            invitations = new Dictionary<long, FriendInvitation>();
        }
        // Each fetch replaces the whole list, so invitations missing from the reply disappear.
        invitations.Clear();

        // A reply such as ["12","7"] loses its brackets, quotes and backslashes and splits into 12
        // and 7. An empty reply leaves one entry that cannot be parsed, so nothing is added.
        string idsText = reply.val.Replace("[", string.Empty);
        idsText = idsText.Replace("]", string.Empty);
        idsText = idsText.Replace("\"", string.Empty);
        idsText = idsText.Replace("\\", string.Empty);
        string[] ids = idsText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (ids.Length == 0)
        {
            ids = new string[]{ idsText };
        }
        for (int i = 0; i < ids.Length; i++)
        {
            long session = -1;
            if (long.TryParse(ids[i], out session))
            {
                gameController.CheckSessionInfo(session, OnInviteSessionInfoReceived);
                invitations.Add(session, new FriendInvitation(session, -1));
            }
        }
    }

    public void AcceptFriendGameInvite(long sessionId)
    {
        Server.instance.AcceptSessionInvitation(ProfileDatabase.GetProfileId(), sessionId, OnFriendGameInviteAccepted);
    }

    public void OnFriendGameInviteAccepted(NetworkEventArgs a)
    {
        StringValueArgs reply = a as StringValueArgs;
        if (reply == null)
        {
            Logger.LogError("Invalid args : friend invites");
            return;
        }

        // The session joined is the one offered in the popup, read from pendingInvitationId rather
        // than from the reply.
        gameController.JoinExistingSession(pendingInvitationId);
        pendingInvitationId = -1;
    }

    /// <summary>
    /// inviterId stays -1 and wasChecked stays false until the session info arrives.
    /// </summary>
    protected class FriendInvitation
    {
        public long sessionId;
        public long inviterId;
        public bool wasChecked;

        public FriendInvitation(long session, long inviter)
        {
            sessionId = session;
            inviterId = inviter;
            wasChecked = false;
        }
    }
}
