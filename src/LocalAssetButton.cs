/*
 * Drives one sidebar button for a single local-asset type held by the HackerController on the
 * Hacker-tagged object. The label shows the remaining count, and clicking toggles selection of the
 * type. The sprite and enabled state follow the controller's select, use and add events. Start
 * finds the controller and subscribes, so it must run before any event arrives.
 */
using UnityEngine;

public class LocalAssetButton : MonoBehaviour {
	
	public UILabel AmountLeftLabel;
	public LocalAssetType localAssetType;
	
	/// <summary>
	/// Reads the controller's count for this button's type; None or any unlisted type reads as 0.
	/// </summary>
	private int AmountLocalAsset{
		get{
			int _amountLocalAsset=0;
			switch(localAssetType){
			case LocalAssetType.Ammo:
				_amountLocalAsset=hackerController.AvailableAmmo;
				break;
			case LocalAssetType.HealthKit:
				_amountLocalAsset=hackerController.AvailableHealthKit;
				break;
			case LocalAssetType.Bribe:
				_amountLocalAsset=hackerController.AvailableBribes;
				break;
			case LocalAssetType.SocialEngineer:
				_amountLocalAsset=hackerController.AvailableSocialEngineer;
				break;
			case LocalAssetType.Cleaner:
				_amountLocalAsset=hackerController.AvailableCleaner;
				break;
			default:
				break;
			}
			
			return _amountLocalAsset;
		}
	}
	
	private HackerController hackerController;
	private int prevAmount = -1;
	
	private UIButton uIButton;
	
	
	public void Start(){
		uIButton=GetComponent<UIButton>();
		hackerController=GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();
		hackerController.LocalAssetSelected+=SelectedOtherLocalAsset;
		hackerController.UsedSelectedAsset+=UsedAssetButton;
		hackerController.AddedAssetEvent+=UpdateButtonBehaviour;
		UpdateLabel();
	}
	
	//Event listener
	private void UsedAssetButton(){
		UpdateLabel();
		if(localAssetType==LocalAssetType.SocialEngineer){
			UpdateButtonBehaviour();
		}
	}
	
	//Event listener
	void SelectedOtherLocalAsset(LocalAssetType localAssetType){
		// The parameter shadows the field, so the comparison uses this.localAssetType. When
		// another type is chosen, this button goes back to its normal sprite and enabled state.
		if(localAssetType!=this.localAssetType)
		{
			UpdateButtonBehaviour();
			
		}else{
			//Highlight button
			Highlightbutton();
		}
	}
	
	public void SelectLocalAsset(){
		// With zero stock nothing happens. Clicking the type that is already selected deselects it
		// by choosing None.
		if(AmountLocalAsset>0){
			if(localAssetType!=hackerController.SelectedLocalAsssetType){
				hackerController.SelectLocalAsset(localAssetType);
				Highlightbutton();
			}else{
				SetBottonSpriteToNormal();
				hackerController.SelectLocalAsset(LocalAssetType.None);
			}
		}
	}
	
	void Highlightbutton(){
		// SocialEngineer never takes the Active sprite. For Ammo the sprite name becomes
		// SidebarAssetAmmoActive.
		if(localAssetType!=LocalAssetType.SocialEngineer){
			uIButton.normalSprite="SidebarAsset"+localAssetType+"Active";
			uIButton.hoverSprite="SidebarAsset"+localAssetType+"Active";
		}
	}
	
	void SetBottonSpriteToNormal(){
		uIButton.normalSprite="SidebarAsset"+localAssetType+"Up";
		uIButton.hoverSprite="SidebarAsset"+localAssetType+"Up";
	}
	
	void UpdateButtonBehaviour(){
		//Part use when asset running out
		if(AmountLocalAsset==0){
			if(uIButton.isEnabled){
				uIButton.isEnabled=false;
			}
		}else{
			if(uIButton.isEnabled==false){
				uIButton.isEnabled=true;
			}
			
			SetBottonSpriteToNormal();
		}
	}
	
	void UpdateLabel(){
		prevAmount = AmountLocalAsset;
		if(AmountLeftLabel!=null){
			AmountLeftLabel.text = AmountLocalAsset.ToString();
		}
		
		if(AmountLocalAsset==0){
			UpdateButtonBehaviour();
		}
			
	}
}
