/*
 * Spins the object about its local up axis at 36000 degrees per second.
 */
using UnityEngine;

public class Rotation : MonoBehaviour {

	private float upAngle;

	void Start () 
	{
	
	}
	
	void Update ()
    {
        upAngle += Time.deltaTime * 36000;
        transform.localEulerAngles = Vector3.up * upAngle;
	}
}
