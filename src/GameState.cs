/// <summary>
/// Menu before a run, InGame while a run is being played.
/// </summary>
public enum GameState
{
    Menu,
    InGame
}
