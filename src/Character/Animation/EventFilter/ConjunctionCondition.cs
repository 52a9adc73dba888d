using System;

namespace Character.Animation.EventFilter
{
    /// <summary>
    /// One condition on an animator parameter (or layer weight): it holds while the value compares
    /// with Value as ActivatesWhen says.
    /// </summary>
    [Serializable]
    public class ConjunctionCondition
    {
        public ComparisonType ActivatesWhen;
        public ValueType AnimationParameterType;
        public string Value;
        public string AnimationParameterName;
    }
}
