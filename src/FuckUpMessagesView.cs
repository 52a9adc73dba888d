using UnityEngine;
using Pathfinding.Behave;

/// <summary>
/// Abstract generic class to post a message to a role's view
/// </summary>
public abstract class FuckUpMessagesView : MonoBehaviour 
{
	/// <summary>
	/// Each role shows the text its own way; callers only know about this base class.
	/// </summary>
	public abstract void PostMessage(string msg);

	public abstract void ClearMessage();

	public virtual void Awake()
	{

	}

	/// <summary>
	/// Both lifecycle hooks are virtual so that subclasses can override them and call the base
	/// version.
	/// </summary>
	public virtual void Update()
	{

	}
}
