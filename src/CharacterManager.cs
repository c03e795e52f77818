/*
 * Keeps a static registry of live characters with counts per relation group and the current
 * player. Register puts each character into the first empty slot of one shared array, growing it
 * when full, and bumps the matching counter. Unregister clears the slot, decrements the same
 * counters and unregisters the character's marker. The nested enumerables walk that array in slot
 * order, filter by group and trust the counters for their sizes, so each Register should be paired
 * with one Unregister of the same character. UnregisterAll resets everything and also runs from
 * the static constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ArrayExtension;

public static class CharacterManager
{
    public static MainCharacterController   Player          { get; private set; }

    public static int       CountNone                       { get; private set; }
    public static int       CountEnemies                    { get; private set; }
    /// <summary>
    /// Publicly settable; Unregister only decrements it, for enemies whose spawner ignores waves.
    /// </summary>
    public static int       CountIgnoringEnemies            { get; set; }
    public static int       CountCivils                     { get; private set; }
    public static int       CountAllies                     { get; private set; }
    public static int       CountMerged                     { get; private set; }

    private const int       ARRAY_SIZE                      = 20;
    private const float     GROW_FACTOR                     = 2f;

    public static SpawnSequenceController SequenceController;

    public static readonly    BaseCharactersEnumerable None   = new BaseCharactersEnumerable(CharacterGroup.None);
    public static readonly    BaseCharactersEnumerable Enemies= new BaseCharactersEnumerable(CharacterGroup.Enemy);
    public static readonly    BaseCharactersEnumerable Civils = new BaseCharactersEnumerable(CharacterGroup.Civil);
    public static readonly    BaseCharactersEnumerable Allies = new BaseCharactersEnumerable(CharacterGroup.Ally);

    /// <summary>
    /// Highest occupied slot index in MergedArray, or -1 when none is known.
    /// </summary>
    private static            int m_LastNotNull = -1;
    public static readonly    BaseCharactersEnumerable Merged = new BaseCharactersEnumerable();

    /// <summary>
    /// Shared storage for every registered character; null entries are free slots left by removals
    /// and are reused before the array grows.
    /// </summary>
    private static BaseCharacterController[] MergedArray = new BaseCharacterController[ARRAY_SIZE];

    static CharacterManager()
    {
        UnregisterAll();
    }

    public static  BaseCharacterController GetRandom(Predicate<BaseCharacterController> predicate)
    {
        // Picks among occupied slots that also satisfy the predicate.
        return MergedArray.SelectRandom(e => e != null && predicate(e));
    }

    public static AICharacterController GetEnemyBySpawnTag(string tag)
    {
        if (CountEnemies == 0) return null;

        // Returns the first enemy in slot order whose spawner has the given tag; characters that
        // are not AI-controlled or have no spawner are skipped.
        foreach (var character in Enemies)
        {
            if (character is AICharacterController
                && (character as AICharacterController).SpawnedBy != null
                && (character as AICharacterController).SpawnedBy.SpawnTag == tag)
            {
                return character as AICharacterController;
            }
        }

        return null;
    }

    public static void Register(BaseCharacterController Character)
    {
        // The character is stored and counted in CountMerged even when its Relations are missing;
        // only the group counters depend on them.
        m_LastNotNull = Mathf.Max(AddItemToArray(ref MergedArray, Character), m_LastNotNull);

        CountMerged++;
        if (Character.Relations)
        {
            switch (Character.Relations.Group)
            {
                case CharacterGroup.None:
                    CountNone++;
                    break;
                case CharacterGroup.Enemy:
                    CountEnemies++;
                    break;
                case CharacterGroup.Civil:
                    CountCivils++;
                    break;
                case CharacterGroup.Ally:
                    CountAllies++;
                    break;
                // The player gets no counter of its own, only the Player reference and
                // CountMerged.
                case CharacterGroup.Player:
                    Player = Character as MainCharacterController;
                    break;
                default:
                    Debug.LogError("CharacterManager.Register: unknown character group");
                    break;
            }
        }
        else Debug.LogError("CharacterManager.Register: character relations not exists");
    }

    public static void Unregister(BaseCharacterController Character)
    {
        // Only when the removed slot was the highest occupied one is the array rescanned downward
        // for the new highest, e.g. slots 0, 2 and 5 filled and 5 removed gives 2.
        if (m_LastNotNull == DelItemFromArray(MergedArray, Character) && m_LastNotNull != -1)
        {
            m_LastNotNull = -1;
            int CurrLength = MergedArray.GetLength();

            if (CurrLength > 0)
            {
                for (int i = CurrLength - 1; i >= 0; i--)
                {
                    if (MergedArray[i] != null)
                    {
                        m_LastNotNull = i;
                        break;
                    }
                }
            }
        }

        CountMerged--;
        if (Character.Relations)
        {
            switch (Character.Relations.Group)
            {
                case CharacterGroup.None:
                    CountNone--;
                    break;
                case CharacterGroup.Enemy:
                    CountEnemies--;
                    // Enemies from a wave-ignoring spawner also leave CountIgnoringEnemies.
                    if (Character is AICharacterController)
                    {
                        var em = Character as AICharacterController;
                        if (em.SpawnedBy != null && em.SpawnedBy.IgnoreWaves)
                            CountIgnoringEnemies--;
                    }
                    break;
                case CharacterGroup.Civil:
                    CountCivils--;
                    break;
                case CharacterGroup.Ally:
                    CountAllies--;
                    break;
                case CharacterGroup.Player:
                    Player = null;
                    break;
                default:
                    Debug.LogError("CharacterManager.Unregister: unknown character group");
                    break;
            }
        }
        else Debug.LogError("CharacterManager.Register: character relations not exists");
        // Runs after the slot is cleared, so the character is no longer enumerated when its marker
        // goes away.
        UnregisterMarker(Character);
    }

    private static void UnregisterMarker(BaseCharacterController character)
    {
        var markerComponent = character.GetComponent<IMarkerComponent>();
        if (markerComponent != null)
        {
            GameEvents.UnregisterMarker(new GameEvents.MarkerEventInfo(markerComponent));
        }
    }

    public static void UnregisterAll()
    {
        Player = null;

        CountNone = 0;
        CountCivils = 0;
        CountEnemies = 0;
        CountIgnoringEnemies = 0;
        CountAllies = 0;
        CountMerged = 0;
        m_LastNotNull = -1;

        // Markers are unregistered before the slots are nulled, while the characters can still be
        // reached; the array itself is not replaced, so it keeps its current length.
        MergedArray.ForEachNotNull(c => {UnregisterMarker(c); } );
        
        MergedArray.MapMut(c => null);
    }

    /// <summary>
    /// Read-only view over MergedArray, either for one CharacterGroup or, with the parameterless
    /// constructor, for all characters.
    /// </summary>
    public class BaseCharactersEnumerable
    {
        private CharacterGroup m_Group;
        private bool m_NoGroup;

        public BaseCharactersEnumerable(CharacterGroup group)
        {
            m_Group = group;
            m_NoGroup = false;
        }

        public BaseCharactersEnumerable()
        {
            m_NoGroup = true;
        }

        public BaseCharacterController[] CopyToArray()
        {
            // Sized from the group counter, so it relies on that counter matching the number of
            // characters the enumerator yields.
            var res = new BaseCharacterController[Count()];
            int index = -1;
            foreach (var e in this)
                res[++index] = e;

            return res;
        }

        public int Count()
        {
            if (m_NoGroup)
                return CountMerged;
            else
                switch (m_Group)
                {
                    case CharacterGroup.None    : return CountNone;
                    case CharacterGroup.Enemy   : return CountEnemies;
                    case CharacterGroup.Ally    : return CountAllies;
                    case CharacterGroup.Civil   : return CountCivils;

                    // Any other group, including Player, reports the merged count.
                    default: return CountMerged;
                }
        }

        public BaseCharacterController GetRandom()
        {
            int count = Count();
            if (count == 0) return null;

            // Chooses a position among matching characters and walks the enumerator to it, e.g.
            // count 3 and rnd 2 returns the third match in slot order.
            int rnd = UnityEngine.Random.Range(0, count);
            foreach (var e in this)
            {
                if (rnd == 0)
                    return e;

                rnd--;
            }

            return null;
        }

        public IEnumerator<BaseCharacterController> GetEnumerator()
        {
            // Size is read once at the start, and the truth tests use Unity's object check, so
            // destroyed as well as null entries are skipped.
            int pos = 0, size = MergedArray.GetLength();
            if (m_NoGroup)
                while (pos < size)
                {
                    if (MergedArray[pos])
                        yield return MergedArray[pos];

                    pos++;
                }
            else
                while (pos < size)
                {
                    var e = MergedArray[pos];
                    if (e && e.Relations && e.Relations.Group == m_Group)
                        yield return e;

                    pos++;
                }
        }
    }

    private static int AddItemToArray(ref BaseCharacterController[] array, BaseCharacterController item)
    {
        int pos;
        // Fills the first null slot; when there is none, the array is resized by GROW_FACTOR, e.g.
        // 20 to 40 slots, and the fill is retried. Returns the slot index used.
        if (!array.ReplaceFirst(null, item, out pos))
        {
            array = array.Resize((int)(array.Length * GROW_FACTOR));
            array.ReplaceFirst(null, item, out pos);
        }

        return pos;
    }

    private static int DelItemFromArray(BaseCharacterController[] array, BaseCharacterController item)
    {
        int pos;
        // Nulls the first slot holding the item and returns its index, which Unregister compares
        // with m_LastNotNull.
        array.ReplaceFirst(item, null, out pos);
        return pos;
    }
}
