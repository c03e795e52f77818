/*
 * Extension methods give CustomAnimation values their playback flags and animation names. Only
 * SpecialAppear needs an override, and no value needs physics or play-and-hold.
 */
using UnityEngine;

public static class CustomAnimationExtension
{
    public static bool NeedPhysic(this CustomAnimation res)
    {
        return false;
    }

    public static bool NeedOverride(this CustomAnimation res)
    {
        switch (res) {
            case CustomAnimation.SpecialAppear:
                return true;
        }
        return false;
    }

    public static bool PlayAndHold(this CustomAnimation res)
    {
        return false;
    }

    public static string ToAnimationName(this CustomAnimation res)
    {
        switch (res)
        {
            case CustomAnimation.TauntGoGo:
                return "TauntGoGo";
            case CustomAnimation.TauntNagibator:
                return "TauntNagibator";
            case CustomAnimation.HealCast:
                return "HealCast";
            case CustomAnimation.ShieldCast:
                return "ShieldCast";
            case CustomAnimation.OverpowerCast:
                return "OverpowerCast";
            case CustomAnimation.SpecialAppear:
                return "SpecialAppear";
        }
        // Values without a case here, such as any added later, map to an empty name.
        return string.Empty;
    }


}
