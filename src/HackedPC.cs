/*
 * Empty MonoBehaviour with an empty constructor and no behaviour.
 */
using UnityEngine;

public class HackedPC : MonoBehaviour {

	public HackedPC() {

	}
}
