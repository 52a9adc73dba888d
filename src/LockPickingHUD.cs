using UnityEngine;

/// <summary>
/// Runs the lock-picking bar. While visible, the fill rises slowly, drains back once full or while
/// an animation plays, and rests at zero until it climbs again.
/// </summary>
public class LockPickingHUD : MonoBehaviour {
	
	public GameObject panelLockPicking; // The lock picking panel
	public UISprite fillingSprite; // The sprite that fill up or down
	/// <summary>
	/// Set in Awake, so the last instance to wake wins. It is null before any instance has woken.
	/// </summary>
	public static LockPickingHUD instance;
	
	private float value; // the value that will update the filling sprite

	public float Value { get { return value; }
                        set { this.value = value; }
                       }
	
	// Colors for the Lock Picking Sprite
	public Color blue;
	public Color red;
	public Color yellow;
	
	private bool _isVisible; // The panel is visible? true or false
    public bool IsVisible { get { return _isVisible; }}
	
	public bool waitForAnimation;
	private float _direction = 1f;
	private bool _disableLockPicking = false;
	
	private DoorManager doormanager;
	
	void Awake()
	{
		instance = this;	
	}
	
	void Start()
	{
		fillingSprite.fillAmount = 0f;
		DisableHUD();
	}

	void Update () 
	{		
		// if active
		if (_isVisible && Time.timeScale > 0)
		{
			// An exact compare against 1 works because the fill is pinned to 1f below. UISprite
			// also keeps fillAmount within 0..1.
			if(fillingSprite.fillAmount == 1 || waitForAnimation) // if the sprite is full or an animation is playing, change the direction
			{
				value = 0f; // reset the value
				
				if(waitForAnimation == false)
					fillingSprite.fillAmount = 1f; // keep the filling sprite full
				
				// Going back is -0.2 per second against 0.1 going forward, so draining is twice as
				// fast as filling.
				_direction = -0.2f;  // go back the picking lock
			}
			else if(fillingSprite.fillAmount == 0) // if the sprite reaches to 0, stop there
			{
				value = 0f; // reset the value
				fillingSprite.fillAmount = 0f;
				_direction = 0.1f; // go forward picking lock
			}
			
			// While waitForAnimation is true, value stays at 0, so the fill does not move.
			if(waitForAnimation == false)
			{
				value += Time.deltaTime * _direction; // set the calculated value
				
				// Deactivate only sets a flag. The actual hide waits for the next unpaused frame
				// with no animation playing.
				if(_disableLockPicking) // if the lock picking was deactivated, disable the HUD
					DisableHUD();
			}
			
			// Value accumulates each frame and is divided by 3. For example, at 60 fps forward,
			// value after 1 s is about 0.1, adding about 0.033 per frame; the climb speeds up over
			// time.
			fillingSprite.fillAmount += value/3f;
		}
	}
	
	private void DisableHUD()
	{		
		_disableLockPicking = false;
		panelLockPicking.SetActive(false);
		
		_isVisible = false;
		
		// Restores whatever prompts were showing before picking. The door, if one was passed to
		// Deactivate, then re-sends its own prompt.
		PromptManager.instance.ResetPreviousPrompts();
		
		if(doormanager != null)
			doormanager.SendPromptMessage();
	}
	
	public void Activate()
	{
		panelLockPicking.SetActive(true);
		_isVisible = true;
		
		// Both are zeroed so a new attempt never starts from a half-filled bar.
		fillingSprite.fillAmount = value = 0;
	}
	
	// Disabled the hud panel
	// Optional parameter DoorManager to return a prompt if the lockpicking was deavtivated
	public void Deactivate(DoorManager doormanager = null)
	{
		_disableLockPicking = true;
		
		if(doormanager != null)
			this.doormanager = doormanager;
	}
}
