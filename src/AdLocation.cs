/// <summary>
/// Places an ad can appear; Shop is zero and the default value.
/// </summary>
public enum AdLocation {
  Shop,
  Minimize,
  Startup,
  AfterGame,
  Game,
  Share
}
