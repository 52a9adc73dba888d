/*
 * Keeps one scene-wide component that stores arrays of the scene's audio objects in serialized
 * fields, so they are saved with the scene. Rebake fills the arrays by searching the scene, and
 * the read-only properties return the stored arrays, which stay empty or outdated until Rebake
 * runs again. Instance only finds an existing component, while DoInstantiate also creates one.
 */
using UnityEngine;
using Audio.Level;

public class AudioZoneStoredHierarchy : MonoBehaviour
{
	static private AudioZoneStoredHierarchy _instance;
	
	[SerializeField] private AudioZone[] _audioZones;
	[SerializeField] private AudioGate[] _audioGates;
	[SerializeField] private LevelSound[] _levelSounds;
	[SerializeField] private LevelAudioSource[] _levelAudioSources;
	[SerializeField] private IObjectLevelSound[] _iObjectLevelSounds;
	[SerializeField] private NReverbZone[] _reverbZones;
	
	public static AudioZoneStoredHierarchy Instance
	{
		get
		{
			if(_instance == null)
			{
				// Unity's == also treats a destroyed component as null, so a destroyed instance
				// triggers a new search, and the result is null when the scene has none.
				_instance = FindObjectOfType(typeof(AudioZoneStoredHierarchy)) as AudioZoneStoredHierarchy;
			}
			return _instance;
		}
	}
	
	public static void DoInstantiate()
	{
		if(_instance == null)
		{
			_instance = FindObjectOfType(typeof(AudioZoneStoredHierarchy)) as AudioZoneStoredHierarchy;
		}
	
		if(_instance == null)
		{
			// An existing "AudioZones" object is reused before a new one is created.
			var gameObject = GameObject.Find("AudioZones");
			if(gameObject == null)
			{
	            gameObject = new GameObject("AudioZones");
			}
	        _instance = gameObject.AddComponent<AudioZoneStoredHierarchy>();
		}
	}
	
	/// <summary>
    /// Collects the audio objects of the scene
    /// </summary>
    public void Rebake()
    {
        // Each call replaces the arrays with a fresh snapshot, and FindObjectsOfType leaves out
        // inactive objects.
        _audioZones = FindObjectsOfType<AudioZone>();
        _audioGates = FindObjectsOfType<AudioGate>();
        _levelSounds = FindObjectsOfType<LevelSound>();
        _levelAudioSources = FindObjectsOfType<LevelAudioSource>();
        _iObjectLevelSounds = FindObjectsOfType<IObjectLevelSound>();
        _reverbZones = FindObjectsOfType<NReverbZone>();
    }

    /// <summary>
    /// Returns the stored array reference itself, so changes made through it change the stored
    /// data.
    /// </summary>
    public AudioZone[] AudioZones
    {
        get
        {
            return _audioZones;
        }
    }

    public AudioGate[] AudioGates
    {
        get
        {
            return _audioGates;
        }
    }

    public LevelSound[] LevelSounds
    {
        get
        {
            return _levelSounds;
        }
    }

    public LevelAudioSource[] LevelAudioSources
    {
        get
        {
            return _levelAudioSources;
        }
    }
    
    public IObjectLevelSound[] IObjectLevelSounds
    {
        get
        {
            return _iObjectLevelSounds;
        }
    }

    public NReverbZone[] ReverbZones
    {
        get
        {
            return _reverbZones;
        }
    }
}
