/*
 * Per-phrase settings: a chance in 0..1, default 0.5, and a relax time, default 5.
 */
using System;
using UnityEngine;

namespace VoiceSystem
{
    [Serializable]
    public class SoundLockInfoDescriptor
    {
        [Range(0f, 1f)]
        public float Chance = 0.5f;

        public float RelaxTime = 5f;
    }
}
