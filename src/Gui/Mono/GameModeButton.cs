/*
 * Game mode button that shows a translated label and a texture and forwards clicks to a callback
 * unless a lock predicate reports the mode locked. UpdateInfo asks the predicate again to show or
 * hide the lock overlay, so callers refresh it whenever the lock state may have changed.
 */
using System;
using NetClient;
using UnityEngine;

namespace Gui.Mono
{
    public class GameModeButton : BasePanelObject<GameModeButton.GameModeButtonInitializeParams>
    {
        public UITexture Texture;
        public UILabel MainLabel;
        public UIButton Button;
        public GameObject LockGroup;

        public override void Initialize(GameModeButtonInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            MainLabel.text = Translator.Get(initializeParams.MainLabelTextKey);
            Texture.mainTexture = InitParams.Texture;
            Button.onClick.Add(new EventDelegate(() =>
            {
                // The lock is checked at click time, so a stale overlay cannot let a locked click
                // through.
                if(InitParams.GetLockFunc()) return;
                InitParams.ClickCallback();
            }));

            // This sets the overlay's initial state from the predicate.
            UpdateInfo();
        }

        public void UpdateInfo()
        {
            LockGroup.SetActive(InitParams.GetLockFunc());
        }

        public class GameModeButtonInitializeParams : BasePanelObjectInitializeParams
        {
            public string MainLabelTextKey;
            public Texture Texture;
            public Action ClickCallback;
            /// <summary>
            /// GetLockFunc must be non-null; it is called at initialization, on every click and on
            /// every UpdateInfo.
            /// </summary>
            public Func<bool> GetLockFunc;

            public GameModeButtonInitializeParams(string mainLabelTextKey, Texture texture, Action clickCallback, Func<bool> getLockFunc)
            {
                MainLabelTextKey = mainLabelTextKey;
                Texture = texture;
                ClickCallback = clickCallback;
                GetLockFunc = getLockFunc;
            }
        }
    }
}
