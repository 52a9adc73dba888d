/*
 * Pairs a VisualEventContext with a character GameObject; both are readonly and fixed once
 * constructed.
 */
using UnityEngine;

public  class VisualEvent
{ 
    public readonly GameObject character;
 
    public readonly VisualEventContext VisualEventContext;

    public VisualEvent(VisualEventContext VisualEventContext, GameObject character)
    {
        this.character = character;
        this.VisualEventContext = VisualEventContext;
    }
}
