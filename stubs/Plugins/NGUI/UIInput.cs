// Stand-in for NGUI: UIInput, a text field: its value shows in its label; onChange on a new value; on Enter while selected, onSubmit and the OnSubmit message to its object.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The input whose delegates are running.
	public static UIInput current;

	// The input that has the keyboard focus.
	internal static UIInput selection;

	public UILabel label;
	public bool selectAllTextOnFocus = true;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null)
				value = "";
			if (mValue == value)
				return;
			mValue = value;
			UpdateLabel();
			Notify(onChange);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value)
				selection = this;
			else if (selection == this)
				selection = null;
		}
	}

	public void RemoveFocus()
	{
		isSelected = false;
	}

	public void UpdateLabel()
	{
		if (label != null)
			label.text = mValue;
	}

	void Notify(List<EventDelegate> list)
	{
		UIInput before = current;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = before;
		}
	}

	void Update()
	{
		if (isSelected && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
		{
			Notify(onSubmit);
			SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver);
		}
	}
}
