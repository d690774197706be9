/// <summary>
/// Reply of profile_info.jsp: a player's public profile. join_date and last_online are Unix times in
/// seconds, as text; game_result counts won, loss, crash, draw and disconnect games.
/// </summary>
public class ProfileInfo
{
	public string error;
	public string userId;
	public string name;
	public int overall_rank;
	public int country_rank;
	public int current_xp;
	public int like_count;
	public int multi_cones;
	public string join_date;
	public string last_online;
	public bool is_online;
	public bool no_club;
	public string club_name;
	public int club_rank;
	public int club_members_count;
	public string club_image_url;
	public int cars_owned;
	public int days_played;
	public int friends_count;
	public int[] game_result;
	public double rating;
	public int rating_count;
	public string country;
	public string favourite_car;
	public string favourite_area;
	public string avatar_url;
}
