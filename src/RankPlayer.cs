/// <summary>
/// Holds a name, score and rank, all set once through the constructor.
/// </summary>
public class RankPlayer
{
	public string name;
	public int score;
	public int rank;

	public RankPlayer(string _name, int _score, int _rank)
	{
		name = _name;
		score = _score;
		rank = _rank;
	}
}
