/*
 * Integer codes for a chat user's online state, and a lookup that turns a code into a display
 * name.
 */
namespace ExitGames.Client.Photon.Chat
{
    /// <summary>
    /// Predefined online states of a chat user, with readable names.
    /// </summary>
    public static class ChatUserStatus
    {
        public const int Offline = 0;
        public const int Invisible = 1;
        public const int Online = 2;
        public const int Away = 3;
        public const int DND = 4;
        public const int LFG = 5;
        public const int Playing = 6;

        /// <summary>
        /// Returns the name for codes 0 to 6. Any other integer, negative ones included, returns
        /// "unknown state" and does not throw.
        /// </summary>
        public static string GetString(int state)
        {
            switch (state)
            {
                case Offline:
                    return "Offline";
                case Invisible:
                    return "Invisible";
                case Online:
                    return "Online";
                case Away:
                    return "Away";
                case DND:
                    return "DND";
                case LFG:
                    return "LFG";
                case Playing:
                    return "Playing";
                default:
                    return "unknown state";
            }
        }
    }
}
