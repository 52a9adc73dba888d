/*
 * Abstract base whose subclasses set a newly chosen item and refresh icon textures.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Equipment<T> {

	public abstract void SetNewItem(List<T> listMagazines, GameObject selectedGO);

	public abstract void UpdateEquipmentTextures(List<T> iconList);
}
