/*
 * Pairs a base transform with an ordered array of actions, storing both references as given.
 */
using ArrayExtension;
using UnityEngine;

namespace AckSystem
{
    public class AckSequence
    {
        public Transform        Base;
        public BaseAckAction[]  Elements;

        public AckSequence( Transform transform, BaseAckAction[] sequence)
        {
            Base = transform;
            Elements = sequence;
        }
    }
}
