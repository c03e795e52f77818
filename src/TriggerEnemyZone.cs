/*
 * Reports AI characters that pass the filter and enter this trigger collider. The zone switches
 * itself off when its filter has no mode or has been used up.
 */
using UnityEngine;

public class TriggerEnemyZone: TriggerZone
{
    public EnemyInfoFilter Filter;
    
    void Awake()
    {
        // A filter with mode None can never match, so the zone is disabled at start.
        if(Filter.Mode == EnemyInfoFilter.ModeEnum.None)
        {
            gameObject.SetActive(false);
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        var character = other.GetComponent<AICharacterController>();
        if(character != null)
        {
            var info = new GameEvents.EnemyInfo(character);
            if(Filter.IsValid(info))
            {
                OnEnter.Invoke(info);
            }
        }
    }
    
    void Update()
    {
        // The filter is checked every frame, and the zone goes inactive once it is depleted.
        if(Filter.IsDepleted())
        {
            gameObject.SetActive(false);
        }
    }
}
