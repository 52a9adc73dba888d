/*
 * Value struct grouping a category, an event with its string form, and an integer footprint value.
 */
using UnityEngine;

public struct FootprintValues
{
    public string category;
    public string eventFootprint;
    public FootprintEvent eventName;
    public int footprintValue;

    /// <summary>
    /// Note that eventName comes before eventFootprint in the parameter order.
    /// </summary>
    public FootprintValues(string category, FootprintEvent eventName, string eventFootprint, int footprintValue)
    {
        this.category = category;
        this.eventFootprint = eventFootprint;
        this.eventName = eventName;
        this.footprintValue = footprintValue;
    }
}
