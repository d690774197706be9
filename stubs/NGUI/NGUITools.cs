// NGUI replacement (NGUI 2.x NGUITools and IgnoreTimeScale): helpers working on the engine stand-in's hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	// The first T on this object or one of its parents.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null) return found;
		}
		return null;
	}

	// The children a grid or table lays out: active ones only when hideInactive, by name when sorted.
	internal static List<Transform> ChildrenOf(Transform parent, bool hideInactive, bool sorted)
	{
		var list = new List<Transform>();
		foreach (Transform child in parent)
			if (child != null && (!hideInactive || child.gameObject.activeSelf)) list.Add(child);
		if (sorted) list = list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
		return list;
	}

	// Size of a child in its parent's space: the bounds of the widgets under it (each centred on
	// its position, relativeSize times its scale), times the child's own scale.
	internal static Vector2 ContentSize(Transform child)
	{
		bool any = false;
		Vector2 min = Vector2.zero, max = Vector2.zero;
		Vector3 rootScale = child.lossyScale;
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
		{
			Vector3 center = child.InverseTransformPoint(w.transform.position);
			Vector3 s = w.transform.lossyScale;
			Vector2 size = w.relativeSize;
			Vector2 half = new Vector2(
				rootScale.x == 0f ? 0f : size.x * s.x / rootScale.x * 0.5f,
				rootScale.y == 0f ? 0f : size.y * s.y / rootScale.y * 0.5f);
			Vector2 lo = new Vector2(center.x - Mathf.Abs(half.x), center.y - Mathf.Abs(half.y));
			Vector2 hi = new Vector2(center.x + Mathf.Abs(half.x), center.y + Mathf.Abs(half.y));
			if (!any) { min = lo; max = hi; any = true; }
			else
			{
				min = new Vector2(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y));
				max = new Vector2(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y));
			}
		}
		Vector3 scale = child.localScale;
		return new Vector2((max.x - min.x) * Mathf.Abs(scale.x), (max.y - min.y) * Mathf.Abs(scale.y));
	}
}

// A script whose timing does not follow Time.timeScale; nothing here is used by the game's scripts beyond the type.
public class IgnoreTimeScale : MonoBehaviour
{
}
