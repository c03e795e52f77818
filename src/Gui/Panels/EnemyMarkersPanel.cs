/*
 * Keeps a pool of on-screen marker objects for targets that register a marker component.
 * Initialize pre-creates PreloadCount markers, and each registration takes a free marker from the
 * pool round-robin, creating a new child from the prefab only when every existing one has a
 * target. Markers are never removed from the list: unregistering just frees them for reuse, and
 * level completion frees them all. Damage events on non-player, non-ally objects show that
 * target's health bar, and the current camera is pushed to every marker so new and existing ones
 * use the same camera.
 */
namespace Gui.Panels
{
    using JetBrains.Annotations;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class EnemyMarkersPanel : BasePanel
    {
        private int _currentIndex;
        private readonly List<MarkerScript> _markerScriptList = new List<MarkerScript>();
        private Camera _playerCamera;
        public float TimeShowHealthBar;
        public float TimeToEnableArrow;
        [NotNull]
        public GameObject MarkersParent;
        [NotNull]
        public GameObject MarkersPrefab;
        public int PreloadCount;
        public int ScreenEdgeIndent;

        private MarkerScript CreateNewMarker()
        {
            // New markers take the stored camera, so markers created after SetPlayerCamera still
            // get it.
            GameObject markerObject = NGUITools.AddChild(this.MarkersParent, this.MarkersPrefab);
            MarkerScript item = markerObject.GetComponent<MarkerScript>();
            item.SetPlayerCamera(this._playerCamera);
            this._markerScriptList.Add(item);
            return item;
        }

        private MarkerScript GetMarkerFromPool()
        {
            int checkedCount = 0;
            int count = this._markerScriptList.Count;
            // Scans each marker at most once, starting at _currentIndex and wrapping, and leaves
            // the index just past the marker returned; with 3 markers and index 1, where marker 1
            // has a target and marker 2 is free, marker 2 is returned and the index becomes 3,
            // which wraps to 0 on the next call.
            while (checkedCount < count)
            {
                if (this._currentIndex == count)
                {
                    this._currentIndex = 0;
                }
                if (!this._markerScriptList[this._currentIndex].HasTarget)
                {
                    this._currentIndex++;
                    return this._markerScriptList[this._currentIndex - 1];
                }
                this._currentIndex++;
                checkedCount++;
            }
            // This equals the list's length once the new marker is added, so the next search wraps
            // to 0.
            this._currentIndex = count + 1;
            return this.CreateNewMarker();
        }

        [PublicAPI]
        public void ClearMarkers()
        {
            foreach (MarkerScript script in this._markerScriptList)
            {
                script.Unregister();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            for (int i = 0; i < this.PreloadCount; i++)
            {
                this.CreateNewMarker();
            }
            GameEvents.OnHitObject.Subscribe(GameEventFlag.Global, delegate (GameEvents.DamageInfo damageInfo) {
                if ((damageInfo.VictimGroup != CharacterGroup.Player) && (damageInfo.VictimGroup != CharacterGroup.Ally))
                {
                    IMarkerComponent component = damageInfo.DamagebleObject.GetComponent<IMarkerComponent>();
                    // Casting to UnityEngine.Object makes the check use Unity's null, which also
                    // treats destroyed components as null.
                    if ((UnityEngine.Object) component != null)
                    {
                        this.ShowHealthBar(component);
                    }
                }
            });
            GameEvents.OnWeaponSystemManualControl.Subscribe(GameEventFlag.Global, delegate (GameEvents.WeaponSystemInfo info) {
                this.WeaponSystemType = (info.WeaponSystem != null) ? info.WeaponSystem.WeaponType : BaseWeaponSystem.WeaponSystemType.None;
            });
        }

        [PublicAPI]
        public void LevelCompliteHandler(GameEvents.LevelInfo levelInfo)
        {
            this.ClearMarkers();
        }

        [PublicAPI]
        public void MarkerRegisterHandler(GameEvents.MarkerEventInfo markerInfo)
        {
            MarkerScript markerFromPool = this.GetMarkerFromPool();
            markerFromPool.SetMarkerInfo(markerInfo.MarkerComponent);
        }

        [PublicAPI]
        public void MarkerUnregisterHandler(GameEvents.MarkerEventInfo markerInfo)
        {
            foreach (MarkerScript script in this._markerScriptList)
            {
                // Unlike ShowHealthBar, this loop doesn't stop at the first match, so every marker
                // bound to the component is freed.
                if (script.HasTarget && script.MarkerComponent.Equals(markerInfo.MarkerComponent))
                {
                    script.Unregister();
                }
            }
        }

        [PublicAPI]
        public void SetPlayerCamera(Camera camera)
        {
            this._playerCamera = camera;
            foreach (MarkerScript script in this._markerScriptList)
            {
                script.SetPlayerCamera(this._playerCamera);
            }
        }

        [PublicAPI]
        public void ShowHealthBar(IMarkerComponent markerComponent)
        {
            foreach (MarkerScript script in this._markerScriptList)
            {
                if (script.HasTarget && script.MarkerComponent.Equals(markerComponent))
                {
                    script.ShowHealthBar();
                    break;
                }
            }
        }

        public BaseWeaponSystem.WeaponSystemType WeaponSystemType { get; private set; }
    }
}
