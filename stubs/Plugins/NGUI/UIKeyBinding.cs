// Stand-in for NGUI: UIKeyBinding, its key presses and clicks its object (OnPress, then OnClick when the key comes up), unless a text field has the focus.
using UnityEngine;

public class UIKeyBinding : MonoBehaviour
{
	public KeyCode keyCode = KeyCode.None;

	void Update()
	{
		if (keyCode == KeyCode.None || UIInput.selection != null)
			return;
		if (Input.GetKeyDown(keyCode))
			SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		if (Input.GetKeyUp(keyCode))
		{
			SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
