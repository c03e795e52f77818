/*
 * Designer-authored level objective: its type, the parameters each type reads (Count,
 * TimeToComplete and the item, weapon or AI selectors), whether it is required, and its reward.
 * GetDescription picks a localization key by ObjectiveType and formats the relevant parameters
 * into the translated text. ScriptableTask uses Name itself as the key, and types without a case
 * fall back to a raw dump of the fields.
 */
using System;
using MissionScripting;
using UnityEngine;

/// <summary>
/// Designer object, which describes mission, should be completed, to get rewards
/// </summary>
[Serializable]
public class LevelObjectiveDescriptor
{
    /// <summary>
    /// Descriptor
    /// </summary>
    public string Name;
    /// <summary>
    /// Descriptor name
    /// </summary>
    [SortedEnum]
    public LevelObjectiveDescriptorEnum ObjectiveType;

    /// <summary>
    /// Mission must be finish
    /// </summary>
    public bool IsMain;
    /// <summary>
    /// Read by GetDescription only for UseSpecifiedItemTimes.
    /// </summary>
    public ItemEnum ItemTypeSelector;
    /// <summary>
    /// Read by GetDescription only for KillBySpecifiedWeapon.
    /// </summary>
    public WeaponType WeaponTypeSelector;
    /// <summary>
    /// Read by GetDescription only for KillXTypes.
    /// </summary>
    public AICharacterController.AISpecializationType AITypeSelector;

    public PlayerPureReward Reward;

    /// <summary>
    /// Seconds; shown by FinishMissionInTime.
    /// </summary>
    public float TimeToComplete;

    /// <summary>
    /// Shared numeric parameter whose meaning depends on ObjectiveType: a percentage for accuracy
    /// or health, otherwise a count of kills, uses, reloads and so on.
    /// </summary>
    public int Count;


    /// <summary>
    /// Localized objective description
    /// </summary>
    public string GetDescription()
    {
        string output;

        switch (ObjectiveType)
        {
            case LevelObjectiveDescriptorEnum.KillAll:
                output = Translator.Get("objective\\kill_all");
                break;

            case LevelObjectiveDescriptorEnum.KillBoss:
                output = Translator.Get("objective\\kill_boss");
                break;

            case LevelObjectiveDescriptorEnum.AccuracyHigherThan:
                // Not a format key: the count and a percent sign are appended after the translated
                // text, e.g. Count 80 adds " 80%".
                output = string.Format("{0} {1}%", Translator.Get("objective\\accuracy_more"), Count);
                break;

            case LevelObjectiveDescriptorEnum.ChangeCoverMaxTimes:
                output = string.Format(Translator.Get("objective\\change_cover_max"), Count);
                break;

            case LevelObjectiveDescriptorEnum.ComboTimes:
                output = string.Format(Translator.Get("objective\\combo_times"), Count);
                break;

            case LevelObjectiveDescriptorEnum.FinishMissionInTime:
                // Rounds to whole seconds before splitting, e.g. 125.6 becomes 126 seconds, shown
                // as minutes 2 and seconds 6. TimeSpan.Minutes drops whole hours, so 3700 seconds
                // shows as 1 minute 40 seconds.
                TimeSpan ts = TimeSpan.FromSeconds(Mathf.RoundToInt(TimeToComplete));
                output = string.Format(Translator.Get("objective\\finish_in_time"), ts.Minutes, ts.Seconds);
                break;

            case LevelObjectiveDescriptorEnum.HeadshotTimes:
                output = string.Format(Translator.Get("objective\\heashot_times"), Count);
                break;

            case LevelObjectiveDescriptorEnum.KillBySpecifiedWeapon:
                // Count fills {0} and the weapon name {1}.
                output = string.Format(Translator.Get("objective\\kill_with"), Count, WeaponTypeHelper.GetWeaponName(WeaponTypeSelector));
                break;

            case LevelObjectiveDescriptorEnum.KillTransport:
                // Formatted with no arguments, so this translation must contain no placeholders.
                output = string.Format(Translator.Get("objective\\destroy_transport"));
                break;

            case LevelObjectiveDescriptorEnum.KillXEnemies:
                output = string.Format(Translator.Get("objective\\kill_enemies"), Count);
                break;

            case LevelObjectiveDescriptorEnum.KillXTypes:
                // The argument order differs from kill_with: the specialization name is {0} and
                // Count is {1}.
                output = string.Format(
                    Translator.Get("objective\\kill"),
                    AISpecializationTypeHelper.GetSpecializationName(AITypeSelector),
                    Count);
                break;

            case LevelObjectiveDescriptorEnum.PercentHPHigherThan:
                output = string.Format(Translator.Get("objective\\health_more"), Count);
                break;

            case LevelObjectiveDescriptorEnum.PreventEscape:
                output = string.Format(Translator.Get("objective\\prevent_escape"));
                break;

            case LevelObjectiveDescriptorEnum.UseSpecifiedItemTimes:
                // Resolves the item asset to show its ItemName at {0}, with Count at {1}.
                ItemObject item = StaticData.Instance.ItemObjectData.GetItemObject(ItemTypeSelector);
                output = string.Format(Translator.Get("objective\\use_item_times"), item.ItemName, Count);
                break;

            case LevelObjectiveDescriptorEnum.WeaponReloadedTimes:
                output = string.Format(Translator.Get("objective\\reload_times"), Count);
                break;

            case LevelObjectiveDescriptorEnum.ScriptableTask:
                // Name is used directly as the localization key.
                output = Translator.Get(Name);
                break;

            case LevelObjectiveDescriptorEnum.ClearLeftPath:
                output = Translator.Get("objective\\clear_left_path");
                break;

            case LevelObjectiveDescriptorEnum.ClearRightPath:
                output = Translator.Get("objective\\clear_right_path");
                break;

            case LevelObjectiveDescriptorEnum.DestroyAlienShips:
                output = string.Format(Translator.Get("objective\\destroy_alien_ships"), Count);
                break;

            default:
                // The fallback shows raw fields, e.g. "Name (type: X,count: 3,time: 0)".
                output = string.Format("{0} (type: {1},count: {2},time: {3})", Name, ObjectiveType, Count, TimeToComplete);
                break;
        }

        return output;
    }

}
