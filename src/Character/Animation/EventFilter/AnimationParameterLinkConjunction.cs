using System;

namespace Character.Animation.EventFilter
{
    /// <summary>
    /// Conditions that activate an event layer once all of them hold.
    /// </summary>
    [Serializable]
    public class AnimationParameterLinkConjunction
    {
        public ConjunctionCondition[] Conditions;
        public string EventLayerName;
    }
}
