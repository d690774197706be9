/// <summary>
/// Reply of sign_in.jsp: the access token the game server gives the signed-in player.
/// </summary>
public class SignInReply
{
	public string error;
	public string accessToken;
}
