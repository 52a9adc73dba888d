/*
 * Shows the end-of-mission footprint breakdown, one row per category with a count and a footprint
 * value, then a grand total. On the server, Init builds the data from FootprintManager, marks the
 * screen ready and sends the data to the other players as a byte array over a Photon RPC. On other
 * machines, LoadStatsMC rebuilds the same data from those bytes. Start then plays LoadStatsHUD,
 * which counts each row up in turn with CountUpRow while a progress sound plays. Skip stops that
 * animation and writes every final value at once.
 */
using UnityEngine;

using System;
using System.Collections;
using System.IO;

public class MissionEvaluationFootprints : MissionEvaluationScreen
{
	/// <summary>
	/// Name of the row coroutine. It is started by name so that Skip can stop it by the same
	/// string, and starting by name takes a single argument, which is why the row parameters are
	/// packed into an object array.
	/// </summary>
	private const string rowUpdateFunc = "CountUpRow";

	#region JuiceStats

	/// <summary>
	/// Footprint-value labels, one per category. Each is paired with a count label from the second
	/// group below, and both labels of a pair are always written together.
	/// </summary>
	public UILabel totalWitnesses;

	public UILabel totalDeadBodies;

	public UILabel totalAssaultAndBattery;

	public UILabel totalSurveilanceFootage;

	public UILabel totalAlarmsTriggered;

	public UILabel totalForensicEvidence;

	public UILabel totalPropertyDamage;

	public UILabel totalDigitalEvidence;

	
	/// <summary>
	/// Count labels, each paired with a footprint label from the first group. CountUpRow sets the
	/// count at once and animates only the footprint.
	/// </summary>
	public UILabel multipSurvWitnesses;

	public UILabel multipDeadBodies;

	public UILabel multiAssaultAndBattery;

	public UILabel multiSurveilanceFootage;

	public UILabel multiAlarmsTriggered;

	public UILabel multiForensicEvidence;

	public UILabel multiPropertyDamage;

	public UILabel multiDigitalEvidence;
	
	
	/// <summary>
	/// Grand-total label. It is filled last, after all eight rows.
	/// </summary>
	public UILabel totalFootprint;

	#endregion

	/// <summary>
	/// Sound definition that Awake turns into the progress player used while rows count up.
	/// </summary>
	[SerializeField] private ProgressBarAudioDef _countProgressSound;
	private Audio.Player.ProgressPlayer _progressPlayer;
	
	/// <summary>
	/// Row data that LoadStatsHUD and Skip read. Init or LoadStatsMC must set it before Start runs,
	/// because LoadStatsHUD reads it before its first yield.
	/// </summary>
	private EvaluationFootprintData ftData;
	
	/// <summary>
	/// Pause in seconds between rows. With timeCountingUp, eight rows take about 8 × (0.5 + 0.15) =
	/// 5.2 seconds before the total counts up.
	/// </summary>
	private float timeSwitching = 0.15f;
	private float timeCountingUp = 0.5f;	

    public override bool HasInitialized{ get; set; }

    protected void Awake()
    {
	    // The player is bound to this GameObject. Each row calls Begin and End on it, and Skip
	    // calls Abort.
	    _progressPlayer = Audio.Player.PlayerBase<Audio.Player.ProgressPlayer, ProgressBarAudioDef>.GetPlayer(gameObject, _countProgressSound);
    }
	
	protected override void Start()
	{
		base.Start();
		// Started by name so that Skip can stop it with StopCoroutine("LoadStatsHUD").
		StartCoroutine("LoadStatsHUD");
	} 
	
	/// <summary>
	/// Acts only on the server. Clients get the same data through LoadStatsMC instead.
	/// </summary>
	public void Init(){

        if(GameInfo.isServer){

			ftData = new EvaluationFootprintData(
				FootprintManager.instance.WitnessesFootprint,
				FootprintManager.instance.SurvivingWitnessCount,

				FootprintManager.instance.DeadBodiesFootprint,
				FootprintManager.instance.NonaccidentalKillCount,

				FootprintManager.instance.PropertyDmgFootprint,
				FootprintManager.instance.PropertyDmgMult,

				FootprintManager.instance.ForensicEvidenceFootprint,
				FootprintManager.instance.ForensicEvidenceMult,

				FootprintManager.instance.AssaultAndBatteryFootprint,
				FootprintManager.instance.AssaultAndBatteryMult,

				FootprintManager.instance.SurveilanceFootageFootprint,
				FootprintManager.instance.SurveilanceFootageMult,

				FootprintManager.instance.AlarmsTriggeredFootprint,
				FootprintManager.instance.AlarmsTriggered,

				FootprintManager.instance.DigitalEvidenceFootprint,
				FootprintManager.instance.DigitalEvidenceMult,
		
				FootprintManager.instance.TotalFootprintValue);


			// Serialises the data to bytes for the RPC payload. PhotonTargets.Others leaves out
			// the server, which already holds ftData.
			MissionObjectiveManager.instance.photonView.RPC("InitializeFootprintMC", PhotonTargets.Others, new object[] {FootprintDataToBytes(ftData) });

			HasInitialized = true;
        }
	}
	
