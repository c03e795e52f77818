/*
 * Keeps a networked player's weapon in sync between an Observer that reports and an Exposer that
 * replays. Every 0.2 s of unscaled time, the Observer copies its held weapon's ammo, clip index
 * and reload point into one WeaponState and sends them with a switch point and a generation. The
 * Exposer keeps one WeaponState per weapon, keyed by NetSlotId, and updates it from incoming
 * packets. In FixedUpdate it fires, reloads or switches its own weapon until they match.
 * PostAttach must run after the character's weapons exist and before FixedUpdate.
 */
using System;
using System.Collections.Generic;
using NetClient.Packets;
using NetClient.Packets.GameServer;
using UnityEngine;

namespace NetClient.Core
{
public class WeaponPlayerMonitor : NetworkPlayerMonitor
{
    /// <summary>
    /// Snapshot of one weapon; ReloadPoint mirrors the weapon's LastReloadPoint, and
    /// LocalInventoryIndex is the weapon's position in the Exposer's list, used when switching.
    /// </summary>
    public class WeaponState
    {
        public int BulletCount;
        public int ClipIndex;
        public int ReloadPoint;
        public byte WeaponNetId;
        public byte LocalInventoryIndex;

        public WeaponState(byte weaponNetId)
        {
            WeaponNetId = weaponNetId;
        }

        public void UpdateFrom(BaseWeapon weapon)
        {
            // A missing or destroyed weapon leaves every field unchanged.
            if (!weapon) return;

            BulletCount = weapon.CurrentAmmoInClip;
            ClipIndex = weapon.CurrentClipIndex;
            ReloadPoint = weapon.LastReloadPoint;
        }
    }

    private const int RELOAD_POINTS_HISTORY = 10;
    private const int SEND_PLAYER_WEAPON_RATE = 5;
    private const float SEND_PLAYER_WEAPON_DELAY = 0.2f;

    private float m_NextWeaponSend;

    private readonly NetworkPlayerMonitorType m_Type;
    private readonly NetPlayer m_Host;

	private WeaponState m_CurrentState;
	private WeaponState m_NextState;
    /// <summary>
    /// Ammo in the clip at which the Exposer leaves its weapon for the next one; the Observer sets
    /// it from the previous weapon's BulletCount when the weapon changes, and the Exposer takes it
    /// from each packet.
    /// </summary>
    private int m_SwitchPoint;
    
	
	/// <summary>
	/// Exposer only, one entry per weapon; it stays null for an Observer.
	/// </summary>
	private Dictionary<byte,WeaponState> m_CurrentStates ; 
	
    /// <summary>
    /// Highest weapon packet generation applied so far; older or repeated packets are ignored.
    /// </summary>
    private uint m_LastWeaponGenerationP;
	private NetworkClient m_Network;

    public WeaponPlayerMonitor(NetworkPlayerMonitorType type, NetPlayer player) {
		m_Network = MainController.Instance.Network;
		
        m_Type = type;
        m_Host = player;

        player.AddMonitor(this);

        if (m_Type == NetworkPlayerMonitorType.Exposer) {
            player.AddMonitorHandler(NetworkOpCode.NS_PlayerWeapon, RecvSyncWeapon);
			
			m_CurrentStates = new Dictionary<byte, WeaponState>();
        }
    }

    /// <summary>
    /// The Observer tracks a single state built from the first weapon. The Exposer builds one state
    /// per weapon and starts both current and next at the first weapon, so no switch is pending.
    /// Two weapons sharing a NetSlotId make Add throw.
    /// </summary>
    public void PostAttach() {
        WeaponController inventory = m_Host.LinkedCharacter.WeaponController;
		
		if (m_Type == NetworkPlayerMonitorType.Observer)
		{
			m_CurrentState = new WeaponState(inventory.Weapons[0].NetSlotId);
			m_CurrentState.UpdateFrom(inventory.Weapons[0]);
		}
		
        if (m_Type == NetworkPlayerMonitorType.Exposer) {
			for (int i = 0; i < inventory.Weapons.Count; i++)
			{
				var state = new WeaponState(inventory.Weapons[i].NetSlotId);
				m_CurrentStates.Add(state.WeaponNetId,state);
				
				state.LocalInventoryIndex = (byte)i;
				state.UpdateFrom(inventory.Weapons[i]);
			}
			
			m_CurrentState = m_CurrentStates[inventory.Weapons[0].NetSlotId];
			m_NextState = m_CurrentState;
        }
    }

    public void Update() {
    }

    public void FixedUpdate() {
        switch (m_Type) {
            case NetworkPlayerMonitorType.Observer: {
                ObserverFixedUpdate();
                return;
            }

            case NetworkPlayerMonitorType.Exposer: {
                ExposerFixedUpdate();
                return;
            }
        }
    }

