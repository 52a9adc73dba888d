using System;

/// <summary>
/// An object that can be destroyed; OnDestroyed is called when it is.
/// </summary>
public interface IDestroyable
{
	Action<IDestroyable> OnDestroyed { get; set; }
}
