/*
 * Keeps a networked player's aim and stance in sync in one of two roles chosen at construction. An
 * Observer sends a look-at packet from Update at most once per 0.2 s of unscaled time. The packet
 * carries the network GenerationP, the linked character's state and its aim point. An Exposer
 * registers a handler for the server's look-at packet. That handler drops any packet whose
 * generation is not newer than the last one applied, then drives the linked AI controller into the
 * received state and aim. The constructor attaches the monitor to its player through AddMonitor.
 */
using NetClient.Packets;
using NetClient.Packets.GameServer;
using UnityEngine;

namespace NetClient.Core
{
public class LookAtPlayerMonitor : NetworkPlayerMonitor
{
    private const int SEND_PLAYER_LOOK_AT_RATE = 5;
    /// <summary>
    /// Minimum gap in seconds between two Observer sends; it is measured with Time.unscaledTime, so
    /// changing Time.timeScale does not change the send rate.
    /// </summary>
    private const float SEND_PLAYER_LOOK_AT_DELAY = 0.2f;

    /// <summary>
    /// Unscaled time after which the next Observer send is allowed; it starts at 0, so the first
    /// Update after startup sends at once.
    /// </summary>
    private float m_NextLookAtSend;

    private readonly NetworkPlayerMonitorType m_Type;
    private readonly NetPlayer m_Host;
	private readonly NetworkClient m_Network;

    /// <summary>
    /// Highest GenerationP applied so far; it starts at 0, so a packet with generation 0 is never
    /// applied, and repeated or out-of-order packets are dropped.
    /// </summary>
    private uint m_LastGenP;
	public LookAtPlayerMonitor(NetworkPlayerMonitorType type, NetPlayer player) {
		// Reads the network client from MainController when the monitor is built, so that client
		// must already exist at that point.
		m_Network = MainController.Instance.Network;

        m_Type = type;
        m_Host = player;

        player.AddMonitor(this);

        // Only the Exposer listens for incoming look-at packets; an Observer only sends them.
        if (m_Type == NetworkPlayerMonitorType.Exposer) {
            player.AddMonitorHandler(NetworkOpCode.NS_PlayerLookAt, RecvSyncLookAt);
        }
    }

    public void PostAttach() {
        
    }

    public void Update() {
        // Example: after a send at unscaled time 10.0, the next send happens on the first Update
        // after 10.2.
        if (m_Type == NetworkPlayerMonitorType.Observer && Time.unscaledTime > m_NextLookAtSend)
        {
            m_NextLookAtSend = Time.unscaledTime + SEND_PLAYER_LOOK_AT_DELAY;

            NCPlayerLookAt monit = new NCPlayerLookAt();

            // The receiver orders packets by this generation and discards stale ones in
            // RecvSyncLookAt.
            monit.GenerationP = m_Network.GenerationP;
            monit.CharacterState = (byte)m_Host.LinkedCharacter.CharacterState;
			monit.LookAt = m_Host.LinkedCharacter.GetAimPoint();

			// Passes null as the response callback, so no reply is awaited.
			m_Network.GameServer.SendRequest(monit, null, false);
        }
    }

    public void FixedUpdate() {
        
    }

    private void RecvSyncLookAt(BasePacketType data) {
        NSPlayerLookAt monit = (NSPlayerLookAt)data;

        // Example: after generation 7 has been applied, packets with 7 or lower are ignored and 8
        // is applied.
        if (monit.Info.GenerationP <= m_LastGenP) return;
        m_LastGenP = monit.Info.GenerationP;

        // Only an AI-driven character is updated; for any other character the packet has no effect
        // beyond recording its generation.
        AICharacterController controller = m_Host.LinkedCharacter as AICharacterController;
        if (controller) {
            Vector3 lookAt = monit.Info.LookAt;
            CharacterStateEnum state = (CharacterStateEnum)monit.Info.CharacterState;

            // A switch also runs when the state already matches but IsCrouch() equals
            // StayPoint.IsOnlyStand, which re-applies the sit-down or stand-up below.
            bool needSwitch = controller.CharacterState != state || controller.AnimationController.IsCrouch() == controller.StayPoint.IsOnlyStand;
            if (needSwitch) {
                switch (state) {
                    case CharacterStateEnum.MOVE: {
                            controller.ChangeCharacterState(CharacterStateEnum.MOVE);
                            break;
                        }

                    case CharacterStateEnum.COVER: {
                            // COVER allows sitting, sits down and releases the aim target before
                            // the state changes.
                            controller.CanSitDown = true;
                            controller.SitDown();
                            controller.AIAimController.ReleaseTarget();
                            controller.ChangeCharacterState(CharacterStateEnum.COVER);
                            break;
                        }

                    // All three aim and use-object states become AIM locally: the controller
                    // stands, restores the slide-move camera rotation if that system exists and is
                    // active, and locks onto the received point.
                    case CharacterStateEnum.AIM:
                    case CharacterStateEnum.USE_OBJECT:
                    case CharacterStateEnum.USE_OBJECT_AIM: {
                            controller.CanSitDown = false;
                            controller.StandUp();

                            if (controller.PlayerSlideMoveSystem && controller.PlayerSlideMoveSystem.IsActive()) {
                                controller.PlayerSlideMoveSystem.RestoreCameraRotation();
                            }

                            controller.AIAimController.LockTarget(lookAt);
                            controller.ChangeCharacterState(CharacterStateEnum.AIM);
                            break;
                        }
                }
            }

            // In MOVE, the aim target follows every accepted packet, not only those that cause a
            // switch; with DisableXLimitForCam set, the movement system also turns toward the
            // point's X and Z.
            if (controller.CharacterState == CharacterStateEnum.MOVE) {
                controller.AIAimController.LockTarget(lookAt);

                if (m_Network.Game.MultiplayerSettings.DisableXLimitForCam) {
                    controller.MovementSystem.LookToXZ(lookAt.x, lookAt.z, false);
                }
            }
        }
    }
}
}
