// NGUI replacement (NGUI 2.x grid and table): Reposition lays the children out (by cell size in a grid, by each child's widget bounds in a table), sorted by name when asked, skipping inactive children unless told otherwise.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	// Cells run along the arrangement and wrap after maxPerLine (0: never); each line goes down.
	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform child in NGUITools.ChildrenOf(transform, hideInactive, sorted))
		{
			Vector3 pos = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z)
				: new Vector3(cellWidth * y, -cellHeight * x, child.localPosition.z);
			child.localPosition = pos;
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;

	List<Transform> mChildren = new List<Transform>();

	// The children Reposition lays out, gathered again when the list is empty.
	public List<Transform> children
	{
		get
		{
			if (mChildren.Count == 0) mChildren = NGUITools.ChildrenOf(transform, hideInactive, sorted);
			return mChildren;
		}
	}

	void Start()
	{
		Reposition();
	}

	// Rows of `columns` children (0: one row); each column is as wide as its widest child and
	// each row as tall as its tallest, with padding around every cell.
	public void Reposition()
	{
		mChildren = NGUITools.ChildrenOf(transform, hideInactive, sorted);
		int count = mChildren.Count;
		int cols = columns > 0 ? Mathf.Min(columns, count) : count;
		if (cols == 0) return;
		int rows = (count + cols - 1) / cols;
		var sizes = mChildren.Select(NGUITools.ContentSize).ToArray();
		var widths = new float[cols];
		var heights = new float[rows];
		for (int i = 0; i < count; i++)
		{
			widths[i % cols] = Mathf.Max(widths[i % cols], sizes[i].x);
			heights[i / cols] = Mathf.Max(heights[i / cols], sizes[i].y);
		}
		for (int i = 0; i < count; i++)
		{
			float x = padding.x, y = padding.y;
			for (int c = 0; c < i % cols; c++) x += widths[c] + padding.x * 2f;
			for (int r = 0; r < i / cols; r++) y += heights[r] + padding.y * 2f;
			Transform child = mChildren[i];
			child.localPosition = new Vector3(x, -y, child.localPosition.z);
		}
	}
}
