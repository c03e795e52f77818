/*
 * Runs an AI behaviour as a linear list of operations, stepped by an instruction pointer held in
 * the shared context, and optionally collects character action events that pass a filter. Each
 * Update first calls every force-update callback. It then runs the operation at Context.IP,
 * initialising it when the pointer has changed, and advances the pointer once the operation
 * reports anything other than InWork. Operations are registered through OperationAdd, which gives
 * them the shared context and their index.
 */
using System;
using System.Collections.Generic;

namespace AI;

public class AIStrategy{

    public GameEvents.CharacterActionInfo CurrentAction;
    public GameEvents.CharacterActionInfo NextAction;

    public Action<GameEvents.CharacterActionInfo> OnActionAdd;

    private List<GameEvents.CharacterActionInfo> m_ActionsList = new List<GameEvents.CharacterActionInfo>();
    private List<Action> m_ForceUpdate = new List<Action>();

    private List<IAIOperation> m_Operations = new List<IAIOperation>();

    private Func<GameEvents.CharacterActionInfo,bool> m_ActionFilter = null;
    private uint m_ActionEventID;

    /// <summary>
    /// Starts at -1 so the first operation that runs is initialised.
    /// </summary>
    private int m_PrevIP;

    public AIStrategy(AIStrategyContext context,Func<GameEvents.CharacterActionInfo,bool> actionFilter = null){

        this.Context = context;
        this.m_PrevIP = -1;

        this.m_ActionFilter = actionFilter;

        // Events are subscribed only when a filter is given, and the subscription is dropped when
        // the subject dies.
        if(this.m_ActionFilter != null){
            this.m_ActionEventID = GameEvents.OnCharacterAction.Subscribe(GameEventFlag.Battle,OnActionHandler);
            this.Context.Subject.OnDeath += delegate(GameEvents.EventInfo e) {
                GameEvents.OnCharacterAction.Unsubscribe(this.m_ActionEventID);
            };
        }

    }

    public AIStrategyContext Context {get; private set;}

    public GameEvents.CharacterActionInfo FindInActions(GameEvents.CharacterActionInfo.DataType dataType){
        return this.m_ActionsList.Find(delegate (GameEvents.CharacterActionInfo a) {
            return a.Data.DataType == dataType;
        });
    }

    public void DelFromActions(GameEvents.CharacterActionInfo action){
        this.m_ActionsList.Remove(action);
    }

    public bool ActionsIsEmpty(){
        return this.m_ActionsList.Count == 0;
    }

    public void AddToForceUpdate(Action action){
        this.m_ForceUpdate.Add(action);
    }

    public void DelFromForceUpdate(Action action){
        this.m_ForceUpdate.Remove(action);
    }

    public void Update(){

        foreach(var foo in m_ForceUpdate){
            foo();
        }

        // Once the pointer passes the last operation, Update only runs the force-update callbacks.
        if(this.Context.IP < m_Operations.Count){

            if(this.m_PrevIP != this.Context.IP){
                this.m_Operations[this.Context.IP].Initialize();
            }

            this.m_PrevIP = this.Context.IP;

            AIOpStatus opStatus = this.m_Operations[this.Context.IP].Invoke ();

            // Stored so the next operation can read how the previous one finished.
            this.Context.PrevOpStatus = opStatus;

            if(opStatus != AIOpStatus.InWork){
                this.Context.IP++;
            }

        }


    }

    public IAIOperation OperationAdd(IAIOperation Operation){

        Operation.Context = this.Context;

        this.m_Operations.Add(Operation);

        // Id equals the operation's list index, which is the value Context.IP must hold to run it.
        Operation.Id = this.m_Operations.Count - 1;

        return Operation;

    }

    private void OnActionHandler(GameEvents.CharacterActionInfo action){
        // Only actions accepted by the filter are stored and announced through OnActionAdd.
        if(this.m_ActionFilter(action)){
            this.m_ActionsList.Add(action);
            if(this.OnActionAdd != null){
                this.OnActionAdd(action);
            }
        }
    }

    //implicit == null == true => is false

    public static implicit operator bool(AIStrategy foo){
        return !(foo == null);
    }

}
