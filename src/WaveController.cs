using UnityEngine;

/// <summary>
/// Runs the level's waves. A wave is announced (WaveBeforeStart) and starts after its StartDelay:
/// the objectives resume and the sequences whose AutoLaunch is its number are launched. It ends
/// once the spawners may stop and, with WaitUntillAllDie, every enemy that does not ignore waves
/// is dead: the objectives pause and, after its FinishDelay, WaveEnd is raised. The next wave is
/// the following one, NextCustomWave (an index) for CUSTOM, or the one picked on a wave selector;
/// with none left the level is Finished.
/// </summary>
public class WaveController
{
    public ActionStatus LevelStatus { get; set; }

    public int ActiveWaveIndex { get; private set; }

    /// <summary>
    /// True after the end of a wave whose MoveToAfterEnd cover holds a wave selector, until
    /// SetSelectorWave is called.
    /// </summary>
    public bool WaitingWaveSelector { get; private set; }

    private LevelWave[] m_Waves;
    private SpawnSequenceController m_SpawnController;
    private ActionStatus m_WaveStatus;
    private float m_NextTime;

    public void Initialize(LevelWave[] waves, SpawnSequenceController spawnController)
    {
        m_Waves = waves ?? new LevelWave[0];
        m_SpawnController = spawnController;
        for (int i = 0; i < m_Waves.Length; i++)
        {
            m_Waves[i].Index = i;
            m_Waves[i].HaveWaveSelector = m_Waves[i].MoveToAfterEnd != null
                && m_Waves[i].MoveToAfterEnd.GetComponentInChildren<WayPointAction_WaveSelect>() != null;
        }

        ActiveWaveIndex = 0;
        WaitingWaveSelector = false;
        m_WaveStatus = ActionStatus.NotActive;
        // The battle updates from here on; the first LevelProcess starts the first wave.
        LevelStatus = ActionStatus.AwaitingStart;
    }

    public void LevelProcess()
    {
        if (LevelStatus == ActionStatus.AwaitingStart)
        {
            LevelStatus = ActionStatus.InWork;
            // Without waves the objectives run at once and decide the level alone.
            if (m_Waves.Length == 0)
                BattleController.Objectives.Resume();
            else
                BeginWave(0);
            return;
        }

        if (LevelStatus != ActionStatus.InWork || m_Waves.Length == 0)
        {
            return;
        }

        LevelWave wave = m_Waves[ActiveWaveIndex];
        switch (m_WaveStatus)
        {
            case ActionStatus.AwaitingStart:
                if (Time.time < m_NextTime)
                    return;
                m_WaveStatus = ActionStatus.InWork;
                BattleController.Objectives.Resume();
                GameEvents.WaveStart(new GameEvents.WaveInfo(wave));
                m_SpawnController.LaunchAutoSequences(wave.Index);
                m_SpawnController.LaunchAutoAllySequences(wave.Index);
                break;

            case ActionStatus.InWork:
                if (!m_SpawnController.CanStop())
                    return;
                if (wave.WaitUntillAllDie && CharacterManager.CountEnemies - CharacterManager.CountIgnoringEnemies > 0)
                    return;
                m_WaveStatus = ActionStatus.AwaitingFinish;
                m_NextTime = Time.time + wave.FinishDelay;
                BattleController.Objectives.Pause();
                break;

            case ActionStatus.AwaitingFinish:
                if (Time.time < m_NextTime)
                    return;
                m_WaveStatus = ActionStatus.Finished;
                GameEvents.WaveEnd(new GameEvents.WaveInfo(wave));
                if (wave.HaveWaveSelector)
                    WaitingWaveSelector = true;
                else
                    BeginWave(wave.NextType == LevelWaveNextEnum.CUSTOM ? wave.NextCustomWave : wave.Index + 1);
                break;
        }
    }

    public void SetSelectorWave(int index)
    {
        WaitingWaveSelector = false;
        BeginWave(index);
    }

    private void BeginWave(int index)
    {
        if (index < 0 || index >= m_Waves.Length)
        {
            LevelStatus = ActionStatus.Finished;
            return;
        }

        ActiveWaveIndex = index;
        m_WaveStatus = ActionStatus.AwaitingStart;
        m_NextTime = Time.time + m_Waves[index].StartDelay;
        GameEvents.WaveBeforeStart(new GameEvents.WaveInfo(m_Waves[index]));
    }
}
