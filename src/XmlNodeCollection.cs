using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// Picks the next XML node from a list under one of three modes: uniform random, random without
/// immediate repeat, or a shuffled queue. The constructor keeps the caller's list itself, and
/// shuffle mode reorders it in place. With no nodes GetNextNode returns null, and with one it
/// always returns that node without touching the index. In queue mode the first call, or the call
/// after the last node, reshuffles and restarts at 0. The node that closed the previous pass is
/// kept at the end, so it cannot play twice in a row.
/// </summary>
public class XmlNodeCollection
{
    public enum XmlNodePlaybackMode { Random, RandomExcludePrevious, QueueShuffleWhenDone }
    private XmlNodePlaybackMode _playbackMode;
    private List<XmlNode> _xmlNodes;
    private int _currentIndex = -1;
    
    public int Count { get { return _xmlNodes.Count; } }
    
    public XmlNodeCollection(List<XmlNode> xmlNodes, XmlNodePlaybackMode playbackMode = XmlNodePlaybackMode.QueueShuffleWhenDone)
    {
        _playbackMode = playbackMode;
        _xmlNodes = xmlNodes;
    }

    public XmlNode GetNextNode()
    {
        if (_xmlNodes.Count == 0)
            return null;
        
        if (_xmlNodes.Count == 1)
            return _xmlNodes[0];
        
        switch (_playbackMode)
        {
            case XmlNodePlaybackMode.Random:
                _currentIndex = UnityEngine.Random.Range(0, _xmlNodes.Count);
                break;
            case XmlNodePlaybackMode.RandomExcludePrevious:
                // Integer Range excludes its upper bound, so the roll is 0 to Count-2. A roll
                // equal to the previous index moves up by one: with 3 nodes and previous 1, a roll
                // of 1 becomes 2.
                int index = UnityEngine.Random.Range(0, _xmlNodes.Count - 1);
                if (_currentIndex == index)
                    index = (index + 1) % _xmlNodes.Count;
                _currentIndex = index;
                break;
            
            case XmlNodePlaybackMode.QueueShuffleWhenDone: // Queue and shuffle when done
                // The initial index of -1 is not advanced, so the first call falls into the
                // reshuffle below.
                if (_currentIndex >= 0)
                    _currentIndex++;
                
                if (_currentIndex >= _xmlNodes.Count || _currentIndex < 0)
                {
                    var lastNode = _xmlNodes.Last();
                    _xmlNodes.Remove(lastNode);
                    MiscUtils.Shuffle(_xmlNodes);
                    _xmlNodes.Add(lastNode);
                    _currentIndex = 0;
                }
                break;
        }
        return _xmlNodes[_currentIndex];
    }
}
