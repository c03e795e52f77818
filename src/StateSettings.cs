/*
 * Holds player settings and saves and loads them through version-keyed readers and a writer
 * registered with the IGameState base. Assigning EnableSounds or EnableMusic applies the matching
 * volume straight away, so loading or resetting these flags also changes what is heard.
 */
using System.IO;
using StreamUtils;

public class StateSettings : IGameState
{
    private bool m_EnableSounds = true;
    private bool m_EnableMusic = true;

    public float SensvityValue;
    public bool ShowSmartAdvisor;
    public bool ShowSmartAdvisorInPlaySession;
    public bool InvertAxis;

    public StateSettings ()
    {
        SetDefaults ();

        // Version 1 and version 2 data can be read, but only a version 2 writer is registered.
        // Version 1 data has no music flag, so EnableMusic keeps its current value when it is
        // read.
        RegisterReader (1, Reader_V1);
        RegisterReader (2, Reader_V2);

        RegisterWriter (2, Writer_V2);
    }

    public bool EnableSounds
    {
        get
        {
            return m_EnableSounds;
        }
        set
        {
            m_EnableSounds = value;
            float volume = m_EnableSounds ? 1 : 0;
            // The volume is either 1 or 0. It goes to both NGUI's sound volume and Unity's
            // AudioListener.
            NGUITools.soundVolume = UnityEngine.AudioListener.volume = volume;
        }
    }

    public bool EnableMusic
    {
        get
        {
            return m_EnableMusic;
        }
        set
        {
            m_EnableMusic = value;
            float volume = m_EnableMusic ? 1 : 0;
            JukeBox.Controller.MasterVolume = volume;
        }
    }


    private void Reader_V1 (Stream stream)
    {
        SensvityValue = stream.ReadFloat ();
        EnableSounds = stream.ReadBool ();
        InvertAxis = stream.ReadBool ();
        ShowSmartAdvisor = stream.ReadBool ();
    }
    private void Reader_V2 (Stream stream)
    {
        // The fields must be read in the same order that Writer_V2 writes them.
        // ShowSmartAdvisorInPlaySession is never stored, so it always comes from SetDefaults.
        SensvityValue = stream.ReadFloat ();
        EnableSounds = stream.ReadBool ();
        EnableMusic = stream.ReadBool ();
        InvertAxis = stream.ReadBool ();
        ShowSmartAdvisor = stream.ReadBool ();
    }

    private void Writer_V2 (Stream stream)
    {
        stream.WriteFloat (SensvityValue);
        stream.WriteBool (EnableSounds);
        stream.WriteBool (EnableMusic);
        stream.WriteBool (InvertAxis);
        stream.WriteBool (ShowSmartAdvisor);
    }


    /// <summary>
    /// EnableMusic is not assigned here, so it keeps its current value.
    /// </summary>
    public override void SetDefaults ()
    {
        SensvityValue = 0.5f;
        EnableSounds = true;
        InvertAxis = false;
        ShowSmartAdvisor = true;
        ShowSmartAdvisorInPlaySession = true;
    }
}
