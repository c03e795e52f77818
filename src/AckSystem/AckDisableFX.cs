/*
 * Sets the process-wide static DisableRage flag from Initialize. Other code can read the flag, and
 * it keeps its value after this action ends.
 */
using System;
using UnityEngine;

namespace AckSystem
{
    public class AckDisableFX : BaseAckAction
    {
        public enum FXEnumerate
        {
            Void,
            Rage,
        }

        public AckDisableFX.FXEnumerate SelectedFX;
        public Boolean Disable;

        [NonSerialized]
        public static bool DisableRage = false;

        public override void Initialize(AckContext Context)
        {
            switch (SelectedFX)
            {
                // Void leaves DisableRage unchanged.
                case FXEnumerate.Rage:
                    DisableRage = Disable;
                    break;
            }
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.Succeded;
        }
    }
}
