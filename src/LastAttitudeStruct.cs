/// <summary>
/// Holds a transition flag and three integers (new attitude index, reversed indicator, transition
/// type), all public and all assigned together by the constructor.
/// </summary>
public struct LastAttitudeStruct
{
    public  bool Istransition;
    public int NewAttitudeIndex;
    public int IsTransitionReversed;
    public int TransitionType;

    public LastAttitudeStruct( bool istransition, int newAttitudeIndex, int isTransitionReversed, int transitionType)
    {
        Istransition = istransition;
        NewAttitudeIndex = newAttitudeIndex;
        IsTransitionReversed = isTransitionReversed;
        TransitionType = transitionType;
    }
}
