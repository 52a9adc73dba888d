/*
 * An abstract base for depth-of-field modes. The controller reads the public values, and
 * subclasses set them through protected setters. Subclasses are found once by reflection and
 * cached.
 */
using System;
using System.Linq;
using UnityEngine;

public abstract class DepthOfFieldMode
{
	private static Type[] _subclasses;
	protected DepthOfFieldController DepthOfFieldController { get; private set; }
	
	public float InterpolationSpeed { get; protected set; }
	public float FocalLength { get; protected set; }
	public float FocalSize { get; protected set; }
	public float Aperture { get; protected set; }
	public float MaxBlurSize { get; protected set; }
	public Transform FocusTarget { get; protected set; }
	public bool DepthOfFieldScattererEnabled { get; protected set; }
	public abstract bool RunningConditionsSatisfied();
	public abstract int Priority { get; }
	
	public static Type[] Subclasses
	{
		get
		{
			if (_subclasses == null)
			{
				Type selfType = typeof (DepthOfFieldMode);
				// Scans only this class's assembly, and includes indirect subclasses as well.
				_subclasses = selfType.Assembly.GetTypes().Where((t) => t.IsSubclassOf(selfType)).ToArray();
			}
			return _subclasses;
		}
	}
	
	public void Init(DepthOfFieldController controller)
	{
		DepthOfFieldController = controller;
		// Defaults are set before OnInit so that subclass values win. For example, the takedown
		// mode replaces float.MaxValue with 5.
		DepthOfFieldScattererEnabled = true;
		InterpolationSpeed = float.MaxValue;
		OnInit();
	}
	
	protected virtual void OnInit() { }
	public virtual void OnUpdate() { }
	public virtual void OnShow() { }
	public virtual void OnHide() { }
}
