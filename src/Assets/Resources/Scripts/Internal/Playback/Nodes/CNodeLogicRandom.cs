/*
 * Picks one output per play for Random nodes and AI barks. There are three modes: plain random,
 * random excluding the previous pick, and a shuffled queue that hands out each output once before
 * reshuffling. Nodes in the AIBarks category always use the queue. The previous pick, the queue
 * position and the queue order are kept in CLocalData under keys built from the node Guid, so
 * choices carry across plays. Only local playback chooses; otherwise, or with no outputs,
 * GetNextNode returns null.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Assets.Resources.Scripts.Internal.GameTypes;

    using UnityEngine;

    using Object = UnityEngine.Object;

    [CNodeLogicBinding(NodeType = CName.Random)]
    [CNodeLogicBinding(NodeCategory = CName.AIBarks)]
    public class CNodeLogicRandom : CNodeLogic
    {
        private CNode _output;

        public override void Start(float elapsedTime)
        {
            if (!PlaybackContext.IsLocal)
            {
                return;
            }

            var outputLength = Node.Outputs.Length;
            if (outputLength == 0)
            {
                return;
            }

            RandomMode mode;
            if (Node.CategoryName == CName.AIBarks)
            {
                mode = RandomMode.Queue;
            }
            else
            {
                mode = Node.GetParameter(CName.Mode).AsEnumValue<RandomMode>();
            }

            if (mode == RandomMode.Random)
            {
                _output = Node.Outputs[UnityEngine.Random.Range(0, outputLength)].Destination;
            }
            else if (mode == RandomMode.ExcludePrevious)
            {
                var previousKey = Node.Guid + "_PreviousIndex";
                // -1 marks that there was no earlier pick, which leaves the first roll
                // unrestricted.
                var previousIndex = -1;
                if (CLocalData.Instance.HasInteger(previousKey))
                {
                    previousIndex = CLocalData.Instance.GetInteger(previousKey);
                }

                int index;

                if (previousIndex < 0)
                {
                    index = UnityEngine.Random.Range(0, outputLength);
                }
                else
                {
                    // Never repeats the last pick when there are two or more outputs. Example: 4
                    // outputs, previous 2: a roll of 0 or 1 stays, 2 becomes 3.
                    index = UnityEngine.Random.Range(0, outputLength - 1);
                    if (index >= previousIndex)
                    {
                        index = (index + 1) % outputLength;
                    }
                }

                CLocalData.Instance.SetInteger(previousKey, index);

                _output = Node.Outputs[index].Destination;
            }
            else if (mode == RandomMode.Queue)
            {
                var indexKey = Node.Guid + "_Index";
                var listKey = Node.Guid + "_Queue";
                // Starting at -1 makes the first play land on position 0 after the increment
                // below.
                var index = -1;

                if (CLocalData.Instance.HasInteger(indexKey))
                {
                    index = CLocalData.Instance.GetInteger(indexKey);
                }

                int[] queue;
                if (CLocalData.Instance.HasObject<int[]>(listKey))
                {
                    queue = CLocalData.Instance.GetObject<int[]>(listKey);
                }
                else
                {
                    // Without a stored queue a fresh shuffle is made; on a first run index is -1,
                    // so no output is excluded.
                    queue = RandomIndices(outputLength, index);
                }

                // For example, with 3 outputs, queue positions 0, 1 and 2 are used on successive
                // plays. The fourth play reshuffles and keeps the last output handed out off the
                // front, so with two or more outputs the same output does not play twice in a row
                // across the boundary.
                index += 1;
                if (index >= outputLength)
                {
                    queue = RandomIndices(outputLength, queue[queue.Length - 1]);
                    index = 0;
                }

                _output = Node.Outputs[queue[index]].Destination;

                CLocalData.Instance.SetInteger(indexKey, index);
                // The queue is written back on every play, including after a reshuffle.
                CLocalData.Instance.SetObject(listKey, queue);
            }
        }

        /// <summary>
        /// Returns null when Start returned early.
        /// </summary>
        public override CNode GetNextNode()
        {
            return _output;
        }

        /// <summary>
        /// Draws indices without replacement to build a random ordering of 0 to length-1. When
        /// there are at least two entries and the first one equals firstShouldNotBeThis, it is
        /// swapped with a random later position.
        /// </summary>
        private int[] RandomIndices(int length, int firstShouldNotBeThis)
        {
            var output = new int[length];
            var indices = new List<int>(length);
            for (var i = 0; i < length; ++i)
            {
                indices.Add(i);
            }

            for (var i = 0; i < output.Length; ++i)
            {
                var random = UnityEngine.Random.Range(0, indices.Count);
                output[i] = indices[random];
                indices.Remove(indices[random]);
            }

            if (firstShouldNotBeThis >= 0)
            {
                if (output.Length > 1)
                {
                    if (output[0] == firstShouldNotBeThis)
                    {
                        var swapIndex = UnityEngine.Random.Range(1, length);
                        var swapValue = output[0];
                        output[0] = output[swapIndex];
                        output[swapIndex] = swapValue;
                    }
                }
            }

            return output;
        }

        public enum RandomMode
        {
            Random,
            ExcludePrevious,
            Queue
        }
    }
}
