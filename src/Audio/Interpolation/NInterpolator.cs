/*
 * Moves a float CurrentValue toward EndValue each time Tick is called with a time step, either by
 * linear steps or by multiplicative steps in log10 space. A value-changed event fires for each
 * change, and a completed event fires once per start/end pair. Init resets all state, and the
 * chained setters then configure the interpolator; SetInterpolationTime derives Speed from the
 * current start and end, so it belongs after them. With an owner, events go silent once the owner
 * is destroyed and ShouldRelease turns true then; without one, it turns true on done or abort.
 */
using System;
using UnityEngine;

namespace Audio.Interpolation
{
    public class NInterpolator
    {
        /// <summary>
        /// Compared with Unity's overloaded null check, so after the owner object is destroyed this
        /// reads as null even though the reference remains.
        /// </summary>
        private UnityEngine.Object _owner;
        public InterpolationType InterpolationType;
        /// <summary>
        /// Init sets this to float.MaxValue so the first Tick that produces a value always reports
        /// it.
        /// </summary>
        private float _lastReportedValue;
        /// <summary>
        /// Keeps the completed event to one firing per run; cleared by Init and SetStartAndEnd.
        /// </summary>
        private bool _hasReportedDone;

        #region Interpolation
        /// <summary>
        /// Logarithmic mode steps in log10 space, so 1 + amount works as a factor: from value 0.1
        /// toward 1 with amount 1, the result is 10^(-1+0.301), about 0.2. Values of zero or below
        /// give no usable log. Any type other than the two handled snaps to end.
        /// </summary>
        private static float Interpolate( float value, float end, float amount, InterpolationType type )
        {
            if ( type == InterpolationType.Logarithmic )
            {
                float log = Mathf.Log10(value);
                float amt = Mathf.Log10(1.0f + amount);
                float end1 = Mathf.Log10(end);

                if (log < end1)
                {
                    log += amt;
                    if (log > end1)
                    {
                        log = end1;
                    }
                }
                else
                {
                    log -= amt;
                    if (log < end1)
                    {
                        log = end1;
                    }
                }
                // Returning end itself when the clamp hit avoids Pow round-off, so the exact
                // equality in IsDone can become true.
                return log == end1 ? end : Mathf.Pow(10, log);
            }
            else if ( type == InterpolationType.Linear )
            {
                // Example: value 0.2, end 1, amount 0.5 gives 0.7; the next step gives 1.2,
                // clamped to exactly 1.
                float retVal = value;
                if ( retVal < end )
                {
                    retVal += amount;
                    if ( retVal > end )
                    {
                        retVal = end;
                    }
                }
                else
                {
                    retVal -= amount;
                    if ( retVal < end )
                    {
                        retVal = end;
                    }
                }
                return retVal;
            }
            return end;
        }
        #endregion

        #region Properties
        public string Name { get; private set; }
        public float CurrentValue { get; protected set; }
        public float Speed { get; protected set; }
        public float EndValue { get; protected set; }
        public bool IsDone
        {
            get
            {
                // Exact float equality; reachable because every branch of Interpolate clamps to or
                // returns end itself.
                return CurrentValue == EndValue;
            }
        }
        public bool IsAborted { get; private set; }
        public bool IsEnabled { get; private set; }
        public bool IsUsingGameTime { get; private set; }
        public bool ReleasesOnDoneOrAbort { get; private set; }
        public bool ShouldRelease
        {
            get {
                // Ownerless or released interpolators retire on completion or abort; owned ones
                // retire only when the owner object is destroyed.
                return ReleasesOnDoneOrAbort ? ( IsAborted || IsDone ) : _owner == null;
            }
        }
        #endregion

        // Event.
        public delegate void InterpolatorEventHandler( object sender );
        public event InterpolatorEventHandler InterpolatorDestroyedEvent;

        // Event.
        public event InterpolatorEventHandler InterpolatorCompletedEvent;

        // Event.
        public delegate void InterpolatorValueChangedEventHandler( float value );
        public event InterpolatorValueChangedEventHandler InterpolatorValueChangedEvent;

        public void Tick( float deltaTime )
        {
            // After completion each Tick only retries the completed report, which does nothing
            // once it has fired.
            if ( IsDone )
            {
                ReportDone();
                return;
            }

            // float.MaxValue marks an instant transition: the value jumps to EndValue on this
            // Tick.
            if ( Speed >= float.MaxValue )
            {
                CurrentValue = EndValue;
            }
            else
            {
                // In log mode deltaTime * Speed is used as a growth factor of 1 + amount per step,
                // not as units per second.
                CurrentValue = Interpolate( CurrentValue, EndValue, deltaTime * Speed, InterpolationType );
            }

            // Notify clients that we've changed.
            if ( _lastReportedValue != CurrentValue )
            {
                _lastReportedValue = CurrentValue;
                if ( InterpolatorValueChangedEvent != null )
                {
                    // With the owner destroyed the event stays silent; returning here also skips
                    // the completion check below for this tick.
                    if ( !ReleasesOnDoneOrAbort && !_owner )
                    {
                        return;
                    }
                    InterpolatorValueChangedEvent( CurrentValue );
                }
            }

            if ( IsDone )
            {
                ReportDone();
            }
        }

