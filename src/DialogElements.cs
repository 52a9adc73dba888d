/*
 * Serializable bundle of subtitle, speaker name, background and time bar UI references.
 */
using UnityEngine;

[System.Serializable]
public class DialogElements
{
	public UILabel subtitleLabel;
	public UILabel speakerNameLabel;
	public UISprite backgroundSubtitle;
	public UISprite backgroundOptions;
	public UISprite timeBarLeft;
	public UISprite timeBarRight;
}
