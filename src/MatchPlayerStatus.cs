/// <summary>
/// Round phase as seen by the judge (SeePlayedCards, JudgeChoose, SeeWinner) and by a player
/// (PlayCards, AdminChooseWinner, EndMatchElseStart); both follow the RoundPhase numbers.
/// </summary>
public enum MatchPlayerStatus
{
	PlayCards = 0,
	AdminChooseWinner = 1,
	EndMatchElseStart = 2,
	SeePlayedCards = 0,
	JudgeChoose = 1,
	SeeWinner = 2
}
