/// <summary>
/// Game and interface event names, valued from zero in declaration order, so inserting or
/// reordering a member shifts the numeric value of every member after it.
/// </summary>
public enum GameEvent {
    GameLaunched,
    EnteredLobby,
    SessionStarted,
    CardPlayed,
    CardJudged,
    RewardShown,
    PhaseChanged,
    ItemPurchased,
    FavoritesAdded,
    FavoritesRemoved,
    ItemShared,
    PhotoChanged,
    NameChanged,
    LoggedToFacebook,
    LeftGame,
    SessionEnded,
    ModePressed, // Buttons pressed
    FriendsPressed,
    RandomPressed,
    ShopEntered,
    LeftShop,
    FavoritesEntered,
    FavoritesLeft,
    GameRestored
}