    private void ObserverFixedUpdate() {
        if (Time.unscaledTime > m_NextWeaponSend) {
			
			// Refreshed before building the packet, so the packet describes the weapon held at
			// send time.
			UpdateCurrentStateForSend();
			
            m_NextWeaponSend = Time.unscaledTime + SEND_PLAYER_WEAPON_DELAY;

            NCPlayerWeapon weapon = new NCPlayerWeapon();

            weapon.GenerationP = m_Network.GenerationP;
            weapon.BulletCount = m_CurrentState.BulletCount;
            weapon.ClipIndex = m_CurrentState.ClipIndex;
            weapon.ReloadPoint = m_CurrentState.ReloadPoint;
            weapon.WeaponSwitchPoint = m_SwitchPoint;
            weapon.WeaponNetId = m_CurrentState.WeaponNetId;

			m_Network.GameServer.SendRequest(weapon, null, false);
        }
    }

	
    private void ExposerFixedUpdate()
	{
        var inventory = m_Host.LinkedCharacter.WeaponController;
        var current = inventory.CurrentWeapon;
		
		// Does nothing while the weapon controller is busy (not IDLE), so actions do
		// not overlap.
		if (!m_Host.LinkedCharacter.WeaponController.WeaponState.Equals(WeaponStateEnum.IDLE))
		{
			return;
		}
		
		// Waits until a switch started below has completed and the held weapon matches
		// m_CurrentState.
		if (m_CurrentState.WeaponNetId != current.NetSlotId)
		{
			return;
		}

		// Same clip: with a switch pending, fire down to m_SwitchPoint and then switch. Otherwise
		// fire while local ammo is above the received BulletCount; for example, local 12 against
		// received 9 fires once per idle step while ammo stays above 9.
		if (m_CurrentState.ClipIndex == current.CurrentClipIndex)
		{
			if (!ReferenceEquals(m_CurrentState, m_NextState))
			{
				if (current.CurrentAmmoInClip > m_SwitchPoint)
				{
					Fire(current);
				}
				else
				{
					m_Host.LinkedCharacter.WeaponController.SwitchWeapon(m_NextState.LocalInventoryIndex, false);
					m_CurrentState = m_NextState;
				}
				return;
			}
			
			
			if (current.CurrentAmmoInClip > m_CurrentState.BulletCount)
			{
				Fire(current);
			}

			return;
		}

		// The received clip is one ahead: fire down to the received ReloadPoint, then reload
		// through the controller and play the reload animation.
		if (m_CurrentState.ClipIndex == current.CurrentClipIndex + 1)
		{
			if (current.CurrentAmmoInClip > m_CurrentState.ReloadPoint)
			{
				Fire(current);
			}
			else
			{
				m_Host.LinkedCharacter.WeaponController.Reload();
				m_Host.LinkedCharacter.AnimationController.Reloading();
			}

			return;
		}

		// Two or more clips behind: the weapon object reloads directly, without the animation
		// call. A received clip index below the local one matches no branch and does nothing.
		if (m_CurrentState.ClipIndex > current.CurrentClipIndex + 1)
		{
			current.Reload();
			return;
		}

	}

    /// <summary>
    /// Observer only: overwrites the single tracked state with the held weapon, and does nothing
    /// when no weapon is held. When the slot id changes, the old weapon's last BulletCount becomes
    /// m_SwitchPoint, telling the Exposer how far to empty that weapon before switching.
    /// </summary>
    private void UpdateCurrentStateForSend()
	{
		var inventory = m_Host.LinkedCharacter.WeaponController;

		var current = inventory.CurrentWeapon;
		if (!current)
		{
			return;
		}
		
		var weapon = inventory.Weapons[inventory.CurrentWeaponIndex];
		var weaponNetId = weapon.NetSlotId;
		
		if (weaponNetId != m_CurrentState.WeaponNetId)
		{
			m_SwitchPoint = m_CurrentState.BulletCount;
		}


		m_CurrentState.BulletCount = current.CurrentAmmoInClip;
		m_CurrentState.ClipIndex = current.CurrentClipIndex;
		m_CurrentState.ReloadPoint = current.LastReloadPoint;

		m_CurrentState.WeaponNetId = weaponNetId;
	}


    private void RecvSyncWeapon(BasePacketType data) {
        NCPlayerWeapon weaponPacket = ((NSPlayerWeapon)data).Info;

        if (weaponPacket.GenerationP <= m_LastWeaponGenerationP) {
            return;
        }

		// A WeaponNetId missing from m_CurrentStates makes this lookup throw before the generation
		// is recorded.
		var weaponState = m_CurrentStates[weaponPacket.WeaponNetId];
		
        m_LastWeaponGenerationP = weaponPacket.GenerationP;

		weaponState.BulletCount = weaponPacket.BulletCount;
		weaponState.ClipIndex = weaponPacket.ClipIndex;
		weaponState.ReloadPoint = weaponPacket.ReloadPoint;

        m_SwitchPoint = weaponPacket.WeaponSwitchPoint;
        
		
		// A packet for another weapon marks that weapon as next, so ExposerFixedUpdate switches at
		// the switch point; a packet for the current weapon cancels any pending switch.
		if (m_CurrentState.WeaponNetId != weaponPacket.WeaponNetId)
		{
			m_NextState = weaponState;
		}
		else
		{
			m_NextState = m_CurrentState;
		}
    }

    private void Fire(BaseWeapon weapon) {
        // The ray starts at the muzzle-flash transform and points at the character's aim point.
        Ray ray = new Ray(weapon.WeaponScript.MuzzleFlashTransform.position, (m_Host.LinkedCharacter.GetAimPoint() - weapon.WeaponScript.MuzzleFlashTransform.position));
        m_Host.LinkedCharacter.WeaponController.Fire(ray, false);
    }
}
}
