/*
 * Reads player input each frame and passes it to PlatformerCharacter2D.Move on each physics step.
 * Update latches jump and cast presses into flags, and FixedUpdate sends them with the horizontal
 * input and then clears them, so a one-frame press still reaches the next physics step. Spell
 * buttons cast by slot index through SpellCollection. A press is skipped when
 * PlayerInteractWithItems reports that the same button just picked up a spell. getCastDirection
 * works out the aim from the ground slope, a joystick or the mouse, and both places the aim
 * indicator and writes the character's aimDirection.
 */
using GenericInventorySystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof (PlatformerCharacter2D))]
public class PlatformerControls : MonoBehaviour
{
    /// <summary>
    /// Each index is a spell slot, so it must match PlayerInteractWithItems.lastClickPickedUpSpell,
    /// which has length 3.
    /// </summary>
    public string[] spellButtons = new string[] { "Fire1", "Fire2", "Fire3" };
    public bool canAimSpells = true;
    private PlatformerCharacter2D m_Character;
    public bool m_autoRun;
    public bool m_Casting;
    private bool m_Jump;
    private bool m_rolling;
    public bool Rolling;

    [Tooltip("Determines what the spells will target and damage. Set to monsters.")]
    public LayerMask enemyLayers;
    public GameObject aimIndicator;
    public UnityEngine.Rigidbody2D[] orbs;

    public float orbImpulseOnCast = 10f;
    private float aimIndicatorDistance;
    public UnityEngine.Events.UnityEvent OnJump = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent OnShoot1 = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent OnTeleport = new UnityEngine.Events.UnityEvent();


    private void Awake()
    {
        m_Character = GetComponent<PlatformerCharacter2D>();
    }


    void Start ()
    {
        // The indicator's distance is measured once here, and Update keeps the indicator at this
        // radius around the character's collider centre.
        aimIndicatorDistance = Vector2.Distance(m_Character.position, aimIndicator.transform.position);
        foreach (var orb in orbs) 
        {
            // With worldPositionStays false, each orb's local position becomes its world position,
            // and it moves freely instead of following the player.
            orb.transform.SetParent(null, false);
        }
    }

    void OnDisable()
    {
        // Sends a final call with zero move and no jump, so the character gets a stop command when
        // controls are disabled.
        m_Character.Move(0, true, false);
    }

    public void Jump()
    {
        // The guard makes OnJump fire once per latched jump, until FixedUpdate clears the flag.
        if (!m_Jump)
        {
            m_Jump = true;
            OnJump.Invoke();
        }
    }

    private void Update()
    {
        if (!m_Jump && CrossPlatformInputManager.GetButtonDown("Jump"))
            Jump();

        // Button-down holds for one frame, so it is read here and not in FixedUpdate.
        if (Input.GetButtonDown("Cancel"))
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }
        
        // Factoring out distance from indicator
        if (aimIndicator != null) {
            var castDirection = getCastDirection();
            // Places the indicator at the character's centre plus aimIndicatorDistance along the
            // unit aim direction.
            aimIndicator.transform.position = m_Character.position + aimIndicatorDistance * castDirection.normalized;
        }

        // Casting
        var anyCast = false;
        if (!m_rolling) 
        {
            PlayerInteractWithItems playerInteract = GetComponent<PlayerInteractWithItems>();
            for (int i = 0; i < spellButtons.Length; ++i) {
                if (Input.GetButtonDown(spellButtons[i])) {
                    // won't let you cast if the button was used to pickup a spell  
                    if (!playerInteract || playerInteract.lastClickPickedUpSpell[i] == false) {
                        if(CastSpell(i))
                            anyCast = true;
                    }
                }
            }
        }

