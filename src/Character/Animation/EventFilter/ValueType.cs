namespace Character.Animation.EventFilter
{
    /// <summary>
    /// The kind of animator value a parameter link reads. Declared in this namespace so that it
    /// wins over System.ValueType in files that import System.
    /// </summary>
    public enum ValueType
    {
        Float,
        Int,
        Bool,
        AnimationLayer
    }
}
