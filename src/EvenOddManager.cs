/*
 * Restripes the rows under this object: even positions get ColorHelper.EvenMailColor and odd ones
 * white, which also clears any selected row's highlight.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvenOddManager : MonoBehaviour {
	// Use this for initialization
	public EvenOddManager() { }

	public void Start () {
	}

	/// <summary>
	/// The email argument is passed on but never read, so every call restripes all rows.
	/// </summary>
	public void UpdateTable(GameObject email = null)
	{
		SetEvenOddColoring (email);
	}

	private void SetEvenOddColoring(GameObject email = null)
	{
		//Ensure all containers of Email UI is unique
		List<GameObject> uniqueListOfEmailContainer = new List<GameObject>();


		
		for (int i = 0, count = base.gameObject.transform.childCount; i < count; ++i)
		{
			// Each child needs an EvenOddColoring on itself or below, else this throws; the row is
			// that marker's parent, and duplicates are dropped so each row is striped once.
			GameObject emailContainer = base.gameObject.transform.GetChild(i).GetComponentInChildren<EvenOddColoring>().gameObject.transform.parent.gameObject;
			if(!uniqueListOfEmailContainer.Contains(emailContainer))
				uniqueListOfEmailContainer.Add(emailContainer);

		}


		for (int i = 0, count = uniqueListOfEmailContainer.Count; i < count; ++i)
		{
			Color eoColor;
			
			if (i % 2 == 0)
			{
				eoColor = ColorHelper.EvenMailColor;
			}
			else
			{
				eoColor = Color.white;
			}
			
			
			GameObject uniqueEmail = uniqueListOfEmailContainer[i];
			uniqueEmail.GetComponent<UIButton>().defaultColor = eoColor;
			uniqueEmail.GetComponent<UIButton>().hover = uniqueEmail.GetComponent<UIButton>().hover.gamma;
			uniqueEmail.GetComponent<UIButton>().UpdateColor();

		}
	}
}
