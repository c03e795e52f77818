/*
 * Drives a character left or right along a chain of waypoints beside a cover, and keeps that
 * movement in step over the network. AttachToPoint builds m_ActivePath from the point's slide
 * links with the attach point in the middle. Position along the path is a doubled index: even
 * values sit on a waypoint, odd ones on the segment between two. Each FixedUpdate takes the slide
 * state from input, or from the network for remote copies, runs MoveStart or MoveStop on a change,
 * steps toward the waypoint chosen by ResolveTarget and advances the index on arrival.
 * RecvSyncPosControl replays the waypoint actions crossed and snaps to the sent index and
 * position.
 */
using System;
using ArrayExtension;
using UnityEngine;

using NetClient.Packets.GameServer;

public class PlayerSlideMoveSystem
{

   
    public enum SlideStateEnum
    {
        Unknown = 0,
        Idle,
        MovingLeft,
        MovingRight
    }

    /// <summary>
    /// How long after a cover request the slide state is held at Idle.
    /// </summary>
    private const float PLAYER_COVER_LOCK_TIME = 0.5f;

    private const int SEND_CONTROLLER_RATE = 10;
    private const float SEND_CONTROLLER_DELAY = 1f / SEND_CONTROLLER_RATE;

    private const int SEND_SYNCPOS_RATE = 2;
    private const float SEND_SYNCPOS_DELAY = 1f / SEND_SYNCPOS_RATE;

    public Quaternion CurrentLineNormal = Quaternion.identity;
    public SlideStateEnum InputSlideState = SlideStateEnum.Idle;
    public SlideStateEnum SlideState { get; private set; }
    public WayPoint StayPoint { get; private set; }
    public PlayerCover StayCover { get; private set; }
    public Transform LookTarget;
    public CoverType CurrentCoverType;

    private Rigidbody m_HostRig;
    private BaseCharacterController m_Host;
    private AICharacterController m_AI;

    /// <summary>
    /// Static, so the value read in the most recent constructor applies to every instance.
    /// </summary>
    private static bool m_FreeCamMode = false;

    private SlideStateEnum m_PrevSlideState = SlideStateEnum.Idle;

    private bool m_PlayerWantCover;
    private float m_PlayerCoverLocked;

    private int m_StayPointId;
    private uint m_StayPointDetachSID;

    private WayPoint[] m_ActivePath;
    private bool m_IsActiveCircular;

    /// <summary>
    /// Doubled index: 2k is waypoint k and 2k+1 is the segment from waypoint k to k+1. m_IndexBound
    /// is the index of the last waypoint, 2*(Length-1).
    /// </summary>
    private int m_CurrentIndex;
    private int m_PrevIndex;
    private int m_IndexBound;

    private bool m_CameraInvalidated;
    private bool m_AttachedToPlayer;

    private float m_NextControllerSendTime;
    private float m_NextSyncPosSendTime;

    private uint m_LastMoveControlGP;
    private uint m_LastSyncPosGP;

    public PlayerSlideMoveSystem(BaseCharacterController host)
    {
        if (MainController.IsNetworkGame)
            m_FreeCamMode = MainController.Instance.Network.Game.MultiplayerSettings.DisableXLimitForCam;

        m_Host = host;
        m_AttachedToPlayer = m_Host is MainCharacterController;
        m_AI = m_Host as AICharacterController;

        m_HostRig = m_Host.GetComponent<Rigidbody>();
        SlideState = SlideStateEnum.Idle;
    }

    public bool IsActive()
    {
        return m_ActivePath != null;
    }

    /// <summary>
    /// On a circular path both directions are always allowed; on an open path the index must be
    /// away from that end.
    /// </summary>
    public bool IsLeftAllowed()
    {
        return m_ActivePath != null && (m_IsActiveCircular || m_CurrentIndex > 0);
    }

    public bool IsRightAllowed()
    {
        return m_ActivePath != null && (m_IsActiveCircular || m_CurrentIndex < m_IndexBound);
    }

