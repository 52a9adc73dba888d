/*
 * Two-state checkbox that shows onGo or offGo for the current value. It raises
 * CheckboxStateChanged on every Set, even when the value is unchanged.
 */
using UnityEngine;

public class LACheckbox : MonoBehaviour
{
	public delegate void CheckboxStateChangedHandler( bool newState );
    public event CheckboxStateChangedHandler CheckboxStateChanged;
	public bool value;
	public GameObject onGo;
	public GameObject offGo;
		

	private void Awake()
	{
		// Syncs the shown object to the serialized value at startup.
		Set(value);
	}
	
	public void Set(bool value)
	{
		this.value = value;
		if(CheckboxStateChanged != null)
		{
			CheckboxStateChanged(value);
		}
		
		if(value)
		{
			onGo.SetActive(true);
			offGo.SetActive(false);
		}
		else
		{
			onGo.SetActive(false);
			offGo.SetActive(true);
		}
	}
	
	public void Check()
	{
		Set(true);
	}

	public void Uncheck()
	{
		Set(false);
	}
}
