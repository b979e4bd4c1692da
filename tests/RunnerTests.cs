/*
 * Tests for the runner's player and hazards: running and jumping, casting, looting, aiming, the
 * death wall, the intro, kills, restarts and culling. Each test builds objects inside H.Build or a
 * registered scene, steps the host engine and asserts on velocities, sounds, triggers and scene
 * state. Player and RunScene fill the shared fields, so a test must call one of them before it
 * reads pc, ctl, spells, rb, cam or the scene objects. Press costs two steps, one held and one
 * released. Touch reports a trigger contact directly instead of waiting for the physics engine to
 * find the overlap.
 */
using Cinemachine;
using DigitalRubyShared;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using H = UnityEngine.EngineHost;

// Runner play: running, jumping, casting, the death wall, the intro, kills, restarts and culling.
public class RunnerTests : GameTest
{
    /// <summary>
    /// Each call to Player reassigns these fields, so after a scene reload they refer to the newly
    /// built player.
    /// </summary>
    PlatformerCharacter2D pc;
    PlatformerControls ctl;
    SpellCollection spells;
    Rigidbody2D rb;
    Camera cam;
    // The run scene's objects, as last loaded.
    IntroScreen intro;
    ShaderSlider slider;
    GameObject wall;
    Restarter pit;

    /// <summary>
    /// The clip holds 4410 samples at 44100 Hz, a tenth of a second of mono; tests compare only its
    /// identity with Assert.Same.
    /// </summary>
    static AudioClip Clip() => AudioClip.Create("c", 4410, 1, 44100, false);

    /// <summary>
    /// Make creates the named object with the component, and the object is then placed at (x, y)
    /// with z at 0.
    /// </summary>
    static T Add<T>(string name, float x, float y = 0) where T : Component
    {
        var c = Make<T>(name);
        c.transform.position = new Vector3(x, y);
        return c;
    }

    // The contact the physics engine would report between the two objects' colliders.
    static void Touch(Component a, Component b) => H.TriggerEnter(a.GetComponent<Collider2D>(), b.GetComponent<Collider2D>());

    // The player at the origin, its GroundCheck 0.4 above a deep ground box, and the main camera.
    void Player(float gravity = 0)
    {
        // The camera sits over the origin, so WorldToScreenPoint of a world point gives a mouse
        // position relative to the player.
        cam = Add<Camera>("Cam", 0);
        cam.tag = "MainCamera";
        // The box is centred at -10.9 and is 20 high, so its top surface lies at -0.9.
        Add<BoxCollider2D>("Ground", 0, -10.9f).size = new Vector2(1000, 20);
        // As a layer mask, whatIsGround = 1 selects only layer 0, where the ground box stays, and
        // not the player's layer 8.
        var go = new GameObject("Player") { tag = "Player", layer = 8 };
        foreach (var n in new[] { "CeilingCheck", "GroundCheck" })
            new GameObject(n).transform.SetParent(go.transform, false);
        // Only GroundCheck is moved, to half a unit below the origin; CeilingCheck stays at the
        // player's centre.
        go.transform.Find("GroundCheck").localPosition = new Vector3(0, -0.5f);
        go.AddComponent<CapsuleCollider2D>();
        rb = go.AddComponent<Rigidbody2D>();
        // The default of zero gravity keeps the player hovering for tests of horizontal motion;
        // the jump tests pass 1.
        rb.gravityScale = gravity;
        pc = go.AddComponent<PlatformerCharacter2D>();
        pc.whatIsGround = 1;
        pc.playerSound = go.AddComponent<AudioSource>();
        pc.charAnim = go.AddComponent<Animator>();
        // A single Cloth component is referenced as both tail and robe.
        pc.tail = pc.robe = go.AddComponent<Cloth>();
        pc.jumpInteractionParticles = go.AddComponent<ParticleSystem>();
        pc.landingSound = Clip();
        pc.jumpingSound = Clip();
        go.AddComponent<Killable>();
        spells = go.AddComponent<SpellCollection>();
        go.AddComponent<PlayerInteractWithItems>();
        ctl = go.AddComponent<PlatformerControls>();
        // The aim indicator starts one unit right of the player.
        ctl.aimIndicator = new GameObject("Aim");
        ctl.aimIndicator.transform.position = Vector3.right;
    }

