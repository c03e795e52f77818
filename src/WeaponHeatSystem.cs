/*
 * Tracks weapon heat. Each shot adds heat up to a cap of 100, and Update cools it down after a
 * delay. Reaching the cap sets the overheated flag and uses the longer penalty delay. The flag
 * clears only when heat falls back to zero.
 */
using UnityEngine;

public class WeaponHeatSystem : MonoBehaviour
{
    public const float MAXIMUM_HEAT = 100f;

    private float m_CoolingDelay = 0;

    public float Heat { get; private set; }
    public float HeatByShot = 5.0f;
    public float CoolingBySecond = 10.0f;
    public float CoolingDelay = 0.1f;
    public float OverheatPenalty = 1f;
    public bool IsOverheated { get; private set; }

    public void ShotFired()
    {
        // With the default 5 per shot, 20 shots from cold reach the cap.
        Heat = Mathf.Min(Heat + HeatByShot, MAXIMUM_HEAT);
        if (Heat == MAXIMUM_HEAT)
        {
            IsOverheated = true;
            SoundController.Play2DSound(SoundSample.GunOverheat, 1f);
        }
        // Each shot pushes cooling back; while overheated, the penalty delay replaces the normal
        // one.
        m_CoolingDelay = Time.time + (IsOverheated ? OverheatPenalty : CoolingDelay);
    }

    private void Update()
    {
        if (Heat > 0f && Time.time > m_CoolingDelay)
        {
            // Linear cooling; at 10 per second, a full 100 takes 10 seconds to clear.
            Heat = Mathf.Max(0f, Heat - CoolingBySecond * Time.deltaTime);
            if (Heat == 0f)
            {
                IsOverheated = false;
            }
        }
    }
}
