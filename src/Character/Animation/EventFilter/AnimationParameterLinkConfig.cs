using System;

namespace Character.Animation.EventFilter
{
    /// <summary>
    /// The links of one EventLayerController: single conditions and groups of conditions.
    /// </summary>
    [Serializable]
    public class AnimationParameterLinkConfig
    {
        public AnimationParameterLink[] StandaloneLinks;
        public AnimationParameterLinkConjunction[] LinkConjunctions;
    }
}
