/*
 * Holds a canvas at a fixed world rotation given as Euler angles, and restores it in LateUpdate
 * whenever the parent's movement has turned it.
 */
using UnityEngine;

public class CanvasOrienter : MonoBehaviour 
{
	public Vector3 orientRotationVector = Vector3.zero;
	private Quaternion rotationCache;
	private Transform tf;
	void Start () 
	{
		tf = gameObject.transform;
		tf.rotation = Quaternion.Euler(orientRotationVector);
		rotationCache = tf.rotation;
	}
	
	void LateUpdate()
	{
		if (tf.rotation != rotationCache)
		{
			tf.rotation = Quaternion.Euler(orientRotationVector);
			rotationCache = tf.rotation;
		}
	}
}
