/*
 * Drives a weapon's firing effects: a short muzzle flash that Update hides again, one shell
 * particle per shot, and fire and reload sounds. Sounds from enemy weapons are throttled with
 * static per-channel counters. At most two enemy weapons on each of the listener's left and right
 * sides may start a per-shot sound, and each weapon holds a lock until its clip stops, its next
 * shot, or its host's death. Customization applies muzzle colors and a special texture from the
 * weapon's upgrade data.
 */
using System.Linq;

using ArrayExtension;
using UnityEngine;

using Object = UnityEngine.Object;

public class WeaponScript : MonoBehaviour
{
    public AudioClip FireAudioClip;
    public bool AudioRocket;
    public AudioClip ReloadAudioClip;

    public GameObject MuzzleFlashParticles;
    public Transform MuzzleFlashTransform;

    public bool HideAimMuzzleFlash;

    public GameObject ShellEjectorParticles;
    public Transform ShellEjectorTransform;

    public Transform LeftHandIkTarget;

    [System.NonSerialized]
    [HideInInspector] public AnimatorOverrideController AnimationOverrider;

    public Transform XJoint;
    public Transform YJoint;

    public GameObject TwistedPart;
    public AudioClip TwistedUpAudioClip;
    public AudioClip TwistedDownAudioClip;

    public MeshRenderer WeaponRenderer;

    public AnimationClip IdleOverride;
    public AnimationClip FireOverride;

    public Transform transform
    {
        get { return m_Transform ?? (m_Transform = base.transform); }
    }

    [HideInInspector]
    public AudioSource AudioSourceLink;

    private GameObject m_MuzzleFlash;
    private GameObject m_ShellEjector;
    private Renderer[] m_MuzzleFlashStaticRenderers;
    private Renderer[] m_MuzzleFlashRenderers;
    private MeshFilter[] m_MuzzleFlashFilter;

    private float m_DisableMuzzleFlashTime;

    public bool PlayPerShot = true;

    public bool MuzzleFlashRandomRotation = true;

    private BaseCharacterController m_Host;

    private Transform m_Transform;

    /* Weapons may be triggered only limited number of times,
     * because of bad performance, when playing the sound of each shot.
     */
    private static int m_GlobalRightShooterCount = 0;
    private static int m_GlobalLeftShooterCount = 0;
    private const int MAX_ENEMY_SHOOTER_PERCHANNEL_COUNT = 2;

    /// <summary>
    /// Count of times the weapon was triggered during an automatic fire,
    /// while it is local weapon of enemy character.
    /// </summary>
    private int m_ShootLocksAquired;

    /// <summary>
    /// Is last lock position chanle left? (negative in vecotr left == right).
    /// </summary>
    private bool m_LastLockIsLeft;

    public Color DefaultMuzzleColor = new Color(0.45f, 0.45f, 0.11f);

    /// <summary>
    /// Stores the host and builds an override controller only if the weapon has an idle or fire
    /// clip. Without a host animator, no overrider is set. The host's death releases this weapon's
    /// sound locks.
    /// </summary>
    public void AttachOverrider(BaseCharacterController host)
    {
        m_Host = host;

        Animator characterAnimator = host == null ? null : host.AnimationController.Animator;
        if (characterAnimator == null)
        {
            AnimationOverrider = null;
            return;
        }

        bool willOverride = FireOverride != null || IdleOverride != null;
        if (willOverride)
        {
            AnimationOverrider = new AnimatorOverrideController();
            AnimationOverrider.runtimeAnimatorController = characterAnimator.runtimeAnimatorController;
            // These keys must be clip names in the host's base controller for the override to take
            // effect.
            AnimationOverrider["weapon_aim"] = IdleOverride;
            AnimationOverrider["weapon_fire"] = FireOverride;
        }
        else
        {
            AnimationOverrider = null;
        }

        if (host != null)
        {
            host.OnDeath.Subscribe((e) => {  ReleaseSoundLocks(); });
        }
    }

    private void Awake()
    {
        // Low audio priority (255 is the lowest in Unity), so weapon sounds are dropped first when
        // voices run out.
        AudioSourceLink = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
        AudioSourceLink.priority = 255;

        if (MuzzleFlashParticles && MuzzleFlashTransform)
        {
            m_MuzzleFlash = Instantiate(MuzzleFlashParticles);
            m_MuzzleFlashStaticRenderers = m_MuzzleFlash.GetComponents<Renderer>();
            m_MuzzleFlashStaticRenderers.ForEach((renderer) =>
            {
                renderer.enabled = false;
            });

            // Filters are gathered including inactive children, for later vertex coloring by
            // ColorizeMuzzles.
            m_MuzzleFlashFilter = m_MuzzleFlash.GetComponentsInChildren<MeshFilter>(true);

            foreach (Transform child in m_MuzzleFlash.transform)
            {
                m_MuzzleFlashRenderers = m_MuzzleFlashRenderers.Add(child.GetComponents<Renderer>());
            }
            m_MuzzleFlashRenderers.ForEach((renderer) =>
            {
                renderer.enabled = false;
            });

            m_MuzzleFlash.transform.SetParent(MuzzleFlashTransform);
            m_MuzzleFlash.transform.localPosition = Vector3.zero;
            m_MuzzleFlash.transform.localRotation = Quaternion.identity;
        }
        if (ShellEjectorParticles && ShellEjectorTransform)
        {
            m_ShellEjector = Instantiate(ShellEjectorParticles);
            m_ShellEjector.transform.SetParent(ShellEjectorTransform);
            m_ShellEjector.transform.localPosition = Vector3.zero;
            m_ShellEjector.transform.localRotation = Quaternion.identity;
        }
    }

