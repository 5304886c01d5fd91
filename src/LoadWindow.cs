/*
 * Interim layer that waits one second after it is shown and then pushes the game layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadWindow : LayerMain
{
    public override void OnShow()
    {
        base.OnShow();
        StartCoroutine(ShowNextWindow());
    }

    IEnumerator ShowNextWindow()
    {
        yield return new WaitForSeconds(1);
        m_GameMain.PushLayer(LayerDef.LAYER_GAME);
    }
}
