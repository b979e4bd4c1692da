/*
 * Touch controls for the runner. They raise the character's max speed linearly over time and turn
 * ended gestures into jumps and spell casts on PlatformerControls. Shooting casts the configured
 * spell index and teleport casts spell 0, each only while its flag allows it.
 */
using DigitalRubyShared;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Analytics;

[RequireComponent(typeof(PlatformerControls))]
public class MobileRunnerControls : MonoBehaviour
{
    public float speedIncrementPerSecond = 0.1f;
    private PlatformerControls controls;
    private PlatformerCharacter2D character;

    public bool canShoot = true, canTeleport = true;


    [Header("TMP: Tier 1/2/3 use index 1/2/3 in SpellCollection. Spell 0 is teleport.")]
    public int shootWithSpellIndex = 1;

    private float timeElapsed, startSpeed;

    // Use this for initialization
    void Awake()
    {
        controls = GetComponent<PlatformerControls>();
        character = GetComponent<PlatformerCharacter2D>();
        startSpeed = character.m_MaxSpeed;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Time accrues only while this component is enabled. Starting at 10 with increment 0.1,
        // speed is 13 after 30 s, and this write replaces any outside change to m_MaxSpeed.
        timeElapsed += Time.fixedDeltaTime;
        character.m_MaxSpeed = startSpeed + timeElapsed * speedIncrementPerSecond;
    }

    void Update()
    {
        
    }

    public void OnJumpGesture(GestureRecognizer gesture)
    {
        // Acting only on Ended fires once per completed gesture, not on every state update.
        if (gesture.State == GestureRecognizerState.Ended)
        {
            controls.Jump();
        }
    }

    
    public void OnShootGesture(GestureRecognizer gesture)
    {
        if (gesture.State == GestureRecognizerState.Ended && canShoot)
        {
            controls.CastSpell(shootWithSpellIndex);
        }
    }

    public void OnTeleportGesture(GestureRecognizer gesture)
    {
        if (gesture.State == GestureRecognizerState.Ended && canTeleport)
        {
            controls.CastSpell(0);
        }
    }
}
