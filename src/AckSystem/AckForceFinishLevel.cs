/*
 * Forces objective statuses and asks for a mission-complete check. With IfNoSucceeded set, this
 * happens only when no main objective has succeeded yet. The work happens in Initialize, and
 * Invoke just succeeds.
 */
using System;
using UnityEngine;

namespace AckSystem
{
    public class AckForceFinishLevel : BaseAckAction
    {
        [Serializable]
        public class NewObjectiveStatus
        {
            public Int32            Index;
            public ObjectiveStatus  Status;
        }

        public Boolean IfNoSucceeded = false;
        public NewObjectiveStatus[] SetObjectivesStatus;

        public AckForceFinishLevel() { }

        public override void Initialize(AckContext Context)
        {
            Debug.Log(BattleController.Objectives.GetMainObjectivesCountByStatus(ObjectiveStatus.Succeeded).ToString());
            // With IfNoSucceeded false the block always runs. With it true, one succeeded main
            // objective is enough to skip everything, including the completion check.
            if (!IfNoSucceeded || (IfNoSucceeded && BattleController.Objectives.GetMainObjectivesCountByStatus(ObjectiveStatus.Succeeded) == 0))
            {
                foreach (var newObjectiveSatus in SetObjectivesStatus)
                {
                    // Index picks the objective whose status is overwritten with Status.
                    BattleController.Objectives.SetObjectiveStatus(newObjectiveSatus.Index,
                                                                   newObjectiveSatus.Status);
                }
                // The completion check runs only when a handler is subscribed, after all listed
                // statuses are set.
                if (BattleController.Objectives.OnCheckMissionComplete != null)
                    BattleController.Objectives.OnCheckMissionComplete();
            }
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.Succeded;
        }
    }
}
