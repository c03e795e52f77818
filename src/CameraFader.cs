using UnityEngine;

/// <summary>
/// Fades the screen through a full-screen overlay whose alpha follows a curve over unscaled time,
/// the curve's time stretched by a length factor.
/// </summary>
public class CameraFader : MonoBehaviour
{
	public static CameraFader Instance { get; private set; }

	public UIWidget Overlay;

	private AnimationCurve m_Curve;
	private float m_LengthFactor;
	private float m_StartTime;

	void Awake()
	{
		Instance = this;
	}

	public void Fade(AnimationCurve curve, float lengthFactor)
	{
		m_Curve = curve;
		m_LengthFactor = lengthFactor;
		m_StartTime = Time.unscaledTime;
	}

	void Update()
	{
		if (m_Curve == null)
		{
			return;
		}
		float time = (Time.unscaledTime - m_StartTime) / m_LengthFactor;
		Overlay.alpha = m_Curve.Evaluate(time);
		// The fade stops on the last key, leaving the overlay at its value.
		if (m_Curve.length == 0 || time >= m_Curve[m_Curve.length - 1].time)
		{
			m_Curve = null;
		}
	}
}
