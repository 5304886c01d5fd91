/*
 * Shows one of two objects; Switch(true) activates m_Off.
 */
using UnityEngine;

public class SimpleSwitch : MonoBehaviour {

    public GameObject m_Off;
    public GameObject m_On;

    public void Switch(bool off)
    {
        m_On.SetActive(!off);
        m_Off.SetActive(off);
    }
}
