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
        for (int i = 0; i < spriteComponents.Length; i++)
        {
            // Each press raises every sprite and label depth by one, which keeps their order
            // within this object. Depths keep growing with each press.
            spriteComponents[i].depth++;
        }

        UILabel[] labelComponents = gameObject.transform.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labelComponents.Length; i++)
        {
            labelComponents[i].depth++;
        }
	}
}
