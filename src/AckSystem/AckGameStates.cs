/*
 * Pauses or restores the game and changes the player's protection or model visibility, all in
 * Initialize. Invoke then succeeds.
 */
namespace AckSystem
{
    public class AckGameStates : BaseAckAction
    {
        /// <summary>
        /// DontChange is 0 in both enums, so a default action changes nothing.
        /// </summary>
        public enum EGamePause
        {
            DontChange = 0,
            Pause,
            Restore,
        }

        public enum EPlayer
        {
            DontChange = 0,
            Invuriable,
            Regular,
            DeathProtected,
            Invisible,
            Visible,
        }

        public EGamePause GameState;
        public EPlayer PlayerState;

        public AckGameStates()  {}

        public override void Initialize(AckContext Context)
        {
            // The pause is set through the code pause flag and does not need a player.
            if(this.GameState == EGamePause.Pause)
            {
                MainController.SetCodePause(true);
            }
            if(this.GameState == EGamePause.Restore)
            {
                MainController.SetCodePause(false);
            }

            // Without a player, only the pause setting above is applied. A single PlayerState
            // means one action changes either protection or visibility, not both.
            if (CharacterManager.Player != null && PlayerState!=EPlayer.DontChange)
            {
                switch (PlayerState)
                {
                    case EPlayer.Invuriable:
                        CharacterManager.Player.SetInvariable(InvuriableStateType.INVARIABLE);
                        break;
                    case EPlayer.DeathProtected:
                        CharacterManager.Player.SetInvariable(InvuriableStateType.DEATH_PROTECTED);
                        break;
                    case EPlayer.Regular:
                        CharacterManager.Player.SetInvariable(InvuriableStateType.REGULAR);
                        break;

                    case EPlayer.Invisible:
                        CharacterManager.Player.SetModelVisible(false);
                        break;
                    case EPlayer.Visible:
                        CharacterManager.Player.SetModelVisible(true);
                        break;
                }
            }
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.Succeded;
        }
    }
}
