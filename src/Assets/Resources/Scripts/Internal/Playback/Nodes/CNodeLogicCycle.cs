/*
 * Steps through the outlets Number1 to Number5 across plays, skipping missing ones, and stores the
 * current slot in the local story dictionary under the node Guid plus "_Index". With Loop set, it
 * wraps back to the first outlet. Without Loop, once the next outlet would wrap, it keeps
 * repeating the last one. Non-local playback chooses nothing here and falls back to the first
 * output.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using System;

    using Assets.Resources.Scripts.Internal.GameTypes;

    using UnityEngine;

    [CNodeLogicBinding(NodeType = CName.Cycle)]
    public class CNodeLogicCycle : CNodeLogic
    {
        private CNode _output;

        private static CName[] _outletNames = new []
        {
            CName.Number1,
            CName.Number2,
            CName.Number3,
            CName.Number4,
            CName.Number5
        };

        public override void Start(float elapsedTime)
        {
            if (!PlaybackContext.IsLocal)
            {
                return;
            }

            var indexKey = Node.Guid + "_Index";
            var index = 0;
            if (LocalStoryDictionary.instance.HasKey(indexKey))
            {
                index = LocalStoryDictionary.instance.GetInt(indexKey);
                // Searches from the slot after the stored one, wrapping past the end. For example,
                // with outlets 1 to 3 present and a stored slot of 2, the search returns 0. Loop
                // then takes slot 0, while without Loop slot 2 is kept because 0 is not greater
                // than 2.
                var nextAvailableStartingFromIndex = GetFirstAvailableFromIndex(index + 1);
                var doLoop = Node.GetParameter(CName.Loop).BoolValue;
                if (doLoop)
                {
                    index = nextAvailableStartingFromIndex;
                }
                else if (nextAvailableStartingFromIndex > index)
                {
                    index = nextAvailableStartingFromIndex;
                }
            }
            else
            {
                index = GetFirstAvailableFromIndex(index);
            }

            // The slot is -1 when no outlet exists; _output then stays null, but -1 is still
            // stored.
            if (index >= 0)
            {
                _output = Node.GetOutput(_outletNames[index]).Destination;
            }

            LocalStoryDictionary.instance.SetVariable(indexKey, index.ToString());
        }

        /// <summary>
        /// Scans at most five slots starting at index, wrapping to 0, and returns the first slot
        /// that has an output. If none has one, it logs an error and returns -1. Each step of the
        /// loop is registered with MiscUtils.RegisterWhileLoop.
        /// </summary>
        private int GetFirstAvailableFromIndex(int index)
        {
            var count = 0;

            var i = index;
            while (count < _outletNames.Length)
            {
                if (i >= _outletNames.Length)
                {
                    i = 0;
                }

                if (Node.GetOutput(_outletNames[i]) != null)
                {
                    break;
                }

                i++;
                count++;
                MiscUtils.RegisterWhileLoop(this);
            }
            
            if (count >= _outletNames.Length)
            {
                Debug.LogError("The cycle node " + Node.Guid + " had no valid outputs. Please check xml: " + Node.Structure.Name);
                return -1;
            }

            return i;
        }

        public override CNode GetNextNode()
        {
            if (_output == null)
            {
                return base.GetNextNode();    
            }

            return _output;
        }
    }
}