	/// <summary>
	/// Receiving side of the server's byte payload. Marks the screen as initialized in the same way
	/// the server's Init does.
	/// </summary>
	public void LoadStatsMC(byte[] footprintData){

		ftData = null;

        ftData = FootprintDataFromBytes(footprintData);

		HasInitialized = true;
	}

	/// <summary>
	/// Writes the 17 ints as 4 bytes each, 68 bytes in all. They go in constructor order: a
	/// footprint then a count for each of the eight categories, then the total.
	/// FootprintDataFromBytes must read them in exactly this order.
	/// </summary>
	private static byte[] FootprintDataToBytes(EvaluationFootprintData data){
		using(MemoryStream stream = new MemoryStream())
		using(BinaryWriter writer = new BinaryWriter(stream)){
			writer.Write(data.WitnessFootprint);
			writer.Write(data.WitnessCount);
			writer.Write(data.DeadbodiesFootprint);
			writer.Write(data.DeadbodiesCount);
			writer.Write(data.PropertyDmgFootprint);
			writer.Write(data.PropertyDmgCount);
			writer.Write(data.ForensicEvidenceFootprint);
			writer.Write(data.ForensicEvidenceCount);
			writer.Write(data.AssaultAndBatteryFootprint);
			writer.Write(data.AssaultAndBatteryCount);
			writer.Write(data.SurveilanceFootprint);
			writer.Write(data.SurveilanceCount);
			writer.Write(data.AlarmsFootprint);
			writer.Write(data.AlarmsCount);
			writer.Write(data.DigitalEvidenceFootprint);
			writer.Write(data.DigitalEvidenceCount);
			writer.Write(data.TotalFootprint);
			writer.Flush();
			return stream.ToArray();
		}
	}

	/// <summary>
	/// Reads the 17 ints back in the order FootprintDataToBytes wrote them. C# evaluates the
	/// constructor arguments left to right, so each ReadInt32 fills the matching parameter.
	/// </summary>
	private static EvaluationFootprintData FootprintDataFromBytes(byte[] bytes){
		using(BinaryReader reader = new BinaryReader(new MemoryStream(bytes))){
			return new EvaluationFootprintData(
				reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32());
		}
	}
	
	/// <summary>
	/// Stops the animation and jumps every label to its final value.
	/// </summary>
	protected override void Skip(){
		
		base.Skip();

		StopCoroutine("LoadStatsHUD");

		// Stops the row that may be mid-count. Its End would then never run, so the sound is
		// aborted here instead.
		StopCoroutine(rowUpdateFunc);
		_progressPlayer.Abort();
		
		int witnessFootprint = ftData.WitnessFootprint;
		totalWitnesses.text =  witnessFootprint.ToString();
		multipSurvWitnesses.text = ftData.WitnessCount.ToString();
		
		int deadbodiesFootprint = ftData.DeadbodiesFootprint;
		totalDeadBodies.text =  deadbodiesFootprint.ToString();
		multipDeadBodies.text = ftData.DeadbodiesCount.ToString();
		
		int propertyDmgFootprint =ftData.PropertyDmgFootprint;
		totalPropertyDamage.text = propertyDmgFootprint.ToString();
		multiPropertyDamage.text = ftData.PropertyDmgCount.ToString();
		
		int forensicEvidenceFootprint = ftData.ForensicEvidenceFootprint;
		totalForensicEvidence.text = forensicEvidenceFootprint.ToString();
		multiForensicEvidence.text = ftData.ForensicEvidenceCount.ToString();
		
		int assaultAndBatteryFootprint = ftData.AssaultAndBatteryFootprint;
		totalAssaultAndBattery.text = assaultAndBatteryFootprint.ToString();
		multiAssaultAndBattery.text = ftData.AssaultAndBatteryCount.ToString();
		
		int surveilanceFootprint = ftData.SurveilanceFootprint;
		totalSurveilanceFootage.text = surveilanceFootprint.ToString();
		multiSurveilanceFootage.text = ftData.SurveilanceCount.ToString();
		
		int alarmsFootprint = ftData.AlarmsFootprint;
		totalAlarmsTriggered.text = alarmsFootprint.ToString();
		multiAlarmsTriggered.text = ftData.AlarmsCount.ToString();
		
		int digitalEvidenceFootprint = ftData.DigitalEvidenceFootprint;
		totalDigitalEvidence.text = digitalEvidenceFootprint.ToString();
		multiDigitalEvidence.text = ftData.DigitalEvidenceCount.ToString();

		// The shown total is the sum of the eight row footprints. The animated path in
		// LoadStatsHUD counts up to ftData.TotalFootprint instead.
		int total = witnessFootprint +
			deadbodiesFootprint +
			propertyDmgFootprint +
			forensicEvidenceFootprint +
			assaultAndBatteryFootprint +
			surveilanceFootprint +
			alarmsFootprint +
			digitalEvidenceFootprint;		
		
		totalFootprint.text = total.ToString();
	
	}
	