    private void Update()
    {
        if (m_MuzzleFlash == null)
        {
            return;
        }

        // Renderers are hidden once the flash time has passed; Fire re-enables them.
        if (Time.time > m_DisableMuzzleFlashTime && m_MuzzleFlash.activeSelf)
        {
            m_MuzzleFlashStaticRenderers.ForEach((renderer) =>
            {
                renderer.enabled = false;
            });
            m_MuzzleFlashRenderers.ForEach((renderer) =>
            {
                renderer.enabled = false;
            });
        }

        // A held lock is released as soon as the fire clip stops playing.
        if ((m_ShootLocksAquired > 0) && (this.FireAudioClip != null) && (!this.AudioSourceLink.isPlaying))
        {
            ReleaseSoundLocks();
        }
    }

    public void Fire()
    {
        if (m_MuzzleFlash != null && !HideAimMuzzleFlash)
        {
            // The flash shows for 0.1 seconds.
            m_DisableMuzzleFlashTime = Time.time + 0.1f;

            m_MuzzleFlashStaticRenderers.ForEach((renderer) =>
            {
                renderer.enabled = true;
            });
            m_MuzzleFlashRenderers.ForEach((renderer) =>
            {
                renderer.enabled = true;
            });

            var rotation = UnityEngine.Random.Range(0, 360);
            // Rotate adds to the current angle, so the flash orientation keeps changing randomly
            // from shot to shot.
            if (MuzzleFlashRandomRotation)
            {
                m_MuzzleFlashStaticRenderers.ForEach((renderer) =>
                {
                    renderer.transform.Rotate(Vector3.forward, rotation);
                });
            }
            else
            {
                m_MuzzleFlashRenderers.ForEach((renderer) =>
                {
                    renderer.transform.Rotate(Vector3.forward, rotation);
                });
            }
        }

        if (FireAudioClip != null)
        {
            /* Weapons may be triggered only limited number of times,
             * because of bad performance, when playing the sound of each shot.
             */
            bool allowFire = true;

            // Is the weapon a local weapon of enemy character?
            // In this case shooting may be disabled for limited number of enemy characters,
            // because of bad performance.
            bool isLocalEnemyWeapon = false;
            bool isLeftChannel = false;

            if ((this.m_Host != null) && (m_Host.Relations.Group == CharacterGroup.Enemy))
            {
                isLocalEnemyWeapon = true;
                isLeftChannel = this.IsLeftChannelPos();
                if (isLeftChannel)
                {
                    // A weapon that already holds a lock may keep firing; otherwise it needs a
                    // free slot on its side.
                    allowFire = (m_ShootLocksAquired > 0) || (m_GlobalLeftShooterCount < MAX_ENEMY_SHOOTER_PERCHANNEL_COUNT);
                }
                else
                {
                    allowFire = (m_ShootLocksAquired > 0) || (m_GlobalRightShooterCount < MAX_ENEMY_SHOOTER_PERCHANNEL_COUNT);
                }
            }

            if (allowFire)
            {
                this.AudioSourceLink.volume = SoundController.MasterWeaponVolumeFactor;
                this.AudioSourceLink.pitch = SoundController.MasterWeaponPitchFactor;

                // The old lock is released before a new one is taken. For example, two shots in a
                // row go left count 0 to 1, back to 0 on release, then to 1 again, so a weapon
                // holds at most one lock at a time.
                this.ReleaseSoundLocks();

                if (this.PlayPerShot)
                {
                    if (AudioRocket)
                    {
                        SoundController.ReceiveLoudSound(LoudSoundType.RocketLaunch);
                        // PlayClipAtPoint plays on its own temporary source, so the volume and
                        // pitch just set on AudioSourceLink do not apply to it.
                        AudioSource.PlayClipAtPoint(FireAudioClip, this.transform.position);
                    }
                    else
                    {
                        this.AudioSourceLink.PlayOneShot(this.FireAudioClip);
                    }

                    if (isLocalEnemyWeapon)
                    {
                        m_ShootLocksAquired++;
                        m_LastLockIsLeft = isLeftChannel;
                        if (m_LastLockIsLeft)
                        {
                            m_GlobalLeftShooterCount++;
                        }
                        else
                        {
                            m_GlobalRightShooterCount++;
                        }
                    }
                }
                else if (!this.AudioSourceLink.isPlaying || this.AudioSourceLink.clip != this.FireAudioClip)
                {   //adjust the clip only if it needs to be changed for avoid rewind of the clip
                    // Continuous fire uses a looping clip and takes no lock; Reload switches
                    // looping off again.
                    this.AudioSourceLink.loop = true;
                    this.AudioSourceLink.clip = this.FireAudioClip;
                    this.AudioSourceLink.Play();
                }
            }
        }

        if (m_ShellEjector != null)
        {
            // One shell particle per shot.
            m_ShellEjector.GetComponent<ParticleSystem>().Emit(1);
        }
    }

