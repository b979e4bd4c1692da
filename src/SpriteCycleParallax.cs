using UnityEngine;

///<summary> based on the "Follow" script. Locks the gameObject to a specific position
///with given offset of a set target.
///This method is used in many 2D platforms to have the feature of
///Parallax scrolling with infinite position. Makes a lot of sense to use
///SpriteCycle.cs with.
///</summary>

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteCycle))]
public class SpriteCycleParallax : MonoBehaviour
{
    public Transform target;
    public Vector2 factor;
    private SpriteCycle spriteCicle;

	void Awake () 
	{
		spriteCicle = GetComponent<SpriteCycle>();
	}

	void Start () 
	{
		// Get main camera if no target present
		if (!target && Camera.main) target = Camera.main.transform; 
	}

	void Update () 
	{
		if (target && spriteCicle)
        {
			//Set position that adjusts automatically background position
			spriteCicle.position = target.position.x*factor.x;

			//Set y position on gameObject transform	
			Vector3 localPosition = transform.localPosition;
			// Y moves the transform directly, with no wrapping.
			localPosition.y = target.position.y*factor.y;
			transform.localPosition = localPosition;	
		}
	}
}
