// Game server stand-in: the session token that lets a signed-in player into an online room
// (inapp/get_token.jsp). No paid extras are known here, so none is granted.
using System;

public static partial class GameServer
{
	// A fresh token for the player signed in with the posted access token.
	static object GetToken(Request request)
	{
		Player p = SignedIn(request, "accessToken");
		if (p == null)
			return Json(new { Error = "not signed in" });
		Seen(p);
		return Json(new { Error = string.Empty, Token = Guid.NewGuid().ToString("N"), Vip = false, SandKing = false, Beast = false, ClubCar = false });
	}
}
