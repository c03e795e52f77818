/*
 * An AckSystem action that resolves a target game object and applies one effect to it in
 * Initialize, then lets the chain continue at once. The target comes from the context's last
 * subject, from a scene lookup by name, or from the inspector reference. The effect can activate,
 * deactivate or toggle the object, make its rigidbody kinematic, or deal configured damage to a
 * hit box in it.
 */
using UnityEngine;
using Vexe.Runtime.Types;
using AckSystem;

namespace AckSystem
{
    public class AckActivateObject : BaseAckAction
    {
        public enum ActivateObjectType : byte
        {
            toggle,
            setTrue,
            setFalse,
            disableRigidbody,
            makeDamage,
        }

        /// <summary>
        /// byContext and byName hide each other in the inspector; the direct reference is shown
        /// only when both are off.
        /// </summary>
        [VisibleWhen("!byName")]
        public bool byContext = false;

        [VisibleWhen("!byContext")]
        public bool byName = false;

        [VisibleWhen(new []{"!byContext", "!byName"})]
        public GameObject targetGameobject;

        [VisibleWhen(new[]{"!byContext", "byName"})]
        public string objectName;

        /// <summary>
        /// activationType=4 refers to makeDamage, counting toggle 0, setTrue 1, setFalse 2,
        /// disableRigidbody 3 and makeDamage 4.
        /// </summary>
        [VisibleWhen("activationType=4")]
        public int Damage = 1000;

        [VisibleWhen("activationType=4")]
        public DamageType DamageType = DamageType.DOT_FIRE;

        public ActivateObjectType activationType = ActivateObjectType.setTrue;

        /// <summary>
        /// One hit info instance is reused, with its type and damage overwritten on each damage
        /// call.
        /// </summary>
        WeaponHitInfo m_hitInfo = new WeaponHitInfo();

        public override void Initialize(AckContext Context)
        {
            if (byContext)
            {
                targetGameobject = Context.LastSubject.gameObject;
            }

            // byName is applied after byContext, so if both are set the name lookup wins.
            if (byName)
            {
                // GameObject.Find searches only active objects, so a target found by name must be
                // active when this runs.
                targetGameobject = GameObject.Find(objectName);
            }

            switch (activationType)
            {
                case ActivateObjectType.setTrue:
                    targetGameobject.SetActive(true);
                    break;
                case ActivateObjectType.setFalse:
                    targetGameobject.SetActive(false);
                    break;
                case ActivateObjectType.toggle:
                    targetGameobject.SetActive(!targetGameobject.activeSelf);
                    break;
                case ActivateObjectType.disableRigidbody:
                    // The target must carry a Rigidbody on its own object; children are not
                    // searched.
                    targetGameobject.GetComponent<Rigidbody>().isKinematic = true;
                    break;
                case ActivateObjectType.makeDamage:
                    m_hitInfo.DamageType = DamageType;
                    m_hitInfo.Damage = Damage;

                    // Damage is dealt only to an active target, and only to the first HitBox found
                    // on it or its active children.
                    if (targetGameobject.activeSelf)
                    {
                        HitBox hb = targetGameobject.GetComponentInChildren<HitBox>();

                        if (hb != null)
                            hb.GetDamage(m_hitInfo);
                    }
                    break;
            }
        }

        /// <summary>
        /// All work is done in Initialize, so Invoke always lets the next action launch
        /// immediately.
        /// </summary>
        public override AckActionStatus Invoke()
        {
            return AckActionStatus.InstantNextLaunch;
        }
    }
}
