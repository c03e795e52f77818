using UnityEngine;

namespace Common.CustomExtensions.Unity
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Instantiates the prefab under parent and returns its component T.
        /// </summary>
        public static T AddChild<T>(this GameObject parent, GameObject prefab) where T : Component
        {
            return NGUITools.AddChild<T>(parent, prefab);
        }
    }
}
