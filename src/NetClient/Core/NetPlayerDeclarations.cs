using UnityEngine;

namespace NetClient.Core
{
    public enum NetPlayerRace
    {
        /// <summary>
        /// Unknown is zero, so an unset race reads as Unknown rather than Human.
        /// </summary>
        Unknown,     
        Human,
        Alien
    }

    public enum NetworkPlayerMonitorType
    {
        Observer,
        Exposer
    }

    public enum ConnectionQuality
    {
        /// <summary>
        /// Members run from worst to best, so quality can be compared with &lt; and &gt;.
        /// </summary>
        Offline,
        VeryBad,
        Bad,
        Normal,
        Good
    }



    /// <summary>
    /// PostAttach runs once before the per-frame Update and FixedUpdate calls begin.
    /// </summary>
    public interface NetworkPlayerMonitor
    {
        // load all references after BalanceData is 100% loaded
        void PostAttach();
      
        // called every update
        void Update();
        // called every fixed update
        void FixedUpdate();
    }
}
