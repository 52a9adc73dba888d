/*
 * Finds zones of type T near a point with a physics sphere overlap. A collider counts if it
 * carries T itself, or a ZoneActivator<T>, which maps it to that activator's Zone.
 * GetZonesInRadius returns each distinct zone sorted by the nearest squared bounds distance.
 * GetFirstZoneInRadius returns whichever match the overlap lists first, without sorting.
 */
using System.Linq;
using UnityEngine;

namespace ZoneSystem
{
    public static class ZoneHelper
    {
        public static T[] GetZonesInRadius<T>(Vector3 position, float radius = 10) where T : MonoBehaviour
        {
            var hits = Physics.OverlapSphere(position, radius);
            
            if (hits.Length == 0)
                return new T[0];

            // Maps each zone to the smallest squared distance over all colliders that resolve to
            // it, so duplicate hits collapse into one entry.
            var result = new System.Collections.Generic.Dictionary<T, float>();
            
            foreach (var c in hits)
            {
                var zone = c.GetComponent<T>();
                if (zone != null)
                {
                    // SqrDistance is zero when the position lies inside the bounds, and squared
                    // values keep the ordering without a square root.
                    var distance = zone.collider.bounds.SqrDistance(position);
                    if (result.ContainsKey(zone))
                    {
                        distance = Mathf.Min(distance, result[zone]);
                    }

                    result[zone] = distance;
                }
                else
                {
                    // Check if object has a ZoneActivator component and is in radius.
                    
                    var activator = c.GetComponent<ZoneActivator<T>>();
                    if (activator != null)
                    {
                        var distance = activator.collider.bounds.SqrDistance(position);
                        if (result.ContainsKey(activator.Zone))
                        {
                            distance = Mathf.Min(distance, result[activator.Zone]);
                        }

                        result[activator.Zone] = distance;
                    }
                    else
                    {
                        continue;
                    }

                    
                }
            }

            // For example, zone A at 4 and zone B at 1 gives [B, A].
            return result.Keys.OrderBy(az => result[az]).ToArray();
        }

        public static T GetFirstZoneInRadius<T>(Vector3 position, float radius = 10) where T : MonoBehaviour
        {
            var hits = Physics.OverlapSphere(position, radius);

            foreach (var c in hits)
            {
                var zone = c.GetComponent<T>();
                if (zone != null)
                    return zone;

                var activator = c.GetComponent<ZoneActivator<T>>();
                if (activator != null)
                    return activator.Zone;
            }

            // Null when no collider yields T or an activator for T.
            return null;


        }
    }
}
