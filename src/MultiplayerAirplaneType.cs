/// <summary>
/// The kinds of plane a camp trains. The server and the replays store them by number or by name,
/// so only append.
/// </summary>
public enum MultiplayerAirplaneType
{
    None,
    Airplane,
    Seaplane
}
