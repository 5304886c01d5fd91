/*
 * Exercises small scene components one at a time, each on a bare GameObject or a loaded prefab.
 * Covered are sorting order, image size adaptation, the finger guide, self-destroying effects,
 * dropped bubbles, animation events, a two-state switch, camera fitting and the velocity debug
 * display. Each test advances the host clock and then reads positions, orders or whether objects
 * still exist.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
    [Fact]
    public void SortingOrdersOfUiAndRenderers()
    {
        var ui = new GameObject("ui").AddComponent<UIDepth>();
        ui.isUI = true;
        ui.order = 5;
        var world = new GameObject("world");
        world.AddComponent<SpriteRenderer>().sortingOrder = 2;
        world.AddComponent<UIDepth>();
        // One frame lets UIDepth apply itself: the UI object gets a Canvas with override sorting
        // and order 5.
        Host.Step();
        Assert.True(ui.GetComponent<Canvas>().overrideSorting);
        Assert.Equal(5, ui.GetComponent<Canvas>().sortingOrder);
        // The tree call adds its offset to the order already set: renderer 2 + 10 = 12, canvas 5 +
        // 10 = 15.
        UIDepth.ApplySortingOrderInViewTree(world.transform, 10);
        UIDepth.ApplySortingOrderInViewTree(ui.transform, 10);
        Assert.Equal(12, world.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(15, ui.GetComponent<Canvas>().sortingOrder);
    }

    [Fact]
    public void RectSizeChangesAdaptTheImageAndAreTold()
    {
        var image = Object.Instantiate(Resources.Load<GameObject>("Layers/Prefab/GameInfoDialog")).GetComponent<GameInfoDialog>().levelText.gameObject;
        // A GameObject holds only one Graphic, and Destroy takes effect at frame end, so the
        // prefab's Text is removed and a frame passed before the Image is added.
        Object.Destroy(image.GetComponent<Text>());
        Host.Step();
        image.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Game/bar");
        image.AddComponent<ImageSizeAdapter>();
        var listener = image.AddComponent<RectTransformListener>();
        int told = 0;
        // The change event is a private field, so it is read by reflection in order to count how
        // often the listener fires.
        var ev = (UnityEvent)typeof(RectTransformListener).GetField("m_OnRectTransformDimensionsChange",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(listener);
        ev.AddListener(() => told++);
        var rect = (RectTransform)image.transform;
        rect.sizeDelta = new Vector2(100, 60);
        // The size is adjusted at once: the height stays 60 while the width becomes 762 for the
        // bar sprite.
        Assert.Equal(new Vector2(762, 60), rect.sizeDelta);
        Assert.True(told >= 1);
    }

    [Fact]
    public void FingerGuideGoesAndComesBackThenPauses()
    {
        var finger = new GameObject("finger").AddComponent<FingerMove>();
        finger.moveTime = 0.5f;
        finger.speed = new Vector3(6f, 0, 0);
        // At speed 6 for 0.45 s the finger is about 2.7 along x. By 1.05 s in all it is back at 0,
        // paused and deactivated, until ResetParam clears the pause.
        Host.Run(0.45f);
        Assert.True(finger.transform.position.x > 2f);
        Host.Run(0.6f);
        Assert.Equal(0f, finger.transform.position.x, 3);
        Assert.True(finger.pause);
        Assert.False(finger.gameObject.activeSelf);
        finger.ResetParam();
        Assert.False(finger.pause);
    }

    [Fact]
    public void EffectsGoWhenTheirParticlesAndTrailsEnd()
    {
        var effect = Object.Instantiate(Resources.Load<GameObject>("Effects/NewBubble/GeneralExplosion"));
        effect.AddComponent<DestroyOnParticleFinish>();
        // The explosion's particles finish between 0.9 and 1.1 s, and the whole object is removed
        // then.
        Host.Run(0.9f);
        Assert.True(effect != null);
        Host.Run(0.2f);
        Assert.True(effect == null);

        var trail = new GameObject("shot");
        // DestroyOnTrailFinish is given a child named BlueTrail that has its own ParticleSystem;
        // the parent is gone within 1.1 s.
        new GameObject("BlueTrail").transform.SetParent(trail.transform);
        trail.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
        trail.AddComponent<DestroyOnTrailFinish>();
        Host.Run(1.1f);
        Assert.True(trail == null);
    }

    [Fact]
    public void DroppedBubblesFallAndGo()
    {
        var falling = new GameObject("falling").AddComponent<BubbleDropMove>();
        Host.Run(1f);
        // After one second of falling the bubble is between 10 and 15 units down, written as -0.3
        // and -0.2 times 50.
        Assert.InRange(falling.transform.position.y, -0.3f * 50, -0.2f * 50);

        var dropped = new GameObject("dropped");
        dropped.AddComponent<Bubble>();
        // Drop makes the bubble fall below -3 within a second, and the object is removed by 4.1 s
        // in all.
        dropped.AddComponent<DropEffector>().Drop();
        Host.Run(1f);
        Assert.True(dropped.transform.position.y < -3f);
        Host.Run(3.1f);
        Assert.True(dropped == null);
    }

    [Fact]
    public void AnimationEndSwitchCameraFitAndVelocityIndicator()
    {
        var events = new GameObject("anim").AddComponent<AnimationEvent>();
        int ends = 0;
        AnimationEvent.Instance.OnAnimationEndHnadler += () => ends++;
        // SendMessage calls the method by name, and the static handler is expected to fire once.
        events.SendMessage("OnAnimationEnd");
        Assert.Equal(1, ends);

        var toggle = events.gameObject.AddComponent<SimpleSwitch>();
        toggle.m_On = new GameObject("on");
        toggle.m_Off = new GameObject("off");
        toggle.Switch(true);
        Assert.True(toggle.m_Off.activeSelf && !toggle.m_On.activeSelf);

        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.orthographicSize = 9.6f;
        camera.gameObject.AddComponent<CameraAdjust>();
        // At the host's screen size, CameraAdjust leaves the size of 9.6 unchanged.
        Assert.Equal(9.6f, camera.orthographicSize);

        var body = new GameObject("body").AddComponent<Rigidbody2D>();
        body.gravityScale = 0;
        body.velocity = new Vector2(2, -3);
        var indicator = new GameObject("indicator");
        foreach (var axis in new[] { "X", "Y" })
        {
            var line = new GameObject(axis);
            line.AddComponent<LineRenderer>();
            line.transform.SetParent(indicator.transform);
            var text = new GameObject("Text");
            text.AddComponent<TextMesh>();
            text.transform.SetParent(line.transform);
        }
        indicator.transform.SetParent(body.transform);
        indicator.AddComponent<DebugUtils.VelocityIndicator>();
        // After one frame each axis label shows the body's velocity component, 2 and -3. Gravity
        // is off so the velocity cannot change first.
        Host.Step();
        Assert.Equal("2", indicator.transform.Find("X/Text").GetComponent<TextMesh>().text);
        Assert.Equal("-3", indicator.transform.Find("Y/Text").GetComponent<TextMesh>().text);
    }
}
