/*
 * Holds a passenger pinned to its spawn point until the vehicle's undock system reports being in
 * the exit zone. After a random delay of up to 1 second it switches to the backup strategy and
 * runs a coroutine that keeps the passenger carried by the spawn point while TransportCaptured is
 * true. The constructor subscribes to the vehicle's death so that the passenger takes damage equal
 * to its max HP. Initialize subscribes to the passenger's own death to decrement
 * Host.OperatorsCount, clamped at zero. Both subscriptions are removed when capture ends, just
 * before DeployOperation.
 */
using System.Collections;
using UnityEngine;

public class AIOpPassengerWaitDeploy : IAIOperation
{
    const float DEPLOY_RANDOM_TIME = 1.0f;

    AIStrategy m_BackupStrategy;
    
    UndockVehicleSystem m_UVS;
    
    uint SID;
    uint SelfSID;
    float m_DeployTime;

    public AIOpPassengerWaitDeploy(UndockVehicleSystem UVS, AIStrategy BackupStrategy)
    {
        m_UVS = UVS;
        m_BackupStrategy = BackupStrategy;
        SID = m_UVS.OnDeath.Subscribe(GameEventFlag.BattleOneCall, (GameEvents.EventInfo e) =>
        {
            Context.Subject.CharacteristicsController.GetDamage(Context.Subject.CharacteristicsController.GetMaxHp(), null);
        });
    }

    public override void Initialize()
    {
        // Zero marks that no deploy deadline has been picked yet.
        m_DeployTime = 0;
        SelfSID = Context.Subject.OnDeath.Subscribe(GameEventFlag.BattleOneCall, (GameEvents.EventInfo e) =>
        {
            if (m_UVS == null || m_UVS.Host == null)
                return; //already deploy

            m_UVS.Host.OperatorsCount--;
            if (m_UVS.Host.OperatorsCount < 0)
                m_UVS.Host.OperatorsCount = 0;
        });

        Context.Subject.TransportCaptured = true;
        Context.Subject.MovementSystem.StopMoving(true);
    }
    
    public override AIOpStatus Invoke()
    {
        Context.Subject.Rigbody.position = Context.Subject.SpawnedBy.SpawnPoint.transform.position;
        Context.Subject.transform.rotation = Context.Subject.SpawnedBy.SpawnPoint.transform.rotation;

        if (m_UVS.InExitZone)
        {
            // The first frame in the exit zone picks the deadline and decrements the host's
            // operator count, once per deploy.
            if (m_DeployTime == 0)
            {
                m_DeployTime = Time.time + UnityEngine.Random.Range(0.0f, DEPLOY_RANDOM_TIME);
                m_UVS.Host.OperatorsCount--;
            }
            if (Time.time > m_DeployTime)
            {
                // Snapshot taken so UpdatePosition only accumulates motion made after this point.
                myLastPoint = Context.Subject.transform.position;
                myLastRotation = Context.Subject.transform.rotation;

                selfDeltaPos = Vector3.zero;
                selfDeltaRot = Quaternion.identity;

                Context.Subject.ActiveAIStrategy = m_BackupStrategy;
                Context.Subject.StartCoroutine(Deploy());
                return AIOpStatus.Succeded;
            }
        }
        return AIOpStatus.InWork;
    }

    Vector3 myLastPoint;
    Quaternion myLastRotation;

    Vector3 selfDeltaPos;
    Quaternion selfDeltaRot;

    IEnumerator Deploy()
    {
        // Runs once per frame until TransportCaptured becomes false.
        while (Context.Subject.TransportCaptured)
        {
            UpdatePosition();
            yield return null;
        }
        
        m_UVS.OnDeath.Unsubscribe(SID);
        Context.Subject.OnDeath.Unsubscribe(SelfSID);
            
        Context.Subject.MovementSystem.DeployOperation();
    }

    void UpdatePosition()
    {
        // The character's own movement since last frame is accumulated and reapplied on top of the
        // spawn point. If the spawn point moves 1 unit while the character steps 0.1, the
        // character ends up at spawn point plus the total of its own steps.
        selfDeltaPos += Context.Subject.transform.position - myLastPoint;
        selfDeltaRot *=  Context.Subject.transform.rotation * Quaternion.Inverse(myLastRotation);

        Context.Subject.transform.position = Context.Subject.SpawnedBy.SpawnPoint.transform.position + selfDeltaPos;
        Context.Subject.transform.rotation = Context.Subject.SpawnedBy.SpawnPoint.transform.rotation * selfDeltaRot;

        myLastPoint = Context.Subject.transform.position;
        myLastRotation = Context.Subject.transform.rotation;
    }
}