    public void FixedUpdate()
    {
        if (m_ActivePath == null)
            return;

        // The local state is refreshed only when a control packet is due. That is every frame
        // offline, never for remote copies (their SlideState comes from RecvMoveControl), and at
        // most ten times a second online. A pending cover wish or the 0.5 s lock forces Idle.
        if (IsNetworkReadyForController())
        {
            if (m_PlayerWantCover || m_PlayerCoverLocked > Time.unscaledTime)
                SlideState = SlideStateEnum.Idle;
            else
                SlideState = InputSlideState;
        }

        // Comparing with the previous frame makes MoveStart and MoveStop run once per transition
        // rather than every frame.
        bool isStateChanged = m_PrevSlideState != SlideState;
        m_PrevSlideState = SlideState;

        // Runs before the Idle return so that an idle state is still sent.
        if (m_AttachedToPlayer)
            NetworkUpdate();

        if (SlideState == SlideStateEnum.Idle)
        {
            if (isStateChanged)
                MoveStop();

            return;
        }

        if (isStateChanged)
            MoveStart();

        if (m_AttachedToPlayer && LookTarget)
        {
            Vector3 dir = LookTarget.position - m_Host.transform.position;
            dir.y = 0;

            CharacterManager.Player.CameraController.SetCameraRotation(Quaternion.LookRotation(dir));
        }

        // On a circular path, ResolveTarget can leave -1 when leaving waypoint 0 leftward. This
        // wraps it to IndexBound+1, the segment from the last waypoint back to the first.
        ValidateIndex(ref m_CurrentIndex);

        UpdateCameraRotation();
        // Recorded before ResolveTarget may shift the index off a waypoint, so the arrival check
        // compares against the index at the start of the frame.
        m_PrevIndex = m_CurrentIndex;

        var dest = ResolveTarget();

        if (dest == null)
            return;

        m_Host.AnimationController.ReleaseIK();
        float distSQR = MoveToward(dest.Position);

        // Arrival is judged on squared XZ distance against the waypoint's StopZone. Moving by two
        // keeps the index odd, on the next segment in the same direction. For example, leaving
        // waypoint 2 leftward, ResolveTarget takes the index from 4 to 3, then reaching waypoint 1
        // takes it to 1. At an open end it overshoots to -1 or IndexBound+1; that stops input, and
        // BuildLineNormal clamps it.
        if (distSQR < dest.StopZone * dest.StopZone)
        {
            switch (SlideState)
            {
                case SlideStateEnum.MovingLeft:
                    if (m_IsActiveCircular || m_CurrentIndex > 0)
                        m_CurrentIndex -= 2;

                    if (!IsLeftAllowed())
                        InputSlideState = SlideStateEnum.Idle;
                    break;
                case SlideStateEnum.MovingRight:
                    if (m_IsActiveCircular || m_CurrentIndex < m_IndexBound)
                        m_CurrentIndex += 2;

                    if (!IsRightAllowed())
                        InputSlideState = SlideStateEnum.Idle;
                    break;
            }

            if (m_CurrentIndex != m_PrevIndex)
            {
                BuildLineNormal();
                // Actions of the reached waypoint fire once, only when the index has moved this
                // frame.
                dest.LaunchActions(m_Host);
            }
        }
    }

    public void RestoreCameraRotation()
    {
        // Forces the camera back onto the current line normal even if the index has not changed.
        m_CameraInvalidated = true;
        ValidateIndex(ref m_CurrentIndex);

        UpdateCameraRotation();
    }

    private void UpdateCameraRotation()
    {
        // In free-camera mode the path never turns the camera.
        if (m_FreeCamMode)
            return;

        if (m_CurrentIndex != m_PrevIndex || m_CameraInvalidated)
        {
            m_CameraInvalidated = false;

            // A LookTarget takes over camera aiming in FixedUpdate, so the line normal is applied
            // only when there is none.
            if (!LookTarget && m_AttachedToPlayer)
                CharacterManager.Player.CameraController.SetCameraRotation(CurrentLineNormal);
        }
    }

    private void BuildLineNormal()
    {
        ValidateIndex(ref m_CurrentIndex);

        // On a waypoint the camera follows that waypoint's rotation; on a segment it uses the
        // halfway blend of the segment's two ends. The modulo lets odd index IndexBound+1 of a
        // circular path blend the last waypoint with the first.
        if (m_CurrentIndex % 2 == 0)
        {
            var point = m_ActivePath[(m_CurrentIndex / 2) % m_ActivePath.Length];
            CurrentLineNormal = point.transform.rotation;
        }
        else
        {
            var point1 = m_ActivePath[((m_CurrentIndex - 1) / 2) % m_ActivePath.Length];
            var point2 = m_ActivePath[((m_CurrentIndex + 1) / 2) % m_ActivePath.Length];

            CurrentLineNormal = Quaternion.Slerp(point1.transform.rotation, point2.transform.rotation, 0.5f);
        }

        m_CameraInvalidated = true;
    }

