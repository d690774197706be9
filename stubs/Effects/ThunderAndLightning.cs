// Lightning bolt kit stand-in (DigitalRuby.ThunderAndLightning): the base and inspector list types that the game's LightningBoltPathScriptBase builds on; nothing is drawn.
using System;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
	public class LightningBoltPrefabScriptBase : MonoBehaviour { }

	// Inspector list of game objects (a path's points); holds nothing the game reads.
	[Serializable]
	public class ReorderableList_GameObject { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ReorderableListAttribute : Attribute
	{
		public string tooltip;
		public ReorderableListAttribute(string tooltip) { this.tooltip = tooltip; }
	}
}
