using UnityEngine;
using System;
using System.Collections.Generic;

///<summary> Ensures an infinite loop of sprites. Based on it's position, the 
///localPosition of the sprites are adjusted.
///This creates the illusion of infinite movement. Perfect for backgrounds.
///</summary>

[ExecuteInEditMode]
public class SpriteCycle : MonoBehaviour
{
    public List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();

    [Range(0,1)] 
	public float offset;
	float mPosition;
	float totalWidth = 1;

	/// <summary>
	/// The position of this script to use in sprite cycling. Setting the value
	/// of the position, indrectly cycles the sprites.
	/// </summary>
	public float position
	{
		get { return mPosition; }
		set
		{
			//Get scale for the position calculation
			float scale = transform.localScale.x;
			// Converts the value to local units. A scale of zero or less skips the division.
			mPosition = value;

			//Adjust position value with the scale
			if (scale > 0)mPosition /= scale;

			//Width of all children sprites
			Vector3 nextLocalPosition = Vector3.zero;
			// Each call first lays the sprites edge to edge from local 0, summing their widths,
			// then shifts them.
			totalWidth = 0; 

			//Set sprite renderers from left to right
			for(int i = 0 ; i < spriteRenderers.Count ; i++)
			{
				var spriteRenderer = spriteRenderers[i];
				if(spriteRenderer && spriteRenderer.sprite)
				{
					//Adjust sprite by going left to right
					spriteRenderer.transform.localPosition = nextLocalPosition;
					nextLocalPosition.x += spriteRenderer.sprite.bounds.size.x;
					totalWidth += spriteRenderer.sprite.bounds.size.x;
				}
			}

			//Clamp position value
			float clampedPosition = mPosition % totalWidth;

			//Operations to use clampedPosition by the sprite
			for(int i = 0 ; i < spriteRenderers.Count ; i++)
			{
				var spriteRenderer = spriteRenderers[i];
				if(spriteRenderer && spriteRenderer.sprite)
				{
					//Take sprite localPosition
					Vector3 localPosition = spriteRenderer.transform.localPosition;
					// Example: widths 10, 10 and 10 give a total of 30. Position -25 stays -25
					// after %, and a sprite at 0 moves to -25, which is at most -10, so it wraps
					// to 5. One wrap is enough only because % has already kept the shift within
					// one total width.
					localPosition += Vector3.right * clampedPosition;

					//Execute cyclying according to sprites bounds
					if(localPosition.x <= -spriteRenderer.sprite.bounds.size.x)
					{
						localPosition.x += totalWidth;
					}
					else if(localPosition.x > totalWidth)
					{
						// The offset shifts the whole strip left by a fraction (0 to 1) of its
						// total width.
						localPosition.x -= totalWidth;
					}
	
					//Set sprite's position
					localPosition.x -= offset*totalWidth;

					//Set actual position of the SpriteRenderer GameObject with all calculations
					spriteRenderer.transform.localPosition = localPosition;
				}
			}
		}
	}

	void Awake ()
	{
		// Awake and OnValidate lay the sprites out at position 0, so inspector edits show at once.
		position = 0;
	}

	void OnValidate()
	{
		position = 0;
	}
}
