// Stand-in for Unity's standard-assets image effects: AntialiasingAsPostEffect, which the scripts only turn on and off.
public class AntialiasingAsPostEffect : PostEffectsBase
{
}