    /// <summary>
    /// Destroy enemy weapons sound "lock",
    /// because the shooting is completed.
    /// </summary>
    private void ReleaseSoundLocks()
    {
        if (m_ShootLocksAquired > 0)
        {
            // All locks are taken back from the side of the last lock.
            if (m_LastLockIsLeft)
            {
                m_GlobalLeftShooterCount -= m_ShootLocksAquired;
            }
            else
            {
                m_GlobalRightShooterCount -= m_ShootLocksAquired;
            }

            m_ShootLocksAquired = 0;
        }
    }

    /// <returns>
    /// true - if at the moment the listener hears weapon, 
    /// shooting from left speaker, false - otherwise.
    /// </returns>
    private bool IsLeftChannelPos()
    {
        Transform listener = SoundController.ListenerTransform;
        if (listener != null)
        {
            // Only the listener's yaw is used, so pitch and roll do not change the side.
            Vector3 listenerForward = Quaternion.AngleAxis(listener.rotation.eulerAngles.y, Vector3.up) * Vector3.forward;
            // In Unity's coordinates, a weapon to the listener's left gives a negative y. For
            // example, a listener at the origin facing +z and a weapon at (-5,0,3) give -5, so
            // left. Straight ahead gives Sign(0) = 1, counted as right.
            float planeSide = Mathf.Sign(Vector3.Cross(listenerForward, this.transform.position - listener.position).y);
            return planeSide < 0f;
        }
        // test mode
        return UnityEngine.Random.value > 0.5f;
    }

    public void Reload()
    {
        if (ReloadAudioClip == null)
        {
            return;
        }

        AudioSourceLink.volume = SoundController.MasterWeaponVolumeFactor;
        AudioSourceLink.pitch = SoundController.MasterWeaponPitchFactor;
        AudioSourceLink.loop = false;
        AudioSourceLink.clip = ReloadAudioClip;
        AudioSourceLink.Play();
    }

	/// <summary>
	/// Unknown slots get the default muzzle color. Otherwise the upgrade's muzzle color at
	/// ColorPhase is used. A special texture is also applied for SPECIAL-priced weapons or slots
	/// that cannot be enhanced.
	/// </summary>
	public void Customization(WeaponInfoContainer weaponInfoContainer)
	{
		HideAimMuzzleFlash = weaponInfoContainer.HideAimMuzzleFlash;

		var weaponSlot = Armory.Instance.GetWeaponSlot(weaponInfoContainer);
		if (weaponSlot == null)
		{
			ColorizeMuzzles(DefaultMuzzleColor);
		}
		else
		{
			ColorizeMuzzles(weaponInfoContainer.UpgradeWeaponInfo.GetMuzzleFlashColor(weaponInfoContainer.ColorPhase));
			bool specialWeapondOrCusomizedUnique = weaponInfoContainer.WeaponPriceType == WeaponPriceType.SPECIAL || !weaponSlot.IsEnhanceable();
			if (specialWeapondOrCusomizedUnique && weaponInfoContainer.UpgradeWeaponInfo.SpecialTexture != null)
			{
				// Reading .material gives this renderer its own material instance, so the texture
				// change affects only this weapon.
				var mat = WeaponRenderer.material;
				mat.SetTexture("_AddTex", weaponInfoContainer.UpgradeWeaponInfo.SpecialTexture);
				mat.SetTextureOffset("_AddTex", new Vector2(0, weaponInfoContainer.UpgradeWeaponInfo.YTextureOffset));
			}
		}
	}

	private void ColorizeMuzzles(Color color)
	{
		// Null when Awake created no muzzle flash.
		if (m_MuzzleFlashFilter == null)
		{
			return;
		}

		var color32 = (Color32)color;

		foreach (var mf in m_MuzzleFlashFilter)
		{
			// Reading .mesh gives each filter its own mesh copy, so recoloring does not change the
			// shared asset.
			Mesh mesh = mf.mesh;
			int numVertices = mesh.vertexCount;
			Color32[] colors32 = new Color32[numVertices];
			for (int i = 0; i < numVertices; i++)
			{
				colors32[i] = color32;
			}

			mesh.colors32 = colors32;
		}
	}
}
