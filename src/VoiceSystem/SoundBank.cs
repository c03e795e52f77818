/*
 * Asset holding voice clip arrays per phrase plus a pitch range. Get maps a Phrases value to its
 * array and returns null for any phrase without a case.
 */
using UnityEngine;

namespace VoiceSystem
{
    public class SoundBank : ScriptableObject
    {
        public AudioClip[] CallMedic;

        public AudioClip[] Death;

        public AudioClip[] Grenade;

        /// <summary>
        /// Both pitch bounds default to 1.
        /// </summary>
        public float HighPitch = 1f;

        public float LowPitch = 1f;

        public AudioClip[] Panic;

        public AudioClip[] Reload;

        public AudioClip[] Get(Phrases phrase)
        {
            switch (phrase)
            {
                case Phrases.Reload:
                    return Reload;
                case Phrases.Grenade:
                    return Grenade;
                case Phrases.Panic:
                    return Panic;
                case Phrases.Death:
                    return Death;
                case Phrases.CallMedic:
                    return CallMedic;
            }

            return null;
        }
    }
}
