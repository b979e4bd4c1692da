/*
 * Moves a wall along x at a speed based on the player's current max speed. It slows as it closes
 * in and speeds up when it falls behind the target gap. The gap also sets sound pitch and camera
 * shake strength, and touching the player deals damage equal to the player's hp.
 */
using UnityEngine;
using Cinemachine;

public class DeathWallFollower : MonoBehaviour {

    public Rigidbody2D player;
    private Rigidbody2D wall;
    private AudioSource sound;

    public CinemachineImpulseSource shaker;

    private float smoothedPlayerSpeed;

    public float targetDistance = 10;

    public float shakeDistance = 6;

    [Header("Slow down when getting close to player")]
    [Range(0, 1)]
    public float speedRatioAtPlayer = 0.1f;

    [Header("Boost speed when further away")]
    [Tooltip("Speed multiplier per unit behind target. Zero for no boost.")]
    public float boostBehindTarget = 0.5f;

    // Use this for initialization
    void Start () {
		wall = GetComponent<Rigidbody2D>();
        sound = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
        // Gap from the wall's leading edge to the player; it is positive while the player is ahead
        // and negative once they overlap.
        float distance = player.position.x - GetComponent<BoxCollider2D>().bounds.max.x;

        // Pitch runs from -0.5 at a gap of 20 or more to -3 at zero gap, and InverseLerp clamps,
        // so a gap of 10 gives -1.75.
        sound.pitch = Mathf.Lerp(-0.5f, -3, Mathf.InverseLerp(20, 0, distance));

        if (distance < shakeDistance)
        {
            float closeness = 1.0f - Mathf.Clamp01(distance / shakeDistance);
            shaker.GenerateImpulse(new Vector3(closeness, closeness, 0));
        }

        float speed = player.GetComponent<PlatformerCharacter2D>().m_MaxSpeed;

        if (distance < targetDistance)
        {
            // Scale rises from speedRatioAtPlayer at zero gap to 1 at targetDistance, so a gap of
            // 5 with defaults gives Lerp(0.1, 1, 0.5) = 0.55. Lerp clamps, so a negative gap stays
            // at 0.1.
            speed *= Mathf.Lerp(speedRatioAtPlayer, 1.0f, distance / targetDistance);
        }
        else if (distance > targetDistance)
        {
            // With defaults, a gap of 14 gives 1 + 4 * 0.5 = 3 times max speed.
            speed *= 1.0f + (distance - targetDistance) * boostBehindTarget;
        }

        wall.velocity = new Vector2(speed, 0);
	}
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            player.GetComponent<Killable>().Damage(player.GetComponent<Killable>().hp);
        }
    }

    public void Death()
    {

    }
}
