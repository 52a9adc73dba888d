/*
 * Serializable bundle of a background sprite, speaker-name and subtitle labels, and a speaker
 * picture.
 */
using UnityEngine;
using System;

[Serializable]
public class RadioElements {
	public UISprite background;
	public UILabel speakerNameLabel;
	public UILabel subtitleLabel;
	public UISprite speakerPicture;
}