    // The run scene: the player with mobile controls, a death wall, the intro over an ink image, a restarter.
    void RunScene() => H.AddScene("Run", () =>
    {
        // The builder runs on every load of the scene, so a reload rebuilds the player and
        // refreshes all the scene fields.
        Player();
        On<MobileRunnerControls>(pc);
        wall = new GameObject("Wall");
        slider = On<ShaderSlider>(Make<Image>("Ink"));
        intro = Make<IntroScreen>();
        intro.deathwall = wall;
        intro.animation = slider;
        // The pit is a trigger placed at the origin, where the player stands, so Touch can report
        // the contact.
        On<BoxCollider2D>(pit = Add<Restarter>("Pit", 0)).isTrigger = true;
    });

    /// <summary>
    /// The intro test expects this value to be near 1 just after the tap and 0 once the transition
    /// ends.
    /// </summary>
    float Ink() => slider.GetComponent<Image>().material.GetFloat("_VisiblePixel");

    // A monster at x: its mind on the root, a body and an arm, each Killable with a box.
    static MonsterMind Monster(float x)
    {
        // Only the Body child becomes mind.body; the Arm is a second Killable part with its own
        // box.
        var mind = Add<MonsterMind>("Monster", x);
        foreach (var n in new[] { "Body", "Arm" })
        {
            var part = Make<Killable>(n);
            part.transform.SetParent(mind.transform, false);
            On<BoxCollider2D>(part);
        }
        mind.body = mind.transform.Find("Body").gameObject;
        return mind;
    }

    /// <summary>
    /// The new component goes on the object that already holds c, and it is returned so its fields
    /// can be set inline.
    /// </summary>
    static T On<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();

    /// <summary>
    /// The button is held for exactly one step and then released for one step, so each press
    /// advances the engine by two steps.
    /// </summary>
    static void Press(string button)
    {
        H.SetButton(button, true);
        H.Step(1);
        H.SetButton(button, false);
        H.Step(1);
    }

    [Fact]
    public void AutoRunSpeedsUpJumpsDoubleJumpsAndCancelLeaves()
    {
        // Cancel needs a scene to change to; the test expects Menu to become active.
        H.AddScene("Menu", () => { });
        MobileRunnerControls mobile = null;
        H.Build(() => { Player(1); ctl.m_autoRun = true; mobile = On<MobileRunnerControls>(pc); });
        H.Step(1);
        // After the first step the landing clip is loaded, so the player counts as landed at the
        // start.
        Assert.Same(pc.landingSound, pc.playerSound.clip);
        Press("Jump");
        // A ground jump gives an upward speed of 7.8, checked to one decimal.
        Assert.Equal(7.8f, rb.velocity.y, 1);
        Assert.Same(pc.jumpingSound, pc.playerSound.clip);
        H.Step(10);
        // A tap gesture's Began and Ended states, sent through the mobile handler, give the double
        // jump and restore the 7.8 upward speed.
        var tap = new TapGestureRecognizer();
        foreach (var state in new[] { GestureRecognizerState.Began, GestureRecognizerState.Ended })
        {
            tap.SetState(state);
            mobile.OnJumpGesture(tap);
            H.Step(1);
        }
        Assert.Equal(7.8f, rb.velocity.y, 1);
        H.Step(10);
        // Both jumps are used by now, so this press adds nothing and the player is already falling
        // below 6.
        Press("Jump");
        Assert.True(rb.velocity.y < 6);
        H.Step(100);
        Assert.Same(pc.landingSound, pc.playerSound.clip);
        // Maximum speed grows by 0.1 per second of fixed time from a base of 10; at fixedTime 2.5
        // it would be 10.25.
        Assert.Equal(10 + 0.1f * Time.fixedTime, pc.m_MaxSpeed, 3);
        Assert.Equal(pc.m_MaxSpeed, rb.velocity.x, 2);
        // Cancel held for two steps loads Menu, and the player is destroyed with the old scene,
        // which the Unity null check sees.
        H.SetButton("Cancel", true);
        H.Step(2);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(pc == null);
    }

    [Fact]
    public void AxisSteersAndTurnsPlayerAndCharacterMotion()
    {
        Animator anim = null;
        H.Build(() => { Player(); anim = Make<Animator>(); On<CharacterMotion>(anim); });
        // Axis -0.5 gives velocity -5 and a left turn; axis 0 stops the player but keeps it facing
        // left; axis 1 gives 10 and turns it right. Each turn adds 2 to the shared Cloth's
        // motionClears: 2 after the first turn, 4 after the second.
        foreach (var (axis, facing, clears) in new[] { (-0.5f, -1, 2), (0f, -1, 2), (1f, 1, 4) })
        {
            H.SetAxis("Horizontal", axis);
            H.Step(1);
            Assert.Equal(axis * 10, rb.velocity.x, 3);
            Assert.Equal(facing, pc.transform.right.x, 3);
            Assert.Equal(clears, pc.tail.motionClears);
            Assert.Equal(facing, anim.transform.right.x, 3);
            // The separate CharacterMotion animator mirrors the facing and receives the absolute
            // axis as Forward.
            Assert.Equal(Mathf.Abs(axis), anim.GetFloat("Forward"));
        }
    }

