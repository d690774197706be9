/*
 * Reuses ChatView's behaviour unchanged under its own component type.
 */
using UnityEngine;

public class ChatViewInbox : ChatView
{
}
