/*
 * Reusable name-entry dialog: Show sets the heading, prefills the input and stores a callback. The
 * rename button rejects an empty entry; otherwise it passes the text to the callback, saves game
 * state and hides the dialog.
 */
using System;
using UnityEngine;

namespace Gui.Panels
{
    public class RenamePanel : BasePanel
    {
        public UILabel HeadTextLabel;
        public UIInput PlayerNameInput;
        public UIButton RenameButton;
        public UIButton CloseButton;

        /// <summary>
        /// Set by Show, which has to be called before the rename button can do its work.
        /// </summary>
        private Action<string> _renameAction; 

        public override void Initialize()
        {
            base.Initialize();
        
            RenameButton.onClick.Add(new EventDelegate(() => 
                BaseGuiController.PlayButtonAnimation(RenameButton, () =>
                {
                    // Only null or empty input is rejected; a name made of spaces passes.
                    if (string.IsNullOrEmpty(PlayerNameInput.value))
                    {
                        GUICommonGodVoice.ShowText("Name can't be empty");
                        return;
                    }

                    _renameAction.Invoke(PlayerNameInput.value);
                    MainController.GameStates.SaveStates();
                    MarkVisible(false);
                })));

            CloseButton.onClick.Add(new EventDelegate(() => MarkVisible(false)));
        }

        public void Show(string headNameKey, Action<string> renameAction, string defaultName)
        {
            HeadTextLabel.text = Translator.Get(headNameKey);
            PlayerNameInput.defaultText = PlayerNameInput.value = defaultName;
            _renameAction = renameAction;
            MarkVisible(true, true);
        }
    }
}
