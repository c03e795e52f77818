/*
 * Asset holding one chance and relax-time descriptor for each of the five phrases that SoundBank
 * stores clips for.
 */
using UnityEngine;

namespace VoiceSystem
{
    public class SoundLocksInfo : ScriptableObject
    {
        public SoundLockInfoDescriptor CallMedic;

        public SoundLockInfoDescriptor Death;

        public SoundLockInfoDescriptor Grenade;

        public SoundLockInfoDescriptor Panic;

        public SoundLockInfoDescriptor Reload;
    }
}
