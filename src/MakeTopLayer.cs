using UnityEngine;

public class MakeTopLayer : MonoBehaviour {
	
	void OnPress(bool isPressed){
		if(isPressed){
            MoveLayerToTop();
		}else{
			
			Debug.LogError("Release");
		}
		
	}
	
	void MoveLayerToTop(){
        UISprite[] spriteComponents = gameObject.transform.GetComponentsInChildren<UISprite>();
        UILabel[] labelComponents = gameObject.transform.GetComponentsInChildren<UILabel>();
        int lowest = int.MaxValue;
        foreach (UISprite s in spriteComponents) lowest = Mathf.Min(lowest, s.depth);
        foreach (UILabel l in labelComponents) lowest = Mathf.Min(lowest, l.depth);
        int raise = 1;
        if (lowest != int.MaxValue)
        {
            foreach (UIWidget w in FindObjectsOfType<UIWidget>())
            {
                if (!w.transform.IsChildOf(transform)) raise = Mathf.Max(raise, w.depth + 1 - lowest);
            }
        }
        for (int i = 0; i < spriteComponents.Length; i++)
        {
            // Each press raises every sprite and label depth by the same amount, which keeps their order
            // within this object and places them above all other widgets. Depths keep growing with each press.
            spriteComponents[i].depth += raise;
        }

        for (int i = 0; i < labelComponents.Length; i++)
        {
            labelComponents[i].depth += raise;
        }
	}
}
