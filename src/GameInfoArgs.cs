/*
 * Turns a game-state JSON string into a snapshot: session, round and phase numbers, judge,
 * question, winner, time left, and one PlayerArgs entry per listed player. The constructor reads
 * plain fields with the WyrmTale JSON reader, then hands embedded text blocks to parser methods
 * that share the players array. GetPlayers must run first because it creates that array. The
 * score, status, card, answer and connection parsers only fill in entries whose profileId matches,
 * and they skip ids that are not listed. A sessionId of 0 stops parsing early.
 */
using System;
using System.Collections.Generic;
using WyrmTale;
public class GameInfoArgs : NetworkEventArgs
{
    public long sessionId;
    public int roundNumber;
    public int phaseNumber;
    public PlayerArgs[] players;
    public AnswerEntry[] answers;
    public long judge;
    public long questionId;
    public long winnerPlayerId;
    public long winnerCardId;
    public float timeRemaining;

    public GameInfoArgs(string data)
    {
        JSON json = new JSON();
        json.serialized = data;

        sessionId = json.ToLong("sessionId");
        // When sessionId is 0, both arrays become empty so callers can still iterate them, and
        // every other field keeps its default.
        if (sessionId == 0)
        {
            this.players = new PlayerArgs[0];
            this.answers = new AnswerEntry[0];
            return;
        }
        roundNumber = json.ToInt("roundNumber");
        phaseNumber = json.ToInt("phase");
        GetPlayers(json.ToString("players"));
        GetPlayersScore(json.ToString("scores"));
        GetPlayersStatus(json.ToString("statuses"));
        GetPlayersCards(json.ToString("playerCards"));
        GetAnswers(json.ToString("answerCards"));
        // The same statuses text is read twice: GetPlayersStatus keeps the raw number and
        // GetStatus turns it into isConnected.
        GetStatus(json.ToString("statuses"));
        questionId = json.ToLong("questionCard");
        winnerPlayerId = json.ToLong("winnerId");
        winnerCardId = json.ToLong("winnerIdCard");
        // Time left sits in a nested object, so the time_remaining object is read first and
        // time_left is taken from it.
        timeRemaining = json.ToJSON("time_remaining").ToFloat("time_left");
        judge = json.ToLong("judgeId");
    }

    protected void GetPlayers(string playersString)
    {
        // The players value is handled as an escaped, quoted string. Removing backslashes and the
        // outer quotes, then wrapping it as {"items":[...]}, lets ToArray read the array by key.
        playersString = playersString.Replace("\\", string.Empty);
        playersString = playersString.Trim('"');
        playersString = "{\"items\":" + playersString + "}";
        JSON json = new JSON();
        json.serialized = playersString;
        JSON[] items = json.ToArray<JSON>("items");

        this.players = new PlayerArgs[items.Length];

        for (int i = 0; i < items.Length; i++)
        {
            players[i] = new PlayerArgs();
            // Each player object's key is its profile id. Keys are tried in turn, so the last key
            // decides, and TryParse sets 0 when that key is not a number; for example {"42":...}
            // gives profileId 42.
            foreach (KeyValuePair<string, object> kv in items[i].fields)
            {
                long.TryParse(kv.Key, out players[i].profileId);
            }
        }
    }

    /// <summary>
    /// Reads text such as {42=3, 57=1}: the braces are trimmed, then the text is split on commas
    /// and then on '=', giving player 42 score 3 and player 57 score 1. TryParse accepts the space
    /// after each comma, and an unparsable part becomes 0.
    /// </summary>
    protected void GetPlayersScore(string scoreString)
    {
        scoreString = scoreString.Trim(new char[] { '{', '}' });

        string[] s_score = scoreString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < s_score.Length; i++)
        {
            string[] s_keyValue = s_score[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            long profileId = 0;
            int score = 0;

            long.TryParse(s_keyValue[0], out profileId);
            int.TryParse(s_keyValue[1], out score);

            for (int j = 0; j < players.Length; j++)
            {
                if (players[j].profileId == profileId)
                {
                    players[j].score = score;
                }
            }
        }
    }

    protected void GetPlayersStatus(string statusString)
    {
        statusString = statusString.Trim(new char[] { '{', '}' });

        string[] s_status = statusString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < s_status.Length; i++)
        {
            string[] sKeyValue = s_status[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            long playerId = 0;
            int status = 0;

            long.TryParse(sKeyValue[0], out playerId);
            int.TryParse(sKeyValue[1], out status);
            
            for (int j = 0; j < players.Length; j++)
            {
                if (players[j].profileId == playerId)
                {
                    players[j].status = status;
                }
            }
        }
    }

    protected void GetPlayersCards(string cardsString)
    {
        cardsString = cardsString.Trim(new char[] { '{', '}' });
        // Commas also separate card ids inside the brackets, so player entries are split on a pipe
        // that replaces each "], " between them.
        cardsString = cardsString.Replace("], ", "]|");
        string[] s_playerCards = cardsString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);        

        for (int i = 0; i < s_playerCards.Length; i++)
        {
            string[] s_keyValue = s_playerCards[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            long playerId = 0;                        
            long.TryParse(s_keyValue[0], out playerId);
            s_keyValue[1] = s_keyValue[1].Trim(new char[] { '[', ']' });
            string[] s_cardIds = s_keyValue[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            long[] cardIds = new long[s_cardIds.Length];
            for (int j = 0; j < s_cardIds.Length; j++)
            {
                // Cards are stored in reverse order: for 42=[5, 7] the loop writes 5 to index 1
                // and 7 to index 0, giving cards {7, 5}.
                long.TryParse(s_cardIds[j], out cardIds[s_cardIds.Length 
                                                        - 1 
                                                        - j]);
            }

            for (int j = 0; j < players.Length; j++)
            {
                if (players[j].profileId == playerId)
                {
                    players[j].cards = cardIds;
                }
            }
        }

    }

    /// <summary>
    /// Reads a quoted list such as ["42=11","57=12"]; trimming the brackets and removing the quotes
    /// gives 42=11,57=12. Each pair sets the matching player's answer and also becomes an
    /// AnswerEntry, kept in input order even when no player matches.
    /// </summary>
    public void GetAnswers(string answersString)
    {
        answersString = answersString.Trim(new char[] { '[', ']' });
        answersString = answersString.Replace("\"", string.Empty);

        string[] answerStrings = answersString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        answers = new AnswerEntry[answerStrings.Length];
        for (int i = 0; i < answerStrings.Length; i++)
        {
            string[] answerString = answerStrings[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            long playerId = 0;
            long answerId = 0;

            long.TryParse(answerString[0], out playerId);
            long.TryParse(answerString[1], out answerId);
            
            for (int j = 0; j < players.Length; j++)
            {
                if (players[j].profileId == playerId)
                {
                    players[j].answer = answerId;
                }
            }

            answers[i] = new AnswerEntry();
            answers[i].playerId = playerId;
            answers[i].answerId = answerId;
        }
    }

    protected void GetStatus(string statusString)
    {
        statusString = statusString.Trim(new char[] { '{', '}' });

        string[] s_status = statusString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < s_status.Length; i++)
        {
            string[] sKeyValue = s_status[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            long profileId = 0;
            int status = 0;

            long.TryParse(sKeyValue[0], out profileId);
            int.TryParse(sKeyValue[1], out status);

            for (int j = 0; j < players.Length; j++)
            {
                if (players[j].profileId == profileId)
                {
                    // Only a status of exactly 1 counts as connected; any other value, including
                    // an unparsed 0, gives false.
                    players[j].isConnected = status == 1;
                }
            }
        }
    }
}
