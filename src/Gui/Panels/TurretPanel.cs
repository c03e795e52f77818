/*
 * A HUD for manual control of an anti-aircraft gun. A manual-control event for that weapon type
 * opens the panel and stores the weapon. Each frame after that, Update writes the joint angle
 * factor to the labels, moves the triangle markers along curves and scrolls the height lines. It
 * also toggles the overheat warning when the state changes and lights a heat bar that fills from
 * the middle outward.
 */
using System;
using ArrayExtension;
using Common.CustomExtensions.Unity;
using UnityEngine;
using Vexe.Runtime.Extensions;

namespace Gui.Panels
{
    public class TurretPanel : BasePanel
    {
        public UILabel[] TiltLabels;
        public TiltTriangle[] Triangles;
        public GameObject OverheatWarningGroup;
        public GameObject OverheatProgressParent;
        public Color OverheatDisableColor;
        public Transform[] HeightLines;

        private BaseWeaponSystem _weaponSystem;
        private bool _lastOverheat;

        private UISprite[] _overheatProgressSprites;

        private int _leftCenterIndex;
        private int _rightCenterIndex;
        private float _step;
        private float _lastHeatFactor;

        private float _heightLineOffset;
        private float _heightLineFactor;

        public override void Initialize()
        {
            base.Initialize();

            _overheatProgressSprites = OverheatProgressParent.GetComponentsInChildren<UISprite>(true);
            // With n sprites, each loop pass lights a mirrored pair. Example: n=7 gives left
            // centre 3, right centre 3 and step 0.25; n=6 gives left 2, right 3 and step 1/3.
            _leftCenterIndex = Mathf.CeilToInt(_overheatProgressSprites.Length/2f) - 1;
            _rightCenterIndex = Mathf.FloorToInt(_overheatProgressSprites.Length/2f);
            _step = 1f/(_leftCenterIndex + 1);

            if (HeightLines.Length > 0)
            {
                //Line width = 2 * offset;
                _heightLineOffset = HeightLines[0].GetComponent<UIGrid>().cellHeight / 2;

                //Full tilt = 1 tilt unit * linesCount;
                _heightLineFactor = 1f / HeightLines[0].childCount;
            }

            GameEvents.OnWeaponSystemManualControl.Subscribe(GameEventFlag.Global, info =>
            {
                // Events without a weapon, or for other weapon types, leave the panel and the
                // stored weapon unchanged.
                if (info.WeaponSystem == null || info.WeaponSystem.WeaponType != BaseWeaponSystem.WeaponSystemType.AntiAirGun)
                {
                    return;
                }

                BaseGuiController.OpenPanel<TurretPanel>(true, false);
                _weaponSystem = info.WeaponSystem;
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Each show starts with the warning hidden, and the stored state matches it, so
                // Update re-shows it only on a real change.
                _lastOverheat = false;
                Overheat(false);
            });
        }

        private void Update()
        {
            if (_weaponSystem == null)
            {
                return;
            }

            float tiltFactor = _weaponSystem.GetJointAngleFactor(true);

            // The "F" format gives fixed-point text with the culture's default number of decimals.
            TiltLabels.ForEach(label => label.text = tiltFactor.ToString("F"));
            Triangles.ForEach(t => t.SetTiltFactor(tiltFactor));

            HeightLines.ForEach(line =>
            {
                Vector3 localPosition = line.transform.localPosition;
                // Each line's y moves from -offset to +offset as the tilt crosses one line
                // spacing. Example: with 5 lines the spacing factor is 0.2, so a tilt of 0.3 gives
                // 0.1/0.2 = 0.5 and y = 0.
                localPosition.y = Mathf.Lerp(-_heightLineOffset, _heightLineOffset, tiltFactor % _heightLineFactor /_heightLineFactor);
                line.transform.localPosition = localPosition;
            });

            bool currentOverheat = _weaponSystem.WeaponHeatSystem.IsOverheated;
            if (_lastOverheat != currentOverheat)
            {
                Overheat(currentOverheat);
            }
            _lastOverheat = currentOverheat;

            // Heat is divided by 100, so a Heat of 100 lights the whole bar.
            float heatFactor = _weaponSystem.WeaponHeatSystem.Heat/100f;

            _overheatProgressSprites.ForEach(sprite => sprite.alpha = 0);

            for (int i = 0; i < _leftCenterIndex + 1; i++)
            {
                // Each pair takes one step of heat. Example: with step 0.25 and heat 0.6, pairs
                // get 1, 1 and 0.4, and the last pair's negative factor is clamped by Color.Lerp
                // to the disabled colour.
                float lightFactor = heatFactor > _step ? 1f : heatFactor/_step;

                UISprite leftSprite = _overheatProgressSprites[_leftCenterIndex - i];
                Color color = Color.Lerp(OverheatDisableColor, Color.white, lightFactor);
                // Lighting starts at the centre. With an odd count, the middle sprite is both the
                // left and the right index on the first pass.
                _overheatProgressSprites[_rightCenterIndex + i].color = color;
                leftSprite.color = color;
                heatFactor -= _step;
            }
        }

        private void Overheat(bool isOverheat)
        {
            OverheatWarningGroup.SetActive(isOverheat);
        }

        [Serializable]
        public class TiltTriangle
        {
            public BezierCurve Bezier;
            public Transform ChildTransform;
            public Mono.GUILookAt LookAt;

            public void SetTiltFactor(float factor)
            {
                // Moves the child to the curve point for the factor, then updates its look so it
                // faces its target again.
                Vector3 bezierPosition = Bezier.GetPosition(factor);
                ChildTransform.position = bezierPosition;
                LookAt.UpdateLook();
            }

        }
    }
}