    [Fact]
    public void WithoutDoubleJumpTheChargeRefillsOnlyOnGround()
    {
        // With canDoubleJump off, the mid-air press does nothing; only landing over the following
        // 100 steps makes the third press jump at 7.8 again.
        H.Build(() => { Player(1); pc.canDoubleJump = false; });
        Press("Jump");
        Assert.Equal(7.8f, rb.velocity.y, 1);
        H.Step(10);
        Press("Jump");
        Assert.True(rb.velocity.y < 6);
        H.Step(100);
        Press("Jump");
        Assert.Equal(7.8f, rb.velocity.y, 1);
    }

    [Fact]
    public void FireButtonCastsAtTheMousePushingOrbsUnlessCoolingDown()
    {
        var bolt = H.Prefab("Bolt");
        bolt.AddComponent<SpellCore>();
        Rigidbody2D orb = null;
        int shots = 0;
        H.Build(() =>
        {
            Player();
            orb = Make<Rigidbody2D>("Orb");
            orb.gravityScale = 0;
            ctl.orbs = new[] { orb };
            // Slot 1 holds the bolt, and the Fire2 button casts that slot; slot 2 is a spell with
            // only a cooldownReduction.
            spells.spells[1] = new Spell { spellPrefab = bolt };
            spells.spells[2] = new Spell { cooldownReduction = 120 };
            ctl.OnShoot1.AddListener(() => shots++);
        });
        // With the player at the origin, a mouse at world (3, 4) points along atan2(4, 3), or
        // 53.13 degrees, the bolt's expected rotation.
        H.MousePosition = cam.WorldToScreenPoint(new Vector3(3, 4));
        Press("Fire2");
        Assert.Equal(53.13f, Object.FindObjectOfType<SpellCore>().transform.eulerAngles.z, 2);
        Assert.Equal(10, orb.velocity.magnitude, 3);
        Assert.Equal(1, pc.charAnim.TriggerCount("Attack"));
        var pushed = orb.velocity;
        // The second press still raises OnShoot1, so shots reaches 2, but while cooling down it
        // creates no second bolt, leaves the orb's velocity and does not trigger Attack again.
        Press("Fire2");
        Assert.Equal(2, shots);
        Assert.Single(Object.FindObjectsOfType<SpellCore>());
        Assert.Equal(pushed, orb.velocity);
        Assert.Equal(1, pc.charAnim.TriggerCount("Attack"));
        // Slot 2 can be cast during slot 1's cooldown, and half a second later slot 1 still
        // refuses while slot 2 succeeds again.
        Assert.True(ctl.CastSpell(2));
        H.StepSeconds(0.5f);
        Assert.False(ctl.CastSpell(1));
        Assert.True(ctl.CastSpell(2));
    }

    [Fact]
    public void PressPickingUpLootEquipsWithoutCasting()
    {
        Loot loot = null;
        int teleports = 0;
        H.Build(() =>
        {
            Player();
            var inventory = On<PlayerInventory>(pc);
            inventory.spells = spells;
            pc.GetComponent<PlayerInteractWithItems>().inventory = inventory;
            loot = Add<Loot>("Loot", 0.5f);
            loot.tag = "Item";
            On<CircleCollider2D>(loot).isTrigger = true;
            ctl.OnTeleport.AddListener(() => teleports++);
        });
        // The loot is reported as overlapping the player, and the Loot axis is held, so Fire1
        // picks it up instead of teleporting.
        H.TriggerStay(loot.GetComponent<Collider2D>(), pc.GetComponent<Collider2D>());
        H.SetAxis("Loot", 1);
        Press("Fire1");
        Assert.Equal(0, teleports);
        Assert.Same(loot.spell, spells.GetSpell(0));
        // After 0.3 seconds, with the loot already taken, the next Fire1 raises OnTeleport once.
        H.StepSeconds(0.3f);
        Press("Fire1");
        Assert.Equal(1, teleports);
    }

