using System;
using UnityEngine;

using Vexe.Runtime.Types;

namespace AckSystem
{
    /// <summary>
    /// Describes when a group of actions under Actions is activated. ActivationType picks which one
    /// of the filter fields below applies. The VisibleWhen numbers show each field only for its
    /// ActivationType value, 1 to 6, and value 0 uses none of them.
    /// </summary>
    [Serializable]
    public class AckEvent
    {
        public Transform                Actions;
        public AckActivationType        ActivationType;

        [VisibleWhen("ActivationType=1")]
        public Int32                    WaveIndex;
        [VisibleWhen("ActivationType=2")]
        public EnemyInfoFilter          SpawnFilter;
        [VisibleWhen("ActivationType=3")]
        public EnemyInfoFilter          KillFilter;
        [VisibleWhen("ActivationType=4")]
        public WayPointEnterFilter      WayPointFilter;
        [VisibleWhen("ActivationType=5")]
        public Transform                AckObject;
        [VisibleWhen("ActivationType=6")]
        public TriggerZone              TriggerObject;

        public AckEvent()   {}
    }
}
