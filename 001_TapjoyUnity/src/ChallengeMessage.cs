/*
 * Holds a server name; getString returns "ChallengeMessage" and Show does nothing.
 */
using System;
public class ChallengeMessage : MessageClass
{
    public string ServerName;
    public override String getString()
    {
        return "ChallengeMessage";
    }
    public override void Show()
    {

    }
}