    private void ValidateIndex(ref int index)
    {
        if (m_IsActiveCircular)
        {
            // A circular cycle has IndexBound+2 positions, two per waypoint. With 4 waypoints the
            // cycle is 8, so -2 becomes -2 % 8 + 8 = 6 and 9 becomes 1.
            if (index < 0)
                index = index % (m_IndexBound + 2) + m_IndexBound + 2;

            index = index % (m_IndexBound + 2);
        }
        else
        {
            index = Mathf.Clamp(index, 0, m_IndexBound);

        }
    }

    private WayPoint ResolveTarget()
    {
        WayPoint dest = null;
        int destIndex = 0;

        // Leaving a waypoint shifts the index onto the adjacent segment, so later frames on that
        // segment resolve the same destination. Past a circular end the destination index is
        // unwrapped by one cycle. With 4 waypoints, moving left from index 0 gives destIndex -2
        // and (-2+8)/2 = waypoint 3; moving right from 6 gives (8-8)/2 = waypoint 0. Past an open
        // end it returns null and FixedUpdate skips the move.
        bool isInpoint = m_CurrentIndex % 2 == 0;

        switch (SlideState)
        {
            case SlideStateEnum.MovingLeft:
                destIndex = isInpoint ? m_CurrentIndex - 2 : m_CurrentIndex - 1;

                if (isInpoint)
                    m_CurrentIndex--;

                if (destIndex >= 0)
                    return m_ActivePath[destIndex / 2];

                if (m_IsActiveCircular)
                    dest = m_ActivePath[((destIndex + (2 * m_ActivePath.Length))) / 2];
                break;
            case SlideStateEnum.MovingRight:
                destIndex = isInpoint ? m_CurrentIndex + 2 : m_CurrentIndex + 1;

                if (isInpoint)
                    m_CurrentIndex++;

                if (destIndex <= m_IndexBound)
                    return m_ActivePath[destIndex / 2];

                if (m_IsActiveCircular)
                    dest = m_ActivePath[((destIndex - (2 * m_ActivePath.Length))) / 2];
                break;
        }

        return dest;
    }

    private float MoveToward(Vector3 dest)
    {
        m_Host.MovementSystem.IgnoreLookCommands(false, 0f);
        m_Host.MovementSystem.LookToXZ(dest.x, dest.z, false);

        // Normalized before y is zeroed, so the horizontal step shrinks when dest is higher or
        // lower than the host.
        var dir = (dest - m_HostRig.position).normalized;
        dir.y = 0;

        // With RunSpeed 8, speed is 2. The animation input is 4 times the sine and cosine of the
        // signed turn angle, the sideways and forward parts relative to facing. The body moves 2*8
        // = 16 units per second standing, or 2*1 = 2 crouched.
        float speed = m_Host.RunSpeed / 4;

        Vector3 currentLook = m_HostRig.rotation * Vector3.forward;
        float angle = Vector3.Angle(currentLook, dir) * Mathf.Deg2Rad;

        // Vector3.Angle is unsigned; the sign of the cross product's y supplies the side.
        if (Vector3.Cross(currentLook, dir).y < 0)
            angle = -angle;

        m_Host.AnimationController.SetStandState(true);
        m_Host.AnimationController.SetMoveDirection(
            2 * speed * Mathf.Sin(angle),
            2 * speed * Mathf.Cos(angle));

        float vel = m_Host.AnimationController.IsCrouch() ? speed / 2 : speed * 4;
        // The upward term uses SEND_CONTROLLER_DELAY, which is 0.1, giving a lift of 0.1 units per
        // second.
        m_HostRig.position += (Vector3.up * SEND_CONTROLLER_DELAY + dir * vel * speed) * Time.fixedDeltaTime;

        // Only X and Z count, so a height difference never blocks arrival.
        float dist = m_HostRig.position.x - dest.x;
        float distSQR = dist * dist;

        dist = m_HostRig.position.z - dest.z;
        distSQR += dist * dist;

        return distSQR;
    }

   

