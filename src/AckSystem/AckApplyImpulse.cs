/*
 * Pushes nearby physics bodies away from a point. Initialize collects the rigidbodies inside a
 * sphere around Point, and the next Invoke applies a force to each one along the line from Point
 * to its centre of mass, then empties the list.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

using System.Linq;

using ArrayExtension;
using Vexe.Runtime.Types;
namespace AckSystem
{
    public class AckApplyImpulse : BaseAckAction
    {
        public Layers.LayersTypes[] LayerMask;
        public Transform            Point;
        public Single               Impulse = 1000f;
        public Single               Radius  = 10f;

        private List<Rigidbody> m_Rigidbodies = new List<Rigidbody>();

        public AckApplyImpulse()
        {
        }

        public override void Initialize(AckContext Context)
        {
            // An empty LayerMask uses the default mask. Otherwise -1 means "not set yet": the
            // first listed layer replaces it and later layers are OR-ed in, so {A, B} gives
            // GetLayerMask(A) | GetLayerMask(B).
            int mask = LayerMask.Length!=0 ? -1 : Layers.DefaultLayerMask;
            foreach (Layers.LayersTypes l in LayerMask) mask=mask==-1 ? Layers.GetLayerMask(l): mask|Layers.GetLayerMask(l);

            var colliders = Physics.OverlapSphere( Point.position,Radius,mask);
            foreach (Collider collider in colliders)
            {
                // Colliders with no rigidbody or on static objects are skipped. The Contains check
                // stops a body with several colliders from being pushed more than once.
                if (collider.attachedRigidbody!=null && !collider.gameObject.isStatic
                    && !m_Rigidbodies.Contains(collider.attachedRigidbody))
                    m_Rigidbodies.Add(collider.attachedRigidbody);
            }
        }

        public override AckActionStatus Invoke()
        {
            foreach (var current in m_Rigidbodies)
            {
                var normal = (current.worldCenterOfMass - Point.position).normalized;

                current.AddForceAtPosition(normal*Impulse, current.worldCenterOfMass);
            }

            // Because the list is cleared, a second Invoke pushes nothing until Initialize
            // collects bodies again.
            m_Rigidbodies.Clear();

            return AckActionStatus.Succeded;
        }
    }
}
