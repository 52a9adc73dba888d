// Stand-in for NGUI: UITexture, a widget that holds the material it shows (nothing is drawn).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Material mMat;

	public Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}
}