    public void RecvCoverInput()
    {
        // Sets a cover wish that FixedUpdate turns into Idle and MoveStop consumes. The lock keeps
        // the state Idle for 0.5 s of unscaled time.
        m_PlayerWantCover = true;
        m_PlayerCoverLocked = Time.unscaledTime + PLAYER_COVER_LOCK_TIME;
    }

    private void MoveStop()
    {
        // Stand-only points take CurrentCoverType. AI hosts sit down; other hosts enter COVER with
        // IK locked, and in free-camera mode the player's pitch is limited to ±90. Any other point
        // gets NoCover and AIM.
        if (m_Host.StayPoint.IsOnlyStand)
        {
            m_Host.StayPoint.CoverType = CurrentCoverType;
            m_Host.StandCoverToken = true;

            m_Host.AnimationController.ToCover(m_Host.StayPoint.CoverType);
            if (m_AI)
            {
                m_AI.SitDown();
            }
            else
            {
                m_Host.ChangeCharacterState(CharacterStateEnum.COVER);
                m_Host.AnimationController.SetMoveDirection(0f, 0f);

                m_Host.AnimationController.LockIK(0.5f);
                m_Host.AnimationController.SetLookAtWeight(0f);

                if (m_FreeCamMode && m_AttachedToPlayer)
                {
                    CharacterManager.Player.CameraController.MaxXRotation = 90;
                    CharacterManager.Player.CameraController.MinXRotation = -90;
                }
            }
        }
        else
        {
            m_Host.StayPoint.CoverType = CoverType.NoCover;
            m_Host.ChangeCharacterState(CharacterStateEnum.AIM);
            m_Host.AnimationController.ReleaseIK();

            m_Host.AnimationController.SetLookAtWeight(1f);
        }

        if(m_AttachedToPlayer)
            CharacterManager.Player.CameraController.Unaim();

        m_Host.AnimationController.SetMoveDirection(0f, 0f);
        m_Host.AnimationController.ToCover(m_Host.StayPoint.CoverType);

        m_CameraInvalidated = true;

        // A pending cover request overrides the branch above, applying CurrentCoverType and COVER
        // even on points that are not stand-only.
        if (m_PlayerWantCover)
        {
            m_Host.StayPoint.CoverType = CurrentCoverType;

            m_PlayerWantCover = false;

            m_Host.ChangeCharacterState(CharacterStateEnum.COVER);
        }
    }

    private void MoveStart()
    {
        // Leaves cover and switches to MOVE; in free-camera mode the player's pitch range is
        // widened to ±180.
        m_Host.MovementSystem.IgnoreLookCommands(true, 0f);
        m_Host.StandCoverToken = false;

        m_Host.CoverRootRelease();

        m_Host.AnimationController.ToCover(CoverType.NoCover);
        m_Host.ChangeCharacterState(CharacterStateEnum.MOVE);

        m_Host.AnimationController.SetStandState(true);
        m_Host.AnimationController.SetLookAtWeight(0f);
        m_Host.MovementSystem.IgnoreLookCommands(false, 0f);

        if (m_AttachedToPlayer)
        {
            CharacterManager.Player.CameraController.Unaim();

            if (m_FreeCamMode)
            {
                CharacterManager.Player.CameraController.MaxXRotation = 180;
                CharacterManager.Player.CameraController.MinXRotation = -180;
            }
        }
    }