	/// <summary>
	/// Animates one row. It expects [footprint label, count label, count, footprint]; a wrong order
	/// or type fails the casts.
	/// </summary>
	private IEnumerator CountUpRow(object[] para){
		
		UILabel footprintLabel = (UILabel) para[0];
		UILabel multLabel = (UILabel) para[1];						
		int totalCount = (int) para[2];
		int totalFootprint = (int) para[3];
		
		multLabel.text = totalCount.ToString();
		
		_progressPlayer.Begin();
		
		// A footprint of zero or less is written straight away, with no count-up.
		if(totalFootprint > 0){
			
			float timer = 0;
			while (timer <= timeCountingUp) {
				
				yield return null;
				
				// The fraction timer / timeCountingUp drives the lerp, and CeilToInt rounds up.
				// For a footprint of 40 at timer 0.25, the fraction is 0.5 and the label shows 20.
				int intermediateVal = Mathf.CeilToInt( Mathf.Lerp(0, totalFootprint, 1.0f / timeCountingUp * timer) );
				// Keeps the displayed value from passing the final footprint.
				if(intermediateVal > totalFootprint){ intermediateVal = totalFootprint; }				
				footprintLabel.text = intermediateVal.ToString();
				
				timer += Time.deltaTime;
				
				MiscUtils.RegisterWhileLoop(this);
				
			}
			
			// The loop exits once timer passes timeCountingUp, possibly before the last frame
			// reached the full value, so the exact final number is written here.
			footprintLabel.text = totalFootprint.ToString();
			
		}else{
			
			footprintLabel.text = totalFootprint.ToString();
			
		}
		
		_progressPlayer.End();
			

	}
	
	
	
	/// <summary>
	/// Plays the rows one after another, since each yield waits for CountUpRow to finish. After the
	/// rows, the grand total counts up the same way.
	/// </summary>
	private IEnumerator LoadStatsHUD()
    {
		
		int witnessFootprint = ftData.WitnessFootprint;
		yield return StartCoroutine(rowUpdateFunc, new object[] {totalWitnesses, multipSurvWitnesses, ftData.WitnessCount, witnessFootprint});
		yield return new WaitForSeconds(timeSwitching);
		
		int deadbodiesFootprint = ftData.DeadbodiesFootprint;
		yield return StartCoroutine(rowUpdateFunc, new object[] {totalDeadBodies, multipDeadBodies, ftData.DeadbodiesCount, deadbodiesFootprint});
		yield return new WaitForSeconds(timeSwitching);
		
		int propertyDmgFootprint = ftData.PropertyDmgFootprint;
		yield return StartCoroutine(rowUpdateFunc, new object[] {totalPropertyDamage, multiPropertyDamage, ftData.PropertyDmgCount, propertyDmgFootprint});
		yield return new WaitForSeconds(timeSwitching);
		
		int forensicEvidenceFootprint = ftData.ForensicEvidenceFootprint;
		yield return StartCoroutine(rowUpdateFunc, new object[] {totalForensicEvidence, multiForensicEvidence, ftData.ForensicEvidenceCount, forensicEvidenceFootprint});
		yield return new WaitForSeconds(timeSwitching);
		
		int assaultAndBatteryFootprint = ftData.AssaultAndBatteryFootprint;
		yield return StartCoroutine(rowUpdateFunc, new object[] {totalAssaultAndBattery, multiAssaultAndBattery, ftData.AssaultAndBatteryCount, assaultAndBatteryFootprint});
		yield return new WaitForSeconds(timeSwitching);
		
		int surveilanceFootprint = ftData.SurveilanceFootprint;
		yield return StartCoroutine(rowUpdateFunc, new object[] {totalSurveilanceFootage, multiSurveilanceFootage, ftData.SurveilanceCount, surveilanceFootprint});
		yield return new WaitForSeconds(timeSwitching);
		
		int alarmsFootprint = ftData.AlarmsFootprint;
		yield return StartCoroutine(rowUpdateFunc, new object[] {totalAlarmsTriggered, multiAlarmsTriggered, ftData.AlarmsCount, alarmsFootprint});
		yield return new WaitForSeconds(timeSwitching);
		
		int digitalEvidenceFootprint = ftData.DigitalEvidenceFootprint;
		yield return StartCoroutine(rowUpdateFunc, new object[] {totalDigitalEvidence, multiDigitalEvidence, ftData.DigitalEvidenceCount, digitalEvidenceFootprint});
		yield return new WaitForSeconds(timeSwitching);

		// Counts the total up with the same lerp and ceiling as CountUpRow, without the progress
		// sound.
		int totalFootprintValue = ftData.TotalFootprint;
		float timer = 0;			
		while (timer <= timeCountingUp) {
			
			yield return null;				
			int intermediateVal = Mathf.CeilToInt( Mathf.Lerp(0, totalFootprintValue, 1.0f / timeCountingUp * timer) );
			if(intermediateVal > totalFootprintValue) {intermediateVal = totalFootprintValue;}	
			totalFootprint.text = intermediateVal.ToString();
			timer += Time.deltaTime;
			
			MiscUtils.RegisterWhileLoop(this);
			
		}			
		totalFootprint.text = totalFootprintValue.ToString();

    }
	
