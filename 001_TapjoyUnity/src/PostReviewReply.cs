/// <summary>
/// Reply of post_review.jsp: the reviewed player's new average rating (out of 5) and rating count.
/// </summary>
public class PostReviewReply
{
	public string error;
	public double rating;
	public int rating_count;
}
