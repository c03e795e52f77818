/*
 * Spawns a town character model under a holder transform, shows it through a dedicated camera and
 * lets the player turn it by dragging on a widget. Initialize builds the model, wires the drag
 * controller, equips the primary weapon or else the secondary one, and snaps to the lobby framing.
 * Update then eases the camera field of view and, until the user drags, the holder rotation toward
 * the parameter set last passed to SetAnimationParametrs. A drag clears the rotate flag, so manual
 * turning is not pulled back.
 */
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class PlayerRenderPanel : BasePanel
    {
        /// <summary>
        /// Preset framings: the lobby set faces 160 degrees with a negative X offset factor, and
        /// the market set faces 180 degrees with mirrored offset and position.
        /// </summary>
        public readonly PlayerRendererAnimationParametrs LobbyAnimationParametrs = new PlayerRendererAnimationParametrs(75.0f, new Vector3(0, 160, 0), -0.4f, new Vector3(0.3f, -1.3f, 1.5f));
        public readonly PlayerRendererAnimationParametrs MarketAnimationParametrs = new PlayerRendererAnimationParametrs(75.0f, new Vector3(0, 180, 0), 0.35f, new Vector3(-0.3f, -1.3f, 1.5f));

        public UIWidget Widget;
        public Camera Camera;
        public Transform ModelHolder;
    
        public GameObject TownPlayerPrefab;

        public float RotateSpeed;
        public float AnimationSmoothness;
    
        private GuiDragController _dragController;
    
        private bool _rotateAnimation;
        private bool _instantAnimation;
        private GameObject _playerObject;
        private PlayerRendererAnimationParametrs _targetAnimationParametrs;

        public override void Initialize()
        {
            base.Initialize();
        
            _playerObject = Instantiate(TownPlayerPrefab);
        
            Transform tr = _playerObject.transform;
            tr.parent = ModelHolder;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
       
            _dragController = Widget.gameObject.AddComponent<GuiDragController>();
            // A horizontal drag turns the holder about world up through its own position; delta.x
            // 10 with RotateSpeed 2 turns it by -20 degrees. Clearing _rotateAnimation stops
            // Update from easing back to the target rotation until SetAnimationParametrs is called
            // again.
            _dragController.Initialize((delta) =>
            {
                _rotateAnimation = false;
                ModelHolder.RotateAround(ModelHolder.position, Vector3.up, RotateSpeed * -delta.x);
            });

            // Once the panel has shown, Update uses a factor of 1, so it jumps to the target
            // values instead of easing.
            PostShowEvent.Subscribe(GameEventFlag.Global, info => _instantAnimation = true);
        
            var charController = _playerObject.GetComponent<TownCharacterController>();
            charController.Initialize();

            var slot = Armory.Instance.GetEquippedPrimaryWeaponSlot();
            // When no primary slot is equipped, the weapon comes from the secondary slot.
            var weapon = slot != null ? slot.WeaponTemplate.Weapon : Armory.Instance.GetEquippedSecondaryWeaponSlot().WeaponTemplate.Weapon;
            SetWeapon(weapon);

            // Instant, so the first frame already has the lobby framing.
            SetAnimationParametrs(LobbyAnimationParametrs, true);
        }

        public void SetWeapon(WeaponInfoContainer weapon)
        {
            var charController = _playerObject.GetComponent<TownCharacterController>();
            charController.SetWeapon(weapon);
        }
    

        void Update()
        {
            if (_targetAnimationParametrs == null)
            {
                return;
            }

            // A factor of 1 makes Lerp return the target exactly; otherwise AnimationSmoothness 5
            // at 60 fps gives about 0.083 per frame, closing a fixed share of the remaining gap
            // each frame.
            float smoothFactor = _instantAnimation ? 1 : AnimationSmoothness * Time.deltaTime;
            
            Camera.fieldOfView = Mathf.Lerp(Camera.fieldOfView, _targetAnimationParametrs.Fov, smoothFactor);
            
            if(_rotateAnimation)
            {
                ModelHolder.rotation = Quaternion.Lerp(ModelHolder.rotation, Quaternion.Euler(_targetAnimationParametrs.Rotation), smoothFactor);
            }
        }

        /// <summary>
        /// Turns rotation easing back on even after a drag turned it off; the next Update starts
        /// moving toward the new target.
        /// </summary>
        public void SetAnimationParametrs(PlayerRendererAnimationParametrs animationParametrs, bool instantAnimation = false)
        {
            _rotateAnimation = true;
            _instantAnimation = instantAnimation;
            _targetAnimationParametrs = animationParametrs;
        }

        private float FactorToOffset(UITexture texture, float factor)
        {
            return FactorToOffset(texture.uvRect.width, factor);
        }

        /// <summary>
        /// Subtracts half the fractional part of width from factor: width 1.4 and factor 0.35 give
        /// 0.35 - 0.2 = 0.15, and a whole-number width leaves factor unchanged.
        /// </summary>
        private float FactorToOffset(float width, float factor)
        {
            float halfMod = (width%1)/2;

            return factor-halfMod;
        }

        /// <summary>
        /// Mutable reference type, so changing a field on one of the preset instances changes it
        /// for every later use of that preset.
        /// </summary>
        public class PlayerRendererAnimationParametrs
        {
            public float Fov;
            public Vector3 Rotation;
            public float XOffsetFactor;
            public Vector3 Position;

            public PlayerRendererAnimationParametrs(float fov, Vector3 rotation, float xOffsetFactor, Vector3 position)
            {
                Fov = fov;
                Rotation = rotation;
                XOffsetFactor = xOffsetFactor;
                Position = position;
            }
        }
    }
}
