/*
 * Keeps one NGUI controller alive across scenes, collects the BasePanels under its panel roots
 * into a registry keyed by concrete type, and drives their visibility. Callers open or hide panels
 * by marking them, and LateUpdate applies those marks once per frame, so several requests in one
 * frame settle to the last one. Initialization must run before GetPanel, since it localizes labels
 * and fills the registry through GetPanelRoots, which subclasses can widen. The static helpers map
 * game enums to atlas sprite names, resize UISprites to keep atlas proportions, and format
 * colours, prices and durations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ArrayExtension;
using Gui.Mono;
using UnityEngine;
using NetClient.Core;
using Object = UnityEngine.Object;

namespace Gui
{
    public class BaseGuiController : MonoBehaviour
    {
        #region Constant Fields

        private const string CompliteObjectiveSpriteName = "star_yellow";
        private const string CompliteHardObjectiveSpriteName = "star_orange";
        private const string CompliteVeryHardObjectiveSpriteName = "star_red";
        private const string NotCompliteObjectiveSpriteName = "star_empty";
        private const string HazardGrenadeSpriteName = "hazard_explosion";
        private const string HazardRocketSpriteName = "hazard_rpg";
        public const string AllWeaponSpriteName = "weaponType_all";
        private const string SniperWeaponSpriteName = "weaponType_sniper";
        private const string ShootgunWeaponSpriteName = "weaponType_shotgun";
        private const string AssaultWeaponSpriteName = "weaponType_assault";
        private const string MachinegunWeaponSpriteName = "weaponType_machinegun";
        public const string HealthSpriteName = "icon_stat_heart";
        public const string ArmorSpriteName = "icon_stat_shield";
        private const string AidKitSpriteName = "battleIcon_aidKit";
        private const string FragGrenadeSpriteName = "enemy_grenadier";
        private const string RocketSpriteName = "battleIcon_rocket";
        private const string HazardSpriteName = "hazardMarker";
        private const string ShielderSpriteName = "battleIcon_shield";
        private const string ComanderSpriteName = "battleIcon_explosion";
        private const string MainCharacterAvatarSpriteName = "avatar_hero";
        private const string AdvisorDefaultAvatarSpriteName = "ava_operator";
        private const string AdvisorPolicemanAvatarSpriteName = "ava_policeman";
        private const string HumanRaceIconSpriteName = "race_human";
        private const string AlienRaceIconSpriteName = "race_alien";

        #endregion

        #region Static Fields

        /// <summary>
        /// Shared by every subclass: Awake compares against it to drop duplicates, the subclasses'
        /// Instance getters fill it lazily, and Clear resets it.
        /// </summary>
        protected static BaseGuiController _instance;
        /// <summary>
        /// Reused by ParseTime on every call instead of allocating a new builder.
        /// </summary>
        private static StringBuilder _stringBuilder = new StringBuilder();

        #endregion

        #region Static Properties and Indexators

        public static Color DefaultModeToggleColor = new Color(0f, 0.74509805f, 1f);
        public static Color MultiplayerHumanColor = new Color(0.15686275f, 0.7647059f, 0.92156863f);
        public static Color MultiplayerAlienColor = new Color(1f, 0f, 0f);
        public static Color MultiplayerVictoryColor = new Color(0.9411765f, 0.7254902f, 0.23529412f);
        public static Color MultiplayerDefeatColor = new Color(0.6666667f, 0.627451f, 1f);

        public static Color GearTextDefaultColor = new Color(0.60784316f, 0.8901961f, 0.98039216f);
        /// <summary>
        /// Ordered low to high; passed to ColorMasLerp, these three give red at 0, yellow at 0.5
        /// and green at 1.
        /// </summary>
        public static Color[] GearProgressiveColors = { Color.red, Color.yellow, Color.green };

        /// <summary>
        /// Maps each level difficulty to its localisation key; the doubled backslash is one
        /// character, so the key reads mode\normal.
        /// </summary>
        public static readonly Dictionary<StateLevels.ELevelDatabase, string> GameModeNameKeyDictionary =
            new Dictionary<StateLevels.ELevelDatabase, string>
            {
                { StateLevels.ELevelDatabase.DEFAULT, "mode\\normal"     },
                { StateLevels.ELevelDatabase.HARD,    "mode\\hard"       },
                { StateLevels.ELevelDatabase.VERYHARD, "mode\\very_hard" },
            };

        #endregion

        #region Nested Types

        #endregion

        #region Fields

        /// <summary>
        /// One panel per exact runtime type; filled by RegisterPanel and read by GetPanel,
        /// LateUpdate and the hide methods.
        /// </summary>
        private readonly Dictionary<Type, BasePanel> _panelsDictionary = new Dictionary<Type, BasePanel>();
        /// <summary>
        /// Panels that neither HideAll overload ever marks hidden.
        /// </summary>
        private readonly List<BasePanel> _alwaysVisiblePanelList = new List<BasePanel>();

        #endregion

        #region Properties and Indexators

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns the shared instance rather than this object, cast to the requested subclass; the
        /// cast throws InvalidCastException if the instance is of another type and yields null if
        /// none is set.
        /// </summary>
        public T Cast<T>() where T : BaseGuiController
        {
            return (T)_instance;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A controller finding _instance already pointing at another object destroys its own
        /// GameObject and returns before touching anything; otherwise the object survives scene
        /// loads. Nothing here assigns _instance.
        /// </summary>
        protected virtual void Awake()
        {
            if (_instance != null && !_instance.Equals(this))
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);

            // Includes inactive children, so widgets in hidden panels get their anchors resolved
            // too.
            var uiRectObjects = gameObject.GetComponentsInChildren<UIRect>(true); 
            uiRectObjects.ForEach(rect => { rect.UpdateAnchors(); });

            // Falls back to the first UICamera's Camera when NGUI has no current camera yet.
            if (UICamera.currentCamera == null)
                UICamera.currentCamera = UICamera.first.GetComponent<Camera>();
        }

        /// <summary>
        /// Applies deferred visibility: a panel whose MarkedVisible differs from IsVisible is shown
        /// or hidden here with its Overlay flag. Because this runs once per frame, a HideAll
        /// followed by OpenPanel in the same frame leaves an already visible target visible without
        /// hiding it first.
        /// </summary>
        protected virtual void LateUpdate()
        {
            var panels = _panelsDictionary.Values;

            foreach (var panel in panels)
            {
                if (panel.IsVisible != panel.MarkedVisible)
                {
                    panel.SetVisible(panel.MarkedVisible, panel.Overlay);
                }
            }
        }

        /// <summary>
        /// Collects panels under every root, inactive ones included, and has each register itself
        /// in descending InitializeOrder, so higher values register first. Initialize then runs
        /// only on panels not yet initialized, so a repeated call skips panels already set up.
        /// </summary>
        protected void RegistarionPanels(GameObject[] panelParents)
        {
            var panels = new List<BasePanel>();
            panelParents.ForEach(parent => panels.AddRange(parent.GetComponentsInChildren<BasePanel>(true)));
            panels = panels.OrderByDescending(panel => panel.InitializeOrder).ToList();

            panels.ForEach(panel => panel.Registraion(this));

            foreach (var panel in _panelsDictionary.Values)
            {
                if (!panel.IsInitialize)
                    panel.Initialize();
            }
        }

        /// <summary>
        /// Lookup is by exact type T, so a panel registered under a subclass type is not found
        /// through its base type; a missing type throws instead of returning null.
        /// </summary>
        public T GetPanel<T>() where T : BasePanel
        {
            Type panelType = typeof(T);
            BasePanel panel;

            if (!_panelsDictionary.TryGetValue(panelType, out panel))
                throw new Exception(string.Format("Panel {0} not registred", panelType.Name));

            return panel as T;
        }

        /// <summary>
        /// When the type is already present the first panel stays and the newcomer is only logged.
        /// </summary>
        public void RegisterPanel(BasePanel panel)
        {
            Type panelType = panel.GetType();

            if (_panelsDictionary.ContainsKey(panelType))
            {
                Debug.LogError(string.Format("Panel {0} already registered", panelType.Name));
                return;
            }

            _panelsDictionary.Add(panelType, panel);
        }

        /// <summary>
        /// Must run before any GetPanel call, since the registry stays empty until
        /// RegistarionPanels fills it here.
        /// </summary>
        public virtual void Initialization()
        {
            gameObject.AddComponent<ScreenSizeObserver>();

            LocalizeLabel[] localizeLabels = GetComponentsInChildren<LocalizeLabel>(true);
            localizeLabels.ForEach(l => { l.Localize(); });

            // Инициализация панелей
            RegistarionPanels(GetPanelRoots());
        }

        /// <summary>
        /// The default root is this object only; GuiController adds a second root.
        /// </summary>
        protected virtual GameObject[] GetPanelRoots()
        {
            return new[] { gameObject };
        }

        /// <summary>
        /// Only panels currently shown are considered, so a panel marked visible earlier in the
        /// same frame, but not yet applied by LateUpdate, keeps its mark.
        /// </summary>
        public void HideAll()
        {
            GetVisiblePanels().ForEach(panel =>
            {
                if (!_alwaysVisiblePanelList.Contains(panel))
                    panel.MarkVisible(false);
            });
        }

        /// <summary>
        /// Like HideAll, but also spares visiblePanel and every panel in its SubPanelObjects;
        /// visiblePanel must not be null.
        /// </summary>
        public void HideAll(BasePanel visiblePanel)
        {
            GetVisiblePanels().ForEach(panel =>
            {
                if (!panel.Equals(visiblePanel) && !visiblePanel.SubPanelObjects.Contains(panel) &&
                    !_alwaysVisiblePanelList.Contains(panel))
                    panel.MarkVisible(false);
            });
        }

		/// <summary>
		/// Hiding comes first so the target ends marked visible even if HideAll had just marked it
		/// hidden.
		/// </summary>
		public void OpenPanel<T>(bool hideAll = true, bool overlay = false) where T : BasePanel
		{
            if (hideAll)
                HideAll();

			GetPanel<T>().MarkVisible(true, overlay);
		}

        /// <summary>
        /// Runs as a coroutine on this object, so the open is lost if the object is disabled or
        /// destroyed before the delay ends; WaitForSeconds counts scaled time, so a zero timeScale
        /// holds it.
        /// </summary>
        public void OpenPanelWithDelay<T>(float delay = 0, bool hideAll = true, bool overlay = false) where T : BasePanel
        {
            StartCoroutine(this.OpenPanelWithDelayCoroutine<T>(delay, hideAll, overlay));
        }

        private IEnumerator OpenPanelWithDelayCoroutine<T>(float delay = 0, bool hideAll = true, bool overlay = false) where T : BasePanel
        {
            yield return new WaitForSeconds(delay);

            if (hideAll)
                HideAll();

            GetPanel<T>().MarkVisible(true, overlay);
        }

		/// <summary>
		/// Filters on IsVisible, the applied state, not on MarkedVisible.
		/// </summary>
		private BasePanel[] GetVisiblePanels()
		{
			return _panelsDictionary.Values.Where(panel => panel.IsVisible).ToArray();
        }
        protected void AddAlwaysVisiblePanel(BasePanel basePanel)
        {
            this._alwaysVisiblePanelList.Add(basePanel);
        }

        /// <summary>
        /// Drops the static reference so the next Instance getter searches the scene again; the
        /// object itself stays alive.
        /// </summary>
        public void Clear()
        {
            _instance = null;
        }
		public static void SetMoneyType(UISprite sprite, ArmoryPriceType priceType, bool UpdateAnchors = true)
		{
            var spriteName = GetMoneySpriteName(priceType);
			SetSpriteByHeight(sprite, spriteName, UpdateAnchors);
		}

        /// <summary>
        /// DIAMONDS and REAL share the diamond icon; any price type not listed yields an empty
        /// string.
        /// </summary>
        public static string GetMoneySpriteName(ArmoryPriceType priceType)
        {
            var spriteName = string.Empty;

            switch (priceType)
            {
                case ArmoryPriceType.DIAMONDS:
                case ArmoryPriceType.REAL:
                    spriteName = "money_diamonds";
                    break;
                case ArmoryPriceType.GOLD:
                    spriteName = "money_cash";
                    break;
                case ArmoryPriceType.ENERGY_PVE:
                    spriteName = "money_energy";
                    break;
                case ArmoryPriceType.ENERGY_PVP:
                    spriteName = "money_energy_2";
                    break;
                case ArmoryPriceType.VALOR:
                    spriteName = "money_mp";
                    break;
            }

            return spriteName;
        }

        /// <summary>
        /// Reads the atlas entry to pick its longer side: that side of the widget is set to
        /// dimension and the other is derived. Example: a 64x32 sprite without padding and
        /// dimension 40 gets width 40 and, through SetSpriteByWidth, height 20.
        /// </summary>
        public static void SetSpriteByGreatestDimension(UISprite sprite, string spriteName, int dimension, bool UpdateAnchors = true)
        {
            var atlasSprite = sprite.atlas.GetSprite(spriteName);

            if (atlasSprite.width > atlasSprite.height)
            {
                sprite.width = dimension;
                SetSpriteByWidth(sprite, spriteName, UpdateAnchors);
            }
            else
            {
                sprite.height = dimension;
                SetSpriteByHeight(sprite, spriteName, UpdateAnchors);
            }
        }

		/// <summary>
		/// Keeps the widget's current height and derives width from the padded atlas aspect ratio,
		/// truncating to int. Example: height 50 and a 40x20 sprite without padding give ratio 2.5
		/// and width 100. If GetAtlasSprite returns null the name is still set and the size is left
		/// alone.
		/// </summary>
		public static void SetSpriteByHeight(UISprite sprite, string spriteName, bool UpdateAnchors = true)
		{
			var height = sprite.height;
            
			sprite.spriteName = spriteName;

			var data = sprite.GetAtlasSprite();
			if (data == null)
				return;

            float ratio = (height / (float)(data.height + data.paddingTop + data.paddingBottom));

            int width = (int)((data.width + data.paddingLeft + data.paddingRight) * ratio);

            // Horizontal or both-way mirroring doubles the derived width, so 100 becomes 200.
            if (sprite.mirror == UIBasicSprite.Mirror.Both ||
                sprite.mirror == UIBasicSprite.Mirror.Horizontally)
            {
				width *= 2;
            }

            // With UpdateAnchors false, SetDimensions sets the new width together with the atlas's
            // raw height, not the height read above.
            if (UpdateAnchors)
            {
                sprite.width = width;
            }
            else
            {
                sprite.SetDimensions(width, data.height);
            }
		}

        /// <summary>
        /// Counterpart of SetSpriteByHeight: keeps the current width and derives height, doubling
        /// it for vertical or both-way mirroring; with UpdateAnchors false the width is reset to
        /// the raw atlas width.
        /// </summary>
        public static void SetSpriteByWidth(UISprite sprite, string spriteName, bool UpdateAnchors = true)
        {
			var width = sprite.width;

			sprite.spriteName = spriteName;

			var data = sprite.GetAtlasSprite();
			if (data == null)
				return;

			float ratio = (width / (float)(data.width + data.paddingLeft + data.paddingRight));

            int height = (int)((data.height + data.paddingTop + data.paddingBottom) * ratio);

			if (sprite.mirror == UIBasicSprite.Mirror.Both ||
				sprite.mirror == UIBasicSprite.Mirror.Vertically)
			{
				height *= 2;
			}

            if (UpdateAnchors)
            {
                sprite.height = height;
            }
            else
            {
                sprite.SetDimensions(data.width, height);
            }
        }

		/// <summary>
		/// Sizes the widget to the padded atlas size times scaleFactor, truncated; 0.5 on a 30x21
		/// sprite gives 15x10.
		/// </summary>
		public static void SetSprite(UISprite sprite, string spriteName, float scaleFactor = 1)
		{
			sprite.spriteName = spriteName;
			var data = sprite.GetAtlasSprite();
			if (data == null)
				return;
			sprite.width = (int)((data.width + data.paddingLeft + data.paddingRight) * scaleFactor);
            sprite.height = (int)((data.height + data.paddingTop + data.paddingBottom) * scaleFactor);
		}

		/// <summary>
		/// Reads the active level database from global game state; a completed objective gets that
		/// difficulty's star, and an unlisted difficulty keeps the empty star.
		/// </summary>
		public static void SetCompliteObjective(UISprite sprite, bool isComplite)
		{
			var spriteName = NotCompliteObjectiveSpriteName;

			if (isComplite)
			{
				var currentLevelType = MainController.GameStates.Levels.LevelActiveDatabase;
				switch (currentLevelType)
				{
					case StateLevels.ELevelDatabase.DEFAULT:
						spriteName = CompliteObjectiveSpriteName;
						break;

					case StateLevels.ELevelDatabase.HARD:
						spriteName = CompliteHardObjectiveSpriteName;
						break;

					case StateLevels.ELevelDatabase.VERYHARD:
						spriteName = CompliteVeryHardObjectiveSpriteName;
						break;
				}
			}

			sprite.spriteName = spriteName;
		}

		/// <summary>
		/// The sprite is hidden by zeroing alpha; only the icon branch can show it again, because
		/// assigning color also replaces alpha, as ChangeColorWithoutAlpha shows.
		/// </summary>
		public static void SetWeaponEffect(UISprite sprite, WeaponInfoContainer weaponInfoContainer, bool UpdateAnchors = true)
		{
            sprite.alpha = 0;

			if (weaponInfoContainer.HasExtraProperty && !string.IsNullOrEmpty(weaponInfoContainer.UpgradeWeaponInfo.IconSpriteName))
			{
				SetSpriteByHeight(sprite, weaponInfoContainer.UpgradeWeaponInfo.IconSpriteName, UpdateAnchors);
                sprite.color = weaponInfoContainer.UpgradeWeaponInfo.IconColor;
			}
		}

		/// <summary>
		/// Hazard types other than grenade and rocket launcher leave the sprite untouched.
		/// </summary>
		public static void SetHazard(UISprite sprite, HazardType hazardType)
		{
			string spriteName = null;

			switch (hazardType)
			{
				case HazardType.GRENADE:
					spriteName = HazardGrenadeSpriteName;
					break;

				case HazardType.ROCKET_LAUNCHER:
					spriteName = HazardRocketSpriteName;
					break;
			}

			if (!string.IsNullOrEmpty(spriteName))
				SetSprite(sprite, spriteName);
		}

        /// <summary>
        /// Unlisted weapon types fall back to the machine gun icon.
        /// </summary>
        public static void SetWeaponType(UISprite sprite, WeaponType weaponType, bool UpdateAnchors = true)
		{
            var spriteName = string.Empty;
			switch (weaponType)
			{
				case WeaponType.MACHINEGUN:
                    spriteName = MachinegunWeaponSpriteName;
					break;

				case WeaponType.SHOTGUN:
                    spriteName = ShootgunWeaponSpriteName;
					break;

				case WeaponType.SNIPER_RIFLE:
					 spriteName = SniperWeaponSpriteName;
					break;

				case WeaponType.ASSAULT:
				    spriteName = AssaultWeaponSpriteName;
					break;

                default:
                    spriteName = MachinegunWeaponSpriteName;
					break;
			}

            SetSpriteByHeight(sprite, spriteName, UpdateAnchors);
		}
		
        public static void SetAdvisorAvatar(UISprite sprite, EAdvisorType AdvisorType)
        {
            // Unity's bool conversion treats a destroyed sprite as false too.
            if(!sprite)
                return;

            switch(AdvisorType)
            {
                case EAdvisorType.PoliceMan:
                    sprite.spriteName = AdvisorPolicemanAvatarSpriteName;
                    break;
                default:
                    sprite.spriteName = AdvisorDefaultAvatarSpriteName;
                    break;
            }
        }

        

        /// <summary>
        /// The slot's mercenary template must be set; the avatar keeps the sprite's current height.
        /// </summary>
        public static void SetAvatar(UISprite sprite, ArmorySlotMercenary slot)
        {
            SetSpriteByHeight(sprite, slot.MercenaryTemplate.MercenaryAvatarSpriteName);
        }

		/// <summary>
		/// Unlisted races get the human icon.
		/// </summary>
		public static void SetPlayerRace(UISprite sprite, NetPlayerRace race, bool UpdateAnchors = true)
		{
            string spriteName = string.Empty;

			switch (race)
			{
				case NetPlayerRace.Human:
                    spriteName = HumanRaceIconSpriteName;
					break;

				case NetPlayerRace.Alien:
                    spriteName = AlienRaceIconSpriteName;
					break;

                default:
                    spriteName = HumanRaceIconSpriteName;
				    break;
			}

            SetSpriteByHeight(sprite, spriteName, UpdateAnchors);
		}

        /// <summary>
        /// Returns false and leaves the sprite unchanged for a specialization without a marker
        /// icon.
        /// </summary>
        public static bool SetMarkerSpecialization(UISprite sprite, AICharacterController.AISpecializationType specialization)
		{
			string spriteName = string.Empty;

			switch (specialization)
			{
				case AICharacterController.AISpecializationType.Medic:
					spriteName = AidKitSpriteName;
					break;

				case AICharacterController.AISpecializationType.Grenadier:
					spriteName = FragGrenadeSpriteName;
					break;

				case AICharacterController.AISpecializationType.Rocketeer:
					spriteName = RocketSpriteName;
					break;

				case AICharacterController.AISpecializationType.Commander:
					spriteName = ComanderSpriteName;
					break;

                case AICharacterController.AISpecializationType.Protector:
                    spriteName = ShielderSpriteName;
                    break;

				default:
					return false;

			}

			SetSpriteByHeight(sprite, spriteName);
			return true;
		}

        public static void SetHazardSprite(UISprite sprite)
		{
            SetSpriteByHeight(sprite, HazardSpriteName);
		}

        /// <summary>
        /// Color assignment also overwrites alpha, so the old alpha is saved and restored.
        /// </summary>
        public static void ChangeColorWithoutAlpha(UIWidget widget, Color color)
		{
			var alpha = widget.alpha;
			widget.color = color;
			widget.alpha = alpha;
		}


        /// <summary>
        /// A static method needs a MonoBehaviour to host the coroutine, so this uses the shared
        /// instance, which must be set.
        /// </summary>
        public static void PlayButtonAnimation(UIButton button, Action callback)
        {
            _instance.StartCoroutine(PlayButtonAnimationCoroutine(button, callback));
        }

        static IEnumerator PlayButtonAnimationCoroutine(UIButton button, Action callback)
        {
            // Input stays locked while the button's tweens play and until the callback has run.
            Gui.Panels.GUICommonScreenLock.Lock(false);
            var tweeners = button.GetComponentsInChildren<UITweener>();
            if (tweeners != null && tweeners.Length > 0)
            {
                // Max throws on an empty array, so a button without any UITweener child skips
                // the wait.
                var maxWaitTime = tweeners.Max(tweener => tweener.duration + tweener.delay);
                // Unscaled time keeps the wait running while the game is paused with timeScale 0.
                var endPlayTime = maxWaitTime + Time.unscaledTime;

                while (Time.unscaledTime < endPlayTime)
                    yield return null;
            }

            callback();
            Gui.Panels.GUICommonScreenLock.Unlock();
        }

        /// <summary>
        /// Unlisted races get white.
        /// </summary>
        public static Color GetMultiplayerRaceColor(NetPlayerRace race)
        {
            var color = Color.white;
            switch (race)
            {
                case NetPlayerRace.Alien:
                    color = MultiplayerAlienColor;
                    break;
                case NetPlayerRace.Human:
                    color = MultiplayerHumanColor;
                    break;
            }

            return color;
        }

        public static Color GetMultiplayerBattleResultColor(bool isVictory)
        {
            return isVictory ? MultiplayerVictoryColor : MultiplayerDefeatColor;
        }

        /// <summary>
        /// The key is money\ followed by the enum member name, such as money\GOLD.
        /// </summary>
        public static string GetPriceTypeText(ArmoryPriceType priceType)
        {
            return Translator.Get(string.Format("money\\{0}", priceType));
        }

        public int GetCurrentTouchId()
        {
            return UICamera.currentTouchID;
        }

        /// <summary>
        /// If several touches share the finger id the last one wins; with no match the default
        /// Touch is kept, whose position is zero.
        /// </summary>
        public Vector2 GetTouchPosition(int fingerId)
        {
			Vector2 touchPosition = Vector2.zero;
			Touch fingerTouch = new Touch();
			for (int i = 0; i < Input.touchCount; i++)
			{
				if(Input.touches[i].fingerId == fingerId)
				{
					fingerTouch = Input.touches[i];
				}
			}
			touchPosition = fingerTouch.position;
            return touchPosition;
        }

		/// <summary>
		/// With no matching touch the default Touch has phase Began, so this returns true.
		/// </summary>
		public bool GetTouchState(int fingerId)
		{	
			Touch fingerTouch = new Touch();
			for (int i = 0; i < Input.touchCount; i++)
			{
				if(Input.touches[i].fingerId == fingerId)
				{
					fingerTouch = Input.touches[i];
				}
			}
			return fingerTouch.phase != TouchPhase.Ended;
		}

		/// <summary>
		/// Maps f in 0..1 onto evenly spaced colours and blends the pair around it; needs at least
		/// one colour. With three colours, f 0.75 becomes 1.5, i is 1, and the result lies halfway
		/// between colours[1] and colours[2]; f 1 gives i 2 and returns the last colour.
		/// </summary>
		public static Color ColorMasLerp(Color[] colors, float f)
		{
			f = Mathf.Clamp01(f);
			f *= colors.Length - 1;
			int i = Mathf.FloorToInt(f);

			var output = colors[0];

			if(i >= 0)
			{
				if(i + 1 < colors.Length)
				{
					f -= i;
					output = Color.Lerp(colors[i], colors[i+1], f);
				}
				else if (i < colors.Length)
				{
					output = colors[i];
				}
				else
				{
					output = colors[colors.Length - 1];
				}
			}
			
            return output;
		}

        /// <summary>
        /// Fills at most three entries, and only as many as the level has objectives;
        /// objectiveInfoList needs an entry for each. An objective counts as done only if
        /// FinishedObjectives exists, is long enough and holds true at that index.
        /// </summary>
        public static void FillObjectiveInfo(List<ObjectiveInfo> objectiveInfoList, LevelObjectDescriptor levelObject)
		{
            var levelInfo = MainController.GameStates.Levels.Info(levelObject.LevelName);
			for (var objectiveIndex = 0; objectiveIndex < 3; objectiveIndex++)
			{
				if (objectiveIndex < levelObject.Objectives.Length)
				{
					var objectiveInfo = objectiveInfoList[objectiveIndex];
					var isComplite = levelInfo.Stats.FinishedObjectives != null 
                        && levelInfo.Stats.FinishedObjectives.Length > objectiveIndex 
                        && levelInfo.Stats.FinishedObjectives[objectiveIndex];
					objectiveInfo.SetObjective(isComplite, levelObject.Objectives[objectiveIndex].GetDescription());
				}
			}
		}

        /// <summary>
        /// The input is in seconds. Example: 90061 gives "1D 1H 1M 1S". A
        /// zero part still adds its separating space, so 3600 gives "1H  " and 0 gives "   ".
        /// </summary>
        public static string ParseTime(int seconds)
        {
            // The shared builder is cleared first; ToString returns a new string, so the result is
            // unaffected by the next call.
            StringBuilder stringBuilder = _stringBuilder;
            stringBuilder.Length = 0;
            GetTimePart(stringBuilder, () => seconds / 86400, "D");
            GetTimePart(stringBuilder, () => seconds % 86400 / 3600, "H");
            GetTimePart(stringBuilder, () => seconds % 3600 / 60, "M");
            GetTimePart(stringBuilder, () => seconds % 60, "S");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A space is added only once the builder holds something, so leading zero parts leave no
        /// trace: 60 gives "1M " because only the seconds part adds its space, with no text.
        /// </summary>
        private static void GetTimePart(StringBuilder stringBuilder, Func<int> getTimePartFunc, string appendText)
        {
            int timePart = getTimePartFunc();
            if (stringBuilder.Length != 0)
                stringBuilder.Append(" ");
            stringBuilder.Append(timePart > 0 ? timePart + appendText : string.Empty);
        }

        #endregion
    }
}