        // Only sets the flag and never clears it here, so a cast from an earlier frame survives
        // until FixedUpdate consumes it.
        if (!m_Casting) m_Casting = anyCast;
    }                
    
    // true if successfully casted spell
    public bool CastSpell(int i) 
    {
        // OnTeleport or OnShoot1 fires before the spell is looked up, so listeners run even when
        // no spell is in the slot or the cast fails; a negative index fires neither.
        var success = false;
        // Teleport
        if (i == 0)
            OnTeleport.Invoke();
        else if (i >= 1)
        {
            OnShoot1.Invoke();
        }
        var spell = SpellCollection.instance.GetSpell(i);
        // On success, each orb gets an impulse of orbImpulseOnCast in a random unit direction.
        if (spell != null && spell.CastSpellFromPlayer()) {
            foreach (var orb in orbs) 
            {
                var pushDirection = Random.insideUnitCircle;
                pushDirection.Normalize();
                orb.AddForce(pushDirection * orbImpulseOnCast, ForceMode2D.Impulse);
            }
            success = true;
        }
        return success;
    }

    public Vector2 getCastDirection()
    {
        // Without aiming, the direction is the facing axis, tilted to the ground slope only when
        // that tilt points upward.
        if (!canAimSpells) 
        {
            // non-static charcter casting
            var rotation = Quaternion.identity;
            if (m_Character.isGrounded())
            {
                // The slope is taken from a downward ray of 3 units from the collider centre, and
                // the angle is clamped to ±45°.
                var hit2D = Physics2D.Raycast(m_Character.position, Vector2.down, 3f, m_Character.whatIsGround);
                if (hit2D.collider != null) {
                    float angle = Vector2.SignedAngle(Vector3.up, hit2D.normal);
                    angle = Mathf.Clamp(angle, -45f, 45f);
                    rotation = Quaternion.Euler(0, 0, angle);
                }
            }

            // Flip rotates the character 180° about y, so the sign of right.x tells which way it
            // faces.
            var castDirection = Vector3.right * Mathf.Sign(transform.right.x);
            var rotated = (Vector2)(rotation * castDirection);
            // For example, when facing right on ground whose normal is 20° counterclockwise from
            // up, the rotated vector points 20° upward and is used; when facing left on the same
            // ground, its y is negative, so the flat axis is kept.
            if (rotated.y > 0) 
            {
                castDirection = rotated;
            }
            return castDirection;
        }

        // Factor out aim indicator
        Vector2 direction;
        var joystickConnected = Input.GetJoystickNames().Length > 0;
        var mouseButtonPressed = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
        // The stick is used only when a joystick is connected and no mouse button is held; holding
        // a mouse button switches aiming to the mouse.
        if (joystickConnected && !mouseButtonPressed)
        {
            direction.x = Input.GetAxis ("Horizontal");
            direction.y = Input.GetAxis ("Vertical");
            // Stick input under 0.2 in magnitude counts as no aim and falls back to the facing
            // direction.
            if (direction.magnitude > 0.2f) {
                direction.Normalize ();
            } else {
                direction = m_Character.facingDirection;
            }
        }
        else
        {
            // Direction from the collider centre to the mouse's world point under Camera.main.
            direction = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - m_Character.position;
            direction.Normalize();
        }
        // Multiplying x by right.x (±1 after flips) makes the animator's x positive in front of
        // the character; aiming right while facing left gives a negative SpellX.
        m_Character.aimDirection = new Vector2(direction.x * transform.right.x, direction.y);
        return direction;
    }

    private void FixedUpdate()
    {
        // Read the inputs.
        var move = 0f;
        // Auto-run forces full rightward input and ignores the horizontal axis.
        if (m_autoRun)
            move = 1f;
        else
            move = CrossPlatformInputManager.GetAxis("Horizontal");

        // Handle Casting
        m_Character.casting = m_Casting;

        // The bool is to see if the character is rolling
        m_Character.Move(move, m_rolling, m_Jump);

        //reset the Casting and Jump flags
        m_Casting = false;
        // The flags are cleared after Move so that each press applies to exactly one physics step.
        m_Jump = false;
    }

    private IEnumerator TimedRoll()
    {
        // Clears the rolling flag 0.4 seconds after the coroutine starts.
        yield return new WaitForSeconds(0.4f);
        m_rolling = false;
    }
}
