// Stand-in for NGUI's UIWidgetContainer, UIGrid and UITable (containers that lay out their children):
// written from the game's call sites; they place their children in cells, rows and columns.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>Cells on a line before the next line starts; 0: one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	protected virtual void Start()
	{
		Reposition();
	}

	/// <summary>The children in their order under the grid.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i) list.Add(t.GetChild(i));
		return list;
	}

	/// <summary>Puts trans under the grid as its last cell.</summary>
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	/// <summary>Takes t out of the layout (it stays a child); the others close up.</summary>
	public bool RemoveChild(Transform t)
	{
		List<Transform> list = GetChildList();
		if (!list.Remove(t)) return false;
		Place(list);
		return true;
	}

	/// <summary>Places every child in its cell, left to right and top to bottom.</summary>
	public virtual void Reposition()
	{
		Place(GetChildList());
	}

	void Place(List<Transform> list)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			Transform t = list[i];
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * along, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * along, z);
		}
	}
}

public class UITable : UIWidgetContainer
{
	/// <summary>Cells on a row before the next row starts; 0: one row.</summary>
	public int columns = 0;
	public Vector2 padding = Vector2.zero;

	protected virtual void Start()
	{
		Reposition();
	}

	/// <summary>Places the children in rows and columns as wide and tall as their widgets, top down.</summary>
	public virtual void Reposition()
	{
		Transform root = transform;
		int count = root.childCount;
		int cols = columns > 0 ? columns : Mathf.Max(count, 1);
		int rows = (count + cols - 1) / cols;
		Vector4[] dims = new Vector4[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < count; ++i)
		{
			UIWidget w = root.GetChild(i).GetComponent<UIWidget>();
			dims[i] = w != null ? w.drawingDimensions : new Vector4();
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], dims[i].z - dims[i].x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], dims[i].w - dims[i].y);
		}
		for (int i = 0; i < count; ++i)
		{
			int col = i % cols;
			int row = i / cols;
			float x = padding.x;
			for (int c = 0; c < col; ++c) x += colWidth[c] + padding.x * 2f;
			float y = padding.y;
			for (int r = 0; r < row; ++r) y += rowHeight[r] + padding.y * 2f;
			Transform t = root.GetChild(i);
			t.localPosition = new Vector3(x - dims[i].x, -y - dims[i].w, t.localPosition.z);
		}
	}
}
