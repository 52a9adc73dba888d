namespace Character.Animation.EventFilter
{
    /// <summary>
    /// How an animator value is compared with a link's threshold.
    /// </summary>
    public enum ComparisonType
    {
        EqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        NotEqualTo
    }
}
