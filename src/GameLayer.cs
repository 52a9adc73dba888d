/*
 * Gathers the layer names used in code and builds the collision masks from them. The mask
 * properties call MiscUtils.MakeLayerMask on every read instead of caching the result.
 * MinimapInactiveLayer returns a layer index, not a mask.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public static class GameLayer
{
    // Each of these should be a valid Unity layer name
    public const string Default = "Default";
    public const string TransparentFX = "TransparentFX";
    /// <summary>
    /// The string contains a space; a layer name must match exactly or the lookup finds no layer.
    /// </summary>
    public const string IgnoreRaycast = "Ignore Raycast";
    public const string Water = "Water";
    public const string UI = "UI";
    public const string PlayerModel = "PlayerModel";
    public const string Player = "Player";
    public const string Glass = "Glass";
    public const string Cover = "Cover";
    public const string MinimapActive = "MinimapActive";
    public const string MinimapInactive = "MinimapInactive";
    public const string GUI_Layer = "GUI_Layer";
    public const string FenceDoor = "FenceDoor";
    public const string HitBox = "HitBox";
    public const string SecurityCamera = "SecurityCamera";
    public const string Door = "Door";
    public const string NetworkView = "NetworkView";
    public const string Reflected = "Reflected";
	public const string BlockPlayer = "BlockPlayer";
	public const string BlockVisibility = "BlockVisibility";
	public const string AssetBundlesTrigger = "AssetBundlesTrigger";
	public const string HeatMap = "HeatMap";
	public const string AI = "AI";
	public const string IgnoreCharacter = "IgnoreCharacter";
	public const string Ground = "Ground";

	/// <summary>
	/// This is the same set as CoverCornerLayerMask plus BlockPlayer, so player movement is stopped
	/// by one layer that corner checks ignore.
	/// </summary>
	public static int PlayerCollisionLayerMask
	{
		get
		{
			return MiscUtils.MakeLayerMask(Default, Door, FenceDoor, Reflected, BlockPlayer);
		}
	}

	public static int CoverCornerLayerMask
	{
    	get
    	{
    	    return MiscUtils.MakeLayerMask(Default, Door, FenceDoor, Reflected);
    	}
	}

	public static int CoverLayerMask
	{
		get
		{
			// Masks only the Cover layer, unlike the two masks above, which combine several
			// layers.
			return MiscUtils.MakeLayerMask(Cover);	
		}
	}
	
	/// <summary>
	/// LayerMask.NameToLayer gives -1 when no layer has this name.
	/// </summary>
	public static int MinimapInactiveLayer
	{
		get
		{
			return LayerMask.NameToLayer(MinimapInactive);
		}
	}
}
