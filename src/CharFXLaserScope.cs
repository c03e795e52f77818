/*
 * Fades a character's red laser sight line and its lens flare in and out. Start hooks the parent
 * character controller so that a death switches the sight off and a spawn resets it.
 * SetLaserWeight and SwitchLaserSight only set target values. Update eases alpha and weight toward
 * those targets every frame and works out the line color and the flare brightness from the eased
 * values.
 */
using UnityEngine;

public class CharFXLaserScope : MonoBehaviour 
{
    public LineRenderer LaserSight;
    public LensFlare LaserFlare;
    private float m_LaserWeigth = 1.0f;
	private float m_LaserAlpha = 0.0f;
    private float m_LasetTargetWeight = 1.0f;
	private float m_LaserTargetAlpha = 0.0f;

    private BaseCharacterController m_Host;

    private void Awake()
    {
        Reset();
    }

    private void Start()
    {
        m_Host = gameObject.GetComponentInParent<BaseCharacterController>();
        if (m_Host != null)
        {
            m_Host.OnDeath+=(e)=>SwitchLaserSight(false);
            m_Host.OnSpawn += (e) => Reset();
        }
    }

    public void Reset()
    {
        LaserSight.enabled = false;
        LaserFlare.brightness = 0;
        m_LaserAlpha = 0;
        // Reset also zeroes the target weight, so after a spawn the line stays hidden until a
        // weight above 0.5 is set again.
        m_LasetTargetWeight = 0.0f;
        m_LaserTargetAlpha = 0.0f;
        m_LaserWeigth = 0.0f;
    }

    // Change laser weight
    public void SetLaserWeight(float Value)
    {
        if (this!=null)
            m_LasetTargetWeight = Value;
    }

    // ON / OFF laser
    public void SwitchLaserSight(bool Value)
    {
        if (this != null)
        {
            if (!LaserFlare.enabled && Value)
            {
                SetLaserWeight(1.0f);
            }
            m_LaserTargetAlpha = Value ? 1.0f : 0.0f;
        }
    }

	/// <summary>
	/// Weight 1 gives a line with the full alpha and a flare brightness of 0. At weight 0.5 or
	/// below the line is transparent, and the flare brightness rises toward 0.5*alpha as the weight
	/// falls to 0.
	/// </summary>
	void Update () 
    {
        // calculate simple smoothing koeff
        float lSmoothKoeff = Time.deltaTime * 16;

        // Each frame closes the fraction deltaTime*16 of the gap, about 0.27 at 60 fps. The cap at
        // 1 makes a long frame land exactly on the target instead of overshooting it.
        if (lSmoothKoeff > 1)
            lSmoothKoeff = 1;
		
		m_LaserAlpha = m_LaserAlpha + (m_LaserTargetAlpha - m_LaserAlpha) * lSmoothKoeff;
        // smoothing thickness
        m_LaserWeigth = m_LaserWeigth + (m_LasetTargetWeight - m_LaserWeigth) * lSmoothKoeff;

        // calc thickness factor (0..1)
        float thick = m_LaserWeigth < 0.5f ? 0 : (m_LaserWeigth - 0.5f) / 0.5f;

        // calculate color 
        Color color = new Color(1, 0, 0, thick * m_LaserAlpha);

        // set color of rays
        LaserSight.SetColors(color, color);

        // set brightness of sun effect
        LaserFlare.brightness = (0.5f - m_LaserWeigth/2) * m_LaserAlpha;

        // disable rays if fade
        if (color.a < 0.01f && LaserSight.enabled)
        {
            // Hiding the line below 0.01 alpha and showing it again above 0.01 keeps the renderer
            // disabled while the line is faded out.
            LaserSight.enabled = false;
        }

        // enable rays if not fade
        if (color.a > 0.01f && !LaserSight.enabled)
        {
            LaserSight.enabled = true;
        }
	}
}
