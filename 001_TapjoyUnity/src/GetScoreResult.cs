/// <summary>
/// Reply of get_score_event.jsp: the scores of the club event.
/// </summary>
public class GetScoreResult
{
	public string error;
	public GetScorePlayer3[] scores;
}
