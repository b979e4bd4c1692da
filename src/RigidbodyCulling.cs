/*
 * Makes the 2D physics bodies under this object Static when culled, and restores the body type
 * each one had when Start ran. Distance is measured from the player to the root body with z taken
 * as 0, so a player 4 units away in x and at z 3 reports 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class RigidbodyCulling : BaseCulling {
	
	private Rigidbody2D rootBody;
	private Dictionary<Rigidbody2D, RigidbodyType2D> originalStates = new Dictionary<Rigidbody2D, RigidbodyType2D>();

	protected override void Start() {
		base.Start();
		// Cache the root rigidbody
		rootBody = GetComponent<Rigidbody2D>();
		if (rootBody == null) {
			rootBody = GetComponentInChildren<Rigidbody2D>();
		}
		
		foreach (Rigidbody2D rb in GetComponentsInChildren<Rigidbody2D>()) {
			originalStates[rb] = rb.bodyType;
		}
	}

	public override void SetCulledMode(bool culled) {
		foreach (Rigidbody2D rb in GetComponentsInChildren<Rigidbody2D>()) {
			if (culled) {
				rb.bodyType = RigidbodyType2D.Static;
			} else {
				// Restore original if we saved it
				if (originalStates.ContainsKey(rb)) {
					// Bodies added after Start have no saved type, so after a cull they stay
					// Static.
					rb.bodyType = originalStates[rb];
				}
			}
		}
	}

	public override float getCurrentDistance() {
		return Vector3.Distance(PlatformerCharacter2D.player.transform.position, rootBody.position);
	}

}
