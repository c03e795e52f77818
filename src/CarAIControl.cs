using UnityEngine;

/// <summary>
/// Vehicle body of a VehicleMovementSystem character: speed settings for the movement system, and
/// the wheels, body roll and engine sound it drives each physics step.
/// </summary>
public class CarAIControl : MonoBehaviour
{
    public float MaxSpeed = 10f;
    public bool UseSmoothAccelerate;
    public float SmoothAccelerate = 1f;
    public float RotationSpeed = 30f;

    public Transform[] Wheels;
    public float WheelRadius = 0.4f;
    public Transform Body;
    public float MaxRollAngle = 5f;
    public float MaxPitchAngle = 3f;
    public AudioSource EngineSound;
    public float MinPitch = 0.8f;
    public float MaxPitch = 1.6f;

    private float m_Roll;
    private float m_Pitch;

    /// <summary>
    /// Spins the wheels by the distance travelled at the given speed.
    /// </summary>
    public void UpdateWheels(float deltaAngleY, float speed, float deltaTime)
    {
        var angle = speed * deltaTime / WheelRadius * Mathf.Rad2Deg;
        foreach (var wheel in Wheels)
        {
            wheel.localRotation = wheel.localRotation * Quaternion.Euler(angle, 0f, 0f);
        }
    }

    /// <summary>
    /// Leans the body out of turns (deltaAngleY, -1..1) and back or forward when speeding up or
    /// braking (accelBrake).
    /// </summary>
    public void RollBody(float deltaAngleY, float accelBrake, float deltaTime)
    {
        if (Body == null)
        {
            return;
        }
        m_Roll = Mathf.Lerp(m_Roll, -deltaAngleY * MaxRollAngle, deltaTime * 5f);
        m_Pitch = Mathf.Lerp(m_Pitch, -Mathf.Clamp(accelBrake, -1f, 1f) * MaxPitchAngle, deltaTime * 5f);
        Body.localRotation = Quaternion.Euler(m_Pitch, 0f, m_Roll);
    }

    public void UpdateSound(float speed, float volume)
    {
        if (EngineSound == null)
        {
            return;
        }
        EngineSound.pitch = Mathf.Lerp(MinPitch, MaxPitch, MaxSpeed > 0f ? speed / MaxSpeed : 0f);
        EngineSound.volume = volume;
    }
}
