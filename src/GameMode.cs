/// <summary>
/// Kind of play a game mode or event runs. Domination and CaptureTheRamp score through the ramps
/// (see Game.IsTakeOverMode).
/// </summary>
public enum GameMode
{
    Tutorial,
    Training,
    Domination,
    CaptureTheRamp
}
