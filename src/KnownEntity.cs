/*
 * Gives each entity an id from a shared counter; a clone keeps its original's id.
 */
using UnityEngine;

public class KnownEntity
{
    public bool armed;

    private static int idCounter;
    public int id { get; private set; }

    public KnownEntity()
    {
        // Ids start at 0 and rise by one for each public construction.
        id = idCounter;
        idCounter++;
    }

    private KnownEntity(int id)
    {
        this.id = id;
    }

    public KnownEntity Clone()
    {
        return new KnownEntity(id) { armed = this.armed};
    }
}
