/*
 * Binds a network player record to a character controller and routes incoming packets and
 * per-frame ticks to the monitors registered on it. Attach sets up observer monitors for a
 * MainCharacterController and exposer monitors for any other controller. It also subscribes to the
 * controller's death event, so the link tears itself down. RecvPacket dispatches each packet by
 * its custom type id. PostAttach, Update and FixedUpdate forward to every monitor in the order it
 * was added. Detach empties both registries.
 */
using System;
using System.Collections.Generic;
using NetClient.Packets;
using Object = UnityEngine.Object;

namespace NetClient.Core
{
    public class NetPlayer
    {
        public byte BattlePlayerId;
        public ulong ClientId;
        public string Name = string.Empty;
        public int TeamID;
        public NetPlayerRace Race;

        public int MaxHealth = 1;
        public int MaxArmor = 1;

        public byte PrimaryWeaponId { get; internal set; }
        public byte SecondaryWeaponId { get; internal set; }

        private List<NetworkPlayerMonitor> m_Monitors;
        private Dictionary<int, List<Action<BasePacketType>>> m_MonitorHandlers;
        /// <summary>
        /// Subscription id returned by OnDeath.Subscribe; 0 means there is nothing to unsubscribe,
        /// and Detach checks this.
        /// </summary>
        private uint m_OnDeathSID;

        public BaseCharacterController LinkedCharacter;

        public NetPlayer()
        {
            m_Monitors = new List<NetworkPlayerMonitor>();
            m_MonitorHandlers = new Dictionary<int, List<Action<BasePacketType>>>();
        }

        public void Attach(BaseCharacterController controller)
        {
            LinkedCharacter = controller;
            controller.NetPlayer = this;
            if (controller is MainCharacterController)
            {
                new LookAtPlayerMonitor(NetworkPlayerMonitorType.Observer, this);
                new WeaponPlayerMonitor(NetworkPlayerMonitorType.Observer, this);
                // The id is zeroed before Detach runs, so Detach skips Unsubscribe while the death
                // handler itself is executing. The character's object is destroyed 5 seconds
                // later.
                m_OnDeathSID = controller.OnDeath.Subscribe(GameEventFlag.BattleOneCall, (e) =>
                {
                    m_OnDeathSID = 0;
                    Object.Destroy(LinkedCharacter.gameObject, 5f);
                    CharacterManager.Unregister(LinkedCharacter);
                    Detach();
                });
                controller.IsRemoteControlled = false;
            }
            else
            {
                // Any controller that is not a MainCharacterController is treated as remotely
                // driven. It gets exposer monitors, a slide move system and IsRemoteControlled set
                // to true.
                new LookAtPlayerMonitor(NetworkPlayerMonitorType.Exposer, this);
                new WeaponPlayerMonitor(NetworkPlayerMonitorType.Exposer, this);
                m_OnDeathSID = controller.OnDeath.Subscribe(GameEventFlag.BattleOneCall, (e) =>
                {
                    m_OnDeathSID = 0;
                    Detach();
                });
                controller.PlayerSlideMoveSystem = new PlayerSlideMoveSystem(controller);
                controller.IsRemoteControlled = true;
            }
        }

        public void Detach()
        {
            Race = NetPlayerRace.Unknown;
            // Without a linked character there is nothing to unhook, but the registries are still
            // cleared below.
            if (LinkedCharacter)
            {
                LinkedCharacter.NetPlayer = null;
                if (m_OnDeathSID != 0)
                {
                    LinkedCharacter.OnDeath.Unsubscribe(m_OnDeathSID);
                    m_OnDeathSID = 0;
                }
            }
            LinkedCharacter = null;
            m_Monitors.Clear();
            m_MonitorHandlers.Clear();
        }

        public void AddMonitor(NetworkPlayerMonitor monitor)
        {
            m_Monitors.Add(monitor);
        }

        public void AddMonitorHandler(int packetId, Action<BasePacketType> callback)
        {
            List<Action<BasePacketType>> callbacks = null;
            // The first handler for a packet id creates its list. Adding the same callback twice
            // makes it run twice per packet.
            if (!m_MonitorHandlers.TryGetValue(packetId, out callbacks))
            {
                callbacks = new List<Action<BasePacketType>>();
                m_MonitorHandlers.Add(packetId, callbacks);
            }
            callbacks.Add(callback);
        }

        public void RecvPacket(BasePacketType packet)
        {
            List<Action<BasePacketType>> callbacks = null;
            // Packets whose id has no registered handler are dropped silently.
            if (m_MonitorHandlers.TryGetValue(packet.GetCustomTypeId(), out callbacks))
            {
                foreach (var callback in callbacks)
                {
                    callback.Invoke(packet);
                }
            }
        }

        public void PostAttach()
        {
            foreach (var monitor in m_Monitors)
            {
                monitor.PostAttach();
            }
        }

        public void Update()
        {
            foreach (var monitor in m_Monitors)
            {
                monitor.Update();
            }
        }

        public void FixedUpdate()
        {
            foreach (var monitor in m_Monitors)
            {
                monitor.FixedUpdate();
            }
        }

        /// <summary>
        /// Lets callers write if (player); the test is true for any non-null instance.
        /// </summary>
        public static implicit operator bool(NetPlayer foo)
        {
            return foo != null;
        }
    }
}
