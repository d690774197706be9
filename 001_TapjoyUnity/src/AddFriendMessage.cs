/*
 * Holds a sender and accept/reject flags; getString returns "AddFriendMessage" and Show does
 * nothing.
 */
using System;

public class AddFriendMessage : MessageClass
{
    public string Sender;
    public bool Accept;
    public bool Reject;

    public override String getString()
    {
        return "AddFriendMessage";
    }
    public override void Show()
    {
    }
}
