/*
 * Tracks one weapon's battle state: ammo in the attached clip, a clip counter, the current spread
 * angle and an optional spinning part driven by a phase timer. Initialize runs once and Reset
 * before each battle. A shot is PreFire then Fire, a reload is BeforeReload then Reload, and
 * Update runs every frame. PreFire marks the trigger held and Update spins the part up or down
 * from that flag. Update also starts a coroutine that clears the flag unless PreFire keeps
 * renewing it. Spread grows with each shot and shrinks over time, always clamped to the
 * container's limits.
 */
using System;
using UnityEngine;

/// <summary>
/// Логика оружия.
/// </summary>
public class BaseWeapon
{
    /// <summary>
    /// Угол закручивания барабана за секунду.
    /// </summary>
    private const float TWISTED_ANGLE_SPEED = 360f * 4f;

    /// <summary>
    /// Ссылка на WeaponScript связанный с данным классом
    /// </summary>
    public WeaponScript WeaponScript;

    /// <summary>
    /// Информация/состояние оружия.
    /// </summary>
    public WeaponInfoContainer WeaponInfoContainer;

    /// <summary>
    /// Таймер закручивания барабана.
    /// </summary>
    private PhaseTimeController m_TwistedPhaseController = new PhaseTimeController(PhaseControllerTimerMode.ScaledTime,
                                                                                   PhaseControllerWorkMode.Once, 1f, true);

    /// <summary>
    /// Начальная точка скручивания барабана в текущей последовательности.
    /// </summary>
    private float m_TwistFrom;

    /// <summary>
    /// Нажат спусковой крючок?
    /// </summary>
    private bool m_TriggerPressed;

    /// <summary>
    /// Кадр последнего применения m_TriggerPressed.
    /// Используется в DelayedTriggerRelease.
    /// </summary>
    private int m_TriggerPressedFrame;

    /// <summary>
    /// Set to the container's AmmoInClip by Initialize, Reset and BeforeReload, and by nothing else
    /// here.
    /// </summary>
    public int LastReloadPoint { get; private set; }

    /// <summary>
    /// Номер текущего присоединенного клипа.
    /// </summary>
    public int CurrentClipIndex { get; private set; }

    /// <summary>
    /// Количество боезапаса в присоединенном клипе.
    /// </summary>
    public int CurrentAmmoInClip { get; private set; }

    /// <summary>
    /// Текущий угол стрельбы.
    /// </summary>
    public float CurrentErrorAngle { get; private set; }

    private Material _material;
    public Material Material
    {
        get { return _material; }
    }
    /// <summary>
    /// True only when Initialize found a renderer whose material has the _VertexColorPower
    /// property.
    /// </summary>
    public bool HasVertexColor
    {
        get { return _material != null; }
    }
    public Color BulletTraceColor { get; private set; }

    public ArmorySlotWeapon WeaponShopSlot { get; internal set; }

