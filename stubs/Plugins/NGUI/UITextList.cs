// Stand-in for NGUI: UITextList, keeps the last paragraphHistory paragraphs and shows them, one a line, in its label.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int paragraphHistory = 100;

	[NonSerialized] List<string> mParagraphs = new List<string>();

	public void Add(string text)
	{
		mParagraphs.Add(text);
		if (paragraphHistory > 0 && mParagraphs.Count > paragraphHistory)
			mParagraphs.RemoveRange(0, mParagraphs.Count - paragraphHistory);
		Rebuild();
	}

	public void Clear()
	{
		mParagraphs.Clear();
		Rebuild();
	}

	// Drops the last `count` paragraphs.
	public void RemoveParagraphFromEnd(int count)
	{
		mParagraphs.RemoveRange(Mathf.Max(0, mParagraphs.Count - count), Mathf.Min(count, mParagraphs.Count));
		Rebuild();
	}

	void Rebuild()
	{
		if (textLabel == null)
			textLabel = GetComponentInChildren<UILabel>();
		if (textLabel != null)
			textLabel.text = string.Join("\n", mParagraphs.ToArray());
	}
}
