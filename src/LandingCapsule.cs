/*
 * Drives one pooled landing capsule for a LandingSpawnSequence. Inititalize reparents the capsule
 * under the sequence and restarts its animation. Update waits for the clip to finish, then waits
 * SpawnDelay more seconds, then calls the sequence's DoSpawn. The destructible component stays
 * disabled between those two points. Ground contact is reported as a game event and does not
 * change the landing state.
 */
using PathologicalGames;
using UnityEngine;
using NetClient.SharedTypes;
using System.Resources;

public class LandingCapsule : MonoBehaviour
{
    public UnityEngine.GameObject SpawnParticle;
    public float SpawnDelay = 2.0f;
    public float ShakeRadius = 20.0f;

    Animation m_Animation;
    float m_ActionTime;

    LandingStatus m_LandingStatus;
    LandingSpawnSequence m_Sequence;

    DestructibleObjScript m_DestructibleScript;

    public void Inititalize(LandingSpawnSequence sequence)
    {
        // When new capsule call with other sequence
        // we know that old sequence doesn't use this capsule anymore
        // and we can put ourself to another sequence as expected capsule
        if (m_Sequence != null && m_Sequence != sequence)
        {
            // A pooled capsule can be taken again by another sequence while the old one still
            // counts on it. That old sequence is marked finished so it stops waiting for this
            // capsule's spawn.
            m_Sequence.DoCapsuleRedefinition();
        }

        m_Animation = GetComponent<Animation>();
        m_ActionTime = Time.time;
        m_LandingStatus = LandingStatus.AwaitingLanding;
        m_Sequence = sequence;

        m_DestructibleScript = GetComponent<DestructibleObjScript>();
        if (m_DestructibleScript != null)
        {
            // The capsule cannot be destroyed until the characters have spawned.
            m_DestructibleScript.enabled = false;
        }

        m_Animation.transform.parent = m_Sequence.transform;
        m_Animation.Rewind();
        m_Animation.Play();
    }

    public void Update()
    {
        // The enum's default is NotActive, so a capsule that was never initialized, or has already
        // spawned, does nothing here.
        if (m_LandingStatus == LandingStatus.NotActive)
        {
            return;
        }

        switch (m_LandingStatus)
        {
            case LandingStatus.AwaitingLanding:
                // m_ActionTime holds the start time at this point. With a 3 second clip and
                // SpawnDelay 2, DoSpawn runs about 5 seconds after Inititalize.
                if (Time.time > m_ActionTime + m_Animation.clip.length)
                {
                    ReadyForSpawn();
                }
                break;
            case LandingStatus.AwaitingSpawn:
                if (Time.time > m_ActionTime)
                {
                    if (m_DestructibleScript != null)
                    {
                        m_DestructibleScript.enabled = true;
                    }
                    // The status is set to NotActive right after the spawn, so DoSpawn runs once
                    // for each Inititalize.
                    m_Sequence.DoSpawn();
                    m_LandingStatus = LandingStatus.NotActive;
                }
                break;
        }
    }

    // SendMessage("ContactWithGround") will searched by Unity for enabled scripts with this method in Capsule GameObjects
    public void ContactWithGround()
    {
        GameEvents.CapsuleLanding(new GameEvents.LandingCapsuleInfo(this));
    }

    // Script itnerface
    public void ReadyForSpawn()
    {
        // Calling this early skips the rest of the landing animation, and the spawn still waits
        // the full SpawnDelay from now.
        m_ActionTime = Time.time + SpawnDelay;
        m_LandingStatus = LandingStatus.AwaitingSpawn;
    }

    private enum LandingStatus
    {
        NotActive,
        AwaitingLanding,
        AwaitingSpawn
    }
}
