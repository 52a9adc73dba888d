using System;
using System.Text;
using UnityEngine;


[Serializable]
public class Magazine {

  public int currentBulletCount;
  public int maxBulletCount;
  public AmmunitionType ammoType;
  public WeaponType weaponType;
  //This is the MagSprite that is instantiated when the Magazine is created
  public GameObject magazineUISlider;

  public float sliderValue;

  /// <summary>
  /// These names form the save keys, so renaming a member breaks loading older saves; uiSlider is
  /// never written.
  /// </summary>
  public enum SavedMagazineData {

    ammoType,
    magWeaponType,
    currentBulletCount,
    maxBulletCount,
    uiSlider

  }

  public Magazine() {

  }

  /// <summary>
  /// Copies field by field; the slider GameObject is shared with the source, not duplicated.
  /// </summary>
  public Magazine(Magazine mag) {
    currentBulletCount = mag.currentBulletCount;
    maxBulletCount = mag.maxBulletCount;
    ammoType = mag.ammoType;
    weaponType = mag.weaponType;
    magazineUISlider = mag.magazineUISlider;
    sliderValue = mag.sliderValue;
  }

  /// <summary>
  /// Capacity comes from the weapon's stats, not the ammo type, and a new magazine starts full.
  /// </summary>
  public Magazine(AmmunitionType type, WeaponType weaponType, GameObject magazineUISlider = null) {

    this.ammoType = type;
    this.weaponType = weaponType;
    maxBulletCount = WeaponsInfo.instance.GetWeaponStats(weaponType).ammoCapacity;
    currentBulletCount = maxBulletCount;

    // Without a slider the icon is not updated; it can be set later and refreshed with
    // UpdateMagazineIcon.
    if (magazineUISlider != null) {
      this.magazineUISlider = magazineUISlider;
      UpdateMagazineIcon();
    }


  }

  /// <summary>
  /// Sets the slider to the remaining ammo fraction, then sets the ammo
  /// foreground and empty background sprites for the current ammo type
  /// </summary>
  public void UpdateMagazineIcon() {


    if (magazineUISlider != null) {
      // With a 30-round magazine holding 6 rounds the value is 0.2, which counts as low and turns
      // red.
      float newValue = (float)currentBulletCount / (float)maxBulletCount;

      SetSliderValue(newValue);

      UISprite[] spritesInAmmoWidget = magazineUISlider.GetComponentsInChildren<UISprite>();
      for (int i = 0; i < spritesInAmmoWidget.Length; ++i) {
        // A fresh builder per sprite keeps the foreground name from carrying into the background
        // name.
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        if (spritesInAmmoWidget[i].gameObject.name == "Foreground") //sets bullets
          {

          // Sprite names follow "IconAmmo" + ammo type, with "Empty" appended for the background.
          spritesInAmmoWidget[i].spriteName = builder.Append("IconAmmo").Append(this.ammoType.ToString()).ToString();
          spritesInAmmoWidget[i].MakePixelPerfect();
        } else if (spritesInAmmoWidget[i].gameObject.name == "Background") //sets bullets BG
          {

          spritesInAmmoWidget[i].spriteName = builder.Append("IconAmmo").Append(this.ammoType.ToString()).Append("Empty").ToString();
          spritesInAmmoWidget[i].MakePixelPerfect();
        }
      }
    }


  }

  // Helper method to get the slider
  public UISlider GetUISlider() {
    return magazineUISlider.GetComponent<UISlider>();
  }

  public void ResetMagazineColor() {
    GetUISlider().foregroundWidget.color = Color.white;
    GetUISlider().backgroundWidget.color = Color.white;
  }

  /*
   * Sets the value of the magazine's slider and colors its foreground
   * red when the value is low, then updates the chambered round
   */
  public void SetSliderValue(float value) {

    // Avoids a null reference from GetUISlider when no slider was attached.
    if (magazineUISlider == null) {
      Debug.LogWarning("Non initialized magazine");
      return;
    }


    GetUISlider().value = value;

    // Above 20% both widgets are white; at or below, only the foreground turns red.
    if (value > 0.2f) {

      ResetMagazineColor();

    } else if (value <= 0.2f) {
      GetUISlider().foregroundWidget.color = Color.red;
      GetUISlider().backgroundWidget.color = Color.white;
    }

    // Always refreshes the local avatar's chambered round, regardless of which weapon this
    // magazine belongs to.
    AgentWeaponController me = GameInfoHelper.GetMyAvatar().GetComponent<AgentWeaponController>();
    me.UpdateChamberRound();

  }

  /// <summary>
  /// Serializes some saved data about this magazine
  /// </summary>
  /// <param name="namePrefix">The string that goes BEFORE every enumtype name</param>
  /// <param name="nameSuffix">The string that goes AFTER every enum type name</param>
  /// <returns></returns>
  public string GetSaveData(string namePrefix, string nameSuffix) {

    StringBuilder strBuilder = new StringBuilder();
    // Keys are prefix + enum name + suffix, which lets several magazines share one save
    // dictionary; LoadData must be called with the same prefix and suffix.
    SaveSerialization.Append(ref strBuilder, namePrefix + SavedMagazineData.ammoType + nameSuffix, ammoType);
    SaveSerialization.Append(ref strBuilder, namePrefix + SavedMagazineData.magWeaponType + nameSuffix, weaponType);
    SaveSerialization.Append(ref strBuilder, namePrefix + SavedMagazineData.currentBulletCount + nameSuffix, currentBulletCount);
    SaveSerialization.Append(ref strBuilder, namePrefix + SavedMagazineData.maxBulletCount + nameSuffix, maxBulletCount);
    return strBuilder.ToString();
  }

  /// <summary>
  /// Get the save data with no tags or anything
  /// </summary>
  /// <returns>The serialized data about this magazine</returns>
  public string GetSaveData() {
    return GetSaveData(string.Empty, string.Empty);
  }

  /// <summary>
  /// Loads some magazine specific data from a save dictionary
  /// </summary>
  /// <param name="infoWeapon">The dictionary containing all the magazine information, without prefix/suffix tags</param>
  public void LoadData(SaveDictionary infoWeapon) {
    LoadData(infoWeapon, string.Empty, string.Empty);
  }

  /// <summary>
  /// Loads some magazine specific data from a save dictionary
  /// </summary>
  /// <param name="infoWeapon">The dictionary containing all the magazine information</param>
  /// <param name="namePrefix">The string that goes BEFORE every enumtype name</param>
  /// <param name="nameSuffix">The string that goes AFTER every enum type name</param>
  public void LoadData(SaveDictionary infoWeapon, string namePrefix, string nameSuffix) {
    // Every key must be present and the counts must parse as integers, or this throws; sliderValue
    // and the slider are not restored.
    currentBulletCount = int.Parse(infoWeapon[namePrefix + SavedMagazineData.currentBulletCount + nameSuffix]);
    ammoType = EnumOptimization.Generics.Enum<AmmunitionType>.Parse(infoWeapon[namePrefix + SavedMagazineData.ammoType + nameSuffix], false, true);
    weaponType = EnumOptimization.Generics.Enum<WeaponType>.Parse(infoWeapon[namePrefix + SavedMagazineData.magWeaponType + nameSuffix], false, true);
    maxBulletCount = int.Parse(infoWeapon[namePrefix + SavedMagazineData.maxBulletCount + nameSuffix]);


  }

}
