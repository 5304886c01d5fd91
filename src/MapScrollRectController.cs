/*
 * Awake builds a button for each level from the template and registers a sprite listener per level
 * with PrefsHelper, removed in the same order in OnDestroy. Update follows one touch: a touch that
 * starts on the map arms dragging, each move shifts the content by the finger's vertical move,
 * clamped to mMinValue..maxValue, and lifting it after a drag starts the coroutine that brings the
 * side buttons back. mMinValue stays 0 until SetLimitValue is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scrolling level map: a button for each level up to the level count, going up from firstLevelY. Scrolls the
/// content to a level, no higher than the limit of the open grade. An unlocked level's button starts that level; a
/// button shows its level unlocked as soon as it is. A finger dragged on the map scrolls it within the same limits,
/// the side buttons slide out while it drags and back once the drag has ended and their slide-out too.
/// </summary>
public class MapScrollRectController : MonoBehaviour
{
    public RectTransform content;
    //关卡按钮的模板（不激活）
    public GameObject levelButton;
    public Sprite lockedSprite;
    public Sprite unlockedSprite;
    public float firstLevelY = -23000f;
    public float levelSpacing = 115f;
    public float[] columnX = { 0f, 220f, 0f, -220f };
    //每个阶段可向上滚动到的位置，和最低的位置
    public float[] limitValues;
    public float maxValue = 23040f;

    float mMinValue;
    List<System.Action<string>> mUnlockListeners = new List<System.Action<string>>();

    //按下的位置在地图上（没有被对话框挡住）时才拖动
    bool mPressed;
    bool mDragging;
    float mLastY;
    Coroutine mShowMapButton;

    void Awake()
    {
        for (int i = 0; i < GameDataManager.instance.total_levels_count; i++)
        {
            GameObject button = Instantiate(levelButton, content);
            button.name = "Level" + (i + 1);
            button.SetActive(true);
            // Example: index 5 takes column 5 % 4 = 1, x 220, and y -23000 + 5 * 115 = -22425.
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(columnX[i % columnX.Length], firstLevelY + i * levelSpacing);
            // The for variable is shared by all iterations, so the lambda captures this copy to
            // keep its own level.
            int levelId = i;
            System.Action<string> onUnlock = key => button.GetComponent<Image>().sprite = PrefsHelper.Instance.isLevelUnlocked(levelId) ? unlockedSprite : lockedSprite;
            // Called once at once to set the first sprite; the key argument is not used.
            onUnlock(null);
            PrefsHelper.Instance.AddUnlockLevelListener(i, onUnlock);
            mUnlockListeners.Add(onUnlock);
            button.GetComponentInChildren<Text>().text = (i + 1).ToString();
            // The zero-based index stored here is what OnClickLevel reads back.
            SceneUtil.SetTagData(button, i);
            SceneUtil.AttachNguiButton(button, OnClickLevel);
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < mUnlockListeners.Count; i++)
        {
            // Listener i belongs to level i because Awake added them in level order.
            PrefsHelper.Instance.RemoveUnlockLevelListener(i, mUnlockListeners[i]);
        }
    }

    void Update()
    {
        // With no touch or several fingers nothing changes, including the pressed and dragging
        // flags.
        if (Input.touchCount != 1)
        {
            return;
        }
        Touch touch = Input.touches[0];
        if (touch.phase == TouchPhase.Began)
        {
            mPressed = IsOnMap(touch.position);
            mLastY = touch.position.y;
        }
        else if (touch.phase == TouchPhase.Moved && mPressed)
        {
            // Only the first move of a drag stops a pending show and hides the side buttons.
            if (!mDragging)
            {
                mDragging = true;
                if (mShowMapButton != null)
                {
                    StopCoroutine(mShowMapButton);
                }
                GetComponentInParent<MapLayer>().HideMapButton();
            }
            //画布和屏幕一样大：移动的像素就是内容移动的距离
            OnScroll(Mathf.Clamp(content.anchoredPosition.y + touch.position.y - mLastY, mMinValue, maxValue));
            mLastY = touch.position.y;
        }
        else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            if (mDragging)
            {
                // Only a real drag brings the buttons back; a tap never hid them.
                mShowMapButton = StartCoroutine(ShowMapButtonAfterSlideOut());
            }
            mPressed = mDragging = false;
        }
    }

    //滑出的动画还在时 MapButton.Show 不做事：等它结束再显示
    IEnumerator ShowMapButtonAfterSlideOut()
    {
        MapLayer mapLayer = GetComponentInParent<MapLayer>();
        foreach (MapButton button in mapLayer.GetComponentsInChildren<MapButton>())
        {
            // Waits on each button in turn until iTween has nothing running on it.
            while (iTween.Count(button.gameObject) != 0)
            {
                yield return null;
            }
        }
        mapLayer.ShowMapButton();
    }

    bool IsOnMap(Vector2 position)
    {
        PointerEventData pointerEvent = new PointerEventData(EventSystem.current);
        pointerEvent.position = position;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEvent, results);
        // Only the topmost hit counts, so a touch on a dialog over the map does not drag it.
        return results.Count > 0 && results[0].gameObject.transform.IsChildOf(transform);
    }

    void OnClickLevel(GameObject button)
    {
        int levelId = SceneUtil.GetTagData(button);
        if (PrefsHelper.Instance.isLevelUnlocked(levelId))
        {
            PrefsHelper.Instance.SetCurrentLevelId(levelId);
            LayerManager.sInstance.PushLayer(LayerDef.LAYER_LOADGAME);
        }
    }

    public void SetLimitValue(int grade)
    {
        // limitValues must have an entry for this grade.
        mMinValue = limitValues[grade];
    }

    public void GoToLevel(int levelId, bool animate)
    {
        // The content moves opposite to the button's y: level 5 gives 22425, then clamped between
        // mMinValue and 23040.
        float value = Mathf.Clamp(-(firstLevelY + levelId * levelSpacing), mMinValue, maxValue);
        if (animate)
        {
            // iTween calls OnScroll by name with each value in between.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", content.anchoredPosition.y,
                "to", value,
                "time", 0.5f,
                "onupdate", "OnScroll"));
        }
        else
        {
            OnScroll(value);
        }
    }

    void OnScroll(float value)
    {
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, value);
    }
}