        public NInterpolator Init( UnityEngine.Object owner )
        {
            _owner = owner;
            // No owner means the interpolator retires itself once done or aborted.
            ReleasesOnDoneOrAbort = ( _owner == null );
            Name = _owner == null ? "Managed" : _owner.name;
            CurrentValue = 0.0f;
            _lastReportedValue = float.MaxValue;
            _hasReportedDone = false;
            // Together with EndValue 1 this default makes a fresh interpolator jump from 0 to 1 on
            // its first Tick unless a speed or time is set.
            Speed = float.MaxValue;
            EndValue = 1.0f;
            InterpolationType = InterpolationType.Linear;
            // Pooled instances are reused, so handlers from the previous user must be dropped
            // here.
            InterpolatorDestroyedEvent = null;
            InterpolatorCompletedEvent = null;
            InterpolatorValueChangedEvent = null;
            IsAborted = false;
            IsEnabled = true;
            IsUsingGameTime = false;
            return this;
        }

        /// <summary>
        /// Sends the current value even if it has not changed, for example to push a starting value
        /// to a new handler.
        /// </summary>
        public NInterpolator ReportValue()
        {
            // Notify clients that we've changed.
            if ( InterpolatorValueChangedEvent != null )
            {
                if ( !ReleasesOnDoneOrAbort && !_owner )
                {
                    return this;
                }
                InterpolatorValueChangedEvent( CurrentValue );
            }
            return this;
        }

        private void ReportDone()
        {
            // Notify clients that we're done.
            if ( !_hasReportedDone )
            {
                if ( InterpolatorCompletedEvent != null )
                {
                    // Returning without setting _hasReportedDone means later ticks try again,
                    // still silent while the owner stays destroyed.
                    if ( !ReleasesOnDoneOrAbort && !_owner )
                    {
                        return;
                    }
                    _hasReportedDone = true;
                    InterpolatorCompletedEvent( this );
                }
                else
                {
                    // With no handler the run is still marked done, so a handler added afterwards
                    // is not called for this run.
                    _hasReportedDone = true;
                }
            }
        }

        // Convenience.
        public NInterpolator SetStartAndEnd( float startAndEndValue )
        {
            return SetStartAndEnd( startAndEndValue, startAndEndValue );
        }

        public NInterpolator SetStartAndEnd( float startValue, float endValue )
        {
            EndValue = endValue;
            CurrentValue = startValue;
            // Clearing the flag lets the completed event fire again for the new target.
            _hasReportedDone = false;
            return this;
        }

        public NInterpolator SetEndValue( float endValue )
        {
            return SetStartAndEnd( CurrentValue, endValue );
        }

        public NInterpolator SetSpeed( float speed )
        {
            Speed = speed;
            // Zero or negative speeds are treated as instant.
            if ( Speed <= 0.0f )
            {
                Speed = float.MaxValue;
            }
            return this;
        }

        public NInterpolator SetInterpolationTime( float interpolationTime )
        {
            if ( interpolationTime <= 0.0f )
            {
                Speed = float.MaxValue;
                return this;
            }
            // Example: start 0, end 1, time 0.5 gives Speed 2, so Tick(0.1) moves the value by 0.2
            // in linear mode.
            Speed = Mathf.Abs( ( EndValue - CurrentValue ) / interpolationTime );
            // Start already equal to end gives zero speed; switching to float.MaxValue makes the
            // next Tick complete immediately.
            if ( Speed == 0.0f )
            {
                Speed = float.MaxValue;
            }
            return this;
        }

        public NInterpolator SetInterpolationTimeWithDefaultStartEnd( float interpolationTime )
        {
            SetStartAndEnd( 0.0f, 1.0f );
            if ( interpolationTime <= 0.0f )
            {
                Speed = float.MaxValue;
                return this;
            }
            // After the reset to 0..1 the distance is 1, so Speed is 1 / interpolationTime and
            // never zero here.
            Speed = Mathf.Abs( ( EndValue - CurrentValue ) / interpolationTime );
            return this;
        }

        public NInterpolator SetIsUsingGameTime( bool isUsingGameTime )
        {
            IsUsingGameTime = isUsingGameTime;
            return this;
        }

        public NInterpolator AddValueChangedHandler( InterpolatorValueChangedEventHandler handler )
        {
            InterpolatorValueChangedEvent += handler;
            return this;
        }

        public NInterpolator AddCompletedHandler( InterpolatorEventHandler completedHandler )
        {
            InterpolatorCompletedEvent += completedHandler;
            return this;
        }

        // Aborting an interpolator means that it will be completely wound down and any events pertaining to
        // its completion will not fire.
        public NInterpolator Abort()
        {
            Disable();
            IsAborted = true;
            return this;
        }

        // Disabling an interpolator means that it is not currently being updated, but can be re-enabled 
        // later to continue its interpolation - it hasn't failed and can still run as expected.
        public NInterpolator Disable()
        {
            IsEnabled = false;
            return this;
        }

        public NInterpolator Enable()
        {
            IsEnabled = true;
            // Clears the abort as well, so an aborted interpolator can be run again.
            IsAborted = false;
            return this;
        }

        // Releasing a complete interpolator means that it's a complete autonomous interpolator, that will do its thing
        // and the client does not have to care when it's done. 
        public NInterpolator Release()
        {
            Abort();	// Have to abort at this point so that it doesn't send us any callbacks.
            // With IsAborted already set, ShouldRelease is true from this point on.
            ReleasesOnDoneOrAbort = true;
            return this;
        }
    }
}
