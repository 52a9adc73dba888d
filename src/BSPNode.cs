/*
 * Holds one node of a point-cloud partition tree: a splitting plane, two optional children and its
 * point indices. It renders the subtree as indented text.
 */
using UnityEngine;

public class BSPNode
{
	public BSPNode child1;

	public BSPNode child2;

	public Plane plane;

	public int[] indices;

	public string PrintPretty(string indent, bool last)
	{
		string text = indent;
		if (last)
		{
			text += "\\-";
			indent += "  ";
		}
		else
		{
			text += "|-";
			indent += "| ";
		}
		for (int i = 0; i < this.indices.Length; i++)
		{
			text += this.indices[i];
			if (i < this.indices.Length - 1)
			{
				text += ", ";
			}
		}
		text += "\r\n";
		if (this.child1 != null)
		{
			// child1 gets the closing connector only when no child2 follows it.
			text += this.child1.PrintPretty(indent, this.child2 == null);
		}
		if (this.child2 != null)
		{
			text += this.child2.PrintPretty(indent, true);
		}
		return text;
	}
}
