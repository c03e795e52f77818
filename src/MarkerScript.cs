/*
 * Drives one on-screen marker for the target passed to SetMarkerInfo. Each LateUpdate hides the
 * marker when the target is behind the player camera or disabled, and shows the groups tied to the
 * panel's current weapon system. With no weapon system it also projects the target into UI space,
 * pins it to the screen edge with a rotated arrow, and times the health bar and arrow. When a
 * target or turret group is shown, it sizes a corner frame around the projected bounds.
 * SetPlayerCamera must be called before anything is drawn.
 */
using ArrayExtension;
using Gui;
using Gui.Panels;
using System.Collections.Generic;
using UnityEngine;
using Vexe.Runtime.Extensions;

public class MarkerScript : MonoBehaviour
{
    /// <summary>
    /// Groups that are shown only while the panel's current weapon system equals their key; filled
    /// in Awake.
    /// </summary>
    private readonly Dictionary<BaseWeaponSystem.WeaponSystemType, GameObject[]> _weaponSystemGroupDictionary =
        new Dictionary<BaseWeaponSystem.WeaponSystemType, GameObject[]>();

    private Camera _playerCamera;
    private Transform _playerCameraTransform;
    private Transform _arrowTransform;

    private Transform _transform;
    private Vector3 _rotationVector;

    /// <summary>
    /// Shared buffer reused by every GetCorners call, so its contents must be copied out before the
    /// next call.
    /// </summary>
    private static Vector3[] _corners = new Vector3[8];
    /// <summary>
    /// Factor from screen pixels to UI units, shared by all markers; it stays -1 until the first
    /// OnEnable sets it.
    /// </summary>
    private static float _pixelAdjustment = -1;

    private float _timeToShowArrow;
    private float _timeToHideHealthBar;

    private bool _showArrow;

    public GameObject MarkerRoot;
    public GameObject ArrowObject;
    public GameObject HealthBarObject;
    public UIProgressBar HealthBar;
    public UISprite ClassSprite;
    public UILabel LevelLabel;

    public UIWidget CornersWidget;
    public GameObject TargetGroup;

    public GameObject TurretGroup;
    public GameObject MainInfoGroup;

    private bool _hasClass;

    private Vector3 _centerClassSpritePosition;
    private Vector3 _startClassSpritePosition;
    private Vector3 _hideClassSpritePosition;

    private EnemyMarkersPanel _panel;

    public IMarkerComponent MarkerComponent { get; private set; }

    public bool IsVisible
    {
        get { return MarkerRoot.gameObject.activeSelf; }
    }

    public bool HasTarget
    {
        get { return MarkerComponent != null; }
    }

    private void Awake()
    {
        _panel = GuiController.Instance.GetPanel<EnemyMarkersPanel>();
        _weaponSystemGroupDictionary.Add(BaseWeaponSystem.WeaponSystemType.None, new[] {MainInfoGroup, TargetGroup});
        _weaponSystemGroupDictionary.Add(
            BaseWeaponSystem.WeaponSystemType.AntiAirGun, new[] {TurretGroup});
        _transform = transform;
        _arrowTransform = ArrowObject.transform;
        // Class sprite positions: the prefab position, a centred copy with x set to zero, and a
        // fixed hidden position.
        _startClassSpritePosition = ClassSprite.cachedTransform.localPosition;
        _hideClassSpritePosition = new Vector3(0, 5, 0);
        _centerClassSpritePosition = new Vector3(0, _startClassSpritePosition.y, _startClassSpritePosition.z);

        SetVisible(false);
    }

