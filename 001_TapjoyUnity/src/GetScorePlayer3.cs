/// <summary>
/// One row of a club event's scores, as get_score_event.jsp lists them (GetScoreResult.scores).
/// </summary>
public class GetScorePlayer3
{
	public string guid;
	public string name;
	public int score;
}
