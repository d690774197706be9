// Tapjoy stand-in (Tapjoy Unity plugin): the runtime callbacks base and the binding installer, which only counts its calls; nothing is bound or contacted.
namespace TapjoyUnity
{
	public abstract class TapjoyRuntimeCallbacks
	{
		public abstract string GetFyberUserId();
	}
}

namespace TapjoyUnity.Internal
{
	public static class ApiBindingAndroid
	{
		public static int installCount;

		// There is no native plugin to bind to: installing is only counted.
		public static void Install()
		{
			installCount++;
		}
	}
}
