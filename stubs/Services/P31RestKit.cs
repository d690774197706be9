// Prime31 P31RestKit stand-in: the game imports this namespace but uses none of its types, so it holds only a placeholder.
namespace P31RestKit
{
	internal static class P31RestKitNamespace
	{
	}
}
