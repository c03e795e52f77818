/*
 * Holds the per-character state handed to a strategy template's Construct, together with the
 * template base class that AIFactory registers and resolves.
 */
using System;
using UnityEngine;
#pragma warning disable 659

namespace AI;

[Serializable]
public class AIStrategyContext
{
	[HideInInspector]
	public int IP;
	[HideInInspector]
	public AICharacterController Subject;
	[HideInInspector]
	public AIOpStatus PrevOpStatus;
	[HideInInspector]
    public WayPoint StartDest;
    [HideInInspector]
    public TriggerAndAction[] TriggersAndActions;
    public AIStrategyContext(AICharacterController Subject, WayPoint startDest = null, TriggerAndAction[] triggersAndActions = null)
	{
		this.Subject = Subject;
		StartDest = startDest;
        TriggersAndActions = triggersAndActions;
		Reset();
	}
	/// <summary>
	/// Returns IP to 0 and PrevOpStatus to NotActive; the constructor also calls it, so a new
	/// context starts in this state.
	/// </summary>
	public void Reset()
	{
		IP = 0;
		PrevOpStatus = AIOpStatus.NotActive;
	}
}
public class AIStrategyAttribute : PropertyAttribute
{}
public abstract class IAIStrategyTemplate : MonoBehaviour
{
	[HideInInspector]
	public bool Singletone;
	[HideInInspector]
	public int ID;
	public abstract AIStrategy Construct(AIStrategyContext Context);
	protected IAIStrategyTemplate()
	{}
	/// <summary>
	/// Returns the template itself so that registration lambdas can add a component and set its ID
	/// in one expression.
	/// </summary>
	public IAIStrategyTemplate setID(int Value)
	{
		ID = Value ;
		return this;
	}

}
