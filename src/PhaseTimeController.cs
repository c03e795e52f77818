using UnityEngine;

/// <summary>
/// A phase that runs from 0 to 1 over Length seconds of the chosen clock once Play is called, and
/// from 1 to 0 while IsReversed. Reset stops it at phase 0 until Play rewinds it. At the end the work mode stops it
/// (Once), runs it back and stops it (OnceBack), repeats it (Looped) or swings it (LoopedBack).
/// </summary>
public class PhaseTimeController
{
    private readonly PhaseControllerTimerMode m_TimerMode;
    private readonly PhaseControllerWorkMode m_WorkMode;
    private float m_StartTime;
    private bool m_Playing;
    private bool m_Finished;

    public bool IsReversed { get; set; }

    public float Length { get; set; }

    /// <summary>
    /// A controller made finished rests at its end, and is not active until Play.
    /// </summary>
    public PhaseTimeController(PhaseControllerTimerMode timerMode, PhaseControllerWorkMode workMode, float length, bool finished)
    {
        m_TimerMode = timerMode;
        m_WorkMode = workMode;
        Length = length;
        m_Finished = finished;
    }

    public bool IsFinished
    {
        get { Advance(); return m_Finished; }
        set { m_Finished = value; m_Playing = false; }
    }

    /// <summary>
    /// Still true on the call that finds the run over, so that its end phase is applied once.
    /// </summary>
    public bool IsActive
    {
        get { bool playing = m_Playing; Advance(); return playing; }
    }

    public void Reset()
    {
        m_Playing = false;
        m_Finished = false;
    }

    public void Play()
    {
        m_StartTime = Now();
        m_Playing = true;
        m_Finished = false;
    }

    public float GetPhase()
    {
        Advance();
        if (!m_Playing && !m_Finished) return 0f;
        float phase = Shape(m_Playing ? Elapsed() : EndTime());
        return IsReversed ? 1f - phase : phase;
    }

    public float getFValueFromRange(float from, float to)
    {
        return Mathf.Lerp(from, to, GetPhase());
    }

    /// <summary>
    /// Rises along a quarter sine, from 0 to amplitude.
    /// </summary>
    public float getSinValue(float amplitude)
    {
        return amplitude * Mathf.Sin(GetPhase() * Mathf.PI * 0.5f);
    }

    /// <summary>
    /// Eases in and out, from 0 to max.
    /// </summary>
    public float getLaxitySlideFValue(float max)
    {
        float phase = GetPhase();
        return max * phase * phase * (3f - 2f * phase);
    }

    private void Advance()
    {
        if (m_Playing && Elapsed() >= EndTime())
        {
            m_Playing = false;
            m_Finished = true;
        }
    }

    /// <summary>
    /// Elapsed time in lengths; a zero length is over at once.
    /// </summary>
    private float Elapsed()
    {
        return Length > 0f ? (Now() - m_StartTime) / Length : float.MaxValue;
    }

    /// <summary>
    /// The looping modes never end.
    /// </summary>
    private float EndTime()
    {
        switch (m_WorkMode)
        {
            case PhaseControllerWorkMode.Once: return 1f;
            case PhaseControllerWorkMode.OnceBack: return 2f;
            default: return float.PositiveInfinity;
        }
    }

    private float Shape(float elapsed)
    {
        switch (m_WorkMode)
        {
            case PhaseControllerWorkMode.Once: return Mathf.Clamp01(elapsed);
            case PhaseControllerWorkMode.OnceBack: return Mathf.Clamp01(elapsed <= 1f ? elapsed : 2f - elapsed);
            case PhaseControllerWorkMode.Looped: return Mathf.Repeat(elapsed, 1f);
            default: return Mathf.PingPong(elapsed, 1f);
        }
    }

    /// <summary>
    /// GameStateDepend follows the game: unscaled time in the menus, game time in a battle.
    /// </summary>
    private float Now()
    {
        switch (m_TimerMode)
        {
            case PhaseControllerTimerMode.RealTime: return Time.realtimeSinceStartup;
            case PhaseControllerTimerMode.ScaledTime: return Time.time;
            case PhaseControllerTimerMode.UnscaledTime: return Time.unscaledTime;
            default: return MainController.GameMode == GameMode.Lobby ? Time.unscaledTime : Time.time;
        }
    }
}
