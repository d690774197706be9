/// <summary>
/// The game server's answer to a session-token request: the token that lets the player into an
/// online room, and the paid extras the room may grant, or an error.
/// </summary>
public class TokenReply
{
	public string Error;
	public string Token;
	public bool Vip;
	public bool SandKing;
	public bool Beast;
	public bool ClubCar;
}
