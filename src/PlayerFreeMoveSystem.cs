/*
 * Moves a character toward a target point on the XZ plane each physics step. When the character is
 * controlled locally, it also reports its position to the game server twice a second. The target
 * comes either from camera-relative input in MoveTo or from a received sync packet in
 * RecvSyncPosControl. FixedUpdate steps toward the target through MoveToward until the character
 * is within 0.1 units, then zeroes the animation move direction.
 */
using UnityEngine;

public class PlayerFreeMoveSystem
{
   

    private const int SEND_SYNCPOS_RATE = 2;
    private const float SEND_SYNCPOS_DELAY = 1f / SEND_SYNCPOS_RATE;

    private BaseCharacterController m_Host;
    private Rigidbody m_HostRig;

    private Vector3 m_Target;
    private bool m_MovingToTarget;

    private float m_NextSyncPosSendTime;
    private uint m_LastSyncPosGP;

    public PlayerFreeMoveSystem(BaseCharacterController host)
    {
        m_Host = host;
        m_HostRig = m_Host.GetComponent<Rigidbody>();
        m_Target = host.transform.position;
    }

    public void FixedUpdate()
    {
        if (m_MovingToTarget)
        {
            float distSQR = MoveToward(m_Target);

            // 0.01 is a squared distance, so movement stops once the XZ gap falls under 0.1 units.
            if (distSQR < 0.01f)
            {
                m_Host.AnimationController.SetMoveDirection(0f, 0f);
                m_MovingToTarget = false;
            }
        }

        // Remote-controlled copies never send. The next send time is pushed half a second ahead
        // before the packet is built. Path host and index are zero because free movement follows
        // no waypoint path.
        if (!m_Host.IsRemoteControlled && Time.unscaledTime > m_NextSyncPosSendTime)
        {
            var net = MainController.Instance.Network;
            m_NextSyncPosSendTime = Time.unscaledTime + SEND_SYNCPOS_DELAY;

            var packet = new NetClient.Packets.GameServer.NCSlideMoveSyncPos();

            packet.GenerationP = net.GenerationP;
            packet.PathHostID = 0;
            packet.PathIndex = 0;
            packet.RAWPosition = m_Host.transform.position;

            net.GameServer.SendRequest(packet);
        }
    }

    public void MoveTo(Vector3 direction)
    {
        var camManager = MainController.Instance.CameraManager;
        // The input is turned by the camera's rotation and halved. For example, (0,0,1) puts the
        // target 0.5 units ahead along the camera's forward axis. Only the target's XZ part
        // matters for arrival.
        m_Target = m_HostRig.position + camManager.MainCamera.transform.rotation * direction * 0.5f;

        m_MovingToTarget = true;
    }

   

    /// <summary>
    /// Turns and moves the host one physics step toward dest and returns the squared XZ distance
    /// left.
    /// </summary>
    private float MoveToward(Vector3 dest)
    {
        m_Host.MovementSystem.IgnoreLookCommands(false, 0f);
        m_Host.MovementSystem.LookToXZ(dest.x, dest.z, false);

        var dir = (dest - m_HostRig.position).normalized;
        dir.y = 0;

        float speed = m_Host.RunSpeed / 4;

        Vector3 currentLook = m_HostRig.rotation * Vector3.forward;
        float angle = Vector3.Angle(currentLook, dir) * Mathf.Deg2Rad;

        if (Vector3.Cross(currentLook, dir).y < 0)
            angle = -angle;

        m_Host.AnimationController.SetStandState(true);
        m_Host.AnimationController.SetMoveDirection(
            2 * speed * Mathf.Sin(angle),
            2 * speed * Mathf.Cos(angle));


        float vel = m_Host.AnimationController.IsCrouch() ? speed / 2 : speed * 4;
        // The horizontal step per second is dir*vel*speed, plus a lift of 0.1 units per second.
        m_HostRig.position += (Vector3.up * 0.1f + dir * vel * speed) * Time.fixedDeltaTime;

        float dist = m_HostRig.position.x - dest.x;
        float distSQR = dist * dist;

        dist = m_HostRig.position.z - dest.z;
        distSQR += dist * dist;

        return distSQR;
    }
  
   

    public void RecvSyncPosControl(NetClient.Packets.GameServer.NCSlideMoveSyncPos sync)
    {
        // Packets older than the last accepted generation are dropped; an equal generation passes.
        // The character then walks to the reported spot instead of snapping to it.
        if (sync.GenerationP < m_LastSyncPosGP)
            return;

        m_LastSyncPosGP = sync.GenerationP;

        m_Target = sync.RAWPosition;
        m_MovingToTarget = true;
    }

    /// <summary>
    /// Lets an instance be used as a condition; it is true when the reference is non-null.
    /// </summary>
    public static implicit operator bool(PlayerFreeMoveSystem foo)
    {
        return foo != null;
    }
}
