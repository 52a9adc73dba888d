/*
 * Hands out NInterpolator instances, reusing retired ones before allocating new ones, and ticks
 * every active instance from its Update. After each tick, an instance whose ShouldRelease is true
 * moves from the active list to the inactive list and is disabled. Every instance handed out
 * passes through Init, so state and handlers from its previous use are cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using Audio;

namespace Audio.Interpolation
{
    public class NInterpolatorPool : AudioManagerMember< NInterpolatorPool >
    {
        /// <summary>
        /// Counts every instance ever allocated; it is never decremented.
        /// </summary>
        private int _totalInstances;
        private LinkedList< NInterpolator > _ActiveInstances = new LinkedList< NInterpolator >();
        private LinkedList< NInterpolator > _InactiveInstances = new LinkedList< NInterpolator >();

        protected override string HumanReadableName
        {
            get
            {
                return "Value Interpolator Pool";
            }
        }
		
        public static NInterpolator GetInterpolator( UnityEngine.Object owner = null )
        {
            NInterpolator interpolator = Instance._GetInterpolator( owner );
            
            return interpolator;
        }

        public static NInterpolator GetTimer( float time, NInterpolator.InterpolatorEventHandler completedHandler )
        {
            // Init's default range is 0 to 1, so Speed becomes 1 / time; for time 2 the speed is
            // 0.5 and completion fires after about 2 seconds, after which the ownerless timer
            // retires itself.
            return Instance._GetInterpolator( null ).SetInterpolationTime( time ).AddCompletedHandler( completedHandler );
        }

        private void Update()
        {
            // The same delta is passed for both arguments, so IsUsingGameTime makes no difference
            // with this caller.
            UpdateActiveInstances( Time.deltaTime, Time.deltaTime );
        }
        
        private NInterpolator _GetInterpolator( UnityEngine.Object owner )
        {
            NInterpolator interpolator = null;
            if ( _InactiveInstances.First != null )
            {
                interpolator = _InactiveInstances.First.Value;
                interpolator.Enable();
                _InactiveInstances.RemoveFirst();
            }
            if ( interpolator == null )
            {
                ++_totalInstances;
                interpolator = new NInterpolator();
            }
            // Init resets the reused or new instance, including its owner and all event handlers.
            interpolator.Init( owner );
            _ActiveInstances.AddLast( interpolator );
            return interpolator;
        }

        private void UpdateActiveInstances( float unityDeltaTime, float gameDeltaTime )
        {
            LinkedListNode< NInterpolator > current = _ActiveInstances.First;
            while( current != null )
            {
                // Next is captured first because the current node may be unlinked below.
                var next = current.Next;
                var interpolator = current.Value;
                if ( interpolator.IsUsingGameTime )
                {
                    interpolator.Tick( gameDeltaTime );
                }
                else
                {
                    interpolator.Tick( unityDeltaTime );
                }
                // Checked after the tick, so a completing interpolator fires its completed event
                // before it is retired.
                if ( interpolator.ShouldRelease )
                {
                    _ActiveInstances.Remove( current );
                    _InactiveInstances.AddLast( interpolator );
                    interpolator.Disable();
                }

                current = next;
            }
        }
    }
}
