/// <summary>
/// Logging categories valued zero to three; no Flags attribute is declared.
/// </summary>
public enum LoggingType{
    Regular,
    Socks,
    REST,
    ALL
}
