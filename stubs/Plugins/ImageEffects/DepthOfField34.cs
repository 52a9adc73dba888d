// Stand-in for Unity's standard-assets image effects: DepthOfField34, which the scripts only turn on and off.
public class DepthOfField34 : PostEffectsBase
{
}
