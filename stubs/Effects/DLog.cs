// Debug log kit stand-in (DLog): the game only names the namespace in a using line; this type gives it one.
namespace DLog
{
	internal static class Placeholder { }
}
