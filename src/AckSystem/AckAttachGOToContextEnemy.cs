/*
 * Parents the configured object to the context's last subject, resets its local position and
 * rotation, and activates it, all in Initialize. Invoke then succeeds at once.
 */
using UnityEngine;
using Vexe.Runtime.Types;

namespace AckSystem
{
    public class AckAttachGOToContextEnemy : BaseAckAction
    {
        public GameObject Object;

        public AckAttachGOToContextEnemy()
        {
            Object = null;
        }

        public override void Initialize(AckContext Context)
        {
            var objTransform = Object.transform;
            objTransform.parent = Context.LastSubject.transform;
            objTransform.localPosition = Vector3.zero;
            objTransform.localRotation = Quaternion.identity;

            Object.SetActive(true);
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.Succeded;
        }
    }
}
