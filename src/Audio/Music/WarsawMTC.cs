/*
 * Picks Warsaw music and processing on each physics step while the game runs and this controller
 * is current. The choice depends on the active auditor's zone, security clearance and whether
 * dialogue is showing.
 */
using UnityEngine;

namespace Audio.Music
{
	public class WarsawMTC : MusicTrackController
	{
		[SerializeField] private AudioZone[] _zonesWithOutsidePartyProcessing = new AudioZone[0];
		private bool AuditorisInOutsideRoom
		{
			get
			{
				// Matched by reference against the configured zones. An empty array always yields
				// false.
				var zone = AudioManager.ActiveAuditor.AudioZone;
				
				for (var i=0;i<_zonesWithOutsidePartyProcessing.Length; i++)
					if (_zonesWithOutsidePartyProcessing[i] == zone)
						return true;

				return false;
			}
		}

		[SerializeField]
		private int _publicAreaTrackID;

		[SerializeField]
		private int _outsidePublicAreaTrackID;

		[SerializeField]
		private int _outsidePartyZoneProcessingID;

		[SerializeField]
		private int _dialogueProcessingID;

		[SerializeField]
		private int _outsidePublicZoneDialogueProcessingID;

		private bool _wasIntro;

		protected void Start()
		{
			// True while the intro banter has not yet been played.
			_wasIntro = !LocalStoryDictionary.instance.GetBool("IntroBanter_Played");
		}

		protected void FixedUpdate()
		{
			if (!MissionFlowManager.gameHasStarted)
				return;
			
			if (!IsCurrent)
				return;

			if (AuditorisInOutsideRoom)
			{
				MusicController.ChangeMusicTrack(_publicAreaTrackID);

				// Only this branch checks the current processing first. The others call
				// ChangeProcessing on every step.
				if (MusicController.CurrentProcessingID != _outsidePartyZoneProcessingID)
					MusicController.ChangeProcessing(_outsidePartyZoneProcessingID, _wasIntro ? 0.05f : 0.5f);

				// Cleared after the first outside-room step, so the 0.05 value is used at most
				// once.
				_wasIntro = false;
			}
			else
			{
				// Cleared players hear the public area track. Others hear the outside track, each
				// with its own dialogue processing ID or -1 when no dialogue is showing.
				if (SecurityZoneManager.PlayerHasClearance())
				{
					MusicController.ChangeMusicTrack(_publicAreaTrackID);

					if (ConversationHandler.instance.CurrentHUDState == ConversationHUDManager.HUDState.Dialog)
						MusicController.ChangeProcessing(_dialogueProcessingID, 0.5f);
					else
						MusicController.ChangeProcessing(-1, 0.5f);
				}
				else
				{
					MusicController.ChangeMusicTrack(_outsidePublicAreaTrackID);


					if (ConversationHandler.instance.CurrentHUDState == ConversationHUDManager.HUDState.Dialog)
						MusicController.ChangeProcessing(_outsidePublicZoneDialogueProcessingID, 0.5f);
					else
						MusicController.ChangeProcessing(-1, 0.2f);
				}
			}
		}
	}
}
