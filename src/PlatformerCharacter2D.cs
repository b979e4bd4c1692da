using Cinemachine;
using GenericInventorySystem;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Player movement, grounding, double jump, landing and jump sounds; the last one to wake becomes
/// the static player.
/// </summary>
public class PlatformerCharacter2D : MonoBehaviour
{
    [SerializeField] private float m_SwingStrength = 5f;
    public float m_MaxSpeed = 10f;                              // The fastest the player can travel in the x axis.
    [SerializeField] private float m_JumpForce = 400f;          // Amount of force added when the player jumps.
    [Tooltip("Set to 0 to just set velocity instead of adding force.")]
    [SerializeField] private float m_moveWithForce;
    [Range(0, 1f)] [SerializeField] private float m_CrouchSpeed = 1.36f;  // Amount of maxSpeed applied to crouching movement. 1 = 100%
    [SerializeField] private bool m_AirControl;                 // Whether or not a player can steer while jumping;
    public LayerMask whatIsGround;
    public static PlatformerCharacter2D player;
    public ParticleSystem jumpInteractionParticles;

    private Transform m_GroundCheck;    // A position marking where to check if the player is grounded.
    const float k_GroundedRadius = .6f; // Radius of the overlap circle to determine if grounded
    private bool m_Grounded;            // Whether or not the player is grounded.
    private bool m_previousGrounded;
    private Transform m_CeilingCheck;   // A position marking where to check for ceilings
    const float k_CeilingRadius = .01f; // Radius of the overlap circle to determine if the player can stand up
    public Animator charAnim;         // Reference to the player's animator component.
    private bool m_FacingRight = true;  // For determining which way the player is currently facing.
    private Rigidbody2D m_Rigidbody2D;

    public Vector2 aimDirection;
    public Cloth tail;
    public Cloth robe;
    public float distanceFromStart { get { return position.x - startPosition.x; } }
    
    private CapsuleCollider2D Body;

    public bool casting;
    public float attackInterval = 0.5f;
    private float attackTimestamp;
    public Cinemachine.CinemachineVirtualCamera vcam;

    public bool canDoubleJump = true;
    public AudioClip landingSound;
    public AudioClip jumpingSound;
    public AudioSource playerSound;
    private float playerSoundMaxVolume;
    public List<Transform> thingsToAntiScale = new List<Transform>();

    private int jumpCharges;
    private float jumpCooldownTime = 0f;
    public int numberOfJumpCharges = 2;
    [SerializeField] private bool m_invulnerable;
    public bool Invulnerable { get { return m_invulnerable; } set { m_invulnerable = value; } }

    // Debug
    [Header("DEBUG STUFF:")]
    [SerializeField] private GameObject m_HpGui;
    [SerializeField, Tooltip("Use shift+G")] private bool m_CanToggleHpGui;

    public Vector2 position { get { return Body.bounds.center; } }
    public Vector2 facingDirection { get { return transform.right * transform.localScale.x; } }

    private Vector2 startPosition;

    public bool isGrounded()
    {
        return m_Grounded;
    }

    private void Awake()
    {
        // Charges are copied before the count below is forced to 1 or 2, so the first refill in
        // Move is what applies canDoubleJump.
        jumpCharges = numberOfJumpCharges;
        player = this;
        Body = GetComponent<CapsuleCollider2D>();
        m_GroundCheck = transform.Find("GroundCheck");
        m_CeilingCheck = transform.Find("CeilingCheck");
        m_Rigidbody2D = GetComponent<Rigidbody2D>();
        // The inspector volume is treated as the ceiling that random sound volumes scale down
        // from.
        playerSoundMaxVolume = playerSound.volume;
        if (canDoubleJump == false)
            numberOfJumpCharges = 1;
        else
            numberOfJumpCharges = 2;
        // Every time a player wakes, this run's coin count starts again from zero.
        RunnerData.coinsThisRun = 0;
    }

    void Start ()
    {
        startPosition = position;
    }

    private void FixedUpdate()
    {
        // Grounding is recomputed from scratch each physics step; the previous value is kept to
        // detect the frame of landing.
        m_previousGrounded = m_Grounded;
        m_Grounded = false;
        jumpCooldownTime -= Time.fixedDeltaTime;

        // The player is grounded if a circlecast to the groundcheck position hits anything designated as ground
        Collider2D[] colliders = Physics2D.OverlapCircleAll(m_GroundCheck.position, k_GroundedRadius, whatIsGround);
        for (int i = 0; i < colliders.Length; i++)
        {
            // Skips the player's own collider and triggers, so only solid ground on the mask
            // counts.
            if (colliders[i].gameObject != gameObject && !colliders[i].isTrigger)
            {
                m_Grounded = true;
            }
        }

        // Landing plays only if nothing else is playing, so it never cuts off a jump sound.
        if(m_Grounded && !m_previousGrounded)
        {
            m_previousGrounded = true;
            if(playerSound.isPlaying == false)
            {
                playerSound.clip = landingSound;
                playerSound.volume = Random.Range(0.1f, 0.7f) * playerSoundMaxVolume;
                playerSound.pitch = Random.Range(1f, 1.6f);
                playerSound.Play();
            }
        }
    }


