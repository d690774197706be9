using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    /// <summary>
    /// Abstract base for bolt scripts; each LightningPath entry supplies one point of the main
    /// path.
    /// </summary>
    public abstract class LightningBoltPathScriptBase : LightningBoltPrefabScriptBase
    {
        /// <summary>
        /// Path for the lightning to take, where each game object is a point on the main path of the lightning bolt
        /// </summary>
        [ReorderableList("The game objects to follow for the lightning path")]
        [Header("Lightning Path Properties")]
        public ReorderableList_GameObject LightningPath;
    }
}
