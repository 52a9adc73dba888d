/*
 * Tracks how much of a timed window remains available as ElapsedTime advances, given a sorted,
 * merged list of unavailable intervals. Intervals come from AddUnavailableWindow or from a
 * BeginUnavailableWindow/EndUnavailableWindow pair, which builds one interval and then adds it.
 * Overlapping intervals are merged into one. Changing ElapsedTime or the interval list
 * recalculates AvailableTimeRemaining, and the event fires only when IsAvailable flips.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Note: If you are using & need unavailable windows, look no further
/// </summary>
public class TimingWindow {

    public delegate void TimingWindowAvailabiltyChangedHandler(object sender);

    /// <summary>
    /// Raised only when IsAvailable changes between true and false.
    /// </summary>
    public event TimingWindowAvailabiltyChangedHandler TimingWindowAvailabiltyChangedEvent;

    private float _elapsedTime;

    private UnavailableWindow[] _unavailableWindows;
    /// <summary>
    /// Interval opened by BeginUnavailableWindow that is still waiting for its end time; null when
    /// none is open.
    /// </summary>
    private UnavailableWindow _dynamicWindow;

    /// <summary>
    /// The Duration setter moves the end and keeps the start, so start 2 with Duration 3 gives end
    /// 5.
    /// </summary>
    private class UnavailableWindow
    {
        public float StartTimestamp;
        public float EndTimestamp;

        public float Duration
        {
            get
            {
                return EndTimestamp - StartTimestamp;
            }
            set
            {
                EndTimestamp = StartTimestamp + value;
            }
        }
    }

    #region Public API

    public int ID { get; private set; }
    public float AvailableTimeRemaining { get; private set; }
    /// <summary>
    /// Zero or negative remaining time counts as unavailable.
    /// </summary>
    public bool IsAvailable { get { return AvailableTimeRemaining > 0; } }
    public float TotalDuration { get; set; }
    public float ElapsedTime
    {
        set
        {
            // Setting the same value skips recalculation.
            if (_elapsedTime == value)
                return;

            _elapsedTime = value;
            ResolveAvailability();
        }
        get
        {
            return _elapsedTime;
        }
    }

    public TimingWindow()
    {
        
    }

    public TimingWindow(int id)
    {
        ID = id;
    }

    /// <summary>
    /// Wipe this bad boy out and reinit his knowledge of the universe.
    /// </summary>
    public TimingWindow Reset()
    {
        // An open dynamic window is kept.
        _unavailableWindows = null;
        ElapsedTime = 0;
        TotalDuration = 0;

        return this;
    }

    public TimingWindow BeginUnavailableWindow( float startTime )
    {
        // Repeated calls before the end keep the earliest start, so begins at 4 and then 2 leave a
        // start of 2.
        if ( _dynamicWindow == null )
        {
            _dynamicWindow = new UnavailableWindow() { StartTimestamp = startTime };
        }
        else
        {
            if (_dynamicWindow.StartTimestamp > startTime)
                _dynamicWindow.StartTimestamp = startTime;
        }

        return this;
    }

    public TimingWindow EndUnavailableWindow( float endTime )
    {
        // Does nothing when no window is open.
        if ( _dynamicWindow != null )
        {
            _dynamicWindow.EndTimestamp = endTime;

            // Expand (if necessary)
            AddUnavailableWindow( _dynamicWindow.StartTimestamp, _dynamicWindow.Duration );

            _dynamicWindow = null;
        }

        return this;
    }

    /// <summary>
    /// Stack some bad boys dawg.
    /// </summary>
    public TimingWindow AddUnavailableWindow( float startTime, float duration )
    {
        // StartTimestamp must be assigned before Duration, because the Duration setter adds to the
        // start.
        var newUw = new UnavailableWindow() { StartTimestamp = startTime, Duration = duration };

        // If we don't have any unavailable windows, let's just be done with it, k?
        if (_unavailableWindows == null)
        {
            // The first interval is stored without recalculating availability.
            _unavailableWindows = new UnavailableWindow[] { newUw };
            return this;
        }

        // Sweep through existing windows and condense them into 1
        var overlappingWindows = GetUnavailableWindows(startTime, duration);
        foreach (var uw in overlappingWindows)
        {
            if (uw.StartTimestamp < newUw.StartTimestamp)
                newUw.StartTimestamp = uw.StartTimestamp;

            if (uw.EndTimestamp > newUw.EndTimestamp )
                newUw.EndTimestamp = uw.EndTimestamp;
        }

        // Call concat/except to join into a new array, then refresh our array with the values
        _unavailableWindows = _unavailableWindows.Except(overlappingWindows).Concat(
            new UnavailableWindow[] { newUw }).OrderBy(uw => uw.StartTimestamp).ToArray();

        ResolveAvailability();

        return this;
    }

    #endregion

    /// <summary>
    /// Lists each interval as a start-to-end pair; the result is empty when none exist.
    /// </summary>
    public string Print()
    {
        string message = string.Empty;

        if (_unavailableWindows != null)
        {
            foreach (var uw in _unavailableWindows)
            {
                message += "UW: " + uw.StartTimestamp + " to " + uw.EndTimestamp + ", ";
            }
        }

        return message;
    }

    #region Private API

    /// <summary>
    /// An interval matches when startTime falls inside it, or, for a positive duration, when it
    /// starts inside the new span. Touching intervals such as 0–2 and 2–4 therefore merge.
    /// </summary>
    private UnavailableWindow[] GetUnavailableWindows( float startTime, float duration = 0 )
    {
        var matches = new List<UnavailableWindow>();
        foreach (var uw in _unavailableWindows)
        {
            if ( IsBetween( startTime, uw.StartTimestamp, uw.Duration ) )
            {
                matches.Add(uw);
            }
            else if ( duration > 0 && IsBetween( uw.StartTimestamp, startTime, duration ) )
            {
                matches.Add(uw);
            }
        }

        return matches.ToArray();
    }

    /// <summary>
    /// Relies on start order. It returns the current or next interval not yet ended at timestamp.
    /// </summary>
    private UnavailableWindow GetNextOrCurrentUnavailableWindow( float timestamp )
    {
        if (_unavailableWindows == null)
            return null;

        foreach (var uw in _unavailableWindows)
        {
            if (uw.EndTimestamp >= timestamp)
            {
                return uw;
            }
        }

        return null;
    }

    private void ResolveAvailability()
    {
        var prevValue = IsAvailable;

        // For example, with TotalDuration 10, elapsed 3 and an interval from 5 to 6, the result is
        // min(2, 7) = 2. Inside an interval the result is 0.
        var uw = GetNextOrCurrentUnavailableWindow( _elapsedTime );

        if ( uw == null )
        {
            AvailableTimeRemaining = TotalDuration - _elapsedTime;
        }
        else if ( uw.StartTimestamp > _elapsedTime )
        {
            AvailableTimeRemaining = Mathf.Min(uw.StartTimestamp - _elapsedTime, TotalDuration - _elapsedTime);
        }
        else
        {
            AvailableTimeRemaining = 0;
        }

        if (prevValue != IsAvailable && TimingWindowAvailabiltyChangedEvent != null)
            TimingWindowAvailabiltyChangedEvent(this);
    }
    
    /// <summary>
    /// Inclusive at both ends.
    /// </summary>
    private static bool IsBetween(float value, float min, float length)
    {
        return value >= min && value <= min + length;
    }

    #endregion
}
