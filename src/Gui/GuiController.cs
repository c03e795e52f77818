/*
 * Main game GUI controller: it adds a second UI root to the panel search, forwards Update and
 * OnGUI to its InputManager, and after Initialization wires level loading to MainController and
 * pins two panels as always visible. StartGui shows the splash panel and, on its post-show event,
 * deactivates every other UIRoot.
 */
using System;
using System.Collections;
using Gui.Mono;
using UnityEngine;

namespace Gui
{
	public class GuiController : BaseGuiController
    {
        #region Properties and Indexators
		public InputManager InputManager;
		public GuiFlashController flash;
		public Font DefaultFont;
		public GameObject RootAddPrefab;
		public UIRoot RootAdd;

		public Action<LevelObjectDescriptor, float, GameMode> LoadLevelAction;

		public Action MultiplayerStartAction;
		public Action MultiplayerEndAction;
		public Action MultiplayerPauseAction;

		private UIRoot _rootAdd;
        public static GuiController Instance
        {
			// Lazily finds the controller in the scene when none is stored; the cast fails if the
			// stored instance is another subclass.
			get { return (GuiController)(_instance ?? (_instance = FindObjectOfType<GuiController>())); }
        }

        public GuiPrefabHolder GuiPrefabHolder;

        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            if (!Instance)
            {
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
        }

		void OnGUI()
		{
			this.InputManager.OnGUI();
		}

		void Update()
		{
			this.InputManager.Update();
		}

		/// <summary>
		/// _rootAdd is resolved before base.Initialization because GetPanelRoots reads it, and
		/// GetPanel is called only after registration has filled the registry.
		/// </summary>
		public override void Initialization()
		{
            if(RootAdd != null)
            {
                _rootAdd = RootAdd;
            }
            else
            {
				// Without a scene root, the prefab copy is kept across scene loads like this
				// controller.
				var obj = Instantiate(RootAddPrefab, Vector3.zero, Quaternion.identity);
				DontDestroyOnLoad(obj);
				_rootAdd = obj.GetComponent<UIRoot>();
			}

			base.Initialization();

			LoadLevelAction = MainController.Instance.GuiLoadLevel;

			AddAlwaysVisiblePanel(GetPanel<Gui.Panels.HelperController>());
			AddAlwaysVisiblePanel(GetPanel<Gui.Panels.WaitResponsePanel>());
            this.InputManager.Initialize();
        }

        public void StartGui()
        {
            var splashPanel = GetPanel<Gui.Panels.SplashPanel>();
            splashPanel.MarkVisible(true);
            splashPanel.PostShowEvent.Subscribe(GameEventFlag.BattleOneCall, 
                                                info => StartCoroutine(DestroyRoot()));
        }

        /// <summary>
        /// Waits one frame, then deactivates and unlists every UIRoot except this object's and
        /// _rootAdd; i steps back because Remove shifts later roots down.
        /// </summary>
        private IEnumerator DestroyRoot()
        {
            yield return null;

            var root = GetComponent<UIRoot>();

            for (var i = 0; i < UIRoot.list.Count; i++)
            {
                var uiRoot = UIRoot.list[i];
                if (root.Equals(uiRoot) || _rootAdd.Equals(uiRoot))
                {
                    continue;
                }

                UIRoot.list.Remove(uiRoot);
                uiRoot.gameObject.SetActive(false);
                i--;
            }
        }

		protected override GameObject[] GetPanelRoots()
		{
			return new GameObject[]{gameObject, _rootAdd.gameObject};
		}

        #endregion
    }
}
