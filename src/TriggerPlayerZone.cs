/*
 * Raises OnEnter when the main character enters the collider. It can remove its collider
 * afterwards so that it fires once.
 */
using UnityEngine;

public class TriggerPlayerZone: TriggerZone
{
    void OnTriggerEnter(Collider other)
    {
        var player = other.GetComponent<MainCharacterController>();
        if(player == null)
            return;
        
        // The event carries an EnemyInfo with no character, because the player is not an enemy.
        OnEnter.Invoke(new GameEvents.EnemyInfo(null));
        if (DestroyAfterEnter)
        {
            UnityEngine.Object.Destroy(GetComponent<Collider>());
        }
    }
}
