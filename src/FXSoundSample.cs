/*
 * Fades an AudioSource in and out using a one-shot, unscaled-time phase controller, and tracks a
 * four-state status. Play and Stop set up the fader and the status. Update must be called every
 * frame: it writes the volume from the fader's phase, then moves FadeIn to Play, or FadeOut to
 * Silent (stopping the source), once the fader is no longer active. It also moves Play to Silent
 * when the source has stopped playing by itself.
 */
using UnityEngine;

public class FXSoundSample {
    public AudioSource AudioSource;
    /// <summary>
    /// The volume level the current fade starts from. It lets a fade that reverses midway continue
    /// from the level already reached instead of jumping.
    /// </summary>
    private float m_StartFrom;
    private PhaseTimeController m_LoopFader = new PhaseTimeController(PhaseControllerTimerMode.UnscaledTime, PhaseControllerWorkMode.Once, 1f, true);

    public enum SampleStatus {
        Silent, FadeIn, Play, FadeOut
    }
    public SampleStatus Status { get; private set; }

    public void Play(float fadeTime = 0f) {
        if (fadeTime == 0f) {
            m_StartFrom = 1;
            AudioSource.volume = 1f;
            AudioSource.Play();
            Status = SampleStatus.Play;
        }
        else {
            // Reversing a fade-out: the fader's current phase becomes the starting level, and the
            // length shrinks to the remaining distance. For example, fadeTime 2 and phase 0.25
            // give a length of 2 × 0.75 = 1.5.
            if (Status == SampleStatus.FadeOut) {
                m_StartFrom = m_LoopFader.GetPhase();
                m_LoopFader.Length = fadeTime * (1 - m_StartFrom);
            }
            else {
                m_LoopFader.Length = fadeTime;
                m_StartFrom = 0;
            }
            Status = SampleStatus.FadeIn;
            m_LoopFader.IsReversed = false;
            m_LoopFader.Reset();
            m_LoopFader.Play();
            // The volume is set from the freshly reset fader before playback starts, so the first
            // audible frame already follows the fade.
            AudioSource.volume = m_LoopFader.GetPhase();
            AudioSource.Play();
        }
    }
    public void Stop(float fadeTime = 0f) {
        // Calls made while already fading out or silent are ignored, so a repeated Stop does not
        // restart the fade.
        if (Status == SampleStatus.FadeOut || Status == SampleStatus.Silent)
            return;
        if (fadeTime == 0f) {
            AudioSource.Stop();
            Status = SampleStatus.Silent;
        }
        else {
            // Reversing a fade-in scales the length by the level reached. For example, phase 0.4
            // with fadeTime 2 gives a length of 0.8.
            if (Status == SampleStatus.FadeIn) {
                m_StartFrom = m_LoopFader.GetPhase();
                m_LoopFader.Length = fadeTime * m_StartFrom;
            }
            else {
                m_StartFrom = 1;
                m_LoopFader.Length = fadeTime;
            }
            Status = SampleStatus.FadeOut;
            m_LoopFader.IsReversed = true;
            m_LoopFader.Reset();
            m_LoopFader.Play();
        }
    }
    public void Update() {
        if (m_LoopFader.IsActive) {
            if (Status == SampleStatus.FadeOut) {
                AudioSource.volume = m_LoopFader.GetPhase() * m_StartFrom;
            }
            else {
                // Maps the phase range 0..1 onto StartFrom..1. For example, StartFrom 0.25 and
                // phase 0.5 give 0.625.
                AudioSource.volume = m_LoopFader.GetPhase() * (1 - m_StartFrom) + m_StartFrom;
            }
        }
        switch (Status) {
            case SampleStatus.FadeIn:
                if (!m_LoopFader.IsActive) {
                    Status = SampleStatus.Play;
                }
                break;
            case SampleStatus.FadeOut:
                if (!m_LoopFader.IsActive) {
                    Status = SampleStatus.Silent;
                    AudioSource.Stop();
                }
                break;
            case SampleStatus.Play:
                // Also catches a clip that ended on its own, or a destroyed source.
                if (AudioSource == null || !AudioSource.isPlaying) {
                    Status = SampleStatus.Silent;
                }
                break;
        }
    }
}
