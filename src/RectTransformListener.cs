/*
 * Forwards RectTransform dimension changes to a serialized, parameterless UnityEvent, so handlers
 * assigned in the Inspector run on every resize.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class RectTransformListener : UIBehaviour {
	[SerializeField]
	private RectTransformEvent m_OnRectTransformDimensionsChange = new RectTransformEvent();

	[System.Serializable]
	public class RectTransformEvent : UnityEvent{}

    protected override void OnRectTransformDimensionsChange() {
		if (m_OnRectTransformDimensionsChange != null)
			m_OnRectTransformDimensionsChange.Invoke();
    }

}