    /// <summary>
    /// Первичная подготовка логики.
    /// </summary>
    public void Initialize()
    {
        CurrentClipIndex = 0;
        LastReloadPoint = WeaponInfoContainer.AmmoInClip;
        CurrentAmmoInClip = WeaponInfoContainer.AmmoInClip;
        CurrentErrorAngle = WeaponInfoContainer.MinErrorAngle;

        if (WeaponScript.WeaponRenderer != null && WeaponScript.WeaponRenderer.material.HasProperty("_VertexColorPower"))
            _material = WeaponScript.WeaponRenderer.material;

        // Starting reversed and finished counts the part as spun down, so PreFire returns false
        // for a weapon with a twisted part until Update has spun it up.
        m_TwistedPhaseController.IsReversed = true;
        m_TwistedPhaseController.IsFinished = true;

        // When the level cleanup event fires, the trigger flag is cleared so Update starts no
        // further spin-up from it.
        GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.BattleOneCall, e => m_TriggerPressed = false);
    }

    /// <summary>
    /// Подготовка состояния к новому бою.
    /// </summary>
    public void Reset()
    {
        // Restores the same values as Initialize, but does not read the material again or
        // subscribe again.
        CurrentClipIndex = 0;
        LastReloadPoint = WeaponInfoContainer.AmmoInClip;
        CurrentAmmoInClip = WeaponInfoContainer.AmmoInClip;
        CurrentErrorAngle = WeaponInfoContainer.MinErrorAngle;

        m_TwistedPhaseController.IsReversed = true;
        m_TwistedPhaseController.IsFinished = true;
    }

    public byte NetSlotId
    {
        // Gives 0 when no shop slot is assigned.
        get { return WeaponShopSlot != null ? WeaponShopSlot.NetSlotId : (byte)0; }
    }

    /// <summary>
    /// Подготовка перед выстрелом.
    /// </summary>
    public bool PreFire()
    {
        m_TriggerPressed = true;
        m_TriggerPressedFrame = Time.frameCount;
        // A weapon with a twisted part may fire only when the spin-up has finished and is not
        // reversed; any other weapon always may. The trigger is marked even when this returns
        // false, and that is what makes Update begin the spin-up.
        return WeaponScript.TwistedPart != null ? !m_TwistedPhaseController.IsReversed && m_TwistedPhaseController.IsFinished : true;
    }

    /// <summary>
    /// Выстрел. Только после PreFire.
    /// </summary>
    /// <param name="spendAmmo">Требуется ли тратить боезапас.</param>
    public void Fire(bool spendAmmo)
    {
        // Ammo is not checked here; the spendAmmo argument decides whether the shot costs a round.
        if (spendAmmo)
            CurrentAmmoInClip--;

        WeaponScript.Fire();
        ClampErrorAngle(WeaponInfoContainer.ErrorAngleForShot);
    }

    /// <summary>
    /// Подготовка к перезарядке.
    /// </summary>
    public void BeforeReload()
    {
        // CurrentAmmoInClip is left unchanged until Reload, so the clip keeps its old count
        // between the two calls.
        CurrentClipIndex++;
        LastReloadPoint = WeaponInfoContainer.AmmoInClip;

        WeaponScript.Reload();
    }

    /// <summary>
    /// Перезагрузка боезапаса в присоединенном клипе. Только после BeforeReload.
    /// </summary>
    public void Reload()
    {
        CurrentAmmoInClip = WeaponInfoContainer.AmmoInClip;
    }

    /// <summary>
    /// Кадр. 
    /// </summary>
    public void Update()
    {
        float delta = 0f;

        if (WeaponScript.TwistedPart != null)
        {
            // Spin-up continues from the current phase over the remaining fraction of FireDelay.
            // With FireDelay 0.5 and phase 0.4, Length is 0.3. The sound starts at the matching
            // point, clip.length * phase, which is 0.8 s of a 2 s clip.
            if (m_TriggerPressed && m_TwistedPhaseController.IsReversed)
            {
                m_TwistFrom = m_TwistedPhaseController.GetPhase();
                m_TwistedPhaseController.Length = WeaponInfoContainer.FireDelay * (1f - m_TwistFrom);
                m_TwistedPhaseController.IsReversed = false;
                m_TwistedPhaseController.Reset();
                m_TwistedPhaseController.Play();

                if (WeaponScript.TwistedUpAudioClip != null)
                {
                    WeaponScript.AudioSourceLink.loop = false;
                    WeaponScript.AudioSourceLink.clip = WeaponScript.TwistedUpAudioClip;
                    WeaponScript.AudioSourceLink.time = WeaponScript.AudioSourceLink.clip.length -
                                                   WeaponScript.AudioSourceLink.clip.length * (1f - m_TwistFrom);
                    WeaponScript.AudioSourceLink.Play();
                }
            }

            // Spin-down takes 2 * FireDelay * phase, twice the spin-up rate. With FireDelay 0.5
            // and phase 1, it lasts 1 s and the sound starts at 0. No sound plays when the phase
            // is 0.
            if (!m_TriggerPressed && !m_TwistedPhaseController.IsReversed)
            {
                m_TwistFrom = m_TwistedPhaseController.GetPhase();
                m_TwistedPhaseController.Length = 2f * WeaponInfoContainer.FireDelay * m_TwistFrom;
                m_TwistedPhaseController.IsReversed = true;
                m_TwistedPhaseController.Reset();
                m_TwistedPhaseController.Play();

                if (WeaponScript.TwistedDownAudioClip != null && m_TwistFrom != 0f)
                {
                    WeaponScript.AudioSourceLink.loop = false;
                    WeaponScript.AudioSourceLink.clip = WeaponScript.TwistedDownAudioClip;
                    WeaponScript.AudioSourceLink.time = WeaponScript.AudioSourceLink.clip.length -
                                                   WeaponScript.AudioSourceLink.clip.length * m_TwistFrom;
                    WeaponScript.AudioSourceLink.Play();
                }
            }

            if (m_TwistedPhaseController.IsReversed)
            {
                delta = m_TwistedPhaseController.getFValueFromRange(0f, m_TwistFrom);
            }
            else
            {
                delta = m_TwistedPhaseController.getFValueFromRange(m_TwistFrom, 1f);
            }

            // Values under 0.01 rotate nothing. Smoothstep eases the rest: 0.25 gives 0.15625 and
            // 0.5 stays 0.5. At delta 1 the part turns 1440 degrees per second about local Z.
            if (delta >= 0.01f)
            {
                delta = delta * delta * (3f - 2f * delta);
                WeaponScript.TwistedPart.transform.Rotate(new Vector3(0f, 0f, delta * TWISTED_ANGLE_SPEED * Time.deltaTime));
            }
        }

        // Spread falls by ErrorAngleLowerSpeed per second but never below MinErrorAngle.
        ClampErrorAngle(-WeaponInfoContainer.ErrorAngleLowerSpeed * Time.deltaTime);

        // One coroutine starts each frame. An inactive object cannot run coroutines, so the flag
        // is cleared at once instead.
        if (WeaponScript.isActiveAndEnabled)
            WeaponScript.StartCoroutine(DelayedTriggerRelease());
        else
            m_TriggerPressed = false;
    }

    private System.Collections.IEnumerator DelayedTriggerRelease()
    {
        yield return new WaitForFixedUpdate();

        // The flag stays set while PreFire was called in this frame or the one before. Only a gap
        // of two or more frames releases the trigger.
        if (Time.frameCount > m_TriggerPressedFrame + 1)
            m_TriggerPressed = false;
    }

    public void SetActiveWeapon(bool isActive)
    {
        WeaponScript.gameObject.SetActive(isActive);
    }

    public void Customization()
    {
        // Without upgrade info, BulletTraceColor keeps whatever value it already had.
        if (WeaponInfoContainer.UpgradeWeaponInfo == null)
            return;

        WeaponScript.Customization(WeaponInfoContainer);
        BulletTraceColor = WeaponInfoContainer.UpgradeWeaponInfo.GetBulletTraceColor(WeaponInfoContainer.ColorPhase);
    }

    private void ClampErrorAngle(float delta)
    {
        // With min 1 and max 5, a current angle of 4.5 plus 1 gives 5.
        CurrentErrorAngle = Mathf.Clamp(CurrentErrorAngle + delta, WeaponInfoContainer.MinErrorAngle, WeaponInfoContainer.MaxErrorAngle);
    }

    /// <summary>
    /// Lets callers write if (weapon) as a null check.
    /// </summary>
    public static implicit operator bool(BaseWeapon foo)
    {
        return foo != null;
    }
}
