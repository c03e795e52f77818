using UnityEngine;

/// <summary>
/// The hit boxes on a character's bones. Their hit feedback (HitBox.LateUpdate) runs only while
/// turned on, which a shot at the character does first, so characters nobody aims at skip it.
/// </summary>
public class HitboxBody
{
    private readonly HitBox[] m_HitBoxes;
    private float m_OffTime;
    private bool m_On;

    public HitboxBody(HitBox[] hitBoxes)
    {
        m_HitBoxes = hitBoxes;
        SetOn(false);
    }

    /// <summary>
    /// Keeps the hit boxes on for the given seconds, or until the next frame.
    /// </summary>
    public void TurnOn(float time = 0f)
    {
        m_OffTime = Mathf.Max(m_OffTime, Time.time + time);
        if (!m_On)
        {
            SetOn(true);
        }
    }

    public void Update()
    {
        if (m_On && Time.time > m_OffTime)
        {
            SetOn(false);
        }
    }

    private void SetOn(bool value)
    {
        m_On = value;
        foreach (var hitBox in m_HitBoxes)
        {
            hitBox.enabled = value;
        }
    }
}
