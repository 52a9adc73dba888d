/*
 * Flies forward at 100 units per second and destroys itself once it is farther from origin than
 * target is.
 */
using System;
using UnityEngine;

public class Bullet : MonoBehaviour
{
	public Vector3 origin;

	public Vector3 target;

	private void Start()
	{
	}

	private void Update()
	{
		base.transform.position += base.transform.forward * 100f * Time.deltaTime;
		if (Vector3.Distance(base.transform.position, this.origin) > Vector3.Distance(this.target, this.origin))
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
