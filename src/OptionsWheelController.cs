using UnityEngine;

/// <summary>
/// Turns the inner wheel toward the highlighted conversation option and the outer wheel by a step
/// per option, while the dialog state is active.
/// </summary>
public class OptionsWheelController : MonoBehaviour
{
	//Enum, Internal Class
	#region Inner Class

	private enum Circle {
		Inner, Outer
	}

	#endregion

	//Public class
	#region Public class

	public UISprite innerWheel;
	public UISprite outerWheel;
	public UISprite circle;

	//Private Variables
	#region Private

	private Vector3 _direction; //This is the direction of the inner wheel

	private Quaternion _lookRotationOuter;
	private Quaternion _lookRotationInner;


	#endregion

	//Public Variables
	#region Public

	//This is the speed at which the inner circle roates.
	public float rotationSpeed = 5f;
	//This is the speed at which the circle animates
	public float circleIncrementSpeed = 5f;
	//This is how many degrees the outer wheel rotates by
	public float outerWheelRotationAngle = 15f;
	//This is the offeset between the inner circle and the outer circle.
	public int innerWheelAngleOffset = 45;

	#endregion

	//Local Variables
	#region Local Variables

	private int optionNumber;
	//The scale which the inner circle is at
	private float[] scaleInnerCircle = new float[] {0.4f, 0.7f, 1.0f, 1.3f};
	//The first time the inner circle gets moved, we want to avoid the Lerping, so set this to false
	private bool isFirstSetUp = true;

	#endregion

	#endregion

	//This is the main methods that calculates the rotation for the two wheels.

	#region Public Methods
	
	/// <summary>
	/// Based on the position of the two circles, calculated the direction and the rotation for the two circles
	/// </summary>
	public void CalculateRotation()
	{
		ConversationOptionButton currentBP = ConversationHUDManager.instance.GetCurrentHighlightedBP();
		if (currentBP != null)
		{
			Vector3 currentPositionBP = ((Component)currentBP.highlightebBP).transform.position;
			_direction = new Vector3(currentPositionBP.x, currentPositionBP.y, 0f) - new Vector3(((Component)circle).transform.position.x, ((Component)circle).transform.position.y, 0f);
			_direction = _direction.normalized;

			// The cross product sign tells which side of the right axis the direction lies on,
			// since Vector3.Angle alone only gives 0 to 180 degrees.
			float aux = Vector3.Cross(_direction.normalized, Vector3.right).z > 0f? -1f: 1f;
			// Signed angle with the offset folded in, e.g. a direction straight up gives aux -1
			// and Angle 90, so with offset 45 the result is -1 * (90 + 45) = -135.
			float newAngle = aux * (Vector3.Angle(_direction.normalized, Vector3.right) - aux*innerWheelAngleOffset);

			optionNumber = ConversationHUDManager.instance.OptionNumber;
			Quaternion lookRotationInner = Quaternion.Euler(new Vector3(0f, 0f, newAngle));
			Quaternion lookRotationOuter = Quaternion.Euler(new Vector3(0f, 0f, optionNumber * outerWheelRotationAngle));

			// The first frame snaps straight to the target so the wheel does not sweep in from its
			// reset pose.
			if (isFirstSetUp)
			{
				isFirstSetUp = false;
				this._lookRotationInner = lookRotationInner;
				this._lookRotationOuter = lookRotationOuter;

				//Update the pixel size
				circle.MakePixelPerfect();
			}
			else 
			{
				//Lerp the rotation to the new rotation
				this._lookRotationInner = Quaternion.Lerp(((Component)innerWheel).transform.localRotation, lookRotationInner, Time.deltaTime * this.rotationSpeed);
				// Lerping from the current local rotation with deltaTime times speed eases toward
				// the target each frame without ever landing exactly on it.
				this._lookRotationOuter = Quaternion.Lerp(((Component)outerWheel).transform.localRotation, lookRotationOuter, Time.deltaTime * this.rotationSpeed);
			}
		}
	}

	#endregion
	
	#region Monobehaviour Methods

	// Update is called once per frame
	void Update ()
	{
		// Rotation and scaling run only during dialog; ResetWheel is what restores the pose when
		// the wheel closes.
		if (ConversationHandler.instance.ConversationState == ConversationStates.Dialog)
		{
			CalculateRotation();
			((Component)innerWheel).transform.localRotation = this._lookRotationInner;
			((Component)outerWheel).transform.localRotation = this._lookRotationOuter;

			//Change the scale of the inner circle
			float scale = scaleInnerCircle[optionNumber];
			((Component)circle).transform.localScale = Vector3.Slerp(((Component)circle).transform.localScale, new Vector3(scale, scale, scale), Time.deltaTime * circleIncrementSpeed);

		}
	}

	#endregion

	#region Convenience methods

	//Use this when the wheel gets closed. Reset to prevent weird animations
	public void ResetWheel()
	{
		// Setting this back makes the next CalculateRotation snap instead of lerping from the
		// reset pose.
		this.isFirstSetUp = true;
		((Component)circle).transform.localScale = new Vector3(1f, 1f, 1f);
		((Component)innerWheel).transform.localRotation = Quaternion.Euler(0f, 0f, innerWheelAngleOffset);
		((Component)outerWheel).transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

	}

	#endregion


	//DEBUGGING METHODS
	#region Debug Methods
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		// Draws the unit direction last computed, so it shows nothing new until the dialog state
		// has run once.
		Gizmos.DrawRay(((Component)innerWheel).transform.position, _direction);
	}
	#endregion
	
}
