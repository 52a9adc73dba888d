using System;

namespace Character.Animation.EventFilter
{
    /// <summary>
    /// A condition that on its own activates an event layer.
    /// </summary>
    [Serializable]
    public class AnimationParameterLink : ConjunctionCondition
    {
        public string EventLayerName;
    }
}
