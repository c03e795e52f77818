/*
 * Per-character voice player. Awake picks a pitch, creates an AudioSource and fetches the lock set
 * shared by every voice with the same locks info name. Say asks those locks whether a phrase may
 * be spoken and plays a random clip from the bank. It then places a phrase lock, and sometimes a
 * global lock, so that other voices stay quiet for a while.
 */
using System;
using ArrayExtension;
using UnityEngine;

namespace VoiceSystem
{
    public class CharacterVoice : MonoBehaviour
    {
        public SoundBank Bank;
        public SoundLocksInfo LocksInfo;
        public float OverridePitch;

        private SoundLocks m_Locks;
        private AudioSource m_Source;
        private float m_MyPitch = 1f;

        private void Awake()
        {
            m_Locks = SoundLocksManager.GetLocks(LocksInfo);
            // An OverridePitch above 0.01 wins; otherwise each voice gets a random pitch within
            // the bank's range.
            m_MyPitch = OverridePitch > 0.01 ? OverridePitch : UnityEngine.Random.Range(Bank.LowPitch, Bank.HighPitch);
            m_Source = gameObject.AddComponent<AudioSource>();
            m_Source.minDistance = 200f;
            m_Source.volume = 0.5f;
            m_Source.pitch = m_MyPitch;
        }
        private void Update()
        {
            // Runs every frame, so the 0.5 volume set in Awake is replaced by the master factor.
            m_Source.volume = 1f * SoundController.MasterVoiceVolumeFactor;
            m_Source.pitch = m_MyPitch * SoundController.MasterVoicePitchFactor;
        }
        public void Say(Phrases phrase)
        {
            // A voice already speaking ignores new phrases rather than cutting itself off.
            if (m_Source.isPlaying)
                return;
            SoundLockDescriptor lockDescriptor;
            SoundLockInfoDescriptor lockInfo;
            if (m_Locks.GetLock(phrase, out lockDescriptor, out lockInfo))
            {
                var clips = Bank.Get(phrase);
                if (clips.GetLength() > 0)
                {
                    var clip = SoundController.GetRandom(clips);
                    Play(clip);
                    // Duration is the clip length divided by the pitch, so a 2 second clip at
                    // pitch 1.25 lasts 1.6 seconds.
                    float length = clip.length / m_Source.pitch;
                    // Passes one second less than the spoken length, so a 1.6 second phrase gives
                    // 0.6.
                    JukeBox.Controller.Supress(length - 1, 0.5f);
                    if (lockInfo.RelaxTime > 0.01)
                        m_Locks.PlaceGlobalLock(length);
                    // The phrase stays locked for the longer of its relax time and the clip: a
                    // relax time of 5 and a length of 1.6 give 5.
                    m_Locks.PlaceLock(lockDescriptor, Mathf.Max(lockInfo.RelaxTime, length));
                }
            }
        }
        public void Stop()
        {
            if (m_Source.isPlaying)
                m_Source.Stop();
        }
        private void Play(AudioClip clip)
        {
            if (clip == null)
                return;
            m_Source.clip = clip;
            m_Source.Play();
        }
    }
}
