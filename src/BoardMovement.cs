using UnityEngine;

/// <summary>
/// Places and scrolls the board: the lowest busy row stands on bottomLine above the emitter, and row 0 never
/// drops below the top of the viewport.
/// </summary>
public class BoardMovement : MonoBehaviour
{
    //最低一行气泡的下边缘所在的高度
    public float bottomLine = -3f;

    public GameView gameView { get; set; }

    public void SetInitPosition()
    {
        transform.position = new Vector3(transform.position.x, gameView.viewportTop, transform.position.z);
    }

    public void AdjustBoardPosition(float speed)
    {
        float rowHeight = 2 * gameView.bubbleRadius * Mathf.Cos(Mathf.PI / 6);
        float y = Mathf.Max(bottomLine + rowHeight * gameView.lastBusyRow + 2 * gameView.bubbleRadius, gameView.viewportTop);
        if (!Mathf.Approximately(y, transform.position.y))
        {
            iTween.MoveTo(gameObject, iTween.Hash(
                "position", new Vector3(transform.position.x, y, transform.position.z),
                "speed", speed,
                "easetype", iTween.EaseType.linear));
        }
    }
}