    public void AttachToPoint(WayPoint point)
    {
        if (StayPoint == point)
            return;

        // The death handler of the previous point is removed before a new one is subscribed.
        if (m_StayPointDetachSID != 0)
            m_Host.OnDeath.Unsubscribe(m_StayPointDetachSID);

        StayPoint = point;
        // Cleared first so IsActive is false if the point has no cover parent or no slide links.
        m_ActivePath = null;

        StayCover = point.GetComponentInParent<PlayerCover>();

        if (MainController.IsNetworkGame)
            m_StayPointId = point.GetComponent<NetworkIdentity>().Id;

        if (StayCover == null)
            return;

        var links = point.Links(TraverseLinkType.SlideMove);
        int linkCount = links.GetLength();

        if (linkCount == 0)
            return;

        WayPoint rightPoint = null;
        WayPoint leftPoint = null;

        // Each link is sorted by the sign of the cross product's y with the cover's facing plus
        // its camera yaw: positive counts as right, negative as left. With several links on one
        // side, the last one wins.
        Vector3 curLook = Quaternion.AngleAxis(StayCover.transform.rotation.eulerAngles.y + (StayCover.CamLocalRotation.y), Vector3.up) * Vector3.forward;

        links.ForEach(t =>
        {
            float side = Mathf.Sign(Vector3.Cross(curLook, t.transform.position - StayCover.transform.position).y);

            if (side > 0)
                rightPoint = t;

            if (side < 0)
                leftPoint = t;
        });

        var leftPath = leftPoint ? WaypointsController.GetOneWayPath(StayPoint, leftPoint, TraverseLinkType.SlideMove) : null;
        var rightPath = rightPoint ? WaypointsController.GetOneWayPath(StayPoint, rightPoint, TraverseLinkType.SlideMove) : null;

        int leftPathLength = leftPath.GetLength();
        int rightPathLength = rightPath.GetLength();

        var leftPathBound = leftPathLength > 0 ? leftPath[leftPath.Length - 1] : null;
        var rightPathBound = rightPathLength > 0 ? rightPath[rightPath.Length - 1] : null;

        // The path is circular when both sides end at the same point or either side leads back to
        // StayPoint. In that case the last right entry is left out.
        m_IsActiveCircular = leftPathBound != null && (leftPathBound == rightPathBound || leftPathBound == StayPoint);
        m_IsActiveCircular |= rightPathBound == StayPoint;

        if (m_IsActiveCircular)
            rightPathLength--;

        // Layout is the left path reversed, then the attach point, then the right path. For
        // example, two left and three right waypoints give 6 entries, a start index of (3-1)*2 =
        // 4, and an IndexBound of 10.
        m_ActivePath = new WayPoint[leftPathLength + rightPathLength + 1];

        int targetIndexPointer = 0;

        if (leftPathLength > 0)
            for (int i = leftPathLength - 1; i >= 0; i--)
                m_ActivePath[targetIndexPointer++] = leftPath[i];

        m_ActivePath[targetIndexPointer++] = point;
      
        m_CurrentIndex = (targetIndexPointer - 1) * 2;
        // -1 differs from every valid index, so UpdateCameraRotation treats the first frame as an
        // index change.
        m_PrevIndex = -1;

        if (rightPathLength > 0)
            for (int i = 0; i < rightPathLength; i++)
                m_ActivePath[targetIndexPointer++] = rightPath[i];

        m_IndexBound = 2 * (m_ActivePath.Length - 1);

        // The captured values are written back to whichever StayPoint is current when the host
        // dies. This restores its stand-only flag and the cover type that MoveStop overwrites.
        bool lockOnlyStand = StayPoint.IsOnlyStand;
        var lockCoverType = StayPoint.CoverType;

        m_StayPointDetachSID = m_Host.OnDeath.Subscribe(GameEventFlag.BattleOneCall, e =>
        {
            m_StayPointDetachSID = 0;

            StayPoint.IsOnlyStand = lockOnlyStand;
            StayPoint.CoverType = lockCoverType;
        });

        BuildLineNormal();
    }

    public bool IsNetworkReadyForController()
    {
        if (!MainController.IsNetworkGame)
            return true;

        if (m_Host.IsRemoteControlled)
            return false;

        return Time.unscaledTime > m_NextControllerSendTime;
    }

    public void NetworkUpdate()
    {
        if (!MainController.IsNetworkGame)
            return;

        var net = MainController.Instance.Network;

        // Unscaled time keeps both rates independent of time scale. Control state goes out every
        // 0.1 s; position, path host id and doubled index go out every 0.5 s.
        if (Time.unscaledTime > m_NextControllerSendTime)
        {
            m_NextControllerSendTime = Time.unscaledTime + SEND_CONTROLLER_DELAY;

            var packet = new NetClient.Packets.GameServer.NCSlideMoveControl();

            packet.GenerationP = net.GenerationP;
            packet.ControllerState = (byte)SlideState;

            net.GameServer.SendRequest(packet);
        }

        if (Time.unscaledTime > m_NextSyncPosSendTime)
        {
            m_NextSyncPosSendTime = Time.unscaledTime + SEND_SYNCPOS_DELAY;

            var packet = new NetClient.Packets.GameServer.NCSlideMoveSyncPos();

            packet.GenerationP = net.GenerationP;
            packet.PathHostID = m_StayPointId;
            packet.PathIndex = m_CurrentIndex;
            packet.RAWPosition = m_Host.transform.position;

            net.GameServer.SendRequest(packet);
        }
    }

