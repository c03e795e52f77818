/*
 * Changes one enemy's vulnerability or kills it, and can force an AI enemy to use an item. The
 * target is the context's last subject or one extracted from CustomTarget. The state switch and
 * the forced-action switch are applied independently in Initialize, and Invoke just succeeds.
 */
using UnityEngine;
using Vexe.Runtime.Types;

namespace AckSystem
{
    public class AckEnemyState : BaseAckAction
    {
        public enum TargetEnum
        {
            ContextEnemy,
            CustomTarget,
        }

        /// <summary>
        /// DontChange is 0, so a default value leaves the state alone. It has no case in the switch
        /// below.
        /// </summary>
        public enum EEnemy  
        {
            DontChange = 0,
            Invariable,
            Regular,
            DeadProtected,
            Killed,
        }

        public enum EForceAction
        {
            NoOverrides,
            ForceUseItem,
        }

        public AckEnemyState.TargetEnum Target;

        [VisibleWhen("Target=1")]
        public IEnemySource CustomTarget;

        public AckEnemyState.EEnemy EnemyState;
        public AckEnemyState.EForceAction ForceAction;

        public AckEnemyState() {}

        public override void Initialize(AckContext Context)
        {
            BaseCharacterController target = null;
            switch (Target)
            {
                case TargetEnum.ContextEnemy:
                    target = Context.LastSubject;
                    break;

                case TargetEnum.CustomTarget:
                    target = CustomTarget.ExtractEnemyPointer();
                    break;
            }

            // A missing target skips both the state change and the forced action.
            if (null != target)
            {
                switch (EnemyState)
                {
                    case EEnemy.Invariable:
                        target.SetInvariable(InvuriableStateType.INVARIABLE);
                        break;
                    case EEnemy.DeadProtected:
                        target.SetInvariable(InvuriableStateType.DEATH_PROTECTED);
                        break;
                    case EEnemy.Regular:
                        target.SetInvariable(InvuriableStateType.REGULAR);
                        break;
                    case EEnemy.Killed:
                        // Inactive or already dead targets are left alone. Otherwise the target is
                        // first set to REGULAR so the damage is applied under the regular state,
                        // then takes damage equal to its max HP. For example, max 150 with 40 left
                        // takes GetDamage(150).
                        if (target.isActiveAndEnabled && target.CharacteristicsController.CurrentHp > 0)
                        {
                            target.SetInvariable(InvuriableStateType.REGULAR);
                            target.CharacteristicsController.GetDamage(target.CharacteristicsController.GetMaxHp());
                        }
                        break;
                }
                switch(ForceAction)
                {
                    case EForceAction.ForceUseItem:
                        // Only AI controllers have RuntimeStates, so other character types ignore
                        // ForceUseItem.
                        if(target is AICharacterController)
                        {
                            var aicontroller = target as AICharacterController;
                            aicontroller.RuntimeStates.IsForcedToUseItem = true;
                        }
                        break;
                }
            }
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.Succeded;
        }
    }
}
