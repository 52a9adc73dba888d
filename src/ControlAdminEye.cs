/*
 * Animates the admin eye sprite frame by frame, naming each frame "Admin" plus an
 * AdminMovementPositions value and advancing one frame every animationDelay seconds from Update.
 * Callers move it between opening, looking around and closing through the public methods, and each
 * switch restarts the frame index and timer.
 */
using UnityEngine;
using System.Linq;

public class ControlAdminEye : MonoBehaviour 
{
	//Info about animation
	private const string animationString = "Admin";

	private enum AdminMovementPositions{Initial, Open, Closing, Closed, Bottom, BottomLeft, BottomRight, Top, TopLeft, TopRight, Right, Left};

	private AdminMovementPositions[] adminWorkStates = new[] {AdminMovementPositions.Bottom,AdminMovementPositions.BottomLeft,
															  AdminMovementPositions.Left,AdminMovementPositions.TopLeft,
															  AdminMovementPositions.Top,AdminMovementPositions.TopRight,
															  AdminMovementPositions.Right,AdminMovementPositions.BottomRight};

	/// <summary>
	/// Close sequence ending on Closed; Idle then leaves that frame on screen.
	/// </summary>
	private AdminMovementPositions[] closingEyeStates = new[] {AdminMovementPositions.Initial, AdminMovementPositions.Open,
															   AdminMovementPositions.Closing,AdminMovementPositions.Closed};

	/// <summary>
	/// Open sequence ending on Initial, after which the look-around frames start.
	/// </summary>
	private AdminMovementPositions[] openEyeAdmin = new[] {AdminMovementPositions.Closed, AdminMovementPositions.Closing,
															AdminMovementPositions.Open, AdminMovementPositions.Initial};
	
	private enum AdminAnimationStates {Initial, Working, ClosingEye, OpeningEye, Idle};

	private AdminAnimationStates currentAnimationState;
	
	public static ControlAdminEye instance;

	private UISprite sprite;
	private float startTime;
	private int animationIndex;
	/// <summary>
	/// Seconds each frame stays on screen.
	/// </summary>
	private float animationDelay = 0.2f;

	void Awake()
	{
		instance = this;
		sprite = GetComponent<UISprite>();
	}

	void Start()
	{
		SwitchAdminAnimationState(AdminAnimationStates.Initial);
	}

	void Update () 
	{
		switch(currentAnimationState)
		{
			case AdminAnimationStates.Idle:
				//NOTHING TO DO HERE
				break;

			case AdminAnimationStates.Initial:
				// Shows the Initial frame for one delay before the eye opens.
				sprite.spriteName = animationString + AdminMovementPositions.Initial;
				if (Time.time - startTime > animationDelay)
				{			
					SwitchAdminAnimationState(AdminAnimationStates.OpeningEye);
				}

				break;
			
			case AdminAnimationStates.ClosingEye:
				// startTime is reset whenever a frame is shown, so this loop advances at most one
				// frame per Update.
				for (int lisAnimation = 0; lisAnimation < closingEyeStates.Length; lisAnimation ++)
				{
					if (Time.time - startTime > animationDelay)
					{
						startTime = Time.time;
						sprite.spriteName = animationString + closingEyeStates[animationIndex++];
					}
				}

				if (animationIndex == closingEyeStates.Length)
				{
					SwitchAdminAnimationState(AdminAnimationStates.Idle);
				}

				break;

			case AdminAnimationStates.OpeningEye:
				if (Time.time - startTime > animationDelay)
				{
					startTime = Time.time;
					sprite.spriteName = animationString + openEyeAdmin[animationIndex++];
				}
				
				if (animationIndex == openEyeAdmin.Length)
				{
					SwitchAdminAnimationState(AdminAnimationStates.Working);
				}

				break;

			case AdminAnimationStates.Working:
				if (Time.time - startTime > animationDelay)
				{
				
					startTime = Time.time;
					sprite.spriteName = animationString + adminWorkStates[animationIndex++];
				}
				
				if (animationIndex == adminWorkStates.Length)
				{
					animationIndex = 0;
					// Reversing makes the look-around swing back and forth: Bottom through
					// BottomRight, then BottomRight back to Bottom, so each end frame shows twice
					// in a row.
					adminWorkStates = adminWorkStates.Reverse().ToArray();
				}

				break;
		}
	}

	/// <summary>
	/// Every switch starts again at frame 0 and times from now, so a close request during opening
	/// plays the whole close sequence from its first frame.
	/// </summary>
	private void SwitchAdminAnimationState(AdminAnimationStates newState)
	{

		animationIndex = 0;
		startTime = Time.time;
		currentAnimationState = newState;
	}

	public void OpenAdminAIEye ()
	{
		SwitchAdminAnimationState(AdminAnimationStates.OpeningEye);
	}

	public void CloseAdminEye ()
	{
		SwitchAdminAnimationState(AdminAnimationStates.ClosingEye);
	}

    /// <summary>
    /// Same effect as CloseAdminEye.
    /// </summary>
    public void DeactivateAdminAIEye ()
    {
        SwitchAdminAnimationState(AdminAnimationStates.ClosingEye);
    }
}