    private void LateUpdate()
    {
        if (!HasTarget)
            return;

        if (_playerCameraTransform == null)
            return;

        // A positive dot product means the target lies in front of the camera plane; targets
        // behind the camera are hidden.
        var showMarker = Vector3.Dot(_playerCameraTransform.forward,
            MarkerComponent.GetShowPosition() - _playerCameraTransform.position) > 0;
        showMarker &= MarkerComponent.Enabled;

        SetVisible(showMarker);

        if (!IsVisible)
            return;

        foreach (var weaponSystemGroup in _weaponSystemGroupDictionary)
        {
            var weaponSystemType = weaponSystemGroup.Key;
            // Each group is switched on only if its key matches the panel's weapon system, so at
            // most one key's groups are shown.
            weaponSystemGroup.Value.ForEach(go => go.SetActive(weaponSystemType == _panel.WeaponSystemType));
        }

        var currentCamera = UICamera.currentCamera;

        if (_panel.WeaponSystemType == BaseWeaponSystem.WeaponSystemType.None)
        {
            HealthBar.value = MarkerComponent.GetHealthFactor();
            _rotationVector.z = 0;
            // The viewport point from the player camera is mapped into UI camera world space, and
            // z is dropped so the marker lies on the UI plane.
            var worldPosition = _playerCamera.WorldToViewportPoint(MarkerComponent.GetShowPosition());
            if (currentCamera)
            {
                worldPosition = currentCamera.ViewportToWorldPoint(worldPosition);
            }
            worldPosition.z = 0;

            var screenPositon = currentCamera.WorldToScreenPoint(worldPosition);

            bool arrowEnabled = screenPositon.x < 0 || screenPositon.x > Screen.width ||
                                screenPositon.y < 0 || screenPositon.y > Screen.height;
            // Clamping only happens once the arrow is already active. On the first off-screen
            // frame the arrow is only turned on, and from the next frame the marker is pinned to
            // the edge.
            if (ArrowObject.activeSelf)
            {
                if (screenPositon.x < 0)
                {
                    _rotationVector.z = -90;
                    screenPositon.x = _panel.ScreenEdgeIndent;
                }

                if (screenPositon.x > Screen.width)
                {
                    _rotationVector.z = 90;
                    screenPositon.x = (Screen.width - _panel.ScreenEdgeIndent);
                }

                // Below the screen, a side arrow becomes a diagonal (-90 to -45, 90 to 45); with
                // no side hit, the rotation stays 0.
                if (screenPositon.y < 0)
                {
                    if (_rotationVector.z < 0)
                    {
                        _rotationVector.z = -45;
                    }

                    if (_rotationVector.z > 0)
                    {
                        _rotationVector.z = 45;
                    }

                    screenPositon.y = _panel.ScreenEdgeIndent;
                }

                // Example: a target off the left and above gets -90 from the left test, then -135
                // here, with x at the indent and y at the screen height minus the indent.
                if (screenPositon.y > Screen.height)
                {
                    if (_rotationVector.z > 0)
                    {
                        _rotationVector.z = 135;
                    }
                    else if (_rotationVector.z < 0)
                    {
                        _rotationVector.z = -135;
                    }
                    else
                    {
                        _rotationVector.z = 180;
                    }

                    screenPositon.y = (Screen.height - _panel.ScreenEdgeIndent);
                }

                worldPosition = currentCamera.ScreenToWorldPoint(screenPositon);
            }

            _transform.position = worldPosition;

            _arrowTransform.eulerAngles = _rotationVector;

            // The arrow replaces the class sprite once the arrow delay has passed or the target is
            // off screen. Nothing here hides the arrow again; ShowHealthBar and SetMarkerInfo do.
            if (_showArrow)
            {
                if (Time.time > _timeToShowArrow || arrowEnabled)
                {
                    if (!ArrowObject.activeSelf)
                    {
                        ArrowObject.SetActive(true);
                    }

                    if (ClassSprite.gameObject.activeSelf)
                    {
                        ClassSprite.gameObject.SetActive(false);
                    }
                }
            }

            // Once the health bar time runs out, the bar is hidden and the class sprite is moved
            // to its hidden position every frame.
            if (Time.time > _timeToHideHealthBar)
            {
                if (HealthBarObject.activeSelf)
                {
                    HealthBarObject.SetActive(false);
                }

                ClassSprite.cachedTransform.localPosition = _hideClassSpritePosition;
            }

            // Overrides the group switch above, so the target frame appears only for components
            // that ask for corners.
            TargetGroup.SetActive(MarkerComponent.DrawCorners);
        }
        if (TargetGroup.activeSelf || TurretGroup.activeSelf)
        {
            // Every bounds adds 8 corners in UI space, and AddRange copies them out of the shared
            // buffer. The search starts from the first corner, so at least one bounds is needed.
            var allBounds = MarkerComponent.GetBounds();
            var corners = new List<Vector3>();
            allBounds.ForEach(bound => { corners.AddRange(GetCorners(bound)); });

            var cornerCount = corners.Count;

            var posXMax = corners[0].x;
            var posXMin = corners[0].x;
            var posYMax = corners[0].y;
            var posYMin = corners[0].y;

            for (int i = 1; i < cornerCount; i++)
            {
                if (corners[i].x > posXMax)
                {
                    posXMax = corners[i].x;
                }
            }

            for (int i = 1; i < cornerCount; i++)
            {
                if (corners[i].x < posXMin)
                {
                    posXMin = corners[i].x;
                }
            }

            for (int i = 1; i < cornerCount; i++)
            {
                if (corners[i].y > posYMax)
                {
                    posYMax = corners[i].y;
                }
            }

            for (int i = 1; i < cornerCount; i++)
            {
                if (corners[i].y < posYMin)
                {
                    posYMin = corners[i].y;
                }
            }

            var maxPosition = currentCamera.WorldToScreenPoint(new Vector3(posXMax, posYMax));
            var minPosition = currentCamera.WorldToScreenPoint(new Vector3(posXMin, posYMin));

            // The pixel span times the pixel adjustment gives the widget size in UI units; for
            // example, 200 pixels at 0.5 gives 100.
            CornersWidget.width = (int) ((maxPosition.x - minPosition.x) * _pixelAdjustment);
            CornersWidget.height = (int) ((maxPosition.y - minPosition.y) * _pixelAdjustment);

            // The frame is centred on the average of the bounds centres, not on the box midpoint;
            // for example, centres (0,0,0) and (2,0,0) give (1,0,0).
            Vector3 center = Vector3.zero;
            var boundsesLength = allBounds.Length;
            for (int i = 0; i < boundsesLength; i++)
            {
                center += allBounds[i].center;
            }

            center /= allBounds.Length;
            var localPosition = WorldToLocalPoint(center);
            localPosition.z = 0;
            CornersWidget.cachedTransform.position = localPosition;
        }
    }