    [Fact]
    public void AimFollowsJoystickPastDeadZoneHeldMouseOrSlopeUphill()
    {
        H.Build(() =>
        {
            Player();
            var slope = Add<BoxCollider2D>("Slope", 0, -1);
            slope.size = new Vector2(10, 1);
            // The slope under the player is tilted by 20 degrees.
            slope.transform.rotation = Quaternion.Euler(0, 0, 20);
            spells.spells[1] = new Spell { spellPrefab = H.Prefab("Bolt").AddComponent<SpellCore>().gameObject };
        });
        // A connected joystick name makes the stick steer the aim.
        H.JoystickNames = new[] { "Pad" };
        H.MousePosition = cam.WorldToScreenPoint(new Vector3(-3, 4));
        // Vertical 0.1 stays inside the dead zone and keeps aiming right; a full vertical axis
        // aims straight up; holding the mouse aims at (-3, 4), normalised to (-0.6, 0.8).
        foreach (var (vertical, mouse, aim) in new[] { (0.1f, false, Vector2.right), (1f, false, Vector2.up), (1f, true, new Vector2(-0.6f, 0.8f)) })
        {
            H.SetAxis("Vertical", vertical);
            H.SetMouseButton(0, mouse);
            H.Step(1);
            Assert.Equal(0, (pc.aimDirection - aim).magnitude, 3);
        }
        // With spell aiming off, the indicator follows the slope's 20 degree angle, and after a
        // turn left it sits one unit left of the player, so the cast bolt points to 180 degrees.
        ctl.canAimSpells = false;
        H.Step(1);
        Assert.Equal(20, Vector2.SignedAngle(Vector2.right, ctl.aimIndicator.transform.position), 2);
        H.SetAxis("Horizontal", -1);
        H.Step(1);
        Assert.Equal(Vector2.left, (Vector2)ctl.aimIndicator.transform.position - pc.position);
        ctl.CastSpell(1);
        Assert.Equal(180, Object.FindObjectOfType<SpellCore>().transform.eulerAngles.z, 2);
    }

    [Fact]
    public void DeathWallChasesShakesAndKillsOnContact()
    {
        DeathWallFollower follower = null;
        H.Build(() =>
        {
            Player();
            follower = Make<DeathWallFollower>();
            follower.player = rb;
            follower.shaker = On<CinemachineImpulseSource>(follower);
            On<BoxCollider2D>(follower).isTrigger = true;
            On<Rigidbody2D>(follower).isKinematic = true;
            On<AudioSource>(follower);
        });
        // The wall is placed distance + 0.5 left of the player. Pitch follows 0.125 * distance -
        // 3: at 14 that is 1.75 - 3 = -1.25. Speeds are 30, 5.5 and 10 at 14, 5 and 10.
        foreach (var (distance, speed, pitch) in new[] { (14f, 30f, -1.25f), (5f, 5.5f, -2.375f), (10f, 10f, -1.75f) })
        {
            follower.transform.position = new Vector3(-distance - 0.5f, 0);
            H.Step(1);
            Assert.Equal(speed, follower.GetComponent<Rigidbody2D>().velocity.x, 3);
            Assert.Equal(pitch, follower.GetComponent<AudioSource>().pitch, 3);
        }
        // The three steps together raise exactly one impulse, with an x of one sixth.
        Assert.Equal(1 / 6f, Assert.Single(follower.shaker.impulses).x, 3);
        // Contact with the wall kills the player, and its distanceFromStart reads 0.
        Touch(follower, pc);
        H.Step(1);
        Assert.True(pc.GetComponent<Killable>().dead);
        Assert.Equal(0, pc.distanceFromStart);
    }

    [Fact]
    public void IntroPausesFirstStartUntilTappedReloadSkipsIt()
    {
        RunScene();
        // After five steps the intro holds the first start: the wall is off, the mobile controls
        // are disabled and max speed is 0.
        SceneManager.LoadScene(0);
        H.Step(5);
        Assert.False(wall.activeSelf || pc.GetComponent<MobileRunnerControls>().enabled);
        Assert.Equal(0, pc.m_MaxSpeed);
        int done = 0;
        slider.whenTransitionIsDone.AddListener(() => done++);
        // The tap starts the run: the wall comes on, speed exceeds 10, the intro hides, and the
        // ink reads 0.998 after one step.
        intro.OnScreenTapped();
        H.Step(1);
        Assert.True(wall.activeSelf && pc.m_MaxSpeed > 10 && !intro.gameObject.activeSelf);
        Assert.Equal(0.998f, Ink(), 3);
        // Within 11 seconds the ink reaches 0, the image is disabled and whenTransitionIsDone
        // fires once.
        H.StepSeconds(11);
        Assert.Equal(0, Ink());
        Assert.False(slider.GetComponent<Image>().enabled);
        Assert.Equal(1, done);
        // The pit reloads the scene; the rebuilt run starts without waiting for a tap, and after
        // two steps the ink reads 0.996, which fits a drop of 0.002 per step from 1.
        Touch(pit, pc);
        H.Step(2);
        Assert.True(wall.activeSelf && pc.m_MaxSpeed > 10 && !intro.gameObject.activeSelf);
        Assert.Equal(0.996f, Ink(), 3);
    }

