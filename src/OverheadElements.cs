/*
 * Serializable bundle of a background sprite plus subtitle and speaker-name labels.
 */
using UnityEngine;
using System;

[Serializable]
public class OverheadElements{
	public UISprite background;
	public UILabel subtitleLabel;
	public UILabel speakerNameLabel;
}
