/*
 * Keeps this object at target plus offset every LateUpdate, even in edit mode.
 */
using UnityEngine;
	
[ExecuteInEditMode]
public class Follow : MonoBehaviour
{
	public Transform target; 
	public Vector3 offset;
	
	void LateUpdate()
	{
		if(target)
		{
			transform.position = target.position + offset;
		}
	}
}
