/*
 * Supplies the runtime callbacks' user id, always returning an empty string.
 */
using LitJson;
using UnityEngine;
using DLog;

namespace TapjoyUnity
{
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
		public override string GetFyberUserId()
		{
			string fyberUserId = string.Empty;

			return fyberUserId;
		}
    }
}
