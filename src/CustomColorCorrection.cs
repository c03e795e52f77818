using UnityEngine;

/// <summary>
/// The level's colour correction: saturation and per-channel factors that BattleController hands
/// to the rage effect as its base values while Enable is set.
/// </summary>
public class CustomColorCorrection : MonoBehaviour
{
	public bool Enable = true;
	public float Saturate = 1f;
	public float RFactor = 1f;
	public float GFactor = 1f;
	public float BFactor = 1f;
}
