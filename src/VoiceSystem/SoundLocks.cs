/*
 * Throttles voice phrases. SoundLocksManager keeps one SoundLocks per locks info name, so voices
 * sharing that info also share per-phrase counters. A static counter caps how many voices hold the
 * global lock across all instances. GetLock only checks; after playing, callers use PlaceLock and
 * PlaceGlobalLock, which raise the counters and start coroutines that lower them after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoiceSystem
{
    public static class SoundLocksManager
    {
        private static Dictionary<string, SoundLocks> m_LockList = new Dictionary<string, SoundLocks>();
        /// <summary>
        /// Zeroes the static global count and drops the cached lock sets, so later GetLocks calls
        /// build fresh ones.
        /// </summary>
        public static void ReleaseAll()
        {
            SoundLocks.ReleaseGlobalLocks();
            m_LockList.Clear();
        }
        public static SoundLocks GetLocks(SoundLocksInfo locksInfo)
        {
            SoundLocks locks = null;
            // Keyed only by the asset's name: two infos with the same name share one lock set.
            if (!m_LockList.TryGetValue(locksInfo.name, out locks))
            {
                locks = new SoundLocks(locksInfo);
                m_LockList.Add(locksInfo.name, locks);
            }
            return locks;
        }
    }
    public class SoundLocks
    {
        /// <summary>
        /// Static, so it counts global locks placed by every SoundLocks instance.
        /// </summary>
        private static int m_GlobalLocks = 0;
        public const int GLOBAL_VOICE_LIMIT = 4;

        private SoundLocksInfo m_Info;

        /// <summary>
        /// Reload, grenade, panic and medic calls allow one holder at a time per lock set; death
        /// allows up to GLOBAL_VOICE_LIMIT.
        /// </summary>
        private SoundLockDescriptor m_Reload = new SoundLockDescriptor(1);
        private SoundLockDescriptor m_Grenade = new SoundLockDescriptor(1);
        private SoundLockDescriptor m_Panic = new SoundLockDescriptor(1);
        private SoundLockDescriptor m_Medic = new SoundLockDescriptor(1);
        private SoundLockDescriptor m_Death = new SoundLockDescriptor(GLOBAL_VOICE_LIMIT);


        public SoundLocks(SoundLocksInfo info)
        {
            m_Info = info;
        }
        public static void ReleaseGlobalLocks()
        {
            m_GlobalLocks = 0;
        }
        public bool GetLock(Phrases phrase, out SoundLockDescriptor lockDescriptor, out SoundLockInfoDescriptor lockInfo)
        {
            switch (phrase)
            {
                case Phrases.Reload:
                    lockDescriptor = m_Reload;
                    lockInfo = m_Info.Reload;
                    break;
                case Phrases.Grenade:
                    lockDescriptor = m_Grenade;
                    lockInfo = m_Info.Grenade;
                    break;
                case Phrases.Panic:
                    lockDescriptor = m_Panic;
                    lockInfo = m_Info.Panic;
                    break;
                case Phrases.Death:
                    lockDescriptor = m_Death;
                    lockInfo = m_Info.Death;
                    break;
                case Phrases.CallMedic:
                    lockDescriptor = m_Medic;
                    lockInfo = m_Info.CallMedic;
                    break;
                // Phrases without a lock are never allowed, and both outputs are null.
                default:
                    lockDescriptor = null;
                    lockInfo = null;
                    return false;
            }
            return CanLock(lockDescriptor, lockInfo);
        }
        public void PlaceGlobalLock(float releaseTime)
        {
            // A release time not above float.Epsilon places no lock and starts no coroutine.
            if (releaseTime > float.Epsilon)
            {
                m_GlobalLocks++;
                // The coroutine runs on MainController.Instance, so its release is tied to that
                // object staying active rather than to the speaking character.
                MainController.Instance.StartCoroutine(DelayedReleaseGlobalLock(releaseTime));
            }
        }
        public void PlaceLock(SoundLockDescriptor lockDescriptor, float releaseTime)
        {
            if (releaseTime > float.Epsilon)
            {
                lockDescriptor.Count++;
                MainController.Instance.StartCoroutine(DelayedReleasePhraseLock(lockDescriptor, releaseTime));
            }
        }

        private bool CanLock(SoundLockDescriptor lockDescriptor, SoundLockInfoDescriptor lockInfo)
        {
            // Once four global locks are held, every phrase of every voice is refused.
            if (m_GlobalLocks >= GLOBAL_VOICE_LIMIT)
                return false;
            if (lockDescriptor.Count >= lockDescriptor.Bound)
                return false;
            // Random.value lies between 0 and 1, so Chance 0.3 passes about 30% of the time and
            // Chance 1 always passes.
            if (Random.value > lockInfo.Chance)
                return false;
            return true;
        }
        private IEnumerator DelayedReleaseGlobalLock(float releaseTime)
        {
            yield return new WaitForSeconds(releaseTime);
            m_GlobalLocks--;
        }
        private IEnumerator DelayedReleasePhraseLock(SoundLockDescriptor lockDescriptor, float relaxTime)
        {
            yield return new WaitForSeconds(relaxTime);
            lockDescriptor.Count--;
        }
    }
    /// <summary>
    /// Count is how many locks are currently held for a phrase; Bound is the most allowed at once.
    /// </summary>
    public class SoundLockDescriptor
    {
        public int Count = 0;
        public int Bound = 1;

        public SoundLockDescriptor(int bound)
        {
            Bound = bound;
        }
    }
}
