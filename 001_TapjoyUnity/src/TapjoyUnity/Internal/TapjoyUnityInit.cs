using UnityEngine;

namespace TapjoyUnity.Internal
{
    /// <summary>
    /// This is a modified version of Tapjoy's TapjoAndroidInit, which is called from a MonoBehaviour
    /// and it also installs the API bindings.
    /// </summary>
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        void Awake()
        {
            // Runs in Awake so the bindings are installed before any Start method uses Tapjoy.
            ApiBindingAndroid.Install();
        }
    }
}
