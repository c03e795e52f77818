using System.Collections.Generic;
using UnityEngine;

namespace AckSystem
{
    /// <summary>
    /// Runs the level's scripted events. Each event launches the sequence of the actions under its
    /// Actions transform when its activation comes: the level has loaded, a wave has ended, a
    /// matching enemy spawned or died, a waypoint was entered, another sequence finished, or a
    /// trigger zone was entered. A sequence still running is not launched again. Each action is
    /// initialized once and then invoked every frame until it reports its end; a finished sequence
    /// raises AckFinish with its Actions transform.
    /// </summary>
    public class AckManager : MonoBehaviour
    {
        /// <summary>
        /// The level's own sequence hides the loading screen, so the HUD is not opened on load.
        /// </summary>
        public bool CustomLoadHide;
        public AckEvent[] Events;

        private readonly List<Run> m_Runs = new List<Run>();

        private class Run
        {
            public AckEvent Event;
            public AckSequence Sequence;
            public AckContext Context;
            public int Index;
            public bool Initialized;
        }

        void Awake()
        {
            if (Events == null)
            {
                return;
            }

            foreach (AckEvent e in Events)
            {
                switch (e.ActivationType)
                {
                    case AckActivationType.ByLevelStart:
                        GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.BattleOneCall, info => Launch(e, null));
                        break;
                    case AckActivationType.ByWaveEnd:
                        GameEvents.OnWaveEnd.Subscribe(GameEventFlag.Battle, info => { if (info.Wave.Index == e.WaveIndex) Launch(e, null); });
                        break;
                    case AckActivationType.BySpawn:
                        e.SpawnFilter.Initialize(null);
                        GameEvents.OnEnemySpawn.Subscribe(GameEventFlag.Battle, info => { if (e.SpawnFilter.IsValid(info)) Launch(e, info.Enemy); });
                        break;
                    case AckActivationType.ByKill:
                        e.KillFilter.Initialize(null);
                        GameEvents.OnEnemyKill.Subscribe(GameEventFlag.Battle, info => { if (e.KillFilter.IsValid(info)) Launch(e, info.Enemy); });
                        break;
                    case AckActivationType.ByWayPointEnter:
                        GameEvents.OnCharacterAction.Subscribe(GameEventFlag.Battle, info => { if (e.WayPointFilter.IsValid(info)) Launch(e, info.Character as AICharacterController); });
                        break;
                    case AckActivationType.ByAckFinish:
                        GameEvents.OnAckFinish.Subscribe(GameEventFlag.Battle, info => { if (info.Ack == e.AckObject) Launch(e, null); });
                        break;
                    case AckActivationType.ByTrigger:
                        e.TriggerObject.OnEnter.Subscribe(GameEventFlag.Battle, info => Launch(e, info.Enemy));
                        break;
                }
            }
        }

        void Update()
        {
            // Sequences launched meanwhile are appended and run in this same frame.
            for (int i = 0; i < m_Runs.Count; i++)
            {
                Run run = m_Runs[i];
                if (Step(run))
                {
                    m_Runs.RemoveAt(i--);
                    GameEvents.AckFinish(new GameEvents.AckFinishEvent(run.Sequence.Base));
                }
            }
        }

        private void Launch(AckEvent e, AICharacterController subject)
        {
            if (e.Actions == null || m_Runs.Exists(r => r.Event == e))
            {
                return;
            }
            m_Runs.Add(new Run
            {
                Event = e,
                Sequence = new AckSequence(e.Actions, e.Actions.GetComponentsInChildren<BaseAckAction>()),
                Context = new AckContext { Host = this, LastSubject = subject },
            });
        }

        /// <summary>
        /// Succeded and Failed go on to the next action in the next frame, InstantNextLaunch and
        /// SkipAction in this one, and SkipSequence ends the sequence. True once it has ended.
        /// </summary>
        private bool Step(Run run)
        {
            BaseAckAction[] actions = run.Sequence.Elements;
            while (run.Index < actions.Length)
            {
                if (!run.Initialized)
                {
                    actions[run.Index].Initialize(run.Context);
                    run.Initialized = true;
                }

                switch (actions[run.Index].Invoke())
                {
                    case AckActionStatus.NotActive:
                    case AckActionStatus.InWork:
                        return false;
                    case AckActionStatus.SkipSequence:
                        return true;
                    case AckActionStatus.InstantNextLaunch:
                    case AckActionStatus.SkipAction:
                        run.Index++;
                        run.Initialized = false;
                        break;
                    default:
                        run.Index++;
                        run.Initialized = false;
                        return run.Index >= actions.Length;
                }
            }
            return true;
        }
    }
}
