/*
 * Applies a layout chosen by aspect ratio to the sibling BetterList. OnLayoutChanged finds the
 * first betterLayout entry whose aspect approximately equals the given one and copies its row
 * count, cell size and UI scale. With no match, the list is left unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(BetterList))]
[RequireComponent(typeof(UILayout))]
public class BetterListLayout : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	[Serializable]
	public class BetterLayout
	{
		public float aspect;
		public int rowsCount = 0;
		public Vector2 cellSize = new Vector2();
		public Vector2 uiScale;
	}

	public List<BetterLayout> betterLayout;

	public void OnLayoutChanged(float aspect)
	{
		Debug.Log ("OnLayoutChanged : aspect = " + aspect);

		BetterLayout bl = betterLayout.Find(
			delegate(BetterLayout x) {
				return Mathf.Approximately(x.aspect, aspect);
			}
		);

		if (bl != null)
		{
			BetterList bt = GetComponent<BetterList>();
			bt.rowsCount = bl.rowsCount;
			bt.cellSize = bl.cellSize;
			bt.uiScale = bl.uiScale;
		}
	}

}
