/*
 * Checks the scene, material and JSON helpers on objects built inside each test, without starting
 * the game. SceneUtil is used to wire buttons, search and tag view trees, set texts, images and
 * button states, scale canvases and backgrounds, and recolour renderers. MaterialUtil is checked
 * for rendering modes and texture copies, and JsonUtil for value changes and for counting runs in
 * an array.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class UtilTests : GameTest
{
    static GameObject Child(GameObject parent, string name, string tag = "Untagged")
    {
        // Each child is created with the given tag ("Untagged" by default) and placed under
        // parent.
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent.transform);
        return go;
    }

    [Fact]
    public void ButtonsAreJoinedByTagOrByViewTree()
    {
        var root = new GameObject("root");
        var a = Child(root, "a", SceneUtil.TAG_NGUI_BUTTON_NO_ANIM);
        var hidden = Child(root, "hidden", SceneUtil.TAG_NGUI_BUTTON_NO_ANIM);
        hidden.SetActive(false);
        Child(root, "plain");
        string clicked = "";
        // The tag search reaches only the active tagged object: hidden gets no Button, and plain
        // has the wrong tag.
        SceneUtil.AttachNguiButtonsByTag(g => clicked += g.name);
        Assert.Null(hidden.GetComponent<Button>());
        a.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("a", clicked);

        // Passing true also wires inactive objects. Clicks then give "+hidden" for hidden and "a"
        // then "+a" for a, so a keeps its first listener and gains a second one.
        SceneUtil.AttachNguiButtonsInViewTree(root.transform, g => clicked += "+" + g.name, true);
        hidden.GetComponent<Button>().onClick.Invoke();
        a.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("a+hidden+a", clicked);
        Assert.Null(root.transform.Find("plain").GetComponent<Button>());
    }

    [Fact]
    public void FindingAndTaggingInAViewTree()
    {
        var canvas = new GameObject("Canvas", typeof(Canvas));
        var panel = Child(canvas, "panel");
        panel.AddComponent<Canvas>();
        var ok = Child(panel, "ok", "EditorOnly");
        ok.AddComponent<TagData>();
        ok.SetActive(false);
        Child(panel, "tool", "EditorOnly");

        // The search from panel returns the outer canvas, even though panel has a Canvas of its
        // own.
        Assert.Same(canvas.GetComponent<Canvas>(), SceneUtil.FindRootCanvas(panel.transform));
        Assert.Same(ok, SceneUtil.FindChild(canvas, "ok"));
        Assert.Same(ok.transform, SceneUtil.FindChildTransform(canvas.transform, "ok"));
        Assert.Same(ok.GetComponent<TagData>(), SceneUtil.GetComponentInViewTree<TagData>(canvas));
        // Searching the tree finds both EditorOnly children, including the inactive ok; searching
        // with a null root finds only one.
        Assert.Equal(2, SceneUtil.FindGameObjectsWithTag(canvas, "EditorOnly").Length);
        Assert.Single(SceneUtil.FindGameObjectsWithTag(null, "EditorOnly"));
        Assert.Equal("/Canvas/panel/ok", SceneUtil.GetPathInScene(ok));
        SceneUtil.SetTagData(ok, 7);
        Assert.Equal(7, SceneUtil.GetTagData(ok));
        SceneUtil.SetLayerInViewTree(panel.transform, 5);
        Assert.Equal(5, ok.layer);

        // Unity appends "(Clone)" on each Instantiate, so this name holds it twice. The helper
        // strips a single suffix.
        var clone = Object.Instantiate(Object.Instantiate(panel));
        SceneUtil.RemovePostfixCloneOfName(clone);
        Assert.Equal("panel(Clone)", clone.name);

        // The EditorOnly children are destroyed only after the step, while DestroyChildren empties
        // the clone without one.
        SceneUtil.RemoveEditorOnlyObjects(canvas);
        Host.Step();
        Assert.Equal(0, panel.transform.childCount);
        SceneUtil.DestroyChildren(clone);
        Assert.Equal(0, clone.transform.childCount);
    }

    [Fact]
    public void TextsImagesDialogsAndCanvasScale()
    {
        var canvas = new GameObject("Canvas");
        // The attached dialog is stretched to its parent, leaving a size delta of zero.
        var dialog = SceneUtil.AttachDialog(Resources.Load<GameObject>("Layers/Prefab/GameInfoDialog"), canvas.transform);
        Assert.Equal(Vector2.zero, ((RectTransform)dialog.transform).sizeDelta);

        var label = Resources.Load<GameObject>("Layers/Prefab/LevelRewardDialog").GetComponent<LevelRewardDialog>().content.gameObject;
        var text = Object.Instantiate(label);
        var adapter = text.AddComponent<TextSizeAdapter>();
        // With a cell width of 50, the text box width is rounded up to a multiple of 50 that still
        // fits the text; a preferred width of 173, for example, would give 200.
        adapter.m_CellWidth = 50;
        SceneUtil.SetText(text, "abcdefghij");
        Assert.Equal("abcdefghij", text.GetComponent<Text>().text);
        Assert.Equal(0, ((RectTransform)text.transform).sizeDelta.x % 50);
        Assert.True(((RectTransform)text.transform).sizeDelta.x >= text.GetComponent<Text>().preferredWidth);
        var holder = text.AddComponent<TextHolder>();
        holder.text = text.GetComponent<Text>();
        // The title is written through the TextHolder's text reference.
        SceneUtil.SetTitle(text, "title");
        Assert.Equal("title", holder.text.text);

        var image = new GameObject("image").AddComponent<Image>();
        var sprite = Resources.Load<Sprite>("Textures/Game/star_on");
        // The sprite goes into overrideSprite, leaving sprite itself null.
        SceneUtil.SetImage(image.gameObject, sprite);
        Assert.Same(sprite, image.overrideSprite);
        Assert.Null(image.sprite);

        var button = image.gameObject.AddComponent<Button>();
        var group = image.gameObject.AddComponent<SpriteGroup>();
        group.enabledSprite = sprite;
        group.disabledSprite = Resources.Load<Sprite>("Textures/Game/star_off");
        // Disabling turns off the Button and swaps the image to the group's disabled sprite.
        SceneUtil.SetButtonEnabled(image.gameObject, false);
        Assert.False(button.enabled);
        Assert.Same(group.disabledSprite, image.sprite);

        // The screen is 2 times the reference in width and 1 time in height. The default result
        // sqrt(2) is the geometric mean of 2 and 1, while passing 0 gives the width ratio, 2,
        // alone.
        Assert.Equal(Mathf.Sqrt(2), SceneUtil.CaculateCanvasScaleFactor(new Vector2(1000, 2000), new Vector2(2000, 2000)), 4);
        Assert.Equal(2f, SceneUtil.CaculateCanvasScaleFactor(new Vector2(1000, 2000), new Vector2(2000, 2000), 0), 4);
    }

    [Fact]
    public void RenderersGetColoursShadersAndAFullScreenBackground()
    {
        var bg = new GameObject("bg");
        var renderer = bg.AddComponent<SpriteRenderer>();
        var material = new Material(Shader.Find("Standard")) { name = "sky#3000" };
        material.SetTexture("_MainTex", new Texture2D(1024, 2048));
        renderer.sharedMaterial = material;
        var ps = Child(bg, "sparks").AddComponent<ParticleSystem>();

        // The 1024 × 2048 texture keeps its aspect, so the y scale comes out twice the x scale.
        SceneUtil.SetFullScreenBackground(bg.transform, Object.FindObjectOfType<Camera>() ?? new GameObject("cam").AddComponent<Camera>());
        Assert.Equal(2 * bg.transform.localScale.x, bg.transform.localScale.y, 3);

        // ChangeColor works on the renderer's own material instance, which turns red while the
        // shared material stays white; the particle start colour is set too.
        SceneUtil.ChangeColor(bg.transform, Color.red);
        Assert.Equal(Color.red, renderer.material.color);
        Assert.Equal(Color.white, material.color);
        Assert.Equal(Color.red, ps.main.startColor.color);

        // Afterwards the renderer's material has render queue 3000 and premultiplied alpha on.
        SceneUtil.AttachShaderToBundleObject(bg.transform, null);
        Assert.Equal(3000, renderer.material.renderQueue);
        Assert.True(renderer.material.IsKeywordEnabled("_ALPHAPREMULTIPLY_ON"));
        // With a shader that cannot be found, the helper logs an error naming it.
        renderer.material.shader = new Shader { name = "Missing/Shader" };
        SceneUtil.AttachShaderToBundleObject(bg.transform, null);
        Assert.Contains(Host.Errors, e => e.Contains("Cannot find shader: Missing/Shader"));
    }

    [Fact]
    public void MaterialModesAndTextureCopies()
    {
        var material = new Material(Shader.Find("Standard"));
        // Cutout gives queue 2450 with alpha test on; Fade turns alpha test off again; Opaque
        // resets the queue to -1 and turns depth writes back on.
        MaterialUtil.SetMaterialRenderingMode(material, RenderingMode.Cutout);
        Assert.Equal(2450, material.renderQueue);
        Assert.True(material.IsKeywordEnabled("_ALPHATEST_ON"));
        MaterialUtil.SetMaterialRenderingMode(material, RenderingMode.Fade);
        Assert.Equal(5, material.GetInt("_SrcBlend"));
        Assert.False(material.IsKeywordEnabled("_ALPHATEST_ON"));
        MaterialUtil.SetMaterialRenderingMode(material, RenderingMode.Opaque);
        Assert.Equal(-1, material.renderQueue);
        Assert.Equal(1, material.GetInt("_ZWrite"));

        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        texture.SetPixel(1, 1, Color.red);
        // A readable copy is byte-for-byte the same as the source.
        Assert.Equal(texture.GetRawTextureData(), MaterialUtil.CopyTexture(texture, true).GetRawTextureData());
        var copy = MaterialUtil.CopyTexture(texture, false);
        Assert.False(copy.isReadable);
        var rgb = MaterialUtil.CopyNonReadableTexture(copy, false, true);
        Assert.Equal(TextureFormat.RGB24, rgb.format);
        // RGB24 stores 3 bytes per pixel, row by row from y 0. Skipping 9 bytes lands on pixel
        // index 3, which is (1,1), set red above as 255, 0, 0.
        Assert.Equal(new byte[] { 255, 0, 0 }, rgb.GetRawTextureData().Skip(9).ToArray());

        // Releasing without destroying keeps the 2 × 2 size. Destroying first shrinks the texture
        // to one Alpha8 pixel, and it is gone only after the next step.
        MaterialUtil.DoReleaseTextureData(copy, false);
        Assert.Equal(2, copy.width);
        MaterialUtil.DestroyTexture(texture, true);
        Assert.Equal(1, texture.width);
        Assert.Equal(TextureFormat.Alpha8, texture.format);
        Host.Step();
        Assert.True(texture == null);
    }

    [Fact]
    public void JsonValuesAndRunsOfIdentity()
    {
        var json = JSON.Parse("{\"a\": \"x\", \"list\": [{\"k\": \"A\"}, {\"k\": \"A\"}, {\"k\": \"B\"}, {\"k\": \"A\"}]}");
        string value = "x";
        // When the held value equals the JSON value, there is nothing new.
        Assert.False(JsonUtil.HasNewValue(json, "a", ref value));
        value = "y";
        // When they differ, the call reports true and overwrites the ref value with the JSON's
        // "x".
        Assert.True(JsonUtil.HasNewValue(json, "a", ref value));
        Assert.Equal("x", value);
        // The k values A, A, B, A form three runs (A A | B | A), and an empty array gives 0.
        Assert.Equal(3, JsonUtil.CountIdentity(json["list"].AsArray, "k"));
        Assert.Equal(0, JsonUtil.CountIdentity(JSON.Parse("[]").AsArray, "k"));
    }
}