    private Vector3 WorldToLocalPoint(Vector3 worldPosition)
    {
        // Converts a world point seen by the player camera into the UI camera's world space; with
        // no parent passed, the result is not made local to any object.
        return NGUIMath.WorldToLocalPoint(worldPosition, _playerCamera, UICamera.currentCamera, null);
    }

    private Vector3[] GetCorners(Bounds bounds)
    {
        var center = bounds.center;
        var extents = bounds.extents;

        _corners[0] = WorldToLocalPoint(new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z));
        _corners[1] = WorldToLocalPoint(new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z));
        _corners[2] = WorldToLocalPoint(new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z));
        _corners[3] = WorldToLocalPoint(new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z));
        _corners[4] = WorldToLocalPoint(new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z));
        _corners[5] = WorldToLocalPoint(new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z));
        _corners[6] = WorldToLocalPoint(new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z));
        _corners[7] = WorldToLocalPoint(new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z));

        return _corners;
    }

    public void SetMarkerInfo(IMarkerComponent markerComponent)
    {
        MarkerComponent = markerComponent;

        if (MarkerComponent == null)
        {
            SetVisible(false);
            return;
        }

        // A disabled component only starts hidden: setup still runs, and LateUpdate keeps the
        // marker hidden while Enabled is false.
        if (!markerComponent.Enabled)
        {
            SetVisible(false);
        }

        string levelText = string.Empty;
        // Defaults are class sprite and arrow on with empty level text. Each marker type below
        // narrows them, and unknown types only lose the class sprite.
        _hasClass = true;
        _showArrow = true;

        switch (markerComponent.GetMarkerType())
        {
            case MarkerType.GENERAL_ENEMY:
                // The cast expects GENERAL_ENEMY markers to be BaseCharacterMarkerComponent; a
                // level of 7 is shown as "07".
                var characterComponent = (BaseCharacterMarkerComponent) markerComponent;
                _hasClass = BaseGuiController.SetMarkerSpecialization(ClassSprite,
                    characterComponent.GetAiSpecializationType());
                levelText = characterComponent.GetLevel().ToString("00");
                break;
            case MarkerType.TARGET:
                BaseGuiController.SetHazardSprite(ClassSprite);
                _showArrow = false;
                break;
            case MarkerType.VIP:
                var vipComponent = (VIPMarkerComponent) markerComponent;
                BaseGuiController.SetHazardSprite(ClassSprite);
                levelText = vipComponent.GetLevel().ToString("00");
                _showArrow = false;
                break;
            case MarkerType.PVP:
                var pvpMarkerComponent = (PvpMarkerComponent) markerComponent;
                levelText = pvpMarkerComponent.GetName();
                // PvP markers show the coloured player name instead of a level, and get an arrow
                // only for enemies.
                _showArrow = pvpMarkerComponent.IsEnemy;
                _hasClass = false;
                break;
            case MarkerType.AIR_TARGET:
                _hasClass = false;
                _showArrow = false;
                break;
            default:
                _hasClass = false;
                break;
        }

        // The arrow starts hidden, only the TARGET type starts with its frame shown, and the arrow
        // delay is measured from now.
        ArrowObject.SetActive(false);

        TargetGroup.SetActive(markerComponent.GetMarkerType() == MarkerType.TARGET);

        ClassSprite.gameObject.SetActive(_hasClass);

        LevelLabel.text = levelText;

        _timeToShowArrow = Time.time + _panel.TimeToEnableArrow;
    }

    public void SetPlayerCamera(Camera camera)
    {
        _playerCamera = camera;
        if (_playerCamera != null)
        {
            _playerCameraTransform = _playerCamera.transform;
        }
    }

    public void ShowHealthBar()
    {
        if (ArrowObject.activeSelf)
        {
            ArrowObject.SetActive(false);
        }

        if (!HealthBarObject.activeSelf)
        {
            HealthBarObject.SetActive(true);
        }

        if (!ClassSprite.gameObject.activeSelf && _hasClass)
        {
            ClassSprite.gameObject.SetActive(true);
        }

        // With no level text the class sprite is centred; otherwise it goes back to its start
        // position.
        ClassSprite.cachedTransform.localPosition = string.IsNullOrEmpty(LevelLabel.text)
            ? _centerClassSpritePosition
            : _startClassSpritePosition;

        // Both timers restart, so the bar stays for the panel's show time and the arrow delay
        // begins again.
        _timeToHideHealthBar = Time.time + _panel.TimeShowHealthBar;
        _timeToShowArrow = Time.time + _panel.TimeToEnableArrow;
    }

    public void Unregister()
    {
        SetVisible(false);
        MarkerComponent = null;
    }

    private void SetVisible(bool isVisible)
    {
        // Hiding also turns off every weapon system group; showing leaves them for LateUpdate to
        // set.
        if (!isVisible)
        {
            _weaponSystemGroupDictionary.Values.Foreach(value =>
            {
                value.ForEach(go => go.SetActive(false));
            });
        }

        MarkerRoot.gameObject.SetActive(isVisible);
    }

    private void OnEnable()
    {
        _pixelAdjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
    }
}
