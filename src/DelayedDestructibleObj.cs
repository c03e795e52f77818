using UnityEngine;
using System.Collections;

/// <summary>
/// Разрушаемый обьект с задержкой эфекта (сперва загорается и лишь потом разрушается)
/// </summary>
public class DelayedDestructibleObj : DestructibleObjScript
{
    public int SequenceDuration = 2;                            //Длительность эфекта задержки
    public float SequenceForceAmmount = 2f;                     //Множитель силы смещения
    public int DamageToStartSequence;                           //Минимальный урон для запуска эфекта

    bool m_SequenceStarted;                                     //Флаг запуска эфекта
    ParticleSystem m_SequenceParticleSystem;                    //Частицы эфекта, влияющие на смещение
    float m_InDamageBuffer;                                     //Буфер входящего урона

    //Последний входящей урон
    Vector3 m_ImpactDirection;
    Vector3 m_ImpactPosition;

    /// <summary>
    /// Инициализация данных
    /// </summary>
    protected override void Awake()
    {
        // The child particle system stays hidden from load until the delayed sequence starts.
        m_SequenceParticleSystem = GetComponentInChildren<ParticleSystem>();
        if (m_SequenceParticleSystem)
        {
            m_SequenceParticleSystem.gameObject.SetActive(false);
        }
        base.Awake();
    }

    /// <summary>
    /// Обработчик входящего урона
    /// </summary>
    /// <param name="hitInfo"></param>
    protected override void GetDamageHandler(WeaponHitInfo hitInfo)
    {
        base.GetDamageHandler(hitInfo);

        if (!m_SequenceStarted)
        {
            // Damage adds up across hits. The sequence starts only once the sum is strictly above
            // DamageToStartSequence. For example, with a threshold of 10, hits of 4, 4 and 4 start
            // it on the third hit.
            m_InDamageBuffer += hitInfo.Damage;
            if (m_InDamageBuffer > DamageToStartSequence)
            {
                // The direction is jittered by up to 0.1 and then normalized. It is stored in
                // local space so the push in FixedUpdate turns with the object.
                m_ImpactDirection = m_Transform.InverseTransformDirection((hitInfo.Direction + Random.insideUnitSphere * 0.1f).normalized);
                m_ImpactPosition = m_Transform.InverseTransformPoint(hitInfo.DestPoint); 

                //Включение эффекта
                if (m_SequenceParticleSystem)
                {
                    m_SequenceParticleSystem.gameObject.SetActive(true);
                    Transform tParticle = m_SequenceParticleSystem.transform;
                    tParticle.position = hitInfo.DestPoint;
                    // The particles face back along the incoming shot.
                    tParticle.rotation = Quaternion.LookRotation(hitInfo.Direction * -1f);
                }

                 //Включение возможности смещения
                if (GetComponent<Rigidbody>())
                {
                    GetComponent<Rigidbody>().isKinematic = false;
                }

                m_SequenceStarted = true;
                // This stops further hits from restarting the sequence or lowering Hp. Because
                // CanReceiveDamage is false, the base FixedUpdate will not kill the object, so
                // death comes only from DelayedDie.
                CanReceiveDamage = false;
                StartCoroutine(DelayedDie());
            }
        }
    }

    /// <summary>
    /// Эмуляция смещения объекта (Действует на протяжении эфекта)
    /// </summary>
    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (m_SequenceStarted && GetComponent<Rigidbody>())
        {
            // This force is applied every physics step for the whole sequence, at the recorded hit
            // point.
            GetComponent<Rigidbody>().AddForceAtPosition(m_Transform.TransformDirection(m_ImpactDirection) * SequenceForceAmmount, m_Transform.TransformPoint(m_ImpactPosition));   
        }
    }

    /// <summary>
    /// Задержка необходимая для отработки длительности эфекта
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayedDie()
    {
        yield return new WaitForSeconds(SequenceDuration);
        OnKillByDamage();
    }
}
