/*
 * Static helpers for Unity scenes and uGUI: hierarchy search and cleanup, click wiring with an
 * optional click animation, small component setters, and scene switching. GotoScene stores target
 * name, source name, argument and data in static properties for the next scene, optionally shows a
 * colored mask with an exit animation, and starts an asynchronous load. HandleSceneEntered then
 * plays the enter animation on that mask and hides it. Both share sSceneMaskOn, sSceneLoadTime and
 * sceneMaskColor, whose custom value lasts one switch. The recursive tree helpers visit a node
 * before its children.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;

public class SceneUtil
{
    public static string sceneName
    {
        get;
        set;
    }

    public static string fromSceneName
    {
        get;
        set;
    }

    public static int sceneArg
    {
        get;
        set;
    }

    public static object sceneData
    {
        get;
        set;
    }

    private static readonly bool DBG_SCENE_SWITCH_TIME = false;

    /// <summary>
    /// Opaque white. Its alpha of 1 means GotoScene shows the mask unless a caller sets a
    /// transparent color first.
    /// </summary>
    private static readonly Color sDefaultMaskColor = new Color(1f, 1f, 1f, 1f);

    private static Color sSceneMaskColor = sDefaultMaskColor;
    public static Color sceneMaskColor
    {
        get { return sSceneMaskColor; }
        set { sSceneMaskColor = value; }
    }

    /// <summary>
    /// Tells HandleSceneEntered whether GotoScene showed the mask. It is cleared as soon as the
    /// enter animation starts.
    /// </summary>
    private static bool sSceneMaskOn;
    private static float sSceneLoadTime;


    public static void RemoveEditorOnlyObjects(GameObject root)
    {
        // The search includes root itself, hence the check. Destroy is deferred to the end of the
        // frame, so destroying a parent and its tagged child in the same pass does not disturb the
        // array.
        foreach (GameObject go in FindGameObjectsWithTag(root, TagDef.TAG_EDITOR_ONLY))
        {
            if (go != root)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
    }

    public static void RemoveChildren(Transform transform)
    {
        // Destroy is deferred, so childCount does not change during the loop and every child is
        // queued.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    public static Button AttachNguiButton(GameObject go, OnClickDelegate OnClick)
    {
        return AttachNguiButton(go, OnClick, false);
    }

    public const string TAG_NGUI_BUTTON = "Button";
    public const string TAG_NGUI_BUTTON_ALIGNED = "ButtonAligned";
    public const string TAG_NGUI_BUTTON_NO_ANIM = "ButtonNoAnim";

    /// <summary>
    /// Tags select the click animation: Button plays button_click and ButtonAligned plays
    /// button_aligned_click. ButtonNoAnim or any other tag plays none, so OnClick runs immediately.
    /// </summary>
    public static Button AttachNguiButton(GameObject go, OnClickDelegate OnClick, bool removeOldListeners)
    {
        if (go == null)
        {
            return null;
        }
        string animFile = string.Empty;
        switch (go.tag)
        {
            case (TAG_NGUI_BUTTON):
                animFile = "button_click";
                break;
            case (TAG_NGUI_BUTTON_ALIGNED):
                animFile = "button_aligned_click";
                break;
            case (TAG_NGUI_BUTTON_NO_ANIM):
                animFile = string.Empty;
                break;
        }

        Button button = go.GetComponent<Button>();
        if (button == null)
        {
            button = go.AddComponent<Button>();
        }
        if (removeOldListeners)
        {
            // Without this, attaching twice to the same object adds a second listener and OnClick
            // fires twice per click. RemoveAllListeners clears only listeners added from script,
            // not ones set in the inspector.
            button.onClick.RemoveAllListeners();
        }
        button.onClick.AddListener(delegate { 
            if (animFile.Length <= 0)
            {
                OnClick(go);
                return;
            }
            // While this object's click animation is still playing, further clicks are ignored.
            // OnClick runs once, when the animation ends.
            if (UIAnimationManager.IsAnimatingClick(go.transform))
            {
                return;
            }
            UIAnimation anim = UIAnimationManager.StartAnimation(animFile, go.transform);
            anim.isClickAnimation = true;
            anim.endListener = delegate (UIAnimation anim2)
            {
                OnClick(go);
            };
        });

        return button;
    }

    /// <summary>
    /// Searches the whole scene for each of the three tags in turn.
    /// GameObject.FindGameObjectsWithTag does not return inactive objects.
    /// </summary>
    public static void AttachNguiButtonsByTag(OnClickDelegate OnClick)
    {
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON, OnClick);
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON_ALIGNED, OnClick);
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON_NO_ANIM, OnClick);
    }

    private static void AttachNguiButtonsByTag(string tag, OnClickDelegate OnClick)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag(tag);
        for (int i = 0; i < gos.Length; ++i)
        {
            GameObject g = gos[i];
            AttachNguiButton(g, OnClick);
        }
    }

    public static void AttachNguiButtonsByTag(OnClickDelegate OnClick, bool removeOldListeners)
    {
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON, OnClick, removeOldListeners);
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON_ALIGNED, OnClick, removeOldListeners);
        AttachNguiButtonsByTag(TAG_NGUI_BUTTON_NO_ANIM, OnClick, removeOldListeners);
    }

    private static void AttachNguiButtonsByTag(string tag, OnClickDelegate OnClick, bool removeOldListeners)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag(tag);
        for (int i = 0; i < gos.Length; ++i)
        {
            GameObject g = gos[i];
            AttachNguiButton(g, OnClick, removeOldListeners);
        }
    }

    public static void AttachNguiButtonsInViewTree(Transform root, OnClickDelegate OnClick)
    {
        // Contains matches all three button tags, since each includes Button, and also any other
        // tag containing that word. Such objects get a listener with no animation.
        if (root.tag.Contains(TAG_NGUI_BUTTON))
        {
            AttachNguiButton(root.gameObject, OnClick);
        }
        for (int i = 0; i < root.childCount; ++i)
        {
            AttachNguiButtonsInViewTree(root.GetChild(i), OnClick);
        }
    }

    public static void AttachNguiButtonsInViewTree(Transform root, OnClickDelegate OnClick, bool removeOldListeners)
    {
        if (root.tag.Contains(TAG_NGUI_BUTTON))
        {
            AttachNguiButton(root.gameObject, OnClick, removeOldListeners);
        }
        for (int i = 0; i < root.childCount; ++i)
        {
            AttachNguiButtonsInViewTree(root.GetChild(i), OnClick, removeOldListeners);
        }
    }

    public static GameObject AttachDialog(GameObject dialogPrefab, Transform canvas)
    {
        // Zero sizeDelta and zero anchored position make a prefab whose anchors stretch to its
        // parent fill the canvas exactly. The scale is forced to 1 as well.
        GameObject go = GameObject.Instantiate<GameObject>(dialogPrefab, canvas);
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition3D = Vector3.zero;
        rt.localScale = Vector3.one;
        return go;
    }

    public static void SetImage(GameObject go, Sprite image)
    {
        Image img = go.GetComponent<Image>();
        // overrideSprite replaces what is shown without changing the Image's assigned sprite, so
        // setting it to null brings the original back.
        img.overrideSprite = image;
    }

    public static void SetImageMaterial(GameObject go, Material material)
    {
        Image img = go.GetComponent<Image>();
        img.material = material;
    }

    public static void SetUIPosition(GameObject go, float x, float y)
    {

        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(x, y);
    }

    public static void SetText(GameObject go, string text)
    {
        Text textComponet = go.GetComponent<Text>();
        textComponet.text = text;

        // adapt size
        var textSizeAdapter = go.GetComponent<TextSizeAdapter>();
        // Texts with a TextSizeAdapter are resized right after the change, because their preferred
        // size depends on the new text.
        if (textSizeAdapter != null)
        {
            textSizeAdapter.UpdateTextSize();
        }
    }

    public static void SetColor(GameObject go, Color color)
    {
        Text textComponet = go.GetComponent<Text>();
        textComponet.color = color;
    }

    public static void SetTitle(GameObject go, string title)
    {
        TextHolder oh = go.GetComponent<TextHolder>();
        if (oh != null)
        {
            oh.SetText(title);
        }
    }

    public static void SetTagData(GameObject go, int tagData)
    {
        // These TagData accessors expect the component to be present on the object; they do not
        // add one.
        TagData od = go.GetComponent<TagData>();
        od.data = tagData;
    }

    public static void SetTagObject(GameObject go, object tagObj)
    {
        TagData od = go.GetComponent<TagData>();
        od.obj = tagObj;
    }

    public static int GetTagData(GameObject go)
    {
        TagData od = go.GetComponent<TagData>();
        return od.data;
    }

    public static object GetTagObject(GameObject go)
    {
        TagData od = go.GetComponent<TagData>();
        return od.obj;
    }

    public static Canvas FindRootCanvas(Transform transform)
    {
        Canvas canvas = null;
        // Checks parents only, never the starting transform. It returns the nearest ancestor that
        // has a Canvas, which may be a nested canvas rather than the topmost one, or null if none
        // has one.
        for (Transform t = transform; t.parent != null && canvas == null; t = t.parent)
        {
            canvas = t.parent.GetComponent<Canvas>();
        }
        return canvas;
    }

    public static float CaculateCanvasScaleFactor(Vector2 designSize, Vector2 screenSize, float? matchWidthOrHeight = 0.5f)
    {
        // Blends the width and height ratios in log base 2, a geometric mean weighted by
        // matchWidthOrHeight; null means 0.5. Example: design 1280x720, screen 2560x720 and match
        // 0.5 give log2 ratios 1 and 0, blended to 0.5, so the factor is 2^0.5 ≈ 1.41.
        float mWOrH = matchWidthOrHeight ?? 0.5f;
        int baseModule = 2;

        float w_cal = Mathf.Log(screenSize.x / designSize.x, baseModule);
        float h_cal = Mathf.Log(screenSize.y / designSize.y, baseModule);
        float scaleFactorExponent = Mathf.Lerp(w_cal, h_cal, mWOrH);
        var scaleFactor = Mathf.Pow(baseModule, scaleFactorExponent);
        return scaleFactor;
    }

    public static void ResetTransformOnAttachToCanvas(GameObject go, bool fillParent)
    {
        // Local position and scale are always reset. With fillParent the RectTransform also loses
        // its size and anchored offsets, so a stretch-anchored object covers its parent.
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        if (fillParent)
        {
            var rt = go.GetComponent<RectTransform>();
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
        }
    }

    public static void DestroyChildren(GameObject go)
    {
        // DestroyImmediate removes the child at once and childCount drops, so walking backwards
        // keeps the remaining indices valid.
        for (int i = go.transform.childCount - 1; i>=0; i--)
        {
            Transform child = go.transform.GetChild(i);
            GameObject.DestroyImmediate(child.gameObject);
        }
    }

    public static void DestroyChildrenByTag(GameObject go, string tag)
    {
        for (int i = go.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = go.transform.GetChild(i);
            // Only direct children are compared; deeper objects are removed only as part of a
            // destroyed child.
            if (child.tag == tag)
            {
                GameObject.DestroyImmediate(child.gameObject);
            }
        }
    }

    public const string SCENE_SWITCHER = "SceneSwitcher";

    public static void GotoScene(string sceneName)
    {
        GotoScene(sceneName, null, 0, null);
    }

    public static void GotoScene(string name, string fromName, int arg, object data)
    {
        sceneName = name;
        fromSceneName = fromName;
        sceneArg = arg;
        sceneData = data;
        sSceneMaskOn = false;
        // A transparent mask color skips the overlay entirely and leaves sSceneMaskOn false.
        if (sceneMaskColor.a > 0)
        {
            // Instantiate names copies with a (Clone) suffix, and the leading slash limits Find to
            // root objects. An active switcher canvas already at the root is reused; otherwise one
            // is instantiated from the prefab.
            var canvas = GameObject.Find("/" + SCENE_SWITCHER + "(Clone)");
            if (canvas == null)
            {
                var prefab = ResourceManager.LoadPrefab("UIRes/Common/" + SCENE_SWITCHER, true);
                canvas = GameObject.Instantiate(prefab);
            }
            canvas.SetActive(true);
            var mask = canvas.transform.Find("mask");
            var maskImage = mask.GetComponent<Image>();
            maskImage.color = sceneMaskColor;
            sSceneMaskOn = true;
            UIAnimationManager.StartAnimation("scene_exit", canvas.transform);
        }

        // Timing starts when the load is requested. LoadSceneAsync returns at once, and the scene
        // switches later.
        sSceneLoadTime = Time.realtimeSinceStartup;
        SceneManager.LoadSceneAsync(sceneName);
    }

    public static void HandleSceneEntered()
    {
        // Without a mask from GotoScene nothing is shown, but the color is still reset so a custom
        // color set for this switch does not carry over to the next.
        if (!sSceneMaskOn)
        {
            sceneMaskColor = sDefaultMaskColor;
            return;
        }
        sSceneMaskOn = false;

        // Milliseconds between the load request and this call, e.g. 0.35 s elapsed gives 350. It
        // is logged only when DBG_SCENE_SWITCH_TIME is true.
        var sceneLoadTime = (Time.realtimeSinceStartup - sSceneLoadTime) * 1000;
        if (DBG_SCENE_SWITCH_TIME) Debug.Log("Load Scene: " + sceneName + " time=" + sceneLoadTime);

        var canvas = GameObject.Find("/" + SCENE_SWITCHER + "(Clone)");
        if (canvas == null)
        {
            var prefab = ResourceManager.LoadPrefab("UIRes/Common/" + SCENE_SWITCHER, true);
            canvas = GameObject.Instantiate(prefab);
        }
        canvas.SetActive(true);
        var mask = canvas.transform.Find("mask");
        var maskImage = mask.GetComponent<Image>();
        maskImage.color = sceneMaskColor;
        // The color is reset right after being applied, so each custom mask color lasts for one
        // scene switch.
        sceneMaskColor = sDefaultMaskColor;

        UIAnimation anim = UIAnimationManager.StartAnimation("scene_enter", canvas.transform);
        // The canvas stays active until the enter animation ends, and only then is it hidden.
        anim.endListener = delegate (UIAnimation anim2)
        {
            canvas.SetActive(false);
            sSceneMaskOn = false;
        };
    }

    public static RectTransform FindChildRectTransform(Transform root, string name)
    {
        return FindChildTransform(root, name) as RectTransform;
    }

    /// <summary>
    /// Depth-first search that checks root itself first, then returns the first match in child
    /// order. It returns null when nothing in the subtree has the name.
    /// </summary>
    public static Transform FindChildTransform(Transform root, string name)
    {
        if (root.name == name)
        {
            return root;
        }

        for (int i = 0; i < root.childCount; ++i)
        {
            Transform child = root.GetChild(i);
            Transform found = FindChildTransform(child, name);
            if (found != null)
                return found;
        }

        return null;
    }

    public static GameObject FindChild(GameObject root, string name)
    {
        if (root.name == name)
        {
            return root;
        }

        for (int i = 0; i < root.transform.childCount; ++i)
        {
            GameObject child = root.transform.GetChild(i).gameObject;
            GameObject found = FindChild(child, name);
            if (found != null)
                return found;
        }

        return null;
    }


    public static T GetComponentInViewTree<T>(GameObject root)
    {
        if (root == null)
        {
            return default(T);
        }
        T ret = root.GetComponent<T>();
        // Comparing as Component uses Unity's overloaded null check, which also treats destroyed
        // or missing components as null.
        if (ret as Component != null)
        {
            return ret;
        }

        for (int i = 0; i < root.transform.childCount; ++i)
        {
            GameObject child = root.transform.GetChild(i).gameObject;
            ret = GetComponentInViewTree<T>(child);
            if (ret as Component != null)
                return ret;
        }

        return default(T);
    }

    public static bool IsComponentEnabled<T>(GameObject go)
    {
        var cp = go.GetComponent<T>();
        var b = cp as Behaviour;
        // A missing component, or one not deriving from Behaviour such as a Renderer, reads as
        // disabled.
        return b != null && b.enabled;
    }

    public static void SetComponentEnabled<T>(GameObject go, bool enabled)
    {
        var cp = go.GetComponent<T>();
        var b = cp as Behaviour;
        if (b != null)
        {
            b.enabled = enabled;
        }
    }


    /// <summary>
    /// If you don't set the root, you'll get the exact same thing as GameObject's version.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(GameObject root, string tag)
    {
        if (root == null)
        {
            return GameObject.FindGameObjectsWithTag(tag);
        }

        // With a root, the recursive walk visits the root and every descendant, active or
        // inactive, collecting matches in depth-first order.
        List<GameObject> gos = new List<GameObject>();
        FindGameObjectsWithTag(root.transform, tag, gos);

        return gos.ToArray();
    }

    private static void FindGameObjectsWithTag(Transform tr, string tag, List<GameObject> gos)
    {
        if (tr.tag == tag)
        {
            gos.Add(tr.gameObject);
        }

        for (int i = 0; i < tr.childCount; ++i)
        {
            Transform childTr = tr.GetChild(i);

            FindGameObjectsWithTag(childTr, tag, gos);
        }
    }

    public static void SetLayerInViewTree(Transform transform, int layer)
    {
        transform.gameObject.layer = layer;

        for (int i = 0; i < transform.childCount; i++)
        {
            SetLayerInViewTree(transform.GetChild(i), layer);
        }
    }

    public static string GetPathInScene(GameObject gameObject)
    {
        return GetPathInScene(gameObject.transform);
    }

    public static string GetPathInScene(Transform transform)
    {
        // Builds the path from the leaf upward by prepending each name. A child Panel under root
        // UI gives /UI/Panel, without the scene name.
        string path = string.Empty;
        while (transform != null)
        {
            path = "/" + transform.name + path;
            transform = transform.parent;
        }

        return path;
    }

    public static void RemovePostfixCloneOfName(GameObject gameObject)
    {
        // The greedy capture removes one trailing (Clone): Dialog(Clone) becomes Dialog and
        // A(Clone)(Clone) becomes A(Clone). Names without the suffix are unchanged.
        gameObject.name = Regex.Replace(gameObject.name, @"(.*)\(Clone\)$", "$1");
    }

    public static void SetButtonEnabled(GameObject go, bool enabled)
    {
        Button btn = go.GetComponent<Button>();
        // Returning early when the state already matches also skips the SpriteGroup, so it is only
        // updated together with a real Button change.
        if (btn == null || btn.enabled == enabled)
        {
            return;
        }

        // Set 'Button'
        btn.enabled = enabled;
        // Set 'SpriteGroup' if exists on GO
        SpriteGroup gs = btn.GetComponent<SpriteGroup>();
        if (gs != null)
        {
            gs.StateEnabled = enabled;
        }
    }




    public static void AttachShaderToBundleObject(Transform tr, AssetBundle bundle)
    {
        Component[] components = tr.GetComponents<Component>();
        for (int i = components.Length - 1; i >= 0; --i)
        {
            Component c = components[i];

            if (c == null)
            {
                continue;
            }

            // Renderers are processed even when disabled, because only Behaviour components are
            // checked, and Renderer does not derive from Behaviour.
            Behaviour behaviour = c as Behaviour;
            if (behaviour != null && !behaviour.enabled)
            {
                continue;
            }

            Renderer renderer = c as Renderer;

            if (renderer != null)
            {
                // Renderer.materials gives per-renderer material instances, so the shader swap and
                // mode change affect this renderer only.
                foreach (var material in renderer.materials)
                {
                    if (material == null)
                    {
                        continue;
                    }

                    // Change shader with the same name.
                    var shader = Shader.Find(material.shader.name);
                    // Looking the shader up by name rebinds the material to the shader loaded in
                    // the running player. When none is found, the old shader is kept and the error
                    // is logged.
                    if (shader == null)
                    {
                        Debug.LogError("Cannot find shader: " + material.shader.name + " in " + tr.name);
                    }
                    else
                    {
                        material.shader = shader;
                    }
                    // Materials whose names contain #3000 are switched to premultiplied
                    // transparency whether or not the shader lookup succeeded.
                    if (material.name.Contains("#3000"))
                    {
                        MaterialUtil.SetMaterialRenderingMode(material, RenderingMode.Transparent);
                    }

                }
            }
        }

        for (int i = 0; i < tr.childCount; ++i)
        {
            AttachShaderToBundleObject(tr.GetChild(i), bundle);
        }
    }

    public static void SetFullScreenBackground(Transform bgTransform, Camera camera)
    {
        // Expects a Renderer whose material's _MainTex is a Texture2D. The quad is scaled to the
        // camera view width and sized by that texture's aspect ratio.
        Texture2D tex = bgTransform.GetComponent<Renderer>().material.GetTexture("_MainTex") as Texture2D;
        float w = tex.width;
        float h = tex.height;

        // height field for determining scale, camera size represent height here.
        float cHeight = camera.orthographicSize * 2;

        // (the height of the camera view) / (the actural logical height for rendering) = scale
        float scale = cHeight / Screen.height * (Screen.width+2);

        // width using scale
        float pWidth = scale;

        // height using scale and ratio of the image
        float pHeight = (h / w) * pWidth;

        // position the image so that it is in the center and show its bottom part
        float y = (cHeight - pHeight) / 2;

        // Example: orthographicSize 5 gives cHeight 10. On a 1920x1080 screen the width is 10 /
        // 1080 * 1922 ≈ 17.80 units, including two extra pixels' worth. A 1024x2048 texture then
        // gets height 35.59 and y = (10 - 35.59) / 2 ≈ -12.80.
        bgTransform.localPosition = new Vector3(0, y, bgTransform.localPosition.z);
        bgTransform.localScale = new Vector3(pWidth, pHeight, 1);
    }

    public static void ChangeColor(Transform tr, Color color)
    {
        // Each Renderer's material instances get the color via Material.color, and each
        // ParticleSystem's start color is set; other components are ignored.
        Component[] components = tr.GetComponents<Component>();
        for (int i = components.Length - 1; i >= 0; --i)
        {
            Component c = components[i];

            if (c == null)
            {
                continue;
            }

            {
                Renderer renderer = c as Renderer;
                if (renderer != null)
                {
                    foreach (var material in renderer.materials)
                    {
                        if (material == null)
                        {
                            continue;
                        }

                        material.color = color;
                    }
                }
            }
            {
                ParticleSystem ps = c as ParticleSystem;
                if (ps != null)
                {
                    // main is a struct, but its setters write through to the particle system, so
                    // assigning on the local copy takes effect.
                    var main = ps.main;
                    main.startColor = color;
                }
            }
        }

        for (int i = 0; i < tr.childCount; ++i)
        {
            ChangeColor(tr.GetChild(i), color);
        }
    }
}
