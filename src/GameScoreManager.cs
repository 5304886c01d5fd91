/*
 * Drives the in-level score bar and its three star markers. FixStarPos must run first for each
 * level: it resets the score, hides the star fills, and places the markers so that the third star
 * sits at 90% of the bar. ShowCurrentScore then adds points, updates the text and fill, and lights
 * each star whose threshold is reached. Awake also shifts the bar to suit the screen height.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScoreManager : MonoBehaviour
{
    private const int Total_Bar_Length = 381;
    private const float topBarHeight = 518f;
    private const float starRate = 0.9f;
    public static GameScoreManager Instance;
    public Image scoreBar;
    public Text scoreText;
    public RectTransform[] stars;
	private int totalScore;
	private int[] levelScores;
	private int currentStarGrade = 0;
	private int currentScore = 0;

	public int CurrentScore
	{
		get {
			return currentScore;
		}
		set {
			currentScore = value;
		}
	}

    private string[] starSound = new string[] {
        "star_mid1", "star_mid2", "star_mid3"
    };

    void Awake()
    {
        Instance = this;
        FixBarPosition();
    }

    private void FixBarPosition()
    {
        // A camera enlarged by CameraAdjust gets a fixed bar position; otherwise the bar is moved
        // and its children are re-laid out.
        if (Camera.main.orthographicSize > 9.6f)
        {
            GetComponent<RectTransform>().localPosition = new Vector3(0f, 1067.7f, 939.1304f);
        }
        else
        {
            float localPosY = GetTopBarHeight(1067.7f, 1920);
            float localToScreen = localPosY/1920;
            float visibleHeight = Screen.height*1f/Screen.width*1080;
            float top = localPosY-visibleHeight*localToScreen;
            transform.localPosition += new Vector3(0, top, 0);
            float offset = (localPosY-top)/2+10;
            SetTopBarElementPos(offset);
        }
    }

    private void SetTopBarElementPos(float offset)
    {
        int childCount = transform.childCount;
        Debug.Log(offset);
        for (int i = 0; i < childCount; i++)
        {
            RectTransform rt = transform.GetChild(i).GetComponent<RectTransform>();
            Vector3 p = rt.anchoredPosition3D;
            rt.anchoredPosition3D = new Vector3(p.x, offset, p.z);
        }
    }
    //获得屏幕上边的bar上边到屏幕上部的距离
    /// <param name="localPosY">bar中心距离屏幕中心距离</param>
    /// <param name="screenHeight">屏幕高</param>
    private float GetTopBarHeight(float localPosY, float screenHeight)
    {
        // The result is half the bar's height minus the bar center's offset above the screen
        // center.
        float h = topBarHeight / 2 - (localPosY - screenHeight / 2);
        return h;
    }

    //调整星星的位置
    public void FixStarPos(int[] levelStars)
	{
        currentScore = 0;
		currentStarGrade = 0;
		HideStar ();
		this.levelScores = levelStars;
		// For stars {100, 200, 500}, the total is 555 and the markers sit at about 68, 137 and 343
		// along the 381-unit bar.
		totalScore = (int)(levelStars [2] / starRate);
		for (int i = 0; i < stars.Length; i++) {
			stars [i].anchoredPosition = new Vector2 (levelStars [i] * 1f / totalScore * Total_Bar_Length, stars [i].anchoredPosition.y);
		}
        ShowCurrentScore(0);
	}

	private void HideStar()
	{
		for (int i = 0; i < stars.Length; i++) {
			stars [i].GetChild (1).gameObject.SetActive (false);
		}
	}
	
    /// <summary>
    /// 显示当前的分数
    /// </summary>
    /// <param name="score"></param>
	public void ShowCurrentScore(int score)
	{
        currentScore += score;
		scoreText.text = currentScore.ToString ();
		scoreBar.fillAmount = currentScore * 1f / totalScore;
		// One large gain can light several stars, and the grade-2 cap keeps the index within the
		// three thresholds.
		while (currentStarGrade <= 2 && currentScore >= levelScores [currentStarGrade]) {
			ShowStar ();
		}
	}

	//显示星星
	private void ShowStar()
	{
        GameMain.Instance.PlaySound(starSound[currentStarGrade]);
		// The grade selects a sound from the three-entry starSound and then moves on, so each star
		// is lit once per level.
		stars [currentStarGrade++].GetChild (1).gameObject.SetActive (true);
	}
}