    public void RecvMoveControl(NetClient.Packets.GameServer.NCSlideMoveControl sync)
    {
        // Older generations are dropped; an equal generation is accepted.
        if (sync.GenerationP < m_LastMoveControlGP)
            return;

        m_LastMoveControlGP = sync.GenerationP;
        SlideState = (SlideStateEnum)sync.ControllerState;
    }

    public void RecvSyncPosControl(NetClient.Packets.GameServer.NCSlideMoveSyncPos sync)
    {
        if (sync.GenerationP < m_LastSyncPosGP)
            return;

        m_LastSyncPosGP = sync.GenerationP;

        // A different path host first rebuilds the path around that waypoint, which also moves the
        // index to the waypoint's position.
        if (m_StayPointId != sync.PathHostID)
            AttachToPoint(NetworkIdentity.GetByNetworkIdentity<WayPoint>(sync.PathHostID));

        if (m_CurrentIndex != sync.PathIndex)
        {
            int startIndex = m_CurrentIndex;
            ValidateIndex(ref startIndex);

            int targetIndex = sync.PathIndex;
            ValidateIndex(ref targetIndex);

            var saveState = SlideState;
            // The direction with fewer index steps wins, and ties go right. With a cycle of 8,
            // going from 1 to 7 costs 2 to the left and 6 to the right. On an open path the
            // impossible direction costs int.MaxValue.
            var leftChecksum = GetLeftDeltaStep(startIndex, targetIndex);
            var rightChecksum = GetRightDeltaStep(startIndex, targetIndex);

            SlideState = leftChecksum < rightChecksum ? SlideStateEnum.MovingLeft : SlideStateEnum.MovingRight;

            int step = SlideState == SlideStateEnum.MovingLeft ? -1 : 1;
            // Walks the index one step at a time, wrapping on the cycle, and fires the actions of
            // every waypoint passed, the target included. SlideState is set only for the walk and
            // then restored.
            while (startIndex != targetIndex)
            {
                startIndex += step;

                if (startIndex < 0)
                    startIndex += m_IndexBound + 2;

                if (startIndex > m_IndexBound + 1)
                    startIndex -= m_IndexBound + 2;

                if (startIndex % 2 == 0)
                    m_ActivePath[startIndex / 2].LaunchActions(m_Host);
            }

            SlideState = saveState;

            // The restored state decides whether the host enters cover or starts moving.
            if (SlideState == SlideStateEnum.Idle)
                MoveStop();
            else
                MoveStart();

            m_CurrentIndex = sync.PathIndex;
            BuildLineNormal();
        }

        // Index and position always snap to the sent values, even when no waypoints were crossed.
        m_CurrentIndex = sync.PathIndex;
        m_Host.transform.position = sync.RAWPosition;
    }

    private int GetLeftDeltaStep(int from, int to)
    {
        if (m_IsActiveCircular)
        {
            from = from % (m_IndexBound + 2);
            to = to % (m_IndexBound + 2);

            // Going left from below the target wraps once around the cycle; otherwise it is the
            // plain difference.
            return from < to ? ((from + m_IndexBound + 2) - to) : (from - to);
        }

        return from < to ? int.MaxValue : (from - to);
    }

    private int GetRightDeltaStep(int from, int to)
    {
        if (m_IsActiveCircular)
        {
            from = from % (m_IndexBound + 2);
            to = to % (m_IndexBound + 2);

            return from > to ? ((to + m_IndexBound + 2) - from) : (to - from);
        }

        return from > to ? int.MaxValue : (to - from);
    }

    /// <summary>
    /// Lets an instance be used as a condition; it is true when the reference is non-null.
    /// </summary>
    public static implicit operator bool(PlayerSlideMoveSystem foo)
    {
        return foo != null;
    }
}
