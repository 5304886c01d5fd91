/*
 * Controls one bubble: it builds the bubble's visuals from its model, and when a shot bubble stops
 * it works out and applies what that bubble destroys. BubbleStopped branches on superPower to
 * beam, bomb or colour-match handling. Each branch reports a hit count through onBubbleHit, then
 * starts a coroutine that hides the shot bubble, calls TakeHit on its targets in timed waves,
 * calls gameView.BubbleStop and sets effectEnd. The shot bubble's own SelfBlast waits on effectEnd
 * before it destroys itself, while bubbles it hits are destroyed at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

[ExecuteInEditMode]
public class Bubble : MonoBehaviour
{
    public enum SuperPower { None, Bomb, Beam }
    public static float radiusBeforeShoot = 0.1f;
    private GameObject _renderObject;
    private List<BubbleObstacle> _obstacles;
    private CircleCollider2D _collider;
    [SerializeField]
    private BubbleModel _bubbleModel;
    /// <summary>
    /// Resources path prefix for the explosion and laser effect prefabs spawned in SelfBlast and
    /// ShowBeamLazer.
    /// </summary>
    public const string effectDir = "Effects/NewBubble/";
    /// <summary>
    /// The bomb or laser-stand child made by CreateEffect; ChangeRenderObject destroys it and makes
    /// a new one.
    /// </summary>
    private GameObject effect;
    /// <summary>
    /// Invoked at most once per stop with the hit count and power; BubbleStopped and
    /// BubbleEndBottom null it afterwards so a later resolution cannot report again.
    /// </summary>
    public System.Action<int, SuperPower> onBubbleHit;
    /// <summary>
    /// Incremented by BeamHit per target and by BeamUpdate per overlap.
    /// </summary>
    private int hitBubbleTotal;
    /// <summary>
    /// Gate read by DestroySelfDelay; the effect coroutines and ColorMatched set it true once all
    /// their waves are done.
    /// </summary>
    private bool effectEnd;

    public GameView gameView { get; set; }
    public CircleCollider2D collider { get { return _collider; } }
    public BubbleModel bubbleModel
    {
        get { return _bubbleModel; }
        set { _bubbleModel = value; }
    }
    public SuperPower superPower { get; private set; }

    public List<BubbleObstacle> obstacles
    {
        get { return _obstacles; }
    }

    void Awake()
    {
        _collider = GetComponent<CircleCollider2D>();
    }

    public void UpgradeBubble(SuperPower power)
    {
        superPower = power;
    }

    public void AddObstacle(Type obstacleType)
    {
        // The prefab is found by the obstacle type's name under Bubbles/; if none exists, nothing
        // is added and _obstacles stays as it was, possibly null.
        GameObject prefab = Resources.Load<GameObject>("Bubbles/" + obstacleType.ToString());
        if (prefab != null)
        {
            if (_obstacles == null)
            {
                _obstacles = new List<BubbleObstacle>();
            }
            BubbleObstacle obstacle = Instantiate(prefab).GetComponent<BubbleObstacle>();
            obstacle.bubble = this;
            obstacle.transform.parent = transform;
            // Each new obstacle sits 0.1 further along negative z: the first at -0.1, the second
            // at -0.2, the third at -0.3.
            obstacle.transform.localPosition = new Vector3(0, 0, -0.1f * (_obstacles.Count + 1));
            _obstacles.Add(obstacle);

            // An obstacle in Replace mode takes the place of the base colour visual, so that
            // visual is removed and _renderObject is left null.
            if (obstacle.renderMode == BubbleObstacle.RenderMode.Replace && _renderObject != null)
            {
                // The class runs in edit mode too, where Destroy may not be used, so
                // DestroyImmediate is used when the game is not playing.
                if (Application.isPlaying)
                    Destroy(_renderObject);
                else
                    DestroyImmediate(_renderObject);
                _renderObject = null;
            }
        }
    }

    /// <summary>
    /// Needs Build(power) to have run first, since it reuses that call's SpecialBubble visual and
    /// effect child.
    /// </summary>
    public void ChangeRenderObject(SuperPower power)
    {
        _renderObject.GetComponent<SpecialBubble>().SetSprite(power);
        Destroy(effect.gameObject);
        CreateEffect(power);
    }

    public void Build(SuperPower power)
    {
        GameObject prefab = Resources.Load<GameObject>("Bubbles/SpecialBubble");
        _renderObject = Instantiate(prefab);
        _renderObject.GetComponent<SpecialBubble>().SetSprite(power);
        _renderObject.transform.parent = transform;
        _renderObject.transform.localPosition = new Vector3();
        CreateEffect(power);
        gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = GameView.BUBBLE_SORTING_ORDER;
    }

    /// <summary>
    /// Only Bomb gets the bomb child; every other power, None included, gets the laser stand.
    /// </summary>
    private void CreateEffect(SuperPower power)
    {
        //以下是炸彈
        if (power == SuperPower.Bomb)
        {
            effect = Instantiate(Resources.Load<GameObject>("Bubbles/Bomb"), transform);
        }
        //以下是雷射
        else
        {
            effect = Instantiate(Resources.Load<GameObject>("Bubbles/LaserStand"), transform);
        }
    }

    /// <summary>
    /// Builds a normal bubble: one colour loads SoleColor, two or more load DualColor. Each special
    /// effect type becomes an obstacle by name, e.g. a value named X maps to type XObstacle. Names
    /// with no such type are skipped.
    /// </summary>
    public void Build()
    {
        if (bubbleModel.colors != null && bubbleModel.colors.Length > 0)
        {
            GameObject prefab = Resources.Load<GameObject>("Bubbles/" + (bubbleModel.colors.Length > 1 ? "DualColor" : "SoleColor"));
            _renderObject = Instantiate(prefab);
            _renderObject.GetComponent<ColorBubble>().SetColors(bubbleModel.colors);
            _renderObject.transform.parent = transform;
            _renderObject.transform.localPosition = new Vector3();
        }

        if (bubbleModel.specialEffectTypes != null && bubbleModel.specialEffectTypes.Length > 0)
        {
            foreach (BubbleModel.SpecialEffectType specialEffectType in bubbleModel.specialEffectTypes)
            {
                Type type;
                type = Type.GetType(specialEffectType.ToString() + "Obstacle");
                if (type != null)
                {
                    AddObstacle(type);
                }
            }
        }
        // The SortingGroup makes the bubble and all its children sort as one unit at
        // BUBBLE_SORTING_ORDER.
        gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = GameView.BUBBLE_SORTING_ORDER;
    }

    /// <summary>
    /// Clears the callback first, so a bubble leaving through the bottom reports no hit.
    /// </summary>
    public void BubbleEndBottom()
    {
        onBubbleHit = null;
        DestroySelf();
        gameView.BubbleStop(this);
    }

    /// <summary>
    /// The velocity is used only by the beam branch, as the beam's direction.
    /// </summary>
    public void BubbleStopped(Vector2 velocity)
    {
        if (superPower == SuperPower.Beam)
        {
            BeamStopped(velocity);
        }
        else if (superPower == SuperPower.Bomb)
        {
            BombStopped();
        }
        else
        {
            ColorNewMatched();
        }
        onBubbleHit = null;
        // Puts the sorting order back to the board value once the stop is resolved.
        GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = GameView.BUBBLE_SORTING_ORDER;
    }

    public void BeamHit(Bubble[] bubbles)
    {
        if (bubbles != null && bubbles.Length > 0)
        {
            int i;
            for (i = 0; i < bubbles.Length; i++)
            {
                var bubble = bubbles[i];
                // Ripples before TakeHit, so the neighbours are found while the target still holds
                // its cell; TakeHit can remove it from the grid.
                bubble.RippleNeighbors();
                bubble.TakeHit(this, Bubble.SuperPower.Beam);
                hitBubbleTotal++;
            }
        }
    }

    public Bubble[] GetHits(Vector2 dir)
    {
        List<Bubble> bubbles = new List<Bubble>();
        Vector3 pos = transform.position;
        Vector2 center = new Vector2(pos.x, pos.y);
        float radius = collider.radius;
        // Sweeps a circle the size of this bubble's collider along dir with no distance limit,
        // hitting only the Bubbles layer. Each hit collider is expected to carry a Bubble
        // component.
        RaycastHit2D[] hits = Physics2D.CircleCastAll(center, radius, dir, Mathf.Infinity, LayerMask.GetMask("Bubbles"));
        foreach (var hit in hits)
            bubbles.Add(hit.collider.GetComponent<Bubble>());
        return bubbles.ToArray();
    }

    #region beam

    public void BeamUpdate(Vector2 velocity)
    {
        Vector2 pos = collider.transform.position;
        float radius = collider.radius;
        LayerMask layer = LayerMask.GetMask("Bubbles");
        // Finds every Bubble-layer collider overlapping this bubble's circle at its current
        // position; its own collider is skipped below.
        Collider2D[] hits = Physics2D.OverlapCircleAll(pos, radius, layer);
        hitBubbleTotal += hits.Length;
        for (int i = 0; i < hits.Length; i ++)
        {
            if (hits[i] != collider)
            {
                Bubble comp = hits[i].GetComponent<Bubble>();
                comp.RippleNeighbors();
                comp.TakeHit(this, Bubble.SuperPower.Beam);
            }
        }
    }
    #endregion

    private void RippleNeighbors()
    {
        // Pushes each neighbour away from this bubble by the offset between them. For a neighbour
        // at (1,0) and this bubble at (0,0), the force is (1,0,0).
        Bubble[] bubbles = gameView.FindNeighbors(this);
        foreach(var bubble in bubbles)
            bubble.GetComponent<RippleEffector>().AddForce(bubble.transform.position - transform.position);
    }

    #region Bomb
    public void BombNewStopped()
    {
        // Gets a flat target list; the 3 is passed unchanged to gameView.
        List<Bubble> bubbles = gameView.FindNewestBubbleToBomb(this, 3);
        int bubbleHitTotal = bubbles.Count;
        // A non-zero count also includes the shot bubble itself, so 3 targets report 4, while 0
        // stays 0.
        if (bubbleHitTotal > 0)
            bubbleHitTotal += 1;
        if (onBubbleHit != null)
            onBubbleHit(bubbleHitTotal, Bubble.SuperPower.Bomb);
        StartCoroutine(CreateNewEffect(bubbles));
    }


    /// <summary>
    /// Hits one target per physics step, after first hiding this bubble's visual and its bomb
    /// child.
    /// </summary>
    IEnumerator CreateNewEffect(List<Bubble> bombList)
    {
        effectEnd = false;
        SelfBlast(Bubble.SuperPower.Bomb);
        _renderObject.SetActive(false);
        if (effect != null)
            effect.SetActive(false);
        yield return new WaitForFixedUpdate();
        for (int i = 0; i < bombList.Count; i++)
        {
            bombList[i].RippleNeighbors();
            bombList[i].TakeHit(this, Bubble.SuperPower.Bomb);
            yield return new WaitForFixedUpdate();
        }
        gameView.BubbleStop(this);
        effectEnd = true;
    }

    public void BombStopped()
    {
        // Gets the targets grouped into waves. For waves of 2 and 4 the report is 2 + 4 + 1 = 7.
        List<Bubble>[] bubbles = gameView.FindNewBubbleToBomb(this, 3);
        int bubbleHitTotal = 0;
        for (int i = 0; i < bubbles.Length; i++)
        {
            bubbleHitTotal += bubbles[i].Count;
        }
        if (bubbleHitTotal > 0)
            bubbleHitTotal += 1;
        if (onBubbleHit != null)
            onBubbleHit(bubbleHitTotal, Bubble.SuperPower.Bomb);
        StartCoroutine(CreateEffect(bubbles));
    }

    /// <summary>
    /// Same flow as CreateNewEffect, but it also plays the shake animation and hits a whole wave
    /// per fixed update.
    /// </summary>
    IEnumerator CreateEffect(List<Bubble>[] bombList)
    {
        effectEnd = false;
        SelfBlast(Bubble.SuperPower.Bomb);
        gameView.PlayShakeAnim();
        _renderObject.SetActive(false);
        // The first wait lets one physics step pass after this bubble is hidden, before any target
        // is hit.
        yield return new WaitForFixedUpdate(); for (int i = 0; i < bombList.Length; i++)
        {
            foreach (var bubble in bombList[i])
            {
                bubble.RippleNeighbors();
                bubble.TakeHit(this, Bubble.SuperPower.Bomb);
            }
            yield return new WaitForFixedUpdate();
        }
        gameView.BubbleStop(this);
        effectEnd = true;
    }
    #endregion

    /// <summary>
    /// Spawns the laser visual at this bubble with its up axis along dir, and adds a DestroyDelay
    /// component like the other spawned effects.
    /// </summary>
    void ShowBeamLazer(Vector2 dir)
    {

        var obj = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "Laser"));
        obj.transform.position = transform.position;
        obj.transform.up = dir;
        obj.AddComponent<DestroyDelay>();
    }

    /// <summary>
    /// Targets are captured right away from the swept cast, but CreateEffectDelay applies the hits
    /// 0.2 seconds later, all in one frame.
    /// </summary>
    public void BeamStopped(Vector2 dir)
    {
        //新的雷射
        Bubble[] beamList = GetHits(dir);
        ShowBeamLazer(dir);
        int bubbleHitTotal = beamList.Length;
        if (bubbleHitTotal > 0)
            bubbleHitTotal += 1;
        if (onBubbleHit != null)
            onBubbleHit(bubbleHitTotal, Bubble.SuperPower.Beam);
        RippleNeighbors();
        // BeamHit runs inside the coroutine, so targets hit there are counted into hitBubbleTotal
        // only after the delay.
        StartCoroutine(CreateEffectDelay(beamList));
    }

    IEnumerator CreateEffectDelay(Bubble[] beamList)
    {
        effectEnd = false;
        SelfBlast(Bubble.SuperPower.Beam);
        _renderObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        gameView.PlayShakeAnim();
        BeamHit(beamList);
        gameView.BubbleStop(this);
        effectEnd = true;
    }


    public void ColorNewMatched()
    {
        // Snaps the stopped bubble into the grid. addr.y is passed before addr.x both here and to
        // FindNewColorMatchedBubbles.
        Vector2Int addr = gameView.LocateBubble(transform);
        DestroyTrail();
        gameView.SetBubbleAtCell(addr.y, addr.x, this, true);
        // Turns the collider back on so the placed bubble is found by later casts and overlaps.
        collider.enabled = true;
        List<List<Bubble>> colorMatchedList = gameView.FindNewColorMatchedBubbles(this, addr.y, addr.x);

        int bubbleHitTotal = 0;
        for (int i = 0; i < colorMatchedList.Count; i++)
        {
            bubbleHitTotal += colorMatchedList[i].Count;
        }
        if (bubbleHitTotal > 0)
            bubbleHitTotal += 1;
        if (onBubbleHit != null)
            onBubbleHit(bubbleHitTotal, Bubble.SuperPower.None);

        // With no match, the shot bubble stays on the board and only its trail is removed, after a
        // delay.
        if(colorMatchedList.Count > 0)
        {
            gameView.BubbleColorMatch();
        }
        else
        {
            GetComponent<BubbleMovement>().DestroyTrailDelay();
        }
        StartCoroutine(CreateMatchEffect(colorMatchedList));
    }

    /// <summary>
    /// Waves of matched bubbles are hit 0.05 seconds apart. When nothing matched, it plays the
    /// collision sound and still sets effectEnd, but never calls SelfBlast, so this bubble is not
    /// destroyed.
    /// </summary>
    IEnumerator CreateMatchEffect(List<List<Bubble>> colorMatchedList)
    {
        RippleNeighbors();
        effectEnd = false;
        if(colorMatchedList.Count<= 0)
        {
            GameMain.Instance.PlaySound("collision");
        }
        else
        {
            SelfBlast(Bubble.SuperPower.None);
            _renderObject.SetActive(false);
        }
        yield return new WaitForSeconds(0.05f);
        for (var i = 0; i < colorMatchedList.Count; i++)
        {
            foreach (var bubble in colorMatchedList[i])
            {
                bubble.RippleNeighbors();
                bubble.TakeHit(this, Bubble.SuperPower.None);
            }
            yield return new WaitForSeconds(0.05f);
        }

        gameView.BubbleStop(this);
        effectEnd = true;
    }

    /// <summary>
    /// Does the same as ColorNewMatched, but synchronously: every match is hit in the same frame as
    /// a flat list. It then blasts itself only if something matched, and sets effectEnd at once.
    /// </summary>
    public void ColorMatched()
    {
        Vector2Int addr = gameView.LocateBubble(transform);
        DestroyTrail();
        gameView.SetBubbleAtCell(addr.y, addr.x, this, true);
        collider.enabled = true;
        List<Bubble> colorMatchedList = gameView.FindColorMatchedBubbles(this, addr.y, addr.x);
        RippleNeighbors();
        foreach (var bubble in colorMatchedList)
        {
            bubble.RippleNeighbors();
            bubble.TakeHit(this, Bubble.SuperPower.None);
        }

        var bubbleHitTotal = colorMatchedList.Count;
        if (bubbleHitTotal > 0)
            bubbleHitTotal += 1;
        if (onBubbleHit != null)
            onBubbleHit(bubbleHitTotal, Bubble.SuperPower.None);
        if (colorMatchedList.Count > 0)
        {
            gameView.BubbleColorMatch();
            SelfBlast(Bubble.SuperPower.None);
        }
        else
        {
            GetComponent<BubbleMovement>().DestroyTrailDelay();
        }
        gameView.BubbleStop(this);
        effectEnd = true;
    }

    /// <summary>
    /// Disables only trails whose objects are active in the hierarchy; inactive ones are left as
    /// they are.
    /// </summary>
    private void DestroyTrail()
    {
        var trails = GetComponentsInChildren<TrailRenderer>();
        for(int i=0;i< trails.Length; i++)
        {
            if (trails[i].gameObject.activeInHierarchy)
            {
                trails[i].enabled = false;
            }
        }
    }
    #region TakeHit
    /// <summary>
    /// Unless an obstacle shields, each obstacle gets EarlyTakeHit, those returning true leave the
    /// list, and the bubble blasts and is destroyed. LateTakeHit runs in both cases; the object is
    /// only destroyed at frame end, so it still runs after a blast.
    /// </summary>
    public void TakeHit(Bubble source, SuperPower hitByPower)
    {
        if (!IsShielded(source))
        {
            if (_obstacles != null)
                _obstacles.RemoveAll((obstacle) => obstacle.EarlyTakeHit(source));
            SelfBlast(hitByPower, true);
        }
        if (_obstacles != null)
            _obstacles.RemoveAll((obstacle) => obstacle.LateTakeHit(source));
    }
    #endregion

    /// <summary>
    /// True as soon as any one obstacle reports shielding against this source; false with no
    /// obstacles.
    /// </summary>
    bool IsShielded(Bubble source)
    {
        if (_obstacles == null || _obstacles.Count == 0)
            return false;
        foreach (var obstacle in _obstacles)
        {
            if (obstacle.Shielding(source))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Has two paths. The shot bubble's own blast picks its effect and sound from its superPower
    /// and then waits for effectEnd. A bubble that was hit spawns one effect per colour, so a
    /// dual-colour bubble spawns two, and is destroyed at once.
    /// </summary>
    private void SelfBlast(SuperPower hitByPower, bool isTakeHit = false)
    {
        //是自己先爆掉
        if(!isTakeHit)
        {
            //在這描放爆炸特效
            GameObject newEffect;
            if(superPower == SuperPower.Bomb)
            {
                newEffect = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "BigBombExplosion"));
                GameMain.Instance.PlaySound("boom");
            }
            else if (superPower == SuperPower.Beam)
            {
                newEffect = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "LaserExplosion"));
                GameMain.Instance.PlaySound("shoot_beam");
            }
            else
            {
                newEffect = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "GeneralExplosion"));
                GameMain.Instance.PlaySound("pop");
            }
            newEffect.AddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = GameView.EFFECT_SORTING_ORDER;
            newEffect.transform.position = transform.position;
            newEffect.AddComponent<DestroyDelay>();
            StartCoroutine(DestroySelfDelay());
        }
        else
        {
            // With null colours no effect is spawned, but DestroySelf below still runs. Only hits
            // with power None play the pop sound.
            if (bubbleModel.colors != null)
            {
                for(int i=0; i < bubbleModel.colors.Length; i++)
                {
                    //產生新的爆炸特效
                    GameObject newWave;
                    switch (hitByPower)
                    {
                        case SuperPower.None:
                            newWave = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "GeneralExplosion"));
                            GameMain.Instance.PlaySound("pop");
                            break;
                        case SuperPower.Bomb:
                            newWave = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "BombExplosion"));
                            break;
                        case SuperPower.Beam:
                            newWave = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "LaserExplosion"));
                            break;
                        default:
                            newWave = Instantiate(Resources.Load<GameObject>(Bubble.effectDir + "GeneralExplosion"));
                            break;
                    }
                    newWave.AddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = GameView.EFFECT_SORTING_ORDER;
                    newWave.transform.position = transform.position;
                    newWave.AddComponent<DestroyDelay>();
                }
            }
            DestroySelf();
        }
    }

    IEnumerator DestroySelfDelay()
    {
        // Holds the shot bubble until its own effect coroutine (or ColorMatched) sets effectEnd, so it outlives
        // every wave it triggers. Those coroutines set effectEnd to false before calling
        // SelfBlast; reversing that order could let a leftover true destroy the bubble at once.
        yield return new WaitUntil(() => effectEnd);
        DestroySelf();
    }

    /// <summary>
    /// The view is notified and the cell is cleared right away, but Unity destroys the object only
    /// at the end of the frame, so calling code keeps running this frame.
    /// </summary>
    private void DestroySelf()
    {
        //通知Bubble炸掉
        gameView.BubbleBlast(this);
        //清除所佔的cell
        gameView.RemoveBubbleFromCell(this);
        Destroy(gameObject);
  

    }

    public void SetRenderScale(Vector3 scale)
    {
        // Needs a render object; after a Replace obstacle or before any Build, _renderObject is
        // null.
        _renderObject.transform.localScale = scale;
    }
}
