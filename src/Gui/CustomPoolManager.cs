/*
 * Pools instances of a prefab created under a parent object. Free items wait in a queue and
 * spawned ones are kept in a list. SpawnItem takes a free item, or creates one if the queue is
 * empty, and records it as spawned. DespawnItem queues it again. The optional create, spawn and
 * despawn hooks run at those points; by default spawning activates the GameObject and despawning
 * deactivates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gui
{
    public class CustomPoolManager<T> where T : MonoBehaviour
    {
        public Action<T> CreateAction = item =>
        {
            item.gameObject.SetActive(false);
        };

        public Action<T> SpawnAction = item =>
        {
            item.gameObject.SetActive(true);
        };

        public Action<T> DespawnAction = item =>
        {
            item.gameObject.SetActive(false);
        };

        private GameObject _itemPrefab;
        private GameObject _itemParent;
        private readonly List<T> _itemList = new List<T>();
        private readonly Queue<T> _itemQueue = new Queue<T>();

        public CustomPoolManager(GameObject itemPrefab, GameObject itemParent, int preloadCount, Action<T> createAction)
        {
            _itemPrefab = itemPrefab;
            _itemParent = itemParent;
            // Replaces the default create hook; passing null means preloaded and new items are not
            // deactivated.
            CreateAction = createAction;
            for (int i = 0; i < preloadCount; i++)
            {
                CreateItem();
            }
        }

        public T SpawnItem()
        {
            T item = GetFreeItemScript();
            _itemList.Add(item);
            OnSpawnAction(item);
            return item;
        }

        public void DespawnItem(T item)
        {
            // The item is queued as free whether or not it was in the spawned list.
            if (_itemList.Contains(item))
            {
                _itemList.Remove(item);
            }
            _itemQueue.Enqueue(item);
            OnDespawnAction(item);
        }

        public void DespawnAll()
        {
            // Iterates a copy because DespawnItem removes from _itemList, and changing a list
            // during foreach throws.
            var allItemList = new T[_itemList.Count];
            _itemList.CopyTo(allItemList);
            foreach (var spawnedItem in allItemList)
            {
                DespawnItem(spawnedItem);
            }
        }

        public T FindSpawnedItem(Func<T, bool> findFunc)
        {
            // Returns null when nothing matches, but throws if more than one spawned item matches.
            return _itemList.SingleOrDefault(findFunc);
        }

        public int SpawnedCount
        {
            get { return _itemList.Count; }
        }

        #region Helpers

        private T CreateItem()
        {
            // NGUITools.AddChild instantiates the prefab as a child of _itemParent; T is then read
            // from the new object's root.
            var newObj = NGUITools.AddChild(_itemParent, _itemPrefab);
            T item = newObj.GetComponent<T>();
            OnCreateAction(item);
            _itemQueue.Enqueue(item);
            return item;
        }

        private T GetFreeItemScript()
        {
            if (_itemQueue.Count == 0)
            {
                // CreateItem queues the new item, so the Dequeue below returns it.
                CreateItem();
            }
            return _itemQueue.Dequeue();
        }

        private void OnCreateAction(T item)
        {
            if (CreateAction != null)
            {
                CreateAction(item);
            }
        }

        private void OnSpawnAction(T item)
        {
            if (SpawnAction != null)
            {
                SpawnAction(item);
            }
        }

        private void OnDespawnAction(T item)
        {
            if (DespawnAction != null)
            {
                DespawnAction(item);
            }
        }

        #endregion
    }
}
