/*
 * Base for the per-node behaviours of conversation playback. Init attaches the node and the shared
 * playback context. Start runs the node's effect, Update advances it while IsDone is false, and
 * GetNextNode chooses where playback goes next.
 */
namespace Assets.Resources.Scripts.Internal.Playback
{
    using System.Linq;

    public abstract class CNodeLogic
    {
        public CNode Node { get; private set; }

        public CPlaybackContext PlaybackContext { get; private set; }

        public virtual bool IsDone
        {
            get
            {
                return true;
            }
        }

        public virtual bool SynchronizeOnStart
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Not assigned in this class; subclasses read it to reach the enclosing speech node's
        /// logic.
        /// </summary>
        public CNodeLogic Parent;

        public void Init(CNode node, CPlaybackContext playbackContext)
        {
            this.Node = node;
            this.PlaybackContext = playbackContext;
        }

        public abstract void Start(float elapsedTime);

        public virtual void RecieveMessage(string message)
        {
        }

        public virtual void Update(float deltaTime)
        {
        }

        /// <summary>
        /// Follows only the first output connection, and a node with no outputs ends the path by
        /// returning null.
        /// </summary>
        public virtual CNode GetNextNode()
        {
            if (!this.Node.Outputs.Any())
            {
                return null;
            }

            return this.Node.Outputs.First().Destination;
        }
    }
}
