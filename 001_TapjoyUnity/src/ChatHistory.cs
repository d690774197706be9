/*
 * Plain record pairing a message string with a DateTime; it has no behaviour.
 */
using System;
public class ChatHistory
{
    public string Message;
    public DateTime Time;
}
