/*
 * Runs the playfield of a bubble-shooting level on a grid where each cell has six neighbors and
 * odd and even rows are offset. PlayLevel loads a level model into the grid and starts GameFlow.
 * GameFlow sets up the emitter, then repeats GameLoop turns while staged colored bubbles remain
 * and shots are left, and finally wins or loses. Other components report back through BubbleStop,
 * BubbleBlast and BubbleColorMatch, which set flags that the loop waits on or reads. The grid in
 * _bubbleRows should change only through SetBubbleAtCell, so that row counts and per-color counts
 * stay in step for the neighbor searches behind matching, bombing and dropping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class GameView : MonoBehaviour
{
	/// <summary>
	/// Sorting orders for canvas layers; a lower value draws further back, so the tip-point layer
	/// sits between the background and the bubbles.
	/// </summary>
	public const int BACKGROUND_SORTING_ORDER = -100;
	public const int BUBBLE_SORTING_ORDER = -90;
	public const int UPPER_BUBBLE_SORTING_ORDER = -89;
	public const int EFFECT_SORTING_ORDER = -80;
	public const int TIPPOINT_SORTING_ORDER = -98;

	public const int EnergyBomb_TotalCount = 20;
	public const int EnergyBeam_TotalCount = 7;

	static GameView _instance;

	/// <summary>
	/// One grid row: count is the number of non-null entries in bubbles, kept up to date by
	/// SetBubbleAtCell, and bubbles has colCount slots.
	/// </summary>
	[Serializable]
	public class Row {
		public int count;
		public Bubble[] bubbles;
	}
	[SerializeField]
	int _colCount;

	[SerializeField]
	float _bubbleRadius;

	/// <summary>
	/// World-space y band used by IsBubbleInViewport and IsBubbleInViewportNew to decide which
	/// bubbles count as on screen.
	/// </summary>
	[NonSerialized]
	public float viewportTop = 8.2f;
	[NonSerialized]
	public float viewportBottom = -9.6f;

	Emitter _emitter;
	BoardMovement _board;
	GameObject _bubblesContainer;

	public List<Row> _bubbleRows = new List<Row>();
	/// <summary>
	/// Number of staged bubbles per color, indexed by the integer value of BubbleModel.Color, so
	/// the enum values must run from 0 to one less than the member count.
	/// </summary>
	public int[] _stagingColorCounts;

	Canvas _backgroundCanvas;

	WaterObstacleManager _waterObstacleManager;

	public Animator shakeAnim;

	public static GameView Instance {
		get { return _instance; }
	}

	/// <summary>
	/// Builds a new array on every read, holding each color whose staged count is above zero, in
	/// enum order.
	/// </summary>
	public BubbleModel.Color[] stagingColors {
		get {
			var list = new List<BubbleModel.Color>();
			for (var i = 0; i < _stagingColorCounts.Length; i++) {
				if (_stagingColorCounts[i] > 0) {
					list.Add((BubbleModel.Color)i);
				}
			}
			return list.ToArray();
		}
	}
	public int colCount {
		get {
			return _colCount;
		}
		set {
			_colCount = value;
		}
	}

	public float bubbleRadius {
		get {
			return _bubbleRadius;
		}
		set {
			_bubbleRadius = value;
		}
	}

	/// <summary>
	/// Index of the lowest row (counting from the top) that still holds a bubble, or -1 when there
	/// are no rows or every row is empty.
	/// </summary>
	public int lastBusyRow {
		get {
			int row = -1;
			for (int i = _bubbleRows.Count - 1; i >= 0; i--) {
				if (_bubbleRows[i].count > 0) {
					row = i;
					break;
				}
			}
			return row;
		}
	}

	public Emitter emitter {
		get {
			return _emitter;
		}
	}

	public BoardMovement board {
		get {
			return _board;
		}
	}

	/// <summary>
	/// Order matters here: the emitter and board get their back-reference before anything else uses
	/// them, and the color-count array is sized from the enum before any bubble is placed.
	/// </summary>
	void Awake() {
		_emitter = transform.Find("Emitter").GetComponent<Emitter>();
		_emitter.gameView = this;

		_board = transform.Find("Board").GetComponent<BoardMovement>();
		_board.gameView = this;

		_bubblesContainer = _board.transform.Find("Bubbles").gameObject;

		_stagingColorCounts = new int[Enum.GetValues(typeof(BubbleModel.Color)).Length];

		_backgroundCanvas = transform.Find("BackgroundCanvas").GetComponent<Canvas>();
		_backgroundCanvas.worldCamera = Camera.main;
		_backgroundCanvas.sortingOrder = BACKGROUND_SORTING_ORDER;

		_waterObstacleManager = new WaterObstacleManager();
		_waterObstacleManager.gameView = this;

		AdjustEdgePosition();
	}

	public Transform topEdge;
	public Transform bottomEdge;
	void AdjustEdgePosition() {
		// Puts the bottom edge 3.4 units below the camera's orthographic half-height, so it stays
		// just off screen whatever the screen aspect.
		float cameraSize = Camera.main.orthographicSize + 3.4f;
		bottomEdge.transform.localPosition = new Vector3(0, -cameraSize);
	}

	public void PlayLevel(int levelIndex) {
		GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level " + (levelIndex + 1));
		
		// Each new level resets the number of video offers in the buy dialog to 3.
		BubbleBuyDialog.remainVideoCount = 3;

		_emitter.InitParam();

		var level = LevelUtils.LoadLevel(levelIndex);
		// When no stored level exists for the index, a random level is generated in its place.
		if (level == null) {
			level = LevelModel.CreateRandomLevel(18, 11);
		}

		GameScoreManager.Instance.FixStarPos(level.stars);

		LoadLevel(level);

		StartGame(true);
	}

	/// <summary>
	/// stagedBubbles is a flat row-major array, so the cell (r, c) is at index r * colCount + c.
	/// Integer division drops any partial trailing row.
	/// </summary>
	public void LoadLevel(LevelModel levelModel) {
		levelModel = levelModel.Instantiate();
		for (int r = 0; r < levelModel.stagedBubbles.Length / levelModel.colCount; r++) {
			for (int c = 0; c < levelModel.colCount; c++) {
				var bubbleModel = levelModel.stagedBubbles[r * levelModel.colCount + c];
				if (bubbleModel != null) {
					var bubble = Factory.Instance.CreateBubble().GetComponent<Bubble>();
					bubble.bubbleModel = bubbleModel;
					bubble.gameView = this;
					bubble.Build();
					SetBubbleAtCell(r, c, bubble, true);
				}
			}
		}

		_board.SetInitPosition();

		// Passing true rebuilds the color counts from at most the nine bottom-most busy rows. The
		// counts that SetBubbleAtCell gathered while placing bubbles are cleared first.
		FixStagingColors(true);

		_emitter.bubbleCount = levelModel.moves;
	}

	public void ClearBubbles() {
		// Stops every coroutine on this component, including the nested flow coroutines, before
		// any bubble is destroyed.
		if (gameFlow != null) {
			StopAllCoroutines();
			gameFlow = null;
		}
		var rowCount = _bubbleRows.Count;
		for (var r = 0; r < rowCount; r++) {
			var bubbleCountInRow = _bubbleRows[r].bubbles.Length;
			for (int c = 0; c < bubbleCountInRow; c++) {
				if (_bubbleRows[r].bubbles[c] != null) {
					Destroy(_bubbleRows[r].bubbles[c].gameObject);
				}
			}
		}
		_bubbleRows.Clear();
		_stopFlag = _blastFlag = _colorMatchFlag = false;
		_emitter.ResetParam();
		BuyNormalBubbleTip.Instance.HideBuyButton(true);
	}

	Coroutine gameFlow;

	public void StartGame(bool first = true) {
		gameFlow = StartCoroutine(GameFlow(first));
	}

	/// <summary>
	/// Keeps the queued second and third bubbles playable. If a queued bubble's first color is no
	/// longer among the staged colors, the lookup yields Random, and that color is replaced with a
	/// randomly chosen staged color and its visual is refreshed.
	/// </summary>
	void ChangeBubbleColor() {
		if (stagingColors.Length <= 0) {
			return;
		}
		var color = BubbleModel.Color.Random;
		if (emitter.secondBubble != null) {
			color = Array.Find(stagingColors, c => c == emitter.secondBubble.bubbleModel.colors[0]);
			if (color == BubbleModel.Color.Random) {
				emitter.secondBubble.bubbleModel.colors[0] = stagingColors[UnityEngine.Random.Range(0, stagingColors.Length)];
				emitter.secondBubble.GetComponentInChildren<ColorBubble>().SetColors(emitter.secondBubble.bubbleModel.colors);
			}
		}
		if (emitter.thirdBubble != null) {
			color = Array.Find(stagingColors, c => c == emitter.thirdBubble.bubbleModel.colors[0]);
			if (color == BubbleModel.Color.Random) {
				emitter.thirdBubble.bubbleModel.colors[0] = stagingColors[UnityEngine.Random.Range(0, stagingColors.Length)];
				emitter.thirdBubble.GetComponentInChildren<ColorBubble>().SetColors(emitter.thirdBubble.bubbleModel.colors);
			}
		}
	}

	/// <summary>
	/// With first set, it counts bubbles in rows lastBusyRow-8 through lastBusyRow. For example,
	/// when lastBusyRow is 12, rows 4 to 12 are counted. Otherwise it scans upward from the bottom
	/// row and returns at the first bubble found outside the viewport, so nothing above that bubble
	/// is counted. When lastBusyRow is -1, neither loop runs and every count stays zero.
	/// </summary>
	void FixStagingColors(bool first = false) {
		Array.Clear(_stagingColorCounts, 0, _stagingColorCounts.Length);

		if (first) {
			int rowMin = lastBusyRow - 8;
			rowMin = rowMin <= 0 ? 0 : rowMin;
			for (int row = rowMin; row <= lastBusyRow; row++) {
				var bubbleCount = _bubbleRows[row].bubbles.Length;
				for (int col = 0; col < bubbleCount; col++) {
					var bubble = _bubbleRows[row].bubbles[col];
					if (bubble != null) {
						IncreaseStagingColors(bubble.bubbleModel.colors);
					}
				}
			}
		} else {
			for (var row = lastBusyRow; row >= 0; row--) {
				var bubbleCount = _bubbleRows[row].bubbles.Length;
				for (var col = 0; col < bubbleCount; col++) {
					var bubble = _bubbleRows[row].bubbles[col];
					if (bubble != null) {
						if (!IsBubbleInViewportNew(bubble)) {
							return;
						}
						IncreaseStagingColors(bubble.bubbleModel.colors);
					}
				}
			}
		}
	}

	/// <summary>
	/// Multi-colored bubbles add one to each of their colors; a null color array is ignored.
	/// </summary>
	void IncreaseStagingColors(BubbleModel.Color[] colors) {
		if (colors != null) {
			foreach (var c in colors) {
				_stagingColorCounts[(int)c]++;
			}
		}
	}

	void DecreaseStagingColors(BubbleModel.Color[] colors) {
		if (colors != null) {
			foreach (var c in colors) {
				_stagingColorCounts[(int)c]--;
			}
		}
	}

	/// <summary>
	/// Rows are created on demand up to rowFromTop. The count and the color tallies change only
	/// when a cell goes from empty to filled or from filled to empty. Replacing one bubble with
	/// another leaves both unchanged.
	/// </summary>
	public void SetBubbleAtCell(int rowFromTop, int colFromLeft, Bubble bubble, bool setTransform = false) {
		if (_bubbleRows.Count <= rowFromTop) {
			while (_bubbleRows.Count <= rowFromTop) {
				_bubbleRows.Add(new Row {
					count = 0,
					bubbles = new Bubble[colCount],
				});
			}
		}
		var row = _bubbleRows[rowFromTop];
		if (row.bubbles[colFromLeft] != null && bubble == null) {
			//set null
			row.count--;

			DecreaseStagingColors(row.bubbles[colFromLeft].bubbleModel.colors);
		} else if (row.bubbles[colFromLeft] == null && bubble != null) {
			//set bubble
			row.count++;

			IncreaseStagingColors(bubble.bubbleModel.colors);
		}

		row.bubbles[colFromLeft] = bubble;

		if (setTransform) {
			// The world position is set first and the bubble is then reparented under the bubble
			// container; the local z is zeroed afterwards so every bubble lies in the container's
			// plane.
			var position = GetCellCenterWorldPosition(rowFromTop, colFromLeft);
			bubble.transform.position = position;
			bubble.transform.parent = _bubblesContainer.transform;
			bubble.transform.localPosition = new Vector3(bubble.transform.localPosition.x, bubble.transform.localPosition.y, 0);
		}
	}

	public void RemoveBubbleFromCell(Bubble bubble) {
		// Finds the cell from the bubble's current position, so it must run before the bubble is
		// moved away from its cell.
		var cell = LocateBubble(bubble.transform);
		SetBubbleAtCell(cell.y, cell.x, null);
	}

	public Bubble GetBubbleAtCell(int rowFromTop, int colFromLeft) {
		// Rows beyond the grid read as empty. Columns are not checked here, so callers keep
		// colFromLeft inside 0..colCount-1.
		if (_bubbleRows.Count <= rowFromTop) {
			return null;
		}
		return _bubbleRows[rowFromTop].bubbles[colFromLeft];
	}

	/// <summary>
	/// The returned vector holds the column in x and the row in y. The column is clamped into the
	/// grid and the row is kept at 0 or above.
	/// </summary>
	public Vector2Int LocateBubble(Transform bubble) {
		var cell = GameViewHelper.LocateBubble(bubble, _board.transform, _bubbleRadius);
		cell.x = Mathf.Clamp(cell.x, 0, colCount - 1);
		cell.y = Mathf.Max(cell.y, 0);
		return cell;
	}

	public Vector2Int LocateBubble(Vector3 pos) {
		var cell = GameViewHelper.LocateBubble(pos, _board.transform, _bubbleRadius);
		cell.x = Mathf.Clamp(cell.x, 0, colCount - 1);
		cell.y = Mathf.Max(cell.y, 0);
		return cell;
	}

	public Vector2 GetCellCenterWorldPosition(int rowFromTop, int colFromLeft) {
		return GameViewHelper.GetCellCenterWorldPosition(_board.transform, rowFromTop, colFromLeft, _bubbleRadius);
	}

	/// <summary>
	/// Checks only the lower row limit and both column limits. Rows below the last existing row
	/// still pass, and GetBubbleAtCell reports them as empty.
	/// </summary>
	public bool IsCellInBounds(int rowFromTop, int colFromLeft) {
		return (rowFromTop >= 0 && colFromLeft >= 0 && colFromLeft < colCount);
	}

	public bool IsBubbleInViewport(GameObject bubble) {
		var y = bubble.transform.position.y;
		return y <= viewportTop && y >= viewportBottom;
	}

	/// <summary>
	/// Unlike IsBubbleInViewport, the top test subtracts the collider radius, so a bubble counts as
	/// soon as its lower edge reaches the top of the viewport.
	/// </summary>
	public bool IsBubbleInViewportNew(Bubble bubble) {
		var y = bubble.transform.position.y;
		return y - bubble.collider.radius <= viewportTop && y >= viewportBottom;
	}
	/// <returns>The color matched bubbles.</returns>
	/// <param name="bubble">Bubble.</param>
	/// <param name="rowFromTop">Row from top.</param>
	/// <param name="colFromLeft">Col from left.</param>
	public List<List<Bubble>> FindNewColorMatchedBubbles(Bubble bubble, int rowFromTop, int colFromLeft) {
		// Grows the match outward in layers from the given bubble. Each layer holds the unvisited
		// neighbors of the previous layer that share a color bit with the start bubble. The loop
		// ends after a pass that adds no new layer. The start bubble itself is never in the
		// result.
		var q = new Queue<Bubble>();
		var visited = new HashSet<Bubble>();
		var matched = new List<Bubble>();
		q.Enqueue(bubble);
		visited.Add(bubble);
		// Counts matches that touch the start bubble directly. They are found in the first pass,
		// so they are the first count entries of matched.
		int count = 0;
		//新匹配 根据之前匹配到的气泡查找（List第一层）
		List<List<Bubble>> result = new List<List<Bubble>>();
		List<Bubble> tempMatchedList = new List<Bubble>();
		List<Bubble> addMatchedList = new List<Bubble>();
		tempMatchedList.Add(bubble);
		int index = 0;
		//以后匹配到的气泡为父节点 查找颜色匹配的气泡（第二层）
		do {
			for (int i = 0; i < tempMatchedList.Count; i++) {
				Bubble tempBubble = tempMatchedList[i];
				var neighbors = FindNeighbors(tempBubble);
				foreach (var neighbor in neighbors) {
					if (!visited.Contains(neighbor)) {
						visited.Add(neighbor);
						if ((neighbor.bubbleModel.colorMask & bubble.bubbleModel.colorMask) != 0) {
							addMatchedList.Add(neighbor);
							matched.Add(neighbor);

							if (tempBubble == bubble) {
								count++;
							}
						}
					}
				}
			}
			if (addMatchedList.Count > 0) {
				result.Add(new List<Bubble>(addMatchedList));
				tempMatchedList.Clear();
				tempMatchedList.AddRange(addMatchedList);
				addMatchedList.Clear();
			}
			index++;
		} while (index <= result.Count);

		// Fewer than two matched neighbors means no match. The match is also dropped when the
		// direct neighbors that matched all carry a slime obstacle.
		if (matched.Count < 2) {
			matched.Clear();
			result.Clear();
		} else {
			var slimeCount = 0;
			for (var i = 0; i < count; i++) {
				if (matched[i].obstacles != null) {
					var obstacle = matched[i].obstacles.Find(o => o.GetType() == typeof(SlimeObstacle));
					if (obstacle != null) {
						slimeCount++;
					}
				}
			}
			if (slimeCount > 0 && (count - slimeCount) < 1) {
				matched.Clear();
				result.Clear();
			}
		}
		return result;
	}

	/// <summary>
	/// Same rule as FindNewColorMatchedBubbles, returned as one flat breadth-first list. The start
	/// bubble is dequeued first, so its direct matches fill the first anchorCount slots of results.
	/// </summary>
	public List<Bubble> FindColorMatchedBubbles(Bubble bubble, int rowFromTop, int colFromLeft) {
		var matched = new HashSet<Bubble>();
		var results = new List<Bubble>();
		var q = new Queue<Bubble>();
		q.Enqueue(bubble);
		matched.Add(bubble);
		var anchorCount = 0;
		while (q.Count > 0) {
			var tempBubble = q.Dequeue();
			var neighbors = FindNeighbors(tempBubble);
			foreach (var neighbor in neighbors) {
				if (!matched.Contains(neighbor)) {
					matched.Add(neighbor);
					if ((neighbor.bubbleModel.colorMask & bubble.bubbleModel.colorMask) != 0) {
						q.Enqueue(neighbor);
						results.Add(neighbor);
						if (tempBubble == bubble) {
							anchorCount++;
						}
					}
				}
			}
		}
		if (results.Count < 2) {
			results.Clear();
		} else {
			var slimeCount = 0;
			for (var i = 0; i < anchorCount; i++) {
				if (results[i].obstacles != null) {
					var obstacle = results[i].obstacles.Find(o => o.GetType() == typeof(SlimeObstacle));
					if (obstacle != null) {
						slimeCount++;
					}
				}
			}
			if (slimeCount > 0 && (anchorCount - slimeCount) < 1) {
				results.Clear();
			}
		}
		return results;
	}

	/// <summary>
	/// Depths start at 1 for the given bubble and grow by one per step. Bubbles up to maxDepth are
	/// returned, excluding the start. With the default of 3, that means bubbles one and two steps
	/// away.
	/// </summary>
	public List<Bubble> FindBubbleToBomb(Bubble bubble, int maxDepth = 3) {
		var visited = new Dictionary<Bubble, int>();
		var results = new List<Bubble>();
		var q = new Queue<Bubble>();
		q.Enqueue(bubble);
		visited.Add(bubble, 1);
		while (q.Count > 0) {
			var tempBubble = q.Dequeue();
			var tempDepth = visited[tempBubble];
			if (tempDepth < maxDepth) {
				var neighbor = FindNeighbors(tempBubble);
				string str = string.Format("{0} : {1}", tempBubble.name, neighbor.Length);
				Debug.Log(str);
				foreach (var other in neighbor) {
					if (!visited.ContainsKey(other)) {
						results.Add(other);
						visited.Add(other, tempDepth + 1);
						if (tempDepth + 1 < maxDepth) {
							q.Enqueue(other);
						}
					}
				}
			}
		}
		return results;
	}

	/// <summary>
	/// A bubble drops when no chain of neighbors links it to a bubble in the top row.
	/// </summary>
	public List<Bubble> FindDropBubbles() {
		var matched = new List<Bubble>();

		var attachedSet = FindAttachedBubbleSet();

		for (int r = 0; r < _bubbleRows.Count; r++) {
			var row = _bubbleRows[r];
			for (int c = 0; c < row.bubbles.Length; c++) {
				var bubble = row.bubbles[c];
				if (bubble != null && !attachedSet.Contains(bubble)) {
					matched.Add(bubble);
				}
			}
		}
		return matched;
	}

	/// <summary>
	/// Runs a flood fill from each bubble in row 0, following neighbors of any color. Top-row
	/// bubbles already reached are filled again, but none of their neighbors are new.
	/// </summary>
	public HashSet<Bubble> FindAttachedBubbleSet() {
		var results = new HashSet<Bubble>();

		var q = new Queue<Bubble>();
		for (int i = 0; i < colCount; i++) {
			var bubble = GetBubbleAtCell(0, i);
			if (bubble != null) {
				q.Enqueue(bubble);
				results.Add(bubble);
				while (q.Count > 0) {
					var tempBubble = q.Dequeue();
					var neighbors = FindNeighbors(tempBubble);
					foreach (var neighbor in neighbors) {
						if (!results.Contains(neighbor)) {
							q.Enqueue(neighbor);
							results.Add(neighbor);
						}
					}
				}
			}
		}

		return results;
	}

	/// <summary>新的气弹效果</summary>
	/// <returns>The new bubble to bomb.</returns>
	/// <param name="bubble">Bubble.</param>
	/// <param name="maxDepth">Max depth.|层数|</param>
	public List<Bubble>[] FindNewBubbleToBomb(Bubble bubble, int maxDepth = 3) {
		// Returns one list per ring from FindNeighborPos, holding the bubbles in the in-bounds,
		// occupied cells of that ring.
		var totalPosList = FindNeighborPos(bubble);

		List<Bubble>[] TotalList = new List<Bubble>[totalPosList.Count];
		int row = 0;
		int col = 0;
		for (int i = 0; i < totalPosList.Count; i++) {
			TotalList[i] = new List<Bubble>();
			var tempPosAry = totalPosList[i];
			for (int j = 0; j < tempPosAry.Length; j++) {
				row = tempPosAry[j].x;
				col = tempPosAry[j].y;
				if (IsCellInBounds(row, col)) {
					var neighbor = GetBubbleAtCell(row, col);
					if (neighbor != null) {
						TotalList[i].Add(neighbor);
					}
				}
			}
		}
		return TotalList;
	}

	/// <summary>
	/// Flattens both rings into occupied cells and sorts the bubbles by the number in their names,
	/// highest first.
	/// </summary>
	public List<Bubble> FindNewestBubbleToBomb(Bubble bubble, int maxDepth = 3) {
		var totalPosList = FindNeighborPos(bubble);

		int row = 0;
		int col = 0;
		List<Vector2Int> tempList = new List<Vector2Int>();
		for (int i = 0; i < totalPosList.Count; i++) {
			var tempPosAry = totalPosList[i];
			for (int j = 0; j < tempPosAry.Length; j++) {
				tempList.Add(tempPosAry[j]);
			}
		}
		List<Bubble> aroundBubles = new List<Bubble>();
		for (int i = 0; i < tempList.Count; i++) {
			var point = tempList[i];
			row = point.x;
			col = tempList[i].y;
			if (IsCellInBounds(row, col)) {
				var neighbor = GetBubbleAtCell(row, col);
				if (neighbor != null) {
					aroundBubles.Add(neighbor);
				}
			}
		}
		aroundBubles.Sort((Bubble x, Bubble y) =>
			-NameToNum(x.name).CompareTo(NameToNum(y.name))
		);
		return aroundBubles;
	}

	int NameToNum(string bubbleName) {
		// Strips lowercase letters from the name and parses what remains. int.Parse throws if that
		// remainder is not a plain integer.
		string result = Regex.Replace(bubbleName, "[a-z]+", string.Empty);
		return int.Parse(result);
	}

	/// <summary>
	/// Returns two arrays of cells in (row, column) order: the six cells around the bubble, and
	/// then the cells one step further out. The second array also holds the bubble's own cell,
	/// because expanding a neighbor adds it back and it was never in the first ring. Cells are not
	/// bounds-checked.
	/// </summary>
	List<Vector2Int[]> FindNeighborPos(Bubble bubble) {
		List<Vector2Int[]> TotalList = new List<Vector2Int[]>();
		//找Bubble的周围的点
		var holeList = new HashSet<Vector2Int>();
		var cell = LocateBubble(bubble.transform);
		FindNeighborPos(holeList, cell.y, cell.x);
		List<Vector2Int> NeighborList = new List<Vector2Int>(holeList);
		TotalList.Add(NeighborList.ToArray());

		for (int i = 0; i < NeighborList.Count; i++) {
			FindNeighborPos(holeList, NeighborList[i].x, NeighborList[i].y);
		}
		//获取新的点
		List<Vector2Int> newPosList = new List<Vector2Int>();
		foreach (var item in holeList) {
			if (!NeighborList.Contains(item)) {
				newPosList.Add(item);
			}
		}
		TotalList.Add(newPosList.ToArray());
		return TotalList;
	}

	/// <summary>
	/// Adds all six adjacent cells to the set, even cells off the grid. The offset table is chosen
	/// by row parity because odd and even rows are shifted against each other.
	/// </summary>
	void FindNeighborPos(HashSet<Vector2Int> list, int rowFromTop, int colFromLeft) {
		var offset = Vector2Int.zero;
		var r = 0;
		var c = 0;
		if (rowFromTop < 0) {
			return;
		}
		for (var i = 0; i < 6; i++) {
			offset = GameViewHelper.adjacentsOffset[rowFromTop % 2, i];
			r = rowFromTop + offset.y;
			c = colFromLeft + offset.x;
			list.Add(new Vector2Int(r, c));
		}
	}

	public Bubble[] FindNeighbors(Bubble bubble) {
		// Uses the helper's unclamped cell here, unlike FindNeighbor(Bubble, int), which goes
		// through the clamped LocateBubble.
		var cell = GameViewHelper.LocateBubble(bubble.transform, _board.transform, _bubbleRadius);
		return FindNeighbors(cell.y, cell.x);
	}

	public Bubble[] FindNeighbors(int rowFromTop, int colFromLeft) {
		var bubbles = new List<Bubble>();
		for (var i = 0; i < 6; i++) {
			var neighbor = FindNeighbor(rowFromTop, colFromLeft, i);
			if (neighbor != null) {
				bubbles.Add(neighbor);
			}
		}
		return bubbles.ToArray();
	}

	public Bubble FindNeighbor(Bubble bubble, int index) {
		var cell = LocateBubble(bubble.transform);
		return FindNeighbor(cell.y, cell.x, index);
	}

	/// <summary>
	/// index selects one of the six directions in the parity table, whose offsets carry the column
	/// change in x and the row change in y.
	/// </summary>
	public Bubble FindNeighbor(int rowFromTop, int colFromLeft, int index) {
		if (rowFromTop < 0) {
			return null;
		}
		var offset = GameViewHelper.adjacentsOffset[rowFromTop % 2, index];
		var r = rowFromTop + offset.y;
		var c = colFromLeft + offset.x;
		if (IsCellInBounds(r, c)) {
			return GetBubbleAtCell(r, c);
		}
		return null;
	}

	public Action<bool> onWin;

	IEnumerator GameFlow(bool first) {
		yield return StartCoroutine(SetupEmitterAndBoard(first));

		yield return StartCoroutine(GameLoop());

		// Reaching this point with colored bubbles still staged means the shots ran out, so the
		// level is lost.
		if (HasStagedColoredBubbles()) {
			//fail
			Lose();
		} else {
			//success
			yield return StartCoroutine(CalculateRemainBubble());
			Win();
		}
	}

	public GameObject remainBubbleEffect;
	GameObject remainBubbleEffectContainer;

	IEnumerator CalculateRemainBubble() {
		if (onWin != null) {
			onWin(true);
		}
		GameMain.Instance.PlaySound("win");
		// The effect container is created once and then reused on later wins.
		if (remainBubbleEffectContainer == null) {
			remainBubbleEffectContainer = new GameObject("BubbleEffect");
		}
		yield return StartCoroutine(CalculateScore());
	}

	/// <summary>
	/// Turns each unused shot into an effect, a score gain and sounds, about 0.15 seconds per shot.
	/// For example, 5 remaining shots take about 0.2 + 5 × 0.15 + 1 = 1.95 seconds.
	/// </summary>
	IEnumerator CalculateScore() {
		yield return new WaitForSeconds(0.2f);
		while (_emitter.bubbleCount > 0) {
			var go = Instantiate(remainBubbleEffect, remainBubbleEffectContainer.transform);
			go.AddComponent<DestroyDelay>();
			_emitter.bubbleCount -= 1;
			GameMain.Instance.PlaySound("shoot");
			yield return new WaitForSeconds(0.05f);
			GameScoreManager.Instance.ShowCurrentScore(MathHelper.GetScoreByRemain(1));
			yield return new WaitForSeconds(0.1f);
			GameMain.Instance.PlaySound("firework");
		}
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// The first setup fills the second slot from secondBubbleColorRange and waits longer, 2
	/// seconds, than a resumed game, which waits 0.5 seconds.
	/// </summary>
	IEnumerator SetupEmitterAndBoard(bool first) {
		_board.AdjustBoardPosition(15f);

		_emitter.colorRange = stagingColors;
		if (first) {
			_emitter.PushUpBubble(_emitter.colorRange, false, true);
			_emitter.PushUpBubble(_emitter.secondBubbleColorRange, false);
			yield return new WaitForSeconds(2f);
		} else {
			_emitter.PushUpBubble(_emitter.colorRange, true);
			_emitter.PushUpBubble(_emitter.colorRange, false);
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Per-turn signals set by BubbleStop, BubbleBlast and BubbleColorMatch. They are reset at the
	/// start of every turn and in ClearBubbles.
	/// </summary>
	bool _stopFlag;
	bool _blastFlag;
	bool _colorMatchFlag;

	IEnumerator GameLoop() {
		do {
			_stopFlag = false;
			_blastFlag = false;
			_colorMatchFlag = false;
			// Refills the loaded bubble from the current staged colors when the previous turn used
			// it up.
			if (emitter.firstBubble == null) {
				emitter.colorRange = stagingColors;
				emitter.PushUpBubble(emitter.colorRange, true);
			}
			// Player control is given only after the loaded bubble's tweens have finished.
			yield return new WaitUntil(() => {
				return iTween.Count(emitter.firstBubble.gameObject) == 0;
			});
			_emitter.GainControl();
			_emitter.ShowFingerGuide();

			// The turn's shot is taken once the emitter's first bubble is cleared, and the turn
			// then waits for BubbleStop before resolving.
			yield return new WaitUntil(()=> _emitter.firstBubble == null);
 
			_emitter.ReleaseControl();
			yield return new WaitUntil(() => {
				return _stopFlag;
			});

			BubbleDrop();
			yield return StartCoroutine(AdjustBoardPosition());

			// Counts are refreshed only after drops and the board move, so the queued bubbles are
			// recolored against what is visible on screen.
			FixStagingColors();
			ChangeBubbleColor();
		} while (HasStagedColoredBubbles() && HasBubblesToShoot());
	}

	void BubbleDrop() {
		var drops = FindDropBubbles();
		// A drop tip is shown only for more than four dropped bubbles, and only when the helper
		// returns a non-negative tip id.
		if (drops.Count > 4) {
			var tipId = MathHelper.GetDropTip(drops.Count);
			if (tipId >= 0) {
				DropTipDialog.Instance.Show(tipId, drops.Count);
				GameMain.Instance.PlaySound("drop");
			}
		}

		_emitter.UpdateBombEnergy(drops.Count, false);

		GameScoreManager.Instance.ShowCurrentScore(MathHelper.GetScoreByDrop(drops.Count));

		// Each dropped bubble leaves the grid first, while its position still maps to its cell. It
		// then loses its collider and is thrown up by physics, 0 to 45 degrees from vertical,
		// mirrored half the time, at a speed of 3 to 5, with gravity taken from offset. It is
		// destroyed after 5 seconds.
		foreach (var bubble in drops) {
			RemoveBubbleFromCell(bubble);

			bubble.collider.enabled = false;

			Rigidbody2D rigidbody = bubble.gameObject.AddComponent<Rigidbody2D>();
			rigidbody.gravityScale = offset;
			var quaternion = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 45f));
			var velocity = quaternion * Vector2.up * UnityEngine.Random.Range(3f, 5f);
			if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
				velocity.x = -velocity.x;
			}
			rigidbody.velocity = velocity;

			Destroy(bubble.gameObject, 5f);
		}
	}

	IEnumerator AdjustBoardPosition() {
		board.AdjustBoardPosition(5f);
		yield return new WaitWhile(() => {
			return iTween.Count(board.gameObject) > 0;
		});
		// Water spreads only on turns where nothing blasted and no color match happened.
		if (!_blastFlag && !_colorMatchFlag) {
			_waterObstacleManager.Spread();
		}
	}

	public float offset;

	public Message msg;


	/// <summary>
	/// Records a failure for the current level, numbered from one, and opens the buy dialog with
	/// msg.
	/// </summary>
	void Lose() {
		print("Lose");
		int id = PrefsHelper.Instance.GetCurrentLevelId();
		GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Level " + (id + 1));
		_emitter.SetMsg(3);
		BuyNormalBubbleTip.Instance.HideBuyButton(false);
		LayerManager.sInstance.PushLayer(LayerDef.LAYER_BUBBLEBUYDIALOG, msg);
	}

	void Win() {
		int id = PrefsHelper.Instance.GetCurrentLevelId();
		GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Level " + (id + 1));
		// The completion window opens only through the ads controller's finish callback.
		GameAdsController.Instance.OnGameFinish(ShowCompleteWindow);
	}

	void ShowCompleteWindow() {
		// onWin is called with true when the win sequence starts and with false when the complete
		// window opens.
		if (onWin != null) {
			onWin(false);
		}
		LayerManager.sInstance.PushLayer(LayerDef.LAYER_COMPLETE);
	}

	bool HasStagedColoredBubbles() {
		// An empty grid counts as cleared, whatever the color tallies still hold.
		if (lastBusyRow < 0) {
			return false;
		}

		foreach (var count in _stagingColorCounts) {
			if (count > 0) {
				return true;
			}
		}
		return false;
	}

	bool HasBubblesToShoot() {
		return _emitter.bubbleCount > 0;
	}

	/// <summary>
	/// Ends the current turn's wait in GameLoop.
	/// </summary>
	public void BubbleStop(Bubble bubble) {
		_stopFlag = true;
	}

	public void BubbleBlast(Bubble bubble) {
		_blastFlag = true;
	}

	public void BubbleColorMatch() {
		_colorMatchFlag = true;
	}

	public void PlayShakeAnim() {
		shakeAnim.Play("Shake");
	}
}
