/*
 * Turns the left and right arrow buttons used in multiplayer into slide movement for the player.
 * Press and release callbacks set bits in an InputFlags field: the held bits persist until
 * release, while the pressed and released bits last only until the end of the next Update. Update
 * reads these bits to set the slide system's input state, and shows each arrow only while that
 * direction is allowed. The panel is attached to the HUD as a sub-panel only in DeathMatch, and
 * its input is reset on each level load.
 */
namespace Gui.Panels
{
    using System;
    using UnityEngine;

    public class MultiplayerArrowsPanel : BasePanel
    {
        public UIEventTrigger MultiplayerLeftArrowButton;
        public UIEventTrigger MultiplayerRightArrowButton;
        private InputFlags m_InputState = InputFlags.CLEAR;

        /// <summary>
        /// True when any of the given bits is set.
        /// </summary>
        private bool CheckInputFlags(InputFlags flags) => 
            (InputFlags.CLEAR != (this.m_InputState & flags));

        public override void Initialize()
        {
            base.Initialize();
            // A press counts only if that direction is allowed at that moment; it sets the held
            // and pressed bits and clears any pending release.
            this.MultiplayerLeftArrowButton.onPress.Add(new EventDelegate(delegate {
                if ((CharacterManager.Player != null) && CharacterManager.Player.PlayerSlideMoveSystem.IsLeftAllowed())
                {
                    this.m_InputState &= ~InputFlags.LEFT_RELEASED;
                    this.m_InputState |= InputFlags.LEFT_PRESSED | InputFlags.LEFT_STATE;
                }
            }));
            EventDelegate leftRelease = new EventDelegate(delegate {
                this.m_InputState |= InputFlags.LEFT_RELEASED;
                this.m_InputState &= ~(InputFlags.LEFT_PRESSED | InputFlags.LEFT_STATE);
            });
            this.MultiplayerLeftArrowButton.onRelease.Add(leftRelease);
            // Release also runs when the button is disabled, so hiding an arrow clears its held
            // bit instead of leaving it stuck.
            this.MultiplayerLeftArrowButton.onDisable.Add(leftRelease);
            this.MultiplayerRightArrowButton.onPress.Add(new EventDelegate(delegate {
                if ((CharacterManager.Player != null) && CharacterManager.Player.PlayerSlideMoveSystem.IsRightAllowed())
                {
                    this.m_InputState &= ~InputFlags.RIGHT_RELEASED;
                    this.m_InputState |= InputFlags.RIGHT_PRESSED | InputFlags.RIGHT_STATE;
                }
            }));
            EventDelegate rightRelease = new EventDelegate(delegate {
                this.m_InputState |= InputFlags.RIGHT_RELEASED;
                this.m_InputState &= ~(InputFlags.RIGHT_PRESSED | InputFlags.RIGHT_STATE);
            });
            this.MultiplayerRightArrowButton.onRelease.Add(rightRelease);
            this.MultiplayerRightArrowButton.onDisable.Add(rightRelease);
            GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, delegate (GameEvents.LevelSettingsInfo e) {
                this.m_InputState = InputFlags.CLEAR;
                HudPanel panel = this.BaseGuiController.GetPanel<HudPanel>();
                if (MainController.GameMode == GameMode.DeathMatch)
                {
                    panel.AddSubPanel(this);
                }
                else
                {
                    panel.RemoveSubPanel(this);
                }
            });
        }

        private void Update()
        {
            MainCharacterController player = CharacterManager.Player;
            int heldCount = 0;
            if (player && player.PlayerSlideMoveSystem)
            {
                PlayerSlideMoveSystem playerSlideMoveSystem = player.PlayerSlideMoveSystem;
                if (this.CheckInputFlags(InputFlags.LEFT_STATE) && playerSlideMoveSystem.IsLeftAllowed())
                {
                    playerSlideMoveSystem.InputSlideState = PlayerSlideMoveSystem.SlideStateEnum.MovingLeft;
                    heldCount++;
                }
                if (this.CheckInputFlags(InputFlags.RIGHT_STATE) && playerSlideMoveSystem.IsRightAllowed())
                {
                    playerSlideMoveSystem.InputSlideState = PlayerSlideMoveSystem.SlideStateEnum.MovingRight;
                    heldCount++;
                }
                // Holding both arrows cancels out to Idle.
                if (heldCount > 1)
                {
                    playerSlideMoveSystem.InputSlideState = PlayerSlideMoveSystem.SlideStateEnum.Idle;
                }
                // With neither arrow held, Idle is set only on the frame a release happened;
                // otherwise InputSlideState is left as it is.
                if ((heldCount == 0) && this.CheckInputFlags(InputFlags.RELEASED_STATES))
                {
                    playerSlideMoveSystem.InputSlideState = PlayerSlideMoveSystem.SlideStateEnum.Idle;
                }
                this.MultiplayerLeftArrowButton.gameObject.SetActive(playerSlideMoveSystem.IsLeftAllowed());
                this.MultiplayerRightArrowButton.gameObject.SetActive(playerSlideMoveSystem.IsRightAllowed());
            }
            // Clears the one-frame pressed and released bits, since PR_STATE covers all four, and
            // keeps only the held bits.
            this.m_InputState &= ~InputFlags.PR_STATE;
        }

        [Flags]
        public enum InputFlags : byte
        {
            /// <summary>
            /// LEFT_STATE and RIGHT_STATE are the held bits; PRESSED_STATES combines the two
            /// pressed bits (4 | 8), RELEASED_STATES combines the two released bits (0x10 | 0x20),
            /// and PR_STATE covers all four (60).
            /// </summary>
            CLEAR = 0,
            LEFT_PRESSED = 4,
            LEFT_RELEASED = 0x10,
            LEFT_STATE = 1,
            PR_STATE = 60,
            PRESSED_STATES = 12,
            RELEASED_STATES = 0x30,
            RIGHT_PRESSED = 8,
            RIGHT_RELEASED = 0x20,
            RIGHT_STATE = 2
        }
    }
}
