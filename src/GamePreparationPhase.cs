/// <summary>
/// Pre-game phases; ModeSelect is zero and the default value.
/// </summary>
public enum GamePreparationPhase {
  ModeSelect,
  InviteFriends,
  WaitForPlayers
}
