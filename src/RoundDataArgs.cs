/*
 * Parses a round-state JSON string into round number, phase, question, answers, winner, judge,
 * time left and per-player scores. The constructor reads fields directly and splits the answer
 * text itself, then GetPlayersScore builds the players array from the scores text alone. Empty
 * data or an id of 0 ends parsing early, and only the id-0 case sets answers to an empty array.
 */
using System;
using WyrmTale;
public class RoundDataArgs : NetworkEventArgs
{
    public long id;
    public long sessionId;
    public int number;
    public int phase;
    public long question;
    public PlayerArgs[] players;
    public AnswerEntry[] answers;
    public long winnerPlayer;
    public long winnerCard;
    public long judge;
    public float time;

    public RoundDataArgs(string data)
    {
        if (data == string.Empty)
        {
            Logger.LogError("No data", LoggingType.Regular);
            return;
        }

        JSON json = new JSON();
        json.serialized = data;
       
        if (json.ToLong("id") == 0)
        {
            answers = new AnswerEntry[0];
            Logger.LogError("Game over", LoggingType.Regular);
            return;
        }

        id = json.ToLong("id");
        sessionId = json.ToLong("session_id");
        number = json.ToInt("roundNumber");
        phase = json.ToInt("phase");
        question = json.ToLong("questionCard");

        // Removing the quotes and trimming the brackets leaves pairs like 42=11,57=12. Unlike
        // GameInfoArgs, long.Parse here throws FormatException on any non-numeric part.
        string [] sAnswers = json.ToString("answerCards").Replace("\"", string.Empty).Trim(new char[] { '[', ']' }).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        answers = new AnswerEntry[sAnswers.Length];

        for (int i = 0; i < sAnswers.Length; i++)
        {
            string[] sKeyValue = sAnswers[i].Split(new char[] { '=' });
            answers[i] = new AnswerEntry();
            answers[i].answerId = long.Parse(sKeyValue[1]);
            answers[i].playerId = long.Parse(sKeyValue[0]);
        }

        winnerPlayer = json.ToLong("winnerId");
        winnerCard = json.ToLong("winnerIdCard");
        judge = json.ToLong("judgeId");
        // Time left is nested: it is the time_left field of the timerInfo object.
        time = json.ToJSON("timerInfo").ToFloat("time_left");
        GetPlayersScore(json.ToString("scores"));
    }

    protected void GetPlayersScore(string scoreString)
    {
        scoreString = scoreString.Trim(new char[] { '{', '}' });

        string[] s_score = scoreString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        // One PlayerArgs is made per score entry, in input order. An entry whose id parses as 0
        // still gets a slot, left with default values.
        this.players = new PlayerArgs[s_score.Length];

        for (int i = 0; i < s_score.Length; i++)
        {
            string[] s_keyValue = s_score[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            long profileId = 0;
            int score = 0;

            long.TryParse(s_keyValue[0], out profileId);
            int.TryParse(s_keyValue[1], out score);

            players[i] = new PlayerArgs();
            if (profileId != 0)
            {
                players[i].profileId = profileId;
                players[i].score = score;
            }
        }
    }
}
