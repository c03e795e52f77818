/*
 * Stops a camera bone from snapping: each LateUpdate compares its new position and rotation with
 * the previous frame, and a change above the per-frame limit puts the bone back at the last held
 * pose. Position and rotation share one timer, so a jump in either pins both for a while
 * afterwards.
 */
using UnityEngine;

public class CamTrackCameraJumper : MonoBehaviour
{
    // fixed-speed lerp would be better, but since CustomCameraUpdater has already working for a long time,
    // now you are only allowed to lock the camera and prevent camera from jumping.
    // use CamTrackPlayer to simulate lerp.

    public Transform CameraBone;

    public float MaxSpeed = 100f;
    public float MaxAngularSpeed = 500f;
    public float PostJumpHoldTime = 0.1f;

    Vector3 m_CurFramePos;
    Vector3 m_PrevFramePos;
    Vector3 m_HoldPos;
    Quaternion m_CurFrameRot;
    Quaternion m_PrevFrameRot;
    Quaternion m_HoldRot;

    /// <summary>
    /// Time of the latest jump plus PostJumpHoldTime; holding ends only after a further
    /// PostJumpHoldTime, so with 0.1 the pose stays pinned for 0.2 s.
    /// </summary>
    float m_AfterShockTime;

    void Awake()
    {
        m_CurFramePos = CameraBone.position;
        m_PrevFramePos = m_CurFramePos;
        m_HoldPos = m_CurFramePos;

        m_CurFrameRot = CameraBone.rotation;
        m_PrevFrameRot = m_CurFrameRot;
        m_HoldRot = m_CurFrameRot;
    }

    void Start()
    {
        // Turns this component back on whenever the main camera reports an override in battle,
        // undoing the self-disable in LateUpdate.
        MainController.Instance.CameraManager.MainCamera.OnCameraOverride.Subscribe(GameEventFlag.Battle, e => enabled = true);
    }

    void LateUpdate()
    {
        if(!MainController.Instance.CameraManager.MainCamera.IsOverrided) { enabled = false; }

        m_PrevFramePos = m_CurFramePos;
        m_CurFramePos = CameraBone.position;
        // Squared distance is tested against MaxSpeed * deltaTime: with 100 and 0.02 s, a step
        // over about 1.41 units counts as a jump.
        if ((m_CurFramePos - m_PrevFramePos).sqrMagnitude > MaxSpeed * Time.deltaTime)
        {
            CameraBone.position = m_HoldPos;
            m_AfterShockTime = Mathf.Max(Time.time + PostJumpHoldTime, m_AfterShockTime);
        }
        else
        {
            if (Time.time > m_AfterShockTime + PostJumpHoldTime)
            {
                m_HoldPos = m_CurFramePos;
            }
            else CameraBone.position = m_HoldPos;
        }

        m_PrevFrameRot = m_CurFrameRot;
        m_CurFrameRot = CameraBone.rotation;
        if(Quaternion.Angle(m_CurFrameRot, m_PrevFrameRot) > MaxAngularSpeed * Time.deltaTime)
        {
            CameraBone.rotation = m_HoldRot;
            m_AfterShockTime = Mathf.Max(Time.time + PostJumpHoldTime, m_AfterShockTime);
        }
        else
        {
            if (Time.time > m_AfterShockTime + PostJumpHoldTime)
            {
                m_HoldRot = m_CurFrameRot;
            }
            else CameraBone.rotation = m_HoldRot;
        }
    }
}
