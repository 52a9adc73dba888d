/*
 * Base for nodes that act after a delay. Start seeds the elapsed time and Update adds each frame's
 * delta; as soon as the total reaches Delay, the node becomes done and Fire runs. For example,
 * with Delay 2, a Start at 0.5 and two updates of 1.0, Fire runs on the second update at 2.5. A
 * Start that is already at or past Delay fires inside Start.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    public abstract class CNodeLogicTimerGeneric : CNodeLogic
    {
        protected float ElapsedTime;

        /// <summary>
        /// Read on every check, from the node's parameter in the shown subclasses.
        /// </summary>
        public abstract float Delay { get; }

        private bool _isReady;

        public override bool IsDone
        {
            get { return _isReady; }
        }

        public override void Start(float elapsedTime)
        {
            ElapsedTime = elapsedTime;
            if (ElapsedTime >= Delay)
            {
                _isReady = true;
                Fire();
            }
        }

        public override void Update(float deltaTime)
        {
            ElapsedTime += deltaTime;
            if (ElapsedTime >= Delay)
            {
                _isReady = true;
                Fire();
            }
        }

        protected abstract void Fire();
    }
}