    [Fact]
    public void ShieldKillsTouchedMonsterOnceNeverThePlayer()
    {
        ExplodeShieldEffect shield = null;
        MonsterMind mind = null;
        H.Build(() =>
        {
            Player();
            mind = Monster(3);
            shield = Make<ExplodeShieldEffect>();
            On<CircleCollider2D>(shield);
            shield.killParticles = Make<ParticleSystem>();
            shield.killSound = Make<AudioSource>();
            shield.killSound.clip = Clip();
        });
        // Both the arm and the body are touched, yet only one burst of 30 particles appears, at
        // the monster's x of 3, so a monster is killed once whichever part is hit.
        Touch(shield, mind.transform.Find("Arm"));
        Touch(shield, mind.body.transform);
        Touch(shield, pc);
        Assert.Equal(30, shield.killParticles.particleCount);
        Assert.Equal(3, shield.killParticles.transform.position.x);
        Assert.True(mind.body.GetComponent<Killable>().dead && shield.killSound.isPlaying);
        Assert.False(pc.GetComponent<Killable>().dead);
        // The monster's root object is deactivated one step after the kill.
        H.Step(1);
        Assert.False(mind.gameObject.activeSelf);
    }

    [Fact]
    public void KillPickupKillsAllMonstersOnceAndSlowsTime()
    {
        KillMonstersOnScreen bomb = null;
        MonsterMind near = null, far = null;
        H.Build(() =>
        {
            Player();
            near = Monster(3);
            far = Monster(30);
            bomb = Make<KillMonstersOnScreen>();
            bomb.shaker = On<CinemachineImpulseSource>(bomb);
            foreach (var t in new[] { typeof(BoxCollider2D), typeof(ParticleSystem), typeof(AudioSource), typeof(SpriteRenderer) })
                bomb.gameObject.AddComponent(t);
        });
        // A monster touching the pickup does not activate it; only the player does, and the second
        // player contact raises no second impulse.
        Touch(bomb, near.body.transform);
        Assert.False(bomb.activated);
        Touch(bomb, pc);
        Touch(bomb, pc);
        Assert.Single(bomb.shaker.impulses);
        // After 26 steps both monsters are gone, including the far one at x 30, and time runs at
        // 0.2; five more steps restore 1.
        H.Step(26);
        Assert.False(near.gameObject.activeSelf || far.gameObject.activeSelf);
        Assert.Equal(0.2f, Time.timeScale);
        H.Step(5);
        Assert.Equal(1, Time.timeScale);
        // The pickup object survives 1.7 more seconds and is destroyed by 2.
        H.StepSeconds(1.7f);
        Assert.True(bomb != null);
        H.StepSeconds(0.3f);
        Assert.True(bomb == null);
    }

    [Fact]
    public void RestarterReloadsForPlayerFarObjectsGoOrFreeze()
    {
        RunScene();
        SceneManager.LoadScene(0);
        H.Step(1);
        var first = pc;
        // The player is killed first, then the pit touches an unrelated box, which must not reload
        // the scene.
        first.GetComponent<Killable>().Kill();
        Touch(pit, Make<BoxCollider2D>());
        H.Step(1);
        Assert.True(first != null);
        // The dead player in the pit reloads the scene: the old player is destroyed and the
        // rebuilt one is alive.
        Touch(pit, first);
        H.Step(1);
        Assert.True(first == null && !pc.GetComponent<Killable>().dead);
        // The cutoff lies between x = -61 and x = -59, so only the object at -61 is destroyed.
        var gone = Add<DestroyLeftOfScreen>("Gone", -61);
        var kept = Add<DestroyLeftOfScreen>("Kept", -59);
        var body = Add<Rigidbody2D>("Crate", 50);
        body.gravityScale = 0;
        var child = Make<Rigidbody2D>();
        child.transform.SetParent(body.transform, false);
        child.isKinematic = true;
        // Far from the camera, culling makes the crate and its kinematic child Static; once the
        // crate is moved near, each returns to its own earlier type, Dynamic and Kinematic.
        On<RigidbodyCulling>(body);
        H.StepSeconds(0.6f);
        Assert.True(gone == null && kept != null);
        Assert.True(body.bodyType == RigidbodyType2D.Static && child.bodyType == RigidbodyType2D.Static);
        body.transform.position = new Vector3(10, 0);
        H.StepSeconds(0.6f);
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        Assert.Equal(RigidbodyType2D.Kinematic, child.bodyType);
    }
}
