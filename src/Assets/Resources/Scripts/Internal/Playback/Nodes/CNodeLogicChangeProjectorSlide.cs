/*
 * After Delay, switches the briefing projector to the slide named by SlideID and plays the level
 * sound registered as "ChangeProjectorSlide" if one is found.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    [CNodeLogicBinding(NodeType = CName.ChangeProjectorSlide)]
    public class CNodeLogicChangeProjectorSlide : CNodeLogicTimerGeneric
    {
        public override float Delay
        {
            get
            {
                return Node.GetSecondsFromParameter(CName.Delay);
            }
        }


        protected override void Fire()
        {
            var id = Node.GetParameter(CName.SlideID).StringValue;
            BriefingProjectorController.instance.ChangeCookie(id);

            var soundIndex = Audio.Level.LevelAudioSource.GetLevelSoundIndex("ChangeProjectorSlide");
            // A negative index means the sound was not found, so the slide still changes but
            // without sound.
            if (soundIndex >= 0)
            {
                Audio.Level.LevelAudioSource.PlayLevelSoundAtIndex(soundIndex);
            }
        }
    }
}
