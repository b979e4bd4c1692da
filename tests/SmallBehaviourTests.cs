/*
 * Tests for small standalone behaviours: menu navigation, camera switching, the pause key, a
 * spear, an NPC, a skeleton pull, fire, view dragging, a wheel, startup settings and UI helpers.
 * Each test builds its objects with Make, drives the host through the statically imported
 * EngineHost calls, such as keys, axes, mouse and contacts, and then asserts. Tap holds a button
 * or key for one step and releases it on the next.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;

public class SmallBehaviourTests : GameTest
{
    static void Tap(string button) { SetButton(button, true); Step(); SetButton(button, false); Step(); }
    static void Tap(KeyCode key) { SetKey(key, true); Step(); SetKey(key, false); Step(); }

    [Fact]
    public void MenuMovesWrapsClicksAndEntersScenes()
    {
        var clicks = new List<int>();
        // Only the first three buttons join the menu's list; the fourth becomes the back button,
        // so the click list records which one responded.
        var b = Enumerable.Range(0, 4).Select(i => Make<ButtonScript>()).ToArray();
        for (int i = 0; i < 4; i++) { int n = i; b[i].GetComponent<Button>().onClick.AddListener(() => clicks.Add(n)); }
        var menu = Make<SelectionSystem>();
        menu.buttons.AddRange(b.Take(3)); menu.backButton = b[3];
        // Holding down for 27 steps moves the selection two places, to index 2; 18 more steps wrap
        // it past the end back to 0, which Submit then clicks.
        SetAxis("Vertical", -1); Step(27);
        Assert.Equal((2, false, true), (menu.buttonIndex, b[1].isSelected, b[2].isSelected));
        Step(18); SetAxis("Vertical", 0);
        // Submit clicks the selected button, 0, and Cancel clicks the back button, 3.
        Tap("Submit"); Tap("Cancel");
        Assert.Equal(new[] { 0, 3 }, clicks);
        // Destroying a listed button shrinks the list to two, and holding up from index 0 wraps to
        // the new last index, 1.
        Object.Destroy(b[2].gameObject);
        SetAxis("Vertical", 1); Step(5);
        Assert.Equal((1, 2), (menu.buttonIndex, menu.buttons.Count));
        // Once the selected button is destroyed too, the selection falls back to index 0, which is
        // marked selected.
        SetAxis("Vertical", 0); Object.Destroy(b[1].gameObject); Step(2);
        Assert.Equal((0, true), (menu.buttonIndex, b[0].isSelected));
        AddScene("Shop", () => { });
        // An empty scene name only logs the message shown and loads nothing; a known name loads
        // after one step.
        menu.EnterScene("");
        Assert.Equal("Log: null name on scene :(", Log.Single());
        menu.EnterScene("Shop"); Step();
        Assert.Equal("Shop", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CameraListMakesTheSelectedCameraLive()
    {
        var list = Make<SelectCinemachineCameraList>();
        list.LeftMapping = "Left"; list.RightMapping = "Right";
        var cams = Enumerable.Range(0, 3).Select(_ => Make<CinemachineVirtualCamera>()).ToArray();
        foreach (var cam in cams) cam.transform.SetParent(list.transform);
        string Priorities() => string.Join(" ", cams.Select(c => c.Priority));
        // On the first step the first camera goes live at priority 11 and the others stay at 10.
        Step();
        Assert.Equal("11 10 10", Priorities());
        // Left from index 0 wraps to the last camera; two Rights then go through 0 to 1, and the
        // priority of 5 set between them is reset to 10.
        Tap("Left");
        Assert.Equal("10 10 11", Priorities());
        Tap("Right"); cams[0].Priority = 5; Tap("Right");
        Assert.Equal("10 11 10", Priorities());
    }

    [Fact]
    public void PauseKeyFreezesStepsOnOAndShiftPSlows()
    {
        Make<ScreenshotPauseKey>();
        // P freezes time; holding O while frozen still advances Time.time, by 0.06 over ten steps.
        Tap(KeyCode.P);
        Assert.Equal(0, Time.timeScale);
        float t = Time.time;
        SetKey(KeyCode.O, true); Step(10);
        Assert.Equal(0.06f, Time.time - t, 3);
        // Shift+P slows time to 0.1 instead, and a plain P then returns it to 1.
        SetKey(KeyCode.LeftShift, true); Tap(KeyCode.P); Step(5);
        Assert.Equal(0.1f, Time.timeScale);
        Tap(KeyCode.P);
        Assert.Equal(1, Time.timeScale);
        // At a time scale of 0.5 one step's deltaTime is 0.01.
        Make<SpecialEffectHelper>().SetTimeScale(0.5f); Step();
        Assert.Equal(0.01f, Time.deltaTime, 4);
    }

    [Fact]
    public void SpearAimsThrustsAndPushesWhatItHits()
    {
        Make<Camera>().tag = "MainCamera";
        var tip = Make<BoxCollider2D>();
        var hit = tip.gameObject.AddComponent<SpearHit>();
        tip.gameObject.AddComponent<SpearTowardsMouse>();
        var spear = tip.gameObject.AddComponent<Rigidbody2D>();
        spear.gravityScale = 0;
        var joint = tip.gameObject.AddComponent<SpringJoint2D>();
        // The joint's anchor is the spear's reach: it starts one unit right of the tip.
        joint.anchor = Vector2.right; joint.connectedBody = Make<Rigidbody2D>();
        MousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 4, 0));
        // With the mouse at (0, 4) above the camera, 40 steps turn the spear until its right
        // vector points mostly up.
        Step(40);
        Assert.True(tip.transform.right.y > 0.5f);
        Tap("Fire1");
        float reach = 1;
        // During the thrust the anchor dips to between 0.2 and 0.3, and it returns to (1, 0)
        // afterwards with thrustSpeed left at 5.
        for (int i = 0; i < 30; i++) { Step(); reach = Mathf.Min(reach, joint.anchor.x); }
        Assert.InRange(1 - reach, 0.7f, 0.8f);
        Assert.Equal((Vector2.right, 5f), (joint.anchor, hit.thrustSpeed));
        var wall = Make<BoxCollider2D>();
        var brick = wall.gameObject.AddComponent<Rigidbody2D>();
        brick.gravityScale = 0; brick.mass = 2;
        var shaft = new GameObject("Shaft").AddComponent<BoxCollider2D>();
        shaft.transform.SetParent(tip.transform);
        var speed = spear.velocity;
        // A glancing hit and a hit on the spear's own body push nothing; a fast hit pushes the body it hit.
        CollisionEnter(tip, wall, new Vector2(0.5f, 0));
        CollisionEnter(tip, shaft, new Vector2(2, 0));
        CollisionEnter(tip, wall, new Vector2(2, 0));
        Step();
        // Only the fast hit on the wall moves the brick, to -20 on x, and the spear's own velocity
        // is unchanged.
        Assert.Equal((-20f, speed), (brick.velocity.x, spear.velocity));
    }

    [Fact]
    public void NpcTurnsAfterItsTimeAndWhileFleeing()
    {
        var body = Make<BoxCollider2D>();
        var npc = body.gameObject.AddComponent<SimpleNPC>();
        (npc.force = body.gameObject.AddComponent<ConstantForce2D>()).force = Vector2.right;
        (npc.swapObject = new GameObject("Look")).transform.position = Vector3.up;
        npc.swapAxis = new Vector3(-1, 1, 1);
        // Layer mask 1 << 9 selects the enemy's layer 9 and no other.
        npc.minSwapTime = npc.maxSwapTime = 0.51f; npc.enemyLayers = 1 << 9;
        var enemy = Make<BoxCollider2D>(); enemy.gameObject.layer = 9;
        enemy.transform.position = new Vector3(-2, 0, 0);
        // Each reading advances one step first, so the first check comes after 25 steps, still
        // heading right, and the next after 30, turned left.
        float Heading() { Step(); return npc.force.force.x; }
        Step(24);
        Assert.Equal(1, Heading());
        Step(4);
        Assert.Equal((-1f, -1f), (Heading(), npc.swapObject.transform.localScale.x));
        // An overlap with a box on another layer changes nothing.
        TriggerStay(body, Make<BoxCollider2D>());
        Assert.Equal(-1, Heading());
        // An enemy overlapping from the left makes the NPC head right and keep that heading on the
        // following step.
        TriggerStay(body, enemy);
        Assert.Equal((1f, 1f), (Heading(), Heading()));
        TriggerExit(body, enemy);
        // Once the enemy leaves, the swap timer turns it left again within 25 steps.
        Step(24);
        Assert.Equal(-1, Heading());
    }

    [Fact]
    public void SkeletonPullsTheLimbToItsBoneOnlyWhenBound()
    {
        var limb = Make<Rigidbody2D>();
        limb.gravityScale = 0;
        var pull = limb.gameObject.AddComponent<PullToAnimationSkeleton>();
        pull.PhysicsRoot = limb.transform;
        pull.AnimationRoot = new GameObject("Bone").transform;
        pull.AnimationRoot.position = new Vector3(0, 2, 0);
        // While unbound the limb stays at the origin despite the bone at (0, 2).
        Step(3);
        Assert.Equal(Vector2.zero, limb.position);
        // Once bound, a single step moves the limb up to between 0.1 and 0.5, and it keeps an
        // upward velocity.
        pull.animationBound = true; Step();
        Assert.InRange(limb.position.y, 0.1f, 0.5f);
        Step();
        Assert.True(limb.velocity.y > 0);
    }

    [Fact]
    public void WaterPutsOutTheFireItHits()
    {
        var water = Make<ParticleSystem>(); water.gameObject.AddComponent<ParticleCollision>();
        var fire = Make<BoxCollider2D>();
        var flames = fire.gameObject.AddComponent<ExtinguishableFire>().gameObject.AddComponent<ParticleSystem>();
        flames.Play();
        var wall = Make<BoxCollider2D>();
        Step();
        // A water particle hitting the fire object stops that fire's flames.
        ParticleHit(water, fire.gameObject, wall, fire);
        Assert.False(flames.isPlaying);
    }

    [Fact]
    public void DraggingTheViewMovesTheLookAtTarget()
    {
        Make<Camera>().tag = "MainCamera";
        Make<EventSystem>();
        var place = Make<BoxCollider2D>().gameObject.AddComponent<TapToPlace>();
        place.lookAtTarget = new GameObject("LookAt");
        place.ccamera = Make<CinemachineVirtualCamera>();
        // Dragging the held mouse by (60, 30) pixels moves the look-at target the opposite way, to
        // (-1, -0.5).
        SetMouseButton(0, true); MousePosition = new Vector3(400, 300); Step();
        MousePosition = new Vector3(460, 330); Step();
        Assert.Equal("(-1.00, -0.50, 0.00)", place.lookAtTarget.transform.position.ToString());
        // Started gestures: a pinch zooms the lens, a pan moves the look-at target against the finger.
        var gestures = DigitalRubyShared.FingersScript.Instance.Gestures;
        var scale = gestures.OfType<DigitalRubyShared.ScaleGestureRecognizer>().Single();
        scale.ScaleMultiplier = 1.2f;
        scale.SetState(DigitalRubyShared.GestureRecognizerState.Executing);
        var pan = gestures.OfType<DigitalRubyShared.PanGestureRecognizer>().Single();
        pan.DeltaX = 50; pan.DeltaY = -25;
        pan.SetState(DigitalRubyShared.GestureRecognizerState.Executing);
        // The pinch sets the lens size to 9.09, and the (50, -25) pan shifts the target by (-2,
        // +1), from (-1, -0.5) to (-3, 0.5).
        Assert.Equal(("9.09", "(-3.00, 0.50, 0.00)"), (place.ccamera.m_Lens.OrthographicSize.ToString("0.00"), place.lookAtTarget.transform.position.ToString()));
    }

    [Fact]
    public void WheelSpinsUpShowingClampedMotion()
    {
        var wheel = Make<ExampleWheelController>();
        wheel.acceleration = 100;
        var blur = wheel.motionVectorRenderer = Make<MeshRenderer>();
        var body = wheel.gameObject.AddComponent<Rigidbody>();
        // Three steps of acceleration show a motion amount of 0.04; by 100 more, angular speed has
        // settled at 100 and the amount is clamped at 0.25.
        SetKey(KeyCode.UpArrow, true); Step(3);
        Assert.Equal(0.04f, blur.material.GetFloat("_MotionAmount"), 4);
        Step(100);
        Assert.Equal((100f, 0.25f), (body.angularVelocity.magnitude, blur.material.GetFloat("_MotionAmount")));
    }

    [Fact]
    public void StartsSetFrameRateAnimationOffsetAndDecalLife()
    {
        Make<MobileOptimization>();
        Assert.Equal(60, Application.targetFrameRate);
        var anim = Make<Animator>();
        // The random offset keeps the Walk state and only moves its normalised time into the range
        // (0, 1].
        anim.Play("Base Layer.Walk", 0, 0);
        anim.gameObject.AddComponent<randomizeAnimationOffset>();
        // A decal with a 0.1 second life is still alive after five steps and destroyed by seven.
        var decal = Make<DecalDestroyer>(); decal.lifeTime = 0.1f;
        Step(5);
        var state = anim.GetCurrentAnimatorStateInfo(0);
        Assert.Equal(Animator.StringToHash("Base Layer.Walk"), state.fullPathHash);
        Assert.InRange(state.normalizedTime, 1e-6f, 1);
        Assert.True(decal);
        Step(2);
        Assert.False(decal);
    }

    [Fact]
    public void UiCallsOpenUrlTypeSpellPartsAndSetAlpha()
    {
        var url = Make<OpenUrl>();
        // Open records the address in the host's OpenedUrls instead of leaving the process.
        url.url = "https://x.org/"; url.Open();
        Assert.Equal(url.url, OpenedUrls.Single());
        var part = Make<GuiSpellPart>();
        var spell = Prefab("Spell");
        part.spellPrefab = spell.transform;
        // A prefab with neither spell component is Invalid and logs an error; SpellModifier makes
        // it Modifier, and adding SpellCore as well makes it Core.
        Assert.Equal(GuiSpellPart.SpellPartType.Invalid, part.type);
        Assert.StartsWith("Error: Invalid spell prefab", Log.Single());
        spell.AddComponent<SpellModifier>();
        Assert.Equal(GuiSpellPart.SpellPartType.Modifier, part.type);
        spell.AddComponent<SpellCore>();
        Assert.Equal(GuiSpellPart.SpellPartType.Core, part.type);
        var image = Make<Image>();
        image.SetColorAndAlpha(Color.blue, 0.25f);
        // SetAlpha after SetColorAndAlpha keeps the blue colour and changes only alpha; calling it
        // on a null Image does not throw.
        image.SetAlpha(0.5f);
        Assert.Equal(new Color(0, 0, 1, 0.5f), image.color);
        ((Image)null).SetAlpha(1);
    }
}
