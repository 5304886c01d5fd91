using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown over the game after a win: saves the score, stars and the next level's unlock, gives the level's coins,
/// then plays the next level in place or goes to the map.
/// </summary>
public class CompleteWindow : Dialog
{
    public Text scoreText;
    //点亮的星星
    public GameObject[] stars;

    public override void OnShow()
    {
        base.OnShow();
        int levelId = PrefsHelper.Instance.GetCurrentLevelId();
        int score = GameScoreManager.Instance.CurrentScore;
        PrefsHelper.Instance.SetLevelScore(levelId, score);
        scoreText.text = score.ToString();
        int starsNum = PrefsHelper.Instance.GetLevelStarsNum(levelId, 0);
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < starsNum);
        }

        int coins;
        if (GameDataManager.instance.levelGold.TryGetValue(levelId, out coins) && coins > 0)
        {
            PrefsHelper.Instance.AddCoins(coins);
            m_GameMain.PushLayer(LayerDef.LAYER_LEVELREWARDDIALOG, new Message { arg1 = coins });
        }
    }

    public override void OnClick(GameObject go)
    {
        base.OnClick(go);
        switch (go.name)
        {
            case "Next":
                Dismiss();
                PrefsHelper.Instance.SetCurrentLevelId(PrefsHelper.Instance.GetCurrentLevelId() + 1);
                GameView gameView = FindObjectOfType<GameView>();
                gameView.ClearBubbles();
                gameView.PlayLevel(PrefsHelper.Instance.GetCurrentLevelId());
                m_GameMain.PushLayer(LayerDef.LAYER_GAMEINFODIALOG);
                break;
            case "Home":
                m_GameMain.PushLayer(LayerDef.LAYER_MAP);
                break;
        }
    }
}