    /// <summary>
    /// Expected to be called from FixedUpdate, since forces here are scaled by the fixed time step.
    /// </summary>
    public void Move(float move, bool rolling, bool jump)
    {
        //only control the player if grounded or airControl is turned on
        if (m_Grounded || m_AirControl)
        {
            // The inspector range tops out at 1, but the default 1.36 lies outside it and would
            // speed up rolling.
            move = rolling ? move * m_CrouchSpeed : move;

            // The Speed animator parameter is set to the absolute value of the horizontal input.
            charAnim.SetFloat("Speed", Mathf.Abs(move));

            // Move the character
            Vector2 velo = new Vector2(move * m_MaxSpeed, m_Rigidbody2D.velocity.y);
            if (m_moveWithForce <= 0)
            {
                m_Rigidbody2D.velocity = velo;
            }
            else
            {
                // Force is proportional to the gap between target and current x speed, e.g. target
                // 10, current 4 gives 6.
                float speedGap = (velo - m_Rigidbody2D.velocity).x;
                m_Rigidbody2D.AddForce(Vector3.right * speedGap * m_moveWithForce * Time.fixedDeltaTime);
                if (m_Grounded)
                {
                    // A small upward nudge each grounded step while moving by force.
                    m_Rigidbody2D.AddRelativeForce(new Vector2(0, 10f * Time.fixedDeltaTime));
                }
            }
            // If the input is moving the player right and the player is facing left...
            if (move > 0 && !m_FacingRight)
            {
                // ... flip the player.
                Flip();
            }
            // Otherwise if the input is moving the player left and the player is facing right...
            else if (move < 0 && m_FacingRight)
            {
                // ... flip the player.
                Flip();
            }
        }
        
        // Charges refill only once the 0.1 s cooldown after a jump has passed, so the ground check
        // in the very next steps cannot give the spent charge back.
        if(m_Grounded && jumpCooldownTime < 0)
        {
            jumpCharges = numberOfJumpCharges;
        }
        // If the player should jump...
        if (jumpCharges > 0 & jump && jumpCooldownTime < 0)
        {
            jumpInteractionParticles.Play();
            jumpCooldownTime = 0.1f;
            jumpCharges -= 1;
            // Add a vertical force to the player.
            playerSound.volume = Random.Range(0.2f, 0.6f) * playerSoundMaxVolume;
            playerSound.clip = jumpingSound;
            playerSound.pitch = Random.Range(0.5f, 0.7f);
            playerSound.Play();
            m_Grounded = false;
            // Vertical speed is zeroed first so every jump, including one made while falling,
            // reaches the same height.
            Vector2 velo = m_Rigidbody2D.velocity;
            velo.y = 0;
            m_Rigidbody2D.velocity = velo;
            // Multiplied by mass so the jump height does not change with the body's mass.
            m_Rigidbody2D.AddForce(new Vector2(0f, m_JumpForce * m_Rigidbody2D.mass));
        }

        charAnim.SetFloat("SpellX", aimDirection.x);
        charAnim.SetFloat("SpellY", aimDirection.y);
        if (casting)
            charAnim.SetTrigger("Attack");
    }

    private void Update()
    {
        // While invulnerable, HP is topped up whenever it drops under 80% of max, e.g. max 100
        // refills below 80.
        if (m_invulnerable)
        {
            Killable killable = GetComponent<Killable>();
            if (killable && killable.hp < (int)(killable.maxHP * 0.8f)) 
            {
                killable.RestoreToMaxHP();
            }
        }
        
        // Toggling debug HP
        if (m_CanToggleHpGui && m_HpGui != null && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown((KeyCode.G))) 
        {
            m_HpGui.SetActive(!m_HpGui.activeSelf);
        }
    }

    /// <summary>
    /// Turning is done by a 180 degree turn about y; the scale is read but never written back.
    /// </summary>
    private void Flip()
    {
        // Switch the way the player is labelled as facing.
        m_FacingRight = !m_FacingRight;

        // Multiply the player's x localScale by -1.
        Vector3 theScale = transform.localScale;
        theScale.x *= -1;

        Vector3 rotation = new Vector3(0, 1, 0);
        transform.Rotate(rotation, 180);
        // Cloth would treat the sudden turn as fast motion, so its motion is cleared.
        tail.ClearTransformMotion();
        robe.ClearTransformMotion();
    }
}
