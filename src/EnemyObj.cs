/*
 * Empty marker component, looked up on an AI's tagging object.
 */
using UnityEngine;

public class EnemyObj : MonoBehaviour {

}