	/// <summary>
	/// Disconnects from Photon before loading the lobby.
	/// </summary>
	public void QuitToMainMenu(){
		
		PhotonNetwork.Disconnect();
		LevelTransition.LoadLobby();		
	}
	
	/// <summary>
	/// Immutable carrier for the footprint and count of each of the eight categories, plus the
	/// total. Field order matches the byte layout used for the RPC.
	/// </summary>
	[Serializable]
	public class EvaluationFootprintData
	{
		public readonly int WitnessFootprint;
		public readonly int WitnessCount;
		
		public readonly int DeadbodiesFootprint;
		public readonly int DeadbodiesCount;
		
		public readonly int PropertyDmgFootprint;
		public readonly int PropertyDmgCount;
		
		public readonly int ForensicEvidenceFootprint;
		public readonly int ForensicEvidenceCount;
		
		public readonly int AssaultAndBatteryFootprint;
		public readonly int AssaultAndBatteryCount;
		
		public readonly int SurveilanceFootprint;
		public readonly int SurveilanceCount;
		
		public readonly int AlarmsFootprint;
		public readonly int AlarmsCount;
		
		public readonly int DigitalEvidenceFootprint;
		public readonly int DigitalEvidenceCount;
		
		public readonly int TotalFootprint;

		public EvaluationFootprintData(int WitnessFootprint, int WitnessCount, int DeadbodiesFootprint, int DeadbodiesCount, int PropertyDmgFootprint, int PropertyDmgCount, int ForensicEvidenceFootprint, int ForensicEvidenceCount, int AssaultAndBatteryFootprint, int AssaultAndBatteryCount, int SurveilanceFootprint, int SurveilanceCount, int AlarmsFootprint, int AlarmsCount, int DigitalEvidenceFootprint, int DigitalEvidenceCount, int TotalFootprint){
			this.WitnessFootprint = WitnessFootprint;
			this.WitnessCount = WitnessCount;
			
			this.DeadbodiesFootprint = DeadbodiesFootprint;
			this.DeadbodiesCount = DeadbodiesCount;
			
			this.PropertyDmgFootprint = PropertyDmgFootprint;
			this.PropertyDmgCount = PropertyDmgCount;
			
			this.ForensicEvidenceFootprint = ForensicEvidenceFootprint;
			this.ForensicEvidenceCount = ForensicEvidenceCount;
			
			this.AssaultAndBatteryFootprint = AssaultAndBatteryFootprint;
			this.AssaultAndBatteryCount = AssaultAndBatteryCount;
			
			this.SurveilanceFootprint = SurveilanceFootprint;
			this.SurveilanceCount = SurveilanceCount;
			
			this.AlarmsFootprint = AlarmsFootprint;
			this.AlarmsCount = AlarmsCount;
			
			this.DigitalEvidenceFootprint = DigitalEvidenceFootprint;
			this.DigitalEvidenceCount = DigitalEvidenceCount;
			
			this.TotalFootprint = TotalFootprint;
		}
	}
	
}
