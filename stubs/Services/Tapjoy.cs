// Tapjoy stand-in (Tapjoy Unity plugin): the runtime callbacks base and the binding installer; nothing is installed or contacted.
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
		// There is no native plugin to bind to: installing does nothing.
		public static void Install()
		{
		}
	}
}
