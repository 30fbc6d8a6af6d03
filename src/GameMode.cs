/// <summary>
/// Game modes numbered from one, so default(GameMode), zero, matches no member.
/// </summary>
public enum GameMode {
    Classic = 1,
    Survival = 2,
    Reverse = 3,
}
