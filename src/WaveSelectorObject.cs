/*
 * Forwards a click on this object's collider to the wave-select action in its parents as a chosen
 * wave index.
 */
using UnityEngine;

public class WaveSelectorObject : MonoBehaviour
{
    public int WaveIndex;

    WayPointAction_WaveSelect m_Host;

    // MonoBehaviour
    void Awake()
    {
        m_Host = GetComponentInParent<WayPointAction_WaveSelect>();
    }

    void OnMouseDown()
    {
        // A click does nothing if no parent had the wave-select action at Awake.
        if (m_Host != null)
        {
            m_Host.Select(WaveIndex);
        }
    }
}
