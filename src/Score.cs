/// <summary>
/// A player's points. Game.score, NetworkPlayer.score and MultiplayerResult.score/opponentScore
/// share this type; Value is read and set directly.
/// </summary>
public class Score
{
    public int Value { get; set; }

    public Score(int value = 0)
    {
        Value = value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
