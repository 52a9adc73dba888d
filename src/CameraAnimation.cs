/*
 * Turns a named animation request into an AnimationType, then fills a struct of animation settings
 * for that type. SetAnimation picks the type, and UpdateAnimationProps applies the matching
 * preset, so call them in that order. SetDuration sets the duration on its own. A preset
 * overwrites only the fields it sets. For example, RotateIn after TrackIn leaves maxDistance at 1.
 */
using UnityEngine;

public class CameraAnimation 
{
	
	public enum AnimationType
	{
		rotateIn,
		rotateOut,
		trackIn,
		trackOut,
		none
	};
	
	/// <summary>
	/// A value type, so GetAnimationProperties hands out a copy, and edits to that copy never reach
	/// this object.
	/// </summary>
	public struct AnimationProperties
	{
		public float endAngle;
		public float maxDistance;
		public float duration;
		public bool hasRotation;
		public bool hasTrackingMovement;
	};
	
	public AnimationType type;
	public AnimationProperties animationProperties;
	
	DialogCameraMode cam;
	
	public CameraAnimation()
	{
		// Starting at none means UpdateAnimationProps runs Idle until SetAnimation picks another
		// type.
		this.type = AnimationType.none;
	}
	
	public AnimationProperties GetAnimationProperties()
	{
		return this.animationProperties;
	}
	
	public void SetDuration( float secs )
	{
		this.animationProperties.duration = secs;
	}
	
	public void RotateIn()
	{
		// RotateIn and RotateOut differ only in the sign of endAngle, -5 against 5.
		this.animationProperties.endAngle = -5;
		this.animationProperties.hasRotation = true;
		this.animationProperties.hasTrackingMovement = false;
	}
	
	public void RotateOut()
	{
		this.animationProperties.endAngle = 5;
		this.animationProperties.hasRotation = true;
		this.animationProperties.hasTrackingMovement = false;
	}
	
	public void TrackIn()
	{
		this.animationProperties.maxDistance = 1;
		this.animationProperties.hasRotation = false;
		this.animationProperties.hasTrackingMovement = true;
	}
	
	public void TrackOut()
	{
		this.animationProperties.maxDistance = 1;
		this.animationProperties.hasRotation = false;
		this.animationProperties.hasTrackingMovement = true;
	}
	
	/// <summary>
	/// Clears both motion flags but leaves endAngle, maxDistance and duration as they were.
	/// </summary>
	public void Idle()
	{ 
		this.animationProperties.hasRotation = false;
		this.animationProperties.hasTrackingMovement = false;
	}
	
	public void SetAnimation( CName animationType )
	{ 		
		switch ( animationType )
		{
			case CName.RotateIn:
				this.type = AnimationType.rotateIn;
				break;
				
			case CName.RotateOut:
				this.type = AnimationType.rotateOut;
				break;
				
			case CName.TrackIn:
				this.type = AnimationType.trackIn;
				break;
						
			case CName.TrackOut:
				this.type = AnimationType.trackOut;
				break;
				
			// Any CName other than these four resets the type to none.
			default:
				this.type = AnimationType.none;
				break;
		}
	}	
	
	/// <summary>
	/// Stores the dialog camera and applies the preset for the type chosen by the last
	/// SetAnimation.
	/// </summary>
	public void UpdateAnimationProps( DialogCameraMode dialogCam )
	{
		this.cam = dialogCam;
		
		switch (this.type)
		{
			case AnimationType.rotateIn:
				this.RotateIn();
				break;
				
			case AnimationType.rotateOut:
				this.RotateOut();
				break;
				
			case AnimationType.trackIn:
				this.TrackIn();
				break;
				
			case AnimationType.trackOut:
				this.TrackOut();
				break;
				
			default:
				this.Idle();
				break;
		}		
	}
	
}
