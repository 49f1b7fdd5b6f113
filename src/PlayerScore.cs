/// <summary>
/// The money the player has made in the current game.
/// </summary>
public class PlayerScore
{
    private float _score;

    public float GetScore()
    {
        return _score;
    }

    public void AddScore(float amount)
    {
        _score += amount;
    }

    public void ResetScore()
    {
        _score = 0;
    }
}
