/// <summary>
/// Sound clip names valued zero to nine, with ExtraTime first.
/// </summary>
public enum SoundClip{
    ExtraTime,
    TenSeconds,
    CorrectAnswer,
    IncorrectAnswer,
    LevelStart,
    MapMusic,
    GameplayMusic,
    ItemPress,
    WrongAnswerPress,
    RightAnswerPress,
}
