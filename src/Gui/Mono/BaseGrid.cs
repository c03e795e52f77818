/*
 * Abstract base for components that lay out their direct children; each subclass implements
 * Reposition and gathers the children to place through GetChildList.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gui.Mono
{
    public abstract class BaseGrid : MonoBehaviour
    {
        public abstract void Reposition();

        /// <summary>
        /// Walks direct children in hierarchy order and keeps those that have a T and whose own
        /// activeSelf flag is set; children without a T, or switched off themselves, are skipped.
        /// </summary>
        protected List<T> GetChildList<T>() where T : Component
        {
            var list = new List<T>();
            for (var i = 0; i < transform.childCount; ++i)
            {
                var t = transform.GetChild(i);
                var item = t.GetComponent<T>();
                if (item != null && t.gameObject.activeSelf)
                {
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
