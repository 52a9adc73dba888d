/*
 * A list of network view icons with a nearest-icon lookup and a way to drop icons that are for
 * movement.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NVIconList : List<NetworkViewIconInfo>
{
    public NVIconList()
    {
    }

    /// <summary>
    /// Scans the list once using strict less-than. Returns null for an empty list, and keeps the
    /// first icon when distances tie.
    /// </summary>
    public NetworkViewIconInfo MinDistance()
    {
        float minDist = Mathf.Infinity;
        NetworkViewIconInfo minIcon = null;

        foreach (NetworkViewIconInfo nvInfo in this)
        {
            if (nvInfo.distance < minDist)
            {
                minDist = nvInfo.distance;
                minIcon = nvInfo;
            }
        }

        return minIcon;
    }

    public void ExtractIllegalNodes()
    {
        // Matches are copied out first, because removing items from the list while enumerating it
        // would throw.
        List<NetworkViewIconInfo> containsList =(from k in this where k.isForMovement() select k).ToList();

        foreach (NetworkViewIconInfo icon in containsList)
        {
            Remove(icon);
        }

    }
}
