/*
 * Tests the UI animation layer: a tagged button's click animation before its handler runs, an
 * alpha fade over a Graphic or a CanvasGroup, a damped tween's overshoot, and the scene switcher's
 * mask fade. Each test moves time forward with Host.Run or Host.Step and then reads the state. The
 * asserts therefore rest on elapsed seconds, not frame counts.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class AnimationTests : GameTest
{
    /// <summary>
    /// Counts each listener callback, so a test can check that one click animation starts once,
    /// ends once and reports several frames in between.
    /// </summary>
    class Recorder : UIAnimationListener
    {
        public int starts, frames, ends;
        public override void OnAnimationStart(UIAnimation anim) { starts++; }
        public override void OnAnimation(UIAnimation anim) { frames++; }
        public override void OnAnimationEnd(UIAnimation anim) { ends++; }
    }

    [Fact]
    public void TaggedButtonPlaysItsClickAnimationThenCallsOnClickOnce()
    {
        var go = new GameObject("ok") { tag = SceneUtil.TAG_NGUI_BUTTON };
        var recorder = go.AddComponent<Recorder>();
        int clicks = 0;
        var button = SceneUtil.AttachNguiButton(go, g => clicks++);
        button.onClick.Invoke();
        Host.Run(0.05f);
        // A second click while the animation is still running is expected to be swallowed, so the
        // handler count below ends at 1, not 2.
        button.onClick.Invoke();
        Assert.True(UIAnimationManager.IsAnimatingClick(go.transform));
        // Mid-animation the button is scaled below 1; by the end it is back at exactly 1 to four
        // places.
        Assert.True(go.transform.localScale.x < 1f);
        Assert.Equal(0, clicks);
        Host.Run(0.2f);
        Assert.Equal(1, clicks);
        Assert.Equal(1f, go.transform.localScale.x, 4);
        Assert.Equal(1, recorder.starts);
        Assert.Equal(1, recorder.ends);
        Assert.True(recorder.frames > 5);
        Assert.False(UIAnimationManager.IsAnimatingClick(go.transform));

        // The no-animation tag makes the handler run at once with no Host.Run, so clicks goes from
        // 1 to 2 straight away.
        var plain = new GameObject("plain") { tag = SceneUtil.TAG_NGUI_BUTTON_NO_ANIM };
        SceneUtil.AttachNguiButton(plain, g => clicks++).onClick.Invoke();
        Assert.Equal(2, clicks);
        // A second attach on the same tagged object, with the extra true argument; after 0.2 s its
        // handler has run, adding 10 for a total of 12.
        SceneUtil.AttachNguiButton(go, g => clicks += 10, true).onClick.Invoke();
        Host.Run(0.2f);
        Assert.Equal(12, clicks);
    }

    [Fact]
    public void AlphaAnimationFadesAGraphicOrACanvasGroup()
    {
        var image = new GameObject("image").AddComponent<Image>();
        var fade = new AlphaAnimation(1f, 0f);
        fade.Init(image.gameObject);
        fade.Animate(0.25f);
        Assert.Equal(0.75f, image.color.a, 4);
        // A time past 1 gives the end value, alpha 0, rather than going negative.
        fade.Animate(1.5f);
        Assert.Equal(0f, image.color.a, 4);

        var group = new GameObject("group").AddComponent<CanvasGroup>();
        group.gameObject.AddComponent<Image>();
        fade = new AlphaAnimation(0f, 1f);
        // With true, the fade is applied to the CanvasGroup: its alpha is 0.5 halfway, while the
        // Image on the same object keeps alpha 1.
        fade.Init(group.gameObject, true);
        fade.Animate(0.5f);
        Assert.Equal(0.5f, group.alpha, 4);
        Assert.Equal(1f, group.GetComponent<Image>().color.a);
    }

    class Shift : TweenAnimation
    {
        public float value;
        protected override void OnInit(GameObject go, bool damping) { if (damping) SetDampingValueDelta(100, 10); }
        protected override void DoAnimation(float t) { value = 100 * t; }
    }

    [Fact]
    public void DampedTweenGoesPastItsEndByTheOvershootAndSettles()
    {
        var tween = new Shift();
        var go = new GameObject("x");
        tween.Init(go, true);
        float highest = 0;
        // Samples 101 evenly spaced times from 0 to 1 and keeps the highest value. That peak must
        // land near 110, which is 10 past the 100 end, and the last sample must settle at 100.
        for (int i = 0; i <= 100; i++)
        {
            tween.Animate(i / 100f);
            highest = Mathf.Max(highest, tween.value);
        }
        Assert.InRange(highest, 109.9f, 110.01f);
        Assert.Equal(100f, tween.value, 3);
        // Re-initialising without damping gives a linear tween, so 0.5 maps to 50.
        tween.Init(go, false);
        tween.Animate(0.5f);
        Assert.Equal(50f, tween.value, 3);
    }

    [Fact]
    public void SceneSwitchShowsTheMaskLoadsTheSceneAndHidesTheMaskAfterEntering()
    {
        StartGame();
        var oldMain = GameMain.Instance;
        SceneUtil.sceneMaskColor = Color.black;
        SceneUtil.GotoScene(Program.LOAD_SCENE);
        var switcher = GameObject.Find("/" + SceneUtil.SCENE_SWITCHER + "(Clone)");
        Assert.Equal(Color.black, switcher.transform.Find("mask").GetComponent<Image>().color);
        Assert.Equal(Program.LOAD_SCENE, SceneUtil.sceneName);
        // Two frames are enough for the load: by then the old GameMain is destroyed and a new one
        // exists.
        Host.Step();
        Host.Step();
        Assert.True(oldMain == null && GameMain.Instance != null);
        switcher = GameObject.Find("/" + SceneUtil.SCENE_SWITCHER + "(Clone)");
        Host.Run(0.1f);
        Assert.InRange(switcher.GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
        Assert.Equal(Color.black, switcher.transform.Find("mask").GetComponent<Image>().color);
        // After the switch has used black, the static colour reads white again while the shown
        // mask stays black.
        Assert.Equal(Color.white, SceneUtil.sceneMaskColor);
        Host.Run(0.4f);
        Assert.False(switcher.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
