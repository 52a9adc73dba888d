// Stand-in for NGUI: UIBasicSprite, UISprite and the NGUI 2 UISlicedSprite: widgets that hold a sprite name, atlas, border and fill.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";
	[SerializeField] Vector4 mBorder;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	// The sliced border in pixels: left, bottom, right, top.
	public Vector4 border
	{
		get { return mBorder; }
		set { mBorder = value; }
	}
}

public class UISlicedSprite : UISprite
{
}
