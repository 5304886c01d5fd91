/*
 * Runs the bubble launcher: it keeps a short queue of loaded bubbles, aims and fires the front one
 * from touch input, and manages bomb and beam special bubbles. Each frame, Update reads a single
 * touch, ignores touches that land on UI graphics, turns the touch into a direction from the first
 * slot, predicts the path and draws it as dots, and fires along that path when the finger lifts.
 * After a shot, PushUpBubble moves the waiting bubble into the firing slot and loads a new one
 * while remaining shots exceed loaded bubbles. Specials are paid from persisted stock or from full
 * energy meters fed by dropped bubbles and hits, and timed steps are chained with Invoke. gameView
 * must be assigned and InitParam called before play, and input is ignored until GainControl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class Emitter : MonoBehaviour
{
    /// <summary>
    /// Child transforms "First" and "Second" found in Awake; their local positions are the firing
    /// slot and the waiting slot.
    /// </summary>
    private Transform _firstContainer;
    private Transform _secondContainer;

    [SerializeField]
    private LineRenderer _lineRenderer;
    [SerializeField]
    private Text _bubbleCountText;

    /// <summary>
    /// PushUpBubble creates a bubble only while this exceeds _loadedBubbleCount, so remaining shots
    /// bound how many bubbles exist.
    /// </summary>
    private int _bubbleCount; //剩余球数
    private int _loadedBubbleCount; //已加载球数

    /// <summary>
    /// Index 0 is the firing slot and index 1 the waiting slot; a freshly made special pushes the
    /// others to 1 and 2. After a shot, index 0 is set to null rather than removed, and
    /// PushUpBubble's RemoveAt(0) drops it.
    /// </summary>
    public List<Bubble> _bubbleList = new List<Bubble>();

    private bool _isControlGained;
    private bool _isPressing;
    /// <summary>
    /// Updated only while the finger is down, so on the Ended frame the shot aims at the last held
    /// position.
    /// </summary>
    private Vector2 _screenPosition;

    /// <summary>
    /// Guide flags come from one-shot Prefs keys read in ShowFingerGuide and StartGuide.
    /// </summary>
    private bool needShowFingerGuide = false;
    private bool needShowBombGuide = false;
    private bool needShowBeamGuide = false;

    public FingerMove guideFinger;

    /// <summary>
    /// Seconds the guide finger has stayed paused; at 2 the finger is reset and its motion
    /// restarts.
    /// </summary>
    private float timeCounter = 0f;

    public SpriteRenderer bombRange;

    public Transform tipLine;
    public TipLinePoint[] tipLinePoints;

    /// <summary>
    /// Remembers whether "hit_1" has played, so "hit_1" and "hit_2" each play once per show/hide
    /// change of the aim line.
    /// </summary>
    private bool startBow = false;
    private Animator bowAnim;

    /// <summary>
    /// World distance between consecutive aim dots along a path segment.
    /// </summary>
    public float gap;

    /// <summary>
    /// Largest allowed tilt from straight up, in degrees; at or beyond it the aim is hidden and no
    /// shot fires.
    /// </summary>
    public float angle;

    /// <summary>
    /// Render scales for the bubble in the waiting slot and the firing slot.
    /// </summary>
    private Vector3 small = new Vector3(0.6f, 0.6f, 0.6f);
    private Vector3 big = new Vector3(1.056f, 1.056f, 1.056f);
    #region 炸弹
    private int bombCount = 0;
    private int energyBombCount = 0;
    public Text bombCountText;
    public GameObject bombMoveAnim;
    public Image bombPlus;
    public Image bombIcon;
    public Sprite[] bombIconImg;
    #endregion

    #region 光束
    public Image beamPlus;
    public Image beamIcon;
    public Sprite[] beamIconImg;
    private int beamCount = 0;
    private int energyBeamCount = 0;
    public Text beamCountText;
    public GameObject beamMoveAnim;
    #endregion

    public float animTime;
    private bool isPlayAnim = false;
    public float animDelayTime;
    /// <summary>
    /// Travel of the energy bars: local y runs from -128 when empty to 0 when full.
    /// </summary>
    private const float fullHeight = 128f;
    /// <summary>
    /// Cleared when a special is paid from a full energy meter and set again in Shoot, so the front
    /// special cannot be switched until it is fired.
    /// </summary>
    private bool canSwitchSpecial = true;

    /// <summary>
    /// Bomb meter progress; UpdateBombEnergy clamps it to GameView.EnergyBomb_TotalCount.
    /// </summary>
    [HideInInspector]
    public int dropBubbleCount = 0;
    public RectTransform energyBombImg;
    public GameObject bombFullEffect;
    public GameObject bombGuideObj;
    private Vector3 bombImgOriPos;

    /// <summary>
    /// Beam meter progress; UpdateBeamEnergy clamps it to GameView.EnergyBeam_TotalCount.
    /// </summary>
    [HideInInspector]
    public int beamBubbleCount = 0;
    public RectTransform energyBeamImg;
    public GameObject beamFullEffect;
    public GameObject beamGuideObj;
    private Vector3 beamImgOriPos;

    /// <summary>
    /// Null when the list is empty; it can also hold null between Shoot and the next PushUpBubble.
    /// </summary>
    public Bubble firstBubble
    {
        get
        {
            return _bubbleList.Count <= 0 ? null : _bubbleList[0];
        }
    }

    public Bubble secondBubble
    {
        get
        {
            return _bubbleList.Count <= 1 ? null : _bubbleList[1];
        }
    }

    public Bubble thirdBubble
    {
        get
        {
            return _bubbleList.Count <= 2 ? null : _bubbleList[2];
        }
    }

    /// <summary>
    /// Colors new bubbles are drawn from; SetSecondBubbleColorRange derives the second range from
    /// it.
    /// </summary>
    public BubbleModel.Color[] colorRange { get; set; }

    public BubbleModel.Color[] secondBubbleColorRange { get; set; }

    /// <summary>
    /// Every change, including the decrement in ClearFirstBubble, goes through this setter so the
    /// counter text stays current.
    /// </summary>
    public int bubbleCount
    {
        get
        {
            return _bubbleCount;
        }

        set
        {
            _bubbleCount = value;
            _bubbleCountText.text = _bubbleCount.ToString();
        }
    }

    /// <summary>
    /// Read only inside this class; needed by bubble creation, shot prediction and the buy dialog
    /// message.
    /// </summary>
    public GameView gameView { private get; set; }

    /// <summary>
    /// Writes the new value to Prefs before updating the field and UI, so every spend or refund is
    /// saved at once.
    /// </summary>
    public int BeamCount
    {
        get
        {
            return this.beamCount;
        }
        set
        {
            Prefs.Instance.SetInt(PrefsKeyDef.BEAM_COUNT, value);
            this.beamCount = value;
            UpdateBeamText();
        }
    }

    /// <summary>
    /// Same persist-then-refresh pattern as BeamCount, under the bomb key.
    /// </summary>
    public int BombCount
    {
        get
        {
            return this.bombCount;
        }
        set
        {
            Prefs.Instance.SetInt(PrefsKeyDef.BOMB_COUNT, value);
            this.bombCount = value;
            UpdateBombText();
        }
    }

    /// <summary>
    /// Expects children named "First", "Second" and "launcher" and an assigned tipLine; all aim
    /// dots start hidden.
    /// </summary>
    void Awake()
    {
        _firstContainer = transform.Find("First");
        _secondContainer = transform.Find("Second");
        bowAnim = transform.Find("launcher").GetComponent<Animator>();
        tipLinePoints = tipLine.GetComponentsInChildren<TipLinePoint>();
        HidePointInTipLine();
    }

    /// <summary>
    /// Adding exactly 5 fills the beam meter to its total and restarts play through
    /// gameView.StartGame(false); any other amount only loads a bubble, without removing the front
    /// one.
    /// </summary>
    internal void AddBubbleCount(int count)
    {
        bubbleCount += count;
        if(count == 5)
        {
            UpdateBeamEnergy(GameView.EnergyBeam_TotalCount, false);
            gameView.StartGame(false);
        }
        else
        {
            PushUpBubble(colorRange, false, false);
        }
    }

    public void GainControl()
    {
        _isControlGained = true;
    }

    public void ReleaseControl()
    {
        _isControlGained = false;
    }

    /// <summary>
    /// Shows the finger guide only on level id 0 and only once: the pref is cleared as soon as the
    /// guide is scheduled.
    /// </summary>
    public void ShowFingerGuide()
    {
        if(Prefs.Instance.GetBool("NeedFingerGuide", true) && PrefsHelper.Instance.GetCurrentLevelId() == 0)
        {
            needShowFingerGuide = true;
            Prefs.Instance.SetBool("NeedFingerGuide", false);
        }
        else
        {
            needShowFingerGuide = false;
        }
    }

    /// <summary>
    /// Schedules the bomb guide for level id 1 and the beam guide for level id 2, once each; they
    /// appear later in UpdateBombEnergy and UpdateBeamEnergy when the matching meter first gains.
    /// </summary>
    public void StartGuide()
    {
        if(Prefs.Instance.GetBool("NeedBombGuide", true) && PrefsHelper.Instance.GetCurrentLevelId() == 1)
        {
            needShowBombGuide = true;
            Prefs.Instance.SetBool("NeedBombGuide", false);
        }
        else
        {
            needShowBombGuide = false;
        }

        if (Prefs.Instance.GetBool("NeedBeamGuide", true) && PrefsHelper.Instance.GetCurrentLevelId() == 2)
        {
            needShowBeamGuide = true;
            Prefs.Instance.SetBool("NeedBeamGuide", false);
        }
        else
        {
            needShowBeamGuide = false;
        }
    }

    void Update()
    {
        // Input is skipped with no bubble, a selected UI object, no control or a running special
        // animation, except while the finger guide is pending, which keeps the method running.
        if (firstBubble == null || EventSystem.current.currentSelectedGameObject != null || !_isControlGained || isPlayAnim)
        {
            if(!needShowFingerGuide)
            {
                return;
            }  
        }
        bool shootable = false;
        Vector3[] points = null;
        // Only a single touch counts; two or more fingers, or none, cancel pressing without
        // firing.
        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Began ||
                Input.touches[0].phase == TouchPhase.Moved ||
                Input.touches[0].phase == TouchPhase.Stationary)
            {
                _screenPosition = Input.touches[0].position;
                _isPressing = true;
                needShowFingerGuide = false;
            }
            else if (Input.touches[0].phase == TouchPhase.Ended ||
                Input.touches[0].phase == TouchPhase.Canceled)
            {
                shootable = true;
            }
        }
        else
        {
            _isPressing = false;
        }

        //判断如果按在button上则结束操作
        if (_isPressing || shootable)
        {
            // Raycasts the touch against every loaded GraphicRaycaster, inactive ones included,
            // and the first one that reports any hit cancels both aiming and firing.
            PointerEventData pointerEvent = new PointerEventData(EventSystem.current);
            pointerEvent.position = _screenPosition;
            GraphicRaycaster[] graphicRaycasters = UnityEngine.Object.FindObjectsOfTypeAll(typeof(GraphicRaycaster)) as GraphicRaycaster[];
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            foreach (GraphicRaycaster g in graphicRaycasters)
            {
                g.Raycast(pointerEvent, raycastResults);
                if (raycastResults.Count > 0)
                {
                    _isPressing = shootable = false;
                    break;
                }
            }
        }

        // The guide finger's world position stands in for a touch to preview a path; while the
        // finger is paused the line is hidden and the 2 second timer runs.
        if(needShowFingerGuide)
        {
            if (!guideFinger.pause)
            {
                guideFinger.gameObject.SetActive(true);

                //计算指示手的轨迹
                Vector3 guidePos = guideFinger.transform.position;
                Vector2 guidedPosition = new Vector2(guidePos.x, guidePos.y);
                Vector2 launcherPosition = new Vector2(_firstContainer.position.x, _firstContainer.position.y);

                Vector2 guideDelta = guidedPosition - launcherPosition;

                Vector3 np = new Vector3(guideDelta.x, guideDelta.y, 0f);
                points = firstBubble.GetComponent<BubbleMovement>().PredictPath(np);
                UpdateLineNewRenderer(tipLine, points, np);
            }
            else
            {
                timeCounter += Time.deltaTime;
                UpdateLineNewRenderer(tipLine, null, default);
                if (timeCounter >= 2)
                {
                    timeCounter = 0f;
                    guideFinger.ResetParam();
                }
            }
        }
        else
        {
            guideFinger.gameObject.SetActive(false);
        }

        if (_isPressing || shootable)
        {
            // The aim direction is the vector from the firing slot to the touch in world space,
            // with z dropped.
            Vector3 touchWorldPosition = Camera.main.ScreenToWorldPoint(_screenPosition);
            Vector2 mousePosition = new Vector2(touchWorldPosition.x, touchWorldPosition.y);
            Vector2 launcherPosition = new Vector2(_firstContainer.position.x, _firstContainer.position.y);

            Vector2 mouseDelta = mousePosition - launcherPosition;
            Vector3 dir = new Vector3(mouseDelta.x, mouseDelta.y, 0f);

            //瞄准角度超出阈值时不显示瞄准线
            if(!CheckAngleThreshold(dir))
            {
                // Returning here also skips the shot, so a release beyond the angle limit fires
                // nothing.
                UpdateLineNewRenderer(tipLine, null, default);
                return;
            }

            points = firstBubble.GetComponent<BubbleMovement>().PredictPath(dir);
            UpdateLineNewRenderer(tipLine, points, dir);
        }
        else if (!needShowFingerGuide)
        {
            UpdateLineNewRenderer(tipLine, null, default);
        }

        // Fires along the first predicted segment rather than the raw touch, scaled to length 20;
        // a segment of (3,4,0) gives (12,16).
        if (shootable && points != null && points.Length > 1)
        {
            var dirVec = points[1] - points[0];
            var normalVec = dirVec.normalized;
            normalVec *= 20f;
            Shoot(normalVec);
            UpdateLineNewRenderer(tipLine, null, default);
        }
    }

    /// <summary>
    /// The setters write the loaded counts back to Prefs and refresh the icons; both meters are
    /// emptied before guide flags are evaluated.
    /// </summary>
    public void InitParam()
    {
        BombCount = Prefs.Instance.GetInt(PrefsKeyDef.BOMB_COUNT, 0);
        BeamCount = Prefs.Instance.GetInt(PrefsKeyDef.BEAM_COUNT, 0);
        dropBubbleCount = 0;
        UpdateBombEnergy(0, true);
        UpdateBeamEnergy(0, true);
        StartGuide();
    }

    private void UpdateLineRenderer(LineRenderer line, Vector3[] points)
    {
        if(points != null && points.Length > 1)
        {
            for(int i = 0;i < points.Length;i++)
            {
                points[i] = new Vector3(points[i].x, points[i].y, -1);
            }
            if(_bubbleList.Count > 0 && _bubbleList[0].superPower == Bubble.SuperPower.Bomb)
            {
                var pointPos = gameView.LocateBubble(points[points.Length - 1]);
                Vector2 pos = gameView.GetCellCenterWorldPosition(pointPos.y, pointPos.x);
                bombRange.transform.position = pos;
                bombRange.gameObject.SetActive(true);
            }
            line.gameObject.SetActive(true);
            line.positionCount = points.Length;
            line.SetPositions(points);
        }
        else
        {
            line.gameObject.SetActive(false);
            bombRange.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The one place aim visuals are switched. Points are moved to z = -1 in the caller's array. A
    /// bomb snaps the path end to a grid cell centre for the range marker, a beam asks
    /// BeamTipController to mark its hits, and an empty path clears both.
    /// </summary>
    private void UpdateLineNewRenderer(Transform line, Vector3[] points, Vector3 dir = default)
    {
        if(points != null && points.Length > 1)
        {
            for(int i = 0;i < points.Length;i++)
            {
                points[i] = new Vector3(points[i].x, points[i].y, -1);
            }
            if(_bubbleList.Count > 0 && firstBubble.superPower == Bubble.SuperPower.Bomb)
            {
                var pointPos = gameView.LocateBubble(points[points.Length - 1]);
                Vector2 pos = gameView.GetCellCenterWorldPosition(pointPos.y, pointPos.x);
                bombRange.transform.position = pos;
                bombRange.gameObject.SetActive(true);
            }
            else if(_bubbleList.Count > 0 && firstBubble.superPower == Bubble.SuperPower.Beam)
            {
                BeamTipController.Instance.ShowTip(firstBubble.GetHits(dir));
            }
            ShowPointInTipLine(line, points);
            line.gameObject.SetActive(true);

            if(!startBow)
            {
                startBow = true;
                bowAnim.Play("hit_1");
            }
        }
        else
        {
            line.gameObject.SetActive(false);
            bombRange.gameObject.SetActive(false);
            BeamTipController.Instance.ShowTip(null);

            if(startBow)
            {
                startBow = false;
                bowAnim.Play("hit_2");
            }
        }
    }

    /// <summary>
    /// Places dots every gap units along each segment, stepping while the direction from the
    /// current dot to the segment end still equals the segment direction; Vector3 equality in Unity
    /// is approximate. For a segment from (0,0) to (0,1) with gap 0.4, dots land at 0, 0.4 and 0.8,
    /// then the direction flips at 1.2 and the loop ends.
    /// </summary>
    private void ShowPointInTipLine(Transform lineRoot, Vector3[] points)
    {
        bool isBeam = firstBubble.superPower == Bubble.SuperPower.Beam;
        Vector3 normal = Vector3.zero;
        Vector3 tempNormal = Vector3.zero;

        Vector3 temp = points[0];
        int pointCount = 0;
        for (int i = 0; i < points.Length-1; i++)
        {
            var dirVec = points[i+1] - points[i];
            normal = dirVec.normalized;
            temp = points[i];

            //直线
            do
            {
                tempNormal = (points[i+1] - temp).normalized;
                if(normal == tempNormal)
                {
                    tipLinePoints[pointCount].Show(pointCount, temp, isBeam);
                    pointCount++;
                    temp += (normal*gap);
                }
            }while(normal == tempNormal);

            // On the last segment one more dot goes at the stepped position past the end, but only
            // when its x lies within ±4.93.
            if(i == points.Length-2 && (temp.x >= -4.93f && temp.x <= 4.93f))
            {
                tipLinePoints[pointCount].Show(pointCount, temp, isBeam);
                pointCount++;
            }
        }

        // Hides surplus dots from the end of the array down to pointCount by passing index -1.
        for(int i = tipLinePoints.Length;i > pointCount;i--)
        {
            tipLinePoints[i-1].Show(-1, temp, false);
        }
    }

    private void HidePointInTipLine()
    {
        for(int i = 0;i < tipLinePoints.Length; i++)
        {
            tipLinePoints[i].Hide();
        }
    }

    /// <summary>
    /// FromToRotation from up gives a z angle in [0,360), mapped to (-180,180]: a direction of
    /// (1,1) gives 315, then -45, which passes when angle is above 45; straight down gives 180 and
    /// fails.
    /// </summary>
    private bool CheckAngleThreshold(Vector2 dir)
    {
        float angle = Quaternion.FromToRotation(Vector3.up, dir).eulerAngles.z;
        if(angle > 180) {angle -= 360f;}
        if(Mathf.Abs(angle) >= this.angle) {return false;}
        return true;
    }

    /// <summary>
    /// Logs an analytics event for a fired special, hooks AddBeamBubbleCount to the bubble's hit
    /// report before launch, then frees special switching and empties the firing slot.
    /// </summary>
    private void Shoot(Vector2 dir)
    {
        int levelId = PrefsHelper.Instance.GetCurrentLevelId();
        if(firstBubble.superPower == Bubble.SuperPower.Bomb)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("use_bomb level" + levelId);
        }
        else if(firstBubble.superPower == Bubble.SuperPower.Beam)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("use_beam level" + levelId);
        }
        firstBubble.onBubbleHit += AddBeamBubbleCount;
        firstBubble.GetComponent<BubbleMovement>().ShootBubble(dir);
        canSwitchSpecial = true;
        ClearFirstBubble();
    }

    /// <summary>
    /// Slot 0 becomes null but stays in the list until PushUpBubble removes it. With state true a
    /// shot is spent, and reaching exactly 10 remaining shows the drop tip and the buy button.
    /// </summary>
    private void ClearFirstBubble(bool state = true)
    {
        _bubbleList[0] = null;
        if(state)
        {
            bubbleCount--;
            if(bubbleCount == 10)
            {
                DropTipDialog.Instance.Show(4, 0);
                BuyNormalBubbleTip.Instance.ShowBuyButton();
            }
        }
        _loadedBubbleCount--;
    }

    /// <summary>
    /// A shot with no hits resets the beam meter unless it is already full; hits show a score from
    /// MathHelper and add one beam point unless the shot was itself a beam.
    /// </summary>
    private void AddBeamBubbleCount(int hitBubbleCount, Bubble.SuperPower power)
    {
        if(hitBubbleCount <= 0 && beamBubbleCount < GameView.EnergyBeam_TotalCount)
        {
            UpdateBeamEnergy(0, true);
        }
        else if(hitBubbleCount > 0)
        {
            int score = MathHelper.GetScoreByHit(hitBubbleCount);
            GameScoreManager.Instance.ShowCurrentScore(score);

            if(power != Bubble.SuperPower.Beam)
            {
                UpdateBeamEnergy(1);
            }
        }
    }

    /// <summary>
    /// Destroys every bubble still in the list, empties it, zeroes the loaded count and drops
    /// control, so PushUpBubble can load afresh.
    /// </summary>
    public void ResetParam()
    {
        _loadedBubbleCount = 0;

        for (int i = 0; i < _bubbleList.Count; i++)
        {
            if (_bubbleList[i] != null)
            {
                Destroy(_bubbleList[i].gameObject);
            }
        }
        _bubbleList.Clear();


        ReleaseControl();
    }

    /// <summary>
    /// Called after a shot with removeFirst true to drop the null slot. Example: bubbleCount 2 with
    /// two loaded; a shot makes it 1 remaining and 1 loaded, so 1 - 1 = 0 and no new bubble is
    /// made, leaving only the waiting bubble.
    /// </summary>
    public void PushUpBubble(BubbleModel.Color[] currentColorRange,
        bool removeFirst = true, bool decreaseColorRange = false)
    {
        if (removeFirst)
        {
            _bubbleList.RemoveAt(0);
        }

        // A new bubble is made only when shots remain unloaded and at most one bubble is queued;
        // it waits in the second slot with its collider off and stays hidden until the front
        // bubble's tween ends.
        if (_bubbleCount - _loadedBubbleCount > 0 && _bubbleList.Count <= 1)
        {
            _loadedBubbleCount++;

            Bubble bubble = Factory.Instance.CreateBubble().GetComponent<Bubble>();
            bubble.name = "Bubble";
            bubble.transform.parent = transform;
            bubble.transform.localPosition = new Vector3(_secondContainer.localPosition.x,
                _secondContainer.localPosition.y, -1f);
            bubble.bubbleModel = BubbleModel.CreateRandomBubbleModel(currentColorRange);
            // Records colorRange without the new bubble's first color as secondBubbleColorRange.
            if(decreaseColorRange)
            {
                SetSecondBubbleColorRange(bubble.bubbleModel.colors[0]);
            }
            bubble.gameView = gameView;
            bubble.Build();
            bubble.GetComponent<SortingGroup>().sortingOrder = -5;
            bubble.collider.enabled = false;
            _bubbleList.Add(bubble);

            bubble.gameObject.SetActive(false);
        }

        // A newly promoted normal bubble sets the dot color from its own first color.
        if(this._bubbleList[0] != null)
        {
            SetLineColor(Bubble.SuperPower.None);
        }

        if(firstBubble != null)
        {
            firstBubble.gameObject.SetActive(true);
        }

        // Named tween that moves the front bubble to the firing slot at speed 10, keeping its z;
        // on completion iTween calls OnFirstBubbleEnd on this object by name.
        Hashtable moveToHash = new Hashtable();
        moveToHash.Add("name", "PushUpBubble");
        moveToHash.Add("islocal", true);
        moveToHash.Add("position", new Vector3(this._firstContainer.transform.localPosition.x,
            _firstContainer.transform.localPosition.y, firstBubble.transform.localPosition.z));
        moveToHash.Add("speed", 10f);
        moveToHash.Add("easetype", iTween.EaseType.linear);
        moveToHash.Add("oncompletetarget", this.gameObject);
        moveToHash.Add("oncomplete", "OnFirstBubbleEnd");
        iTween.MoveTo(this.firstBubble.gameObject, moveToHash);

        SetBubbleScale();
    }

    /// <summary>
    /// Reached only by name from the PushUpBubble tween, so renaming it breaks the reveal of the
    /// waiting bubble.
    /// </summary>
    private void OnFirstBubbleEnd()
    {
        if (secondBubble != null)
        {
            secondBubble.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Copies colorRange minus entries equal to color into an array one shorter; [R,G,B] with G
    /// gives [R,B].
    /// </summary>
    private void SetSecondBubbleColorRange(BubbleModel.Color color)
    {
        int colorCount = colorRange.Length;
        int count = 0;
        secondBubbleColorRange = new BubbleModel.Color[colorCount-1];
        for(int i = 0;i < colorCount;i++)
        {
            if(colorRange[i] != color)
            {
                secondBubbleColorRange[count++] = colorRange[i];
            }
        }
    }

    /// <summary>
    /// Normal bubbles color the dots from their first model color and specials use the superpower
    /// color; the change goes through static TipLinePoint.ChangeLineColor.
    /// </summary>
    private void SetLineColor(Bubble.SuperPower power = Bubble.SuperPower.None)
    {
        Color color;
        if(power == Bubble.SuperPower.None)
        {
            color = ColorHelper.ColorToUnityColor(this._bubbleList[0].bubbleModel.colors[0]);
        }
        else
        {
            color = ColorHelper.GetSuperPowerColor(power);
        }
        TipLinePoint.ChangeLineColor(color);
    }

    /// <summary>
    /// Does nothing without control, with fewer than two bubbles, or when the front bubble is
    /// special. Otherwise it swaps slots 0 and 1, refreshes color and scale, and tweens both to
    /// their new slots at speed 10 with no completion callback.
    /// </summary>
    public void SwapBubble()
    {
        if (!_isControlGained || _bubbleList.Count < 2)
        {
            return;
        }

        if (_bubbleList[0].superPower != Bubble.SuperPower.None)
        {
            return;
        }

        GameMain.Instance.PlaySound("change");
        Bubble temp = _bubbleList[0];
        _bubbleList[0] = _bubbleList[1];
        _bubbleList[1] = temp;

        SetLineColor();
        SetBubbleScale();
        
        Hashtable moveToHash = new Hashtable();
        moveToHash.Add("islocal", true);
        moveToHash.Add("position", new Vector3(this._firstContainer.transform.localPosition.x,
            _firstContainer.transform.localPosition.y, firstBubble.transform.localPosition.z));
        moveToHash.Add("speed", 10f);
        moveToHash.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(this.firstBubble.gameObject, moveToHash);
        moveToHash = new Hashtable();
        moveToHash.Add("islocal", true);
        moveToHash.Add("position", new Vector3(this._secondContainer.transform.localPosition.x,
            _secondContainer.transform.localPosition.y, secondBubble.transform.localPosition.z));
        moveToHash.Add("speed", 10f);
        moveToHash.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(this.secondBubble.gameObject, moveToHash);
    }

    /// <summary>
    /// The front bubble is drawn at 1.056 scale and the waiting one at 0.6.
    /// </summary>
    private void SetBubbleScale()
    {
        if(firstBubble != null)
        {
            firstBubble.SetRenderScale(big);
        }
        if(secondBubble != null)
        {
            secondBubble.SetRenderScale(small);
        }
    }

    #region 炸弹的监听
    /// <summary>
    /// A normal front bubble is paid for and, after animTime, a bomb is made in front of it; a
    /// front bomb is cancelled, destroyed and refunded; a front beam is refunded and turned into a
    /// bomb after animTime. Ignored during animations and while switching is locked.
    /// </summary>
    public void OnClickBomb()
    {
        if(firstBubble != null && canSwitchSpecial && !isPlayAnim)
        {
            GameMain.Instance.PlaySound("item");
            if(firstBubble.superPower == Bubble.SuperPower.None)
            {
                if(UseBombBubble())
                {
                    PlayBombAnim(true);
                    Invoke("CreateBombBubble", animTime);
                }
            }
            else if (firstBubble.superPower == Bubble.SuperPower.Bomb)
            {
                Destroy(firstBubble.gameObject);
                ChangeBubbleList();
                BombCount += 1;
            }
            else
            {
                if(UseBombBubble())
                {
                    BeamCount += 1;
                    PlayBombAnim(true);
                    Invoke("ChangeToBombBubble", animTime);
                }
            }
        }
    }

    /// <summary>
    /// isPlayAnim blocks Update's input and both click handlers until AfterBombMoveAnim clears it.
    /// </summary>
    private void PlayBombAnim(bool state)
    {
        bombMoveAnim.SetActive(state);
        isPlayAnim = state;
    }

    /// <summary>
    /// Reached by Invoke after animTime; chains AfterBombMoveAnim after animDelayTime.
    /// </summary>
    private void ChangeToBombBubble()
    {
        ChangeRenderobj(Bubble.SuperPower.Bomb);
        Invoke("AfterBombMoveAnim", animDelayTime);
    }

    /// <summary>
    /// Reached by Invoke after animTime; the bomb is made at once and upgraded after animDelayTime.
    /// </summary>
    private void CreateBombBubble()
    {
        CreateSpecialBubble(Bubble.SuperPower.Bomb);
        Invoke("AfterBombMoveAnim", animDelayTime);
    }

    /// <summary>
    /// Last step of the bomb sequence: sets dot color, upgrades the bubble and ends the animation
    /// lock.
    /// </summary>
    private void AfterBombMoveAnim()
    {
        UpdateSpecialBubbleParam(Bubble.SuperPower.Bomb);
        PlayBombAnim(false);
    }

    /// <summary>
    /// Undoes the loaded count CreateSpecialBubble added, then removes slot 0; with two bubbles
    /// left nothing new is made and the old front bubble slides back.
    /// </summary>
    private void ChangeBubbleList()
    {
        _loadedBubbleCount--;
        PushUpBubble(colorRange);
    }

    /// <summary>
    /// A full energy meter is used first, emptying it and locking switching until the next shot;
    /// otherwise one stocked bomb is spent; with neither, the buy dialog opens with message type 0
    /// and nothing is spent.
    /// </summary>
    private bool UseBombBubble()
    {
        if(dropBubbleCount >= GameView.EnergyBomb_TotalCount)
        {
            UpdateBombEnergy(0, true);
            canSwitchSpecial = false;
        }
        else if(BombCount > 0)
        {
            BombCount -= 1;
        }
        else
        {
            SetMsg(0);
            LayerManager.sInstance.PushLayer(LayerDef.LAYER_BUBBLEBUYDIALOG, gameView.msg);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Creates gameView.msg on first use. Type 2 changes only the text, keeping arg1 and arg2 from
    /// before, and unknown types leave the message as it was.
    /// </summary>
    public void SetMsg(int type)
    {
        if(gameView.msg == null)
        {
            gameView.msg = new Message();
        }
        switch(type)
        {
            case 0:
                gameView.msg.arg1 = 0;
                gameView.msg.arg2 = 10;
                gameView.msg.extra = "Explodes nearby bubbles";     //炸弹加10个
                break;
            case 1:
                gameView.msg.arg1 = 1;
                gameView.msg.arg2 = 12;
                gameView.msg.extra = "Blasts everything in its way"; //光束
                break;
            case 2:
                gameView.msg.extra = "10 Shots Left"; //增加泡泡发射次数
                break;
            case 3:
                gameView.msg.arg1 = 3;
                gameView.msg.arg2 = 15;
                gameView.msg.extra = "Get 5 extra moves\n+ free Beam";
                break;
        }
    }

    /// <summary>
    /// Shows the count when stock is above zero and the plus icon otherwise; bombIconImg needs at
    /// least two sprites.
    /// </summary>
    private void UpdateBombText()
    {
        if(BombCount > 0)
        {
            bombCountText.text = BombCount.ToString();
            bombCountText.gameObject.SetActive(true);
            bombPlus.gameObject.SetActive(false);
            bombIcon.sprite = bombIconImg[1];
        }
        else
        {
            bombCountText.gameObject.SetActive(false);
            bombPlus.gameObject.SetActive(true);
            bombIcon.sprite = bombIconImg[0];
        }
    }
    #endregion

    #region 生成炸弹/光束泡泡
    /// <summary>
    /// Builds the special directly in the firing slot with no tween and puts it at index 0, so the
    /// old front and waiting bubbles become 1 and 2 and are hidden. The loaded count rises to match
    /// the decrement made when it is fired or cancelled.
    /// </summary>
    private void CreateSpecialBubble(Bubble.SuperPower power)
    {
        _loadedBubbleCount++;

        Bubble bubble = Factory.Instance.CreateBubble().GetComponent<Bubble>();
        bubble.name = power.ToString() + "Bubble";
        bubble.transform.parent = transform;
        bubble.transform.localPosition = new Vector3(_firstContainer.localPosition.x,
            _firstContainer.localPosition.y, -1f);
        bubble.bubbleModel = new BubbleModel();
        bubble.gameView = gameView;
        bubble.Build(power);
        bubble.GetComponent<SortingGroup>().sortingOrder = -5;
        bubble.collider.enabled = false;
        Bubble[] origin = _bubbleList.ToArray();
        _bubbleList.Clear();
        _bubbleList.Add(bubble);
        for(int i = 0;i < origin.Length;i++)
        {
            _bubbleList.Add(origin[i]);
        }

        if(this.secondBubble != null)
        {
            secondBubble.gameObject.SetActive(false);
        }

        if(this.thirdBubble != null)
        {
            thirdBubble.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 炸弹/光束的消息响应函数
    /// <summary>
    /// After a purchase adds stock, the matching click handler runs at once and spends one of it;
    /// type 0 is bomb and 1 is beam.
    /// </summary>
    public void SetSpecialBubbleCount(int type, int num)
    {
        switch(type)
        {
            case 0:
                BombCount += num;
                OnClickBomb();
                break;
            case 1:
                BeamCount += num;
                OnClickBeam();
                break;
        }
    }
    #endregion

    #region 光束的监听
    /// <summary>
    /// Mirror of OnClickBomb: a normal front bubble gets a beam in front, a front beam is cancelled
    /// and refunded, and a front bomb is refunded and turned into a beam.
    /// </summary>
    public void OnClickBeam()
    {
        if(firstBubble != null && canSwitchSpecial && !isPlayAnim)
        {
            GameMain.Instance.PlaySound("item");
            if(firstBubble.superPower == Bubble.SuperPower.None)
            {
                if(UseBeamBubble()) {
                    PlayBeamAnim(true);
                    Invoke("CreateBeamBubble", animTime);
                }
            }
            else if (firstBubble.superPower == Bubble.SuperPower.Beam)
            {
                Destroy(firstBubble.gameObject);
                ChangeBubbleList();
                BeamCount += 1;
            }
            else
            {
                if(UseBeamBubble())
                {
                    BombCount += 1;
                    PlayBeamAnim(true);
                    Invoke("ChangeToBeamBubble", animTime);
                }
            }
        }
    }

    /// <summary>
    /// Shares isPlayAnim with PlayBombAnim, so either animation blocks both specials.
    /// </summary>
    private void PlayBeamAnim(bool state)
    {
        beamMoveAnim.SetActive(state);
        isPlayAnim = state;
    }

    /// <summary>
    /// Reached by Invoke after animTime; chains AfterBeamMoveAnim after animDelayTime.
    /// </summary>
    private void ChangeToBeamBubble()
    {
        ChangeRenderobj(Bubble.SuperPower.Beam);
        Invoke("AfterBeamMoveAnim", animDelayTime);
    }

    /// <summary>
    /// Reached by Invoke after animTime; the beam bubble is made at once and upgraded after
    /// animDelayTime.
    /// </summary>
    private void CreateBeamBubble()
    {
        CreateSpecialBubble(Bubble.SuperPower.Beam);
        Invoke("AfterBeamMoveAnim", animDelayTime);
    }

    /// <summary>
    /// Last step of the beam sequence: sets dot color, upgrades the bubble and ends the animation
    /// lock.
    /// </summary>
    private void AfterBeamMoveAnim()
    {
        UpdateSpecialBubbleParam(Bubble.SuperPower.Beam);
        PlayBeamAnim(false);
    }

    private void ChangeRenderobj(Bubble.SuperPower power)
    {
        firstBubble.ChangeRenderObject(power);
    }

    /// <summary>
    /// The line color changes before the upgrade, so the aim reflects the special as soon as the
    /// lock ends.
    /// </summary>
    private void UpdateSpecialBubbleParam(Bubble.SuperPower power)
    {
        SetLineColor(power);
        firstBubble.UpgradeBubble(power);
    }

    /// <summary>
    /// Same order as UseBombBubble, using the beam meter, beam stock and message type 1.
    /// </summary>
    private bool UseBeamBubble()
    {
        if(beamBubbleCount >= GameView.EnergyBeam_TotalCount)
        {
            UpdateBeamEnergy(0, true);
            canSwitchSpecial = false;
        }
        else if(BeamCount > 0)
        {
            BeamCount -= 1;
        }
        else
        {
            SetMsg(1);
            LayerManager.sInstance.PushLayer(LayerDef.LAYER_BUBBLEBUYDIALOG, gameView.msg);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Shows the beam count when stock is above zero and the plus icon otherwise; beamIconImg needs
    /// at least two sprites.
    /// </summary>
    private void UpdateBeamText()
    {
        if(BeamCount > 0)
        {
            beamCountText.text = BeamCount.ToString();
            beamCountText.gameObject.SetActive(true);
            beamPlus.gameObject.SetActive(false);
            beamIcon.sprite = beamIconImg[1];
        }
        else
        {
            beamCountText.gameObject.SetActive(false);
            beamPlus.gameObject.SetActive(true);
            beamIcon.sprite = beamIconImg[0];
        }
    }
    #endregion

    #region UI元素的响应事件
    /// <summary>
    /// Adds dropCount, or resets to zero when clear is set, then clamps at the total. Example with
    /// a total of 20: 18 then +5 gives 23, and 23 - 5 = 18 is below 20, so the sound plays once and
    /// the value clamps to 20; a later +3 gives 23 - 3 = 20, so no sound. The bomb guide shows on
    /// the first positive gain while it is scheduled.
    /// </summary>
    public void UpdateBombEnergy(int dropCount, bool clear = false)
    {
        if(needShowBombGuide && dropCount > 0)
        {
            bombGuideObj.SetActive(true);
            needShowBombGuide = false;
        }
        dropBubbleCount += dropCount;
        if(clear) dropBubbleCount = 0;
        if(dropBubbleCount >= GameView.EnergyBomb_TotalCount)
        {
            if(dropBubbleCount - dropCount < GameView.EnergyBomb_TotalCount)
            {
                GameMain.Instance.PlaySound("energy");
            }
            energyBombCount = 1;
            dropBubbleCount = GameView.EnergyBomb_TotalCount;
            bombFullEffect.SetActive(true);
            bombIcon.sprite = bombIconImg[1];
        }
        else
        {
            energyBombCount = 0;
            bombFullEffect.SetActive(false);
            UpdateBombText();
        }
        ChangeBombImgPosition(dropBubbleCount*1f/GameView.EnergyBomb_TotalCount);
    }

    /// <summary>
    /// Maps rate 0..1 to a y of -128..0, so rate 0.5 gives -64, and tweens there over 0.3 seconds
    /// from the current y.
    /// </summary>
    private void ChangeBombImgPosition(float rate)
    {
        bombImgOriPos = energyBombImg.localPosition;
        iTween.ValueTo(gameObject, iTween.Hash(
                                        "from", bombImgOriPos.y,
                                        "to", -fullHeight+fullHeight*rate,
                                        "time", 0.3f,
                                        "onupdate", "OnBombImgPosChange",
                                        "onupdatetarget", gameObject
        ));
    }

    /// <summary>
    /// iTween callback reached by name; keeps the x and z captured when the tween started.
    /// </summary>
    private void OnBombImgPosChange(float value)
    {
        energyBombImg.localPosition = new Vector3(bombImgOriPos.x, value, bombImgOriPos.z);
    }

    /// <summary>
    /// Same fill, clamp and sound logic as UpdateBombEnergy for the beam meter; the beam guide
    /// shows only when exactly one point is added.
    /// </summary>
    public void UpdateBeamEnergy(int beamCount, bool clear = false)
    {
        if(needShowBeamGuide && beamCount == 1)
        {
            beamGuideObj.SetActive(true);
            needShowBeamGuide = false;
        }
        beamBubbleCount += beamCount;
        if(clear) beamBubbleCount = 0;
        if(beamBubbleCount >= GameView.EnergyBeam_TotalCount)
        {
            if(beamBubbleCount - beamCount < GameView.EnergyBeam_TotalCount)
            {
                GameMain.Instance.PlaySound("energy");
            }
            energyBeamCount = 1;
            beamBubbleCount = GameView.EnergyBeam_TotalCount;
            beamFullEffect.SetActive(true);
            beamIcon.sprite = beamIconImg[1];
        }
        else
        {
            energyBeamCount = 0;
            beamFullEffect.SetActive(false);
            UpdateBeamText();
        }
        ChangeBeamImgPosition(beamBubbleCount*1f/GameView.EnergyBeam_TotalCount);
    }

    /// <summary>
    /// Same mapping as ChangeBombImgPosition, applied to the beam bar.
    /// </summary>
    private void ChangeBeamImgPosition(float rate)
    {
        beamImgOriPos = energyBeamImg.localPosition;
        iTween.ValueTo(gameObject, iTween.Hash(
                                        "from", beamImgOriPos.y,
                                        "to", -fullHeight+fullHeight*rate,
                                        "time", 0.3f,
                                        "onupdate", "OnBeamImgPosChange",
                                        "onupdatetarget", gameObject
        ));
    }

    /// <summary>
    /// iTween callback reached by name for the beam bar.
    /// </summary>
    private void OnBeamImgPosChange(float value)
    {
        energyBeamImg.localPosition = new Vector3(beamImgOriPos.x, value, beamImgOriPos.z);
    }
    #endregion
}
