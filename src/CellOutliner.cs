/*
 * Draws a black 2.5 by 2.5 square gizmo in the object's local right and forward plane and logs one
 * corner each time gizmos draw.
 */
using UnityEngine;

public class CellOutliner : MonoBehaviour
{
  void OnDrawGizmos()
  {
    // 1.25 is half the square's side, measured from the object's position.
    var topLeft = transform.position - transform.right * 1.25f + transform.forward * 1.25f;
    var topRight = transform.position + transform.right * 1.25f + transform.forward * 1.25f;
    var bottomLeft = transform.position - transform.right * 1.25f - transform.forward * 1.25f;
    var bottomRight = transform.position + transform.right * 1.25f - transform.forward * 1.25f;

    Gizmos.color = Color.black;
    Gizmos.DrawLine(topLeft, topRight);
    Gizmos.DrawLine(topRight, bottomRight);
    Gizmos.DrawLine(bottomRight, bottomLeft);
    Gizmos.DrawLine(bottomLeft, topLeft);
    Debug.Log(topLeft);
  }
}
