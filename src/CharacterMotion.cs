/*
 * Each frame, turns the character to face the horizontal input direction and passes the input's
 * magnitude to the Animator's Forward parameter.
 */
using UnityEngine;

public class CharacterMotion : MonoBehaviour 
{
	Animator animator;

	void Start () 
	{
		animator = GetComponent<Animator>();
	}
	
	void Update () 
	{
		float axisX = Input.GetAxis("Horizontal");

		//Rotate character
		Vector3 localEulerAngles = transform.localEulerAngles;
		// Zero input leaves the yaw unchanged, so the character keeps its last facing.
		if (axisX < 0)localEulerAngles.y = 180.0f;
		else if (axisX > 0)localEulerAngles.y = 0;
		transform.localRotation = Quaternion.Euler(localEulerAngles);

		//Animate character
		animator.SetFloat("Forward", Mathf.Abs(axisX));
	}


}
