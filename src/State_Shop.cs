/*
 * Stores the player's per-key shop progress for weapons, armor, items, skills, mercenaries and
 * packs, plus a list of store transactions. It persists them through version-keyed readers and a
 * writer. Each SlotInfo lookup creates an empty record on first access and returns the stored
 * object, so callers change state by mutating that object. The readers for versions 13 and 14 and
 * the writer for version 14 share one fixed section order; version 14 adds a receipt string to
 * each transaction. The Clear methods reset values on existing entries but keep their keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using StreamUtils;


public class WeaponStateInfo
{
    public int EnhanceLevel;
    public int BlueprintLevel;
    public bool Buyed;
}

public class ArmorStateInfo
{
    public int EnhanceLevel;
}

public class PackStateInfo
{
    public bool Buyed;
}

public class SkillStateInfo
{
    public int Level;
}

/// <summary>
/// Counters holds three stages indexed by ItemsOverrideStage. Only stage 0 is saved; the other
/// stages and BaseTakenToBattle live only in memory.
/// </summary>
public class ItemStateInfo
{
    public readonly int[]           Counters = new int[3];
    public          float           LastUse;
    public          int             BaseTakenToBattle;

    /// <summary>
    /// Sums all three stages.
    /// </summary>
    public int VisibleCount
    {
        get
        {
            int result = 0;
            for ( int iStage = 0; iStage < Counters.Length; ++iStage)
                result += Counters[iStage];
            return result;
        }
    }

    /// <summary>
    /// Leaves out stage 0 and adds BaseTakenToBattle in its place. Example: Counters {5, 2, 1} with
    /// a base of 3 gives a VisibleCount of 8 and a BattleCount of 6.
    /// </summary>
    public int BattleCount
    {
        get
        {
            int result = 0;
            for ( int iStage = 1; iStage < Counters.Length; ++iStage)
                result += Counters[iStage];
            return result + BaseTakenToBattle;
        }
    }

    public void AddTo(ItemsOverrideStage stage, int count)
    {
        // There is no bounds check, so a stage outside 0 to 2 throws IndexOutOfRangeException. A
        // negative count subtracts, with no floor at zero.
        Counters[(int)stage] += count;
    }

    /// <summary>
    /// Spends from the highest stage down to stage 1, clamping each at zero. Whatever is left is
    /// taken from both BaseTakenToBattle and stage 0. Example: Counters {5, 2, 1}, base 3, Spend(4)
    /// empties stages 2 and 1 with 1 left over, giving a base of 2 and Counters[0] = 4.
    /// </summary>
    public void Spend(int count)
    {
        for (int i = Counters.Length - 1; i > 0; --i)
        {
            int diff = Counters[i];
            Counters[i] = Mathf.Max( 0, Counters[i] - count);
            // The stage's full previous value is subtracted, so count drops to zero or below as
            // soon as one stage covers it.
            count -= diff;
            if (count <= 0)
                break;
        }
        if (count > 0)
        {
            BaseTakenToBattle = Mathf.Max(0, BaseTakenToBattle - count);
            Counters[0] = Mathf.Max( 0, Counters[0] - count);
        }
    }
}

public class MercenaryStateInfo
{
    public bool Buyed;
    public bool Active;
    public int Exp;
    public bool ChallengeDeathAffected;
    public string Name;

    public MercenaryStateInfo ()
    {
        // These defaults apply to newly created records; the readers then overwrite Active.
        Active = true;
        ChallengeDeathAffected = false;
    }
}

public class TransactionInfo
{
    public string ProductId;
    public string Token;
    public string OrderId;
    public string Reciept;
    public bool Processed;
}

public sealed class StateShop : IGameState
{
    Dictionary<string, ArmorStateInfo> m_ArmorStates = new Dictionary<string, ArmorStateInfo>();
    Dictionary<string, WeaponStateInfo> m_WeaponStates = new Dictionary<string, WeaponStateInfo>();
    Dictionary<string, ItemStateInfo> m_ItemStates = new Dictionary<string, ItemStateInfo>();
    Dictionary<string, SkillStateInfo> m_SkillStates = new Dictionary<string, SkillStateInfo>();
    Dictionary<string, MercenaryStateInfo> m_MercenaryStates = new Dictionary<string, MercenaryStateInfo>();
    Dictionary<string, PackStateInfo> m_PackStates = new Dictionary<string, PackStateInfo>();

    List<TransactionInfo> m_Transactions = new List<TransactionInfo>();

    public StateShop()
    {
        SetDefaults();
        RegisterReader(13, Reader_V13);
        RegisterReader(14, Reader_V14);
        RegisterWriter(14, Writer_V14);

    }

    /// <summary>
    /// Name and ChallengeDeathAffected are kept, and so is the key.
    /// </summary>
    public void ClearMercData()
    {
        foreach (KeyValuePair<string, MercenaryStateInfo> entry in m_MercenaryStates)
        {
            entry.Value.Active = false;
            entry.Value.Buyed = false;
            entry.Value.Exp = 0;
        }
    }
    public void ClearArmorData()
    {
        foreach (KeyValuePair<string, ArmorStateInfo> entry in m_ArmorStates)
            entry.Value.EnhanceLevel = 0;
    }

    public void ClearWeaponData()
    {
        foreach (KeyValuePair<string, WeaponStateInfo> entry in m_WeaponStates)
        {
            entry.Value.BlueprintLevel = 0;
            entry.Value.EnhanceLevel = 0;
            entry.Value.Buyed = false;
        }
    }

    public void ClearItemData()
    {
        // Only stage 0 is zeroed. Stages 1 and 2 and BaseTakenToBattle keep their values.
        foreach (KeyValuePair<string, ItemStateInfo> entry in m_ItemStates)
            entry.Value.Counters[0] = 0;
    }

    public void ClearSkillData()
    {
        foreach (KeyValuePair<string, SkillStateInfo> entry in m_SkillStates)
            entry.Value.Level = 0;
    }

    public WeaponStateInfo WeaponSlotInfo(string slotKey)
    {
        WeaponStateInfo info;
        // Get-or-create: even a lookup adds an entry, and that entry is written out on the next
        // save.
        if (m_WeaponStates.TryGetValue(slotKey, out info) == false)
        {
            info = new WeaponStateInfo();
            m_WeaponStates.Add(slotKey, info);
        }

        return info;
    }

    public ArmorStateInfo ArmorSlotInfo(string slotKey)
    {
        ArmorStateInfo info;
        if (m_ArmorStates.TryGetValue(slotKey, out info) == false)
        {
            info = new ArmorStateInfo();
            m_ArmorStates.Add(slotKey, info);
        }

        return info;
    }

    public ItemStateInfo ItemSlotInfo(string slotKey)
    {
        ItemStateInfo info;
        if (m_ItemStates.TryGetValue(slotKey, out info) == false)
        {
            info = new ItemStateInfo();
            m_ItemStates.Add(slotKey, info);
        }

        return info;
    }

    public SkillStateInfo SkillSlotInfo(string slotKey)
    {
        SkillStateInfo info;
        if (m_SkillStates.TryGetValue(slotKey, out info) == false)
        {
            info = new SkillStateInfo();
            m_SkillStates.Add(slotKey, info);
        }

        return info;
    }

    public MercenaryStateInfo MercenarySlotInfo(string _slotKey)
    {
        MercenaryStateInfo info;
        if (m_MercenaryStates.TryGetValue(_slotKey, out info) == false)
        {
            info = new MercenaryStateInfo();
            m_MercenaryStates.Add(_slotKey, info);

        }
        return info;
    }

    public PackStateInfo PackSlotInfo(string _slotKey)
    {
        PackStateInfo info;
        if (m_PackStates.TryGetValue(_slotKey, out info) == false)
        {
            info = new PackStateInfo();
            m_PackStates.Add(_slotKey, info);

        }
        return info;
    }

    public List<TransactionInfo> GetPendingTransactions()
    {
        // FindAll returns a new list, but its elements are the stored TransactionInfo objects, so
        // marking one Processed changes the saved state.
        return m_Transactions.FindAll((x) => x.Processed == false);
    }

    public TransactionInfo GetTransactionToken(string productId, string token, string orderId, string reciept)
    {
        // Matches on product, token and order id only; the receipt is ignored. SingleOrDefault
        // throws if more than one stored transaction matches.
        TransactionInfo info = m_Transactions.SingleOrDefault((x) => { return x.ProductId.Equals(productId) &&
                                                                             x.Token.Equals(token) &&
                                                                             x.OrderId.Equals(orderId); });
        if (info != null)
        {
            return info;
        }
        // A new transaction starts unprocessed and is appended, so it appears in
        // GetPendingTransactions until it is marked processed.
        info = new TransactionInfo()
        {
            Processed = false,
            ProductId = productId,
            Token = token,
            OrderId = orderId,
            Reciept = reciept
        };
        m_Transactions.Add(info);
        return info;
    }

    /// <summary>
    /// Sections are read in this order: weapons, items, mercenaries, packs, armor, transactions,
    /// skills. Each section is an Int32 count followed by its records. Dictionary.Add throws on a
    /// key that already exists, so the dictionaries must be empty when reading starts, as
    /// SetDefaults leaves them.
    /// </summary>
    private void Reader_V13(Stream Stream)
    {
        int iSize = Stream.ReadInt32();
        for ( int i = 0; i < iSize; ++i )
        {
            string itemKey = Stream.ReadUTF8String();
            WeaponStateInfo info = new WeaponStateInfo();
            info.EnhanceLevel = Stream.ReadInt32();
            info.BlueprintLevel = Stream.ReadInt32();
            info.Buyed = Stream.ReadBool();

            m_WeaponStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for ( int i = 0; i < iSize; ++i )
        {
            string itemKey = Stream.ReadUTF8String();
            ItemStateInfo info = new ItemStateInfo();
            // Only the stage 0 count is stored for items.
            info.Counters[0] = Stream.ReadInt32();

            m_ItemStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for ( int i = 0; i < iSize; ++i )
        {
            string itemKey = Stream.ReadUTF8String();
            MercenaryStateInfo info = new MercenaryStateInfo();
            info.Buyed = Stream.ReadBool();
            info.Exp = Stream.ReadInt32();
            info.Active = Stream.ReadBool();
            info.Name = Stream.ReadUTF8String();
            m_MercenaryStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for ( int i = 0; i < iSize; ++i )
        {
            string itemKey = Stream.ReadUTF8String();
            PackStateInfo info = new PackStateInfo();
            info.Buyed = Stream.ReadBool();

            m_PackStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for ( int i = 0; i < iSize; ++i )
        {
            string itemKey = Stream.ReadUTF8String();
            ArmorStateInfo info = new ArmorStateInfo();
            info.EnhanceLevel = Stream.ReadInt32();

            m_ArmorStates.Add( itemKey, info );
        }

        // Version 13 transactions carry no receipt, so Reciept stays null for these records.
        iSize = Stream.ReadInt32();
        for ( int i = 0; i < iSize; ++i )
        {
            TransactionInfo info = new TransactionInfo();
            info.ProductId = Stream.ReadUTF8String();
            info.Token = Stream.ReadUTF8String();
            info.OrderId = Stream.ReadUTF8String();
            info.Processed = Stream.ReadBool();
            m_Transactions.Add(info);
        }

        iSize = Stream.ReadInt32();
        for ( int i = 0; i < iSize; ++i )
        {
            string itemKey = Stream.ReadUTF8String();
            SkillStateInfo info = new SkillStateInfo();
            info.Level = Stream.ReadInt32();
            m_SkillStates.Add( itemKey, info );
        }
    }
    /// <summary>
    /// Same layout as version 13, except that each transaction also has a receipt after Processed.
    /// </summary>
    private void Reader_V14(Stream Stream)
    {
        int iSize = Stream.ReadInt32();
        for (int i = 0; i < iSize; ++i)
        {
            string itemKey = Stream.ReadUTF8String();
            WeaponStateInfo info = new WeaponStateInfo();
            info.EnhanceLevel = Stream.ReadInt32();
            info.BlueprintLevel = Stream.ReadInt32();
            info.Buyed = Stream.ReadBool();

            m_WeaponStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for (int i = 0; i < iSize; ++i)
        {
            string itemKey = Stream.ReadUTF8String();
            ItemStateInfo info = new ItemStateInfo();
            info.Counters[0] = Stream.ReadInt32();

            m_ItemStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for (int i = 0; i < iSize; ++i)
        {
            string itemKey = Stream.ReadUTF8String();
            MercenaryStateInfo info = new MercenaryStateInfo();
            info.Buyed = Stream.ReadBool();
            info.Exp = Stream.ReadInt32();
            info.Active = Stream.ReadBool();
            info.Name = Stream.ReadUTF8String();
            m_MercenaryStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for (int i = 0; i < iSize; ++i)
        {
            string itemKey = Stream.ReadUTF8String();
            PackStateInfo info = new PackStateInfo();
            info.Buyed = Stream.ReadBool();

            m_PackStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for (int i = 0; i < iSize; ++i)
        {
            string itemKey = Stream.ReadUTF8String();
            ArmorStateInfo info = new ArmorStateInfo();
            info.EnhanceLevel = Stream.ReadInt32();

            m_ArmorStates.Add(itemKey, info);
        }

        iSize = Stream.ReadInt32();
        for (int i = 0; i < iSize; ++i)
        {
            TransactionInfo info = new TransactionInfo();
            info.ProductId = Stream.ReadUTF8String();
            info.Token = Stream.ReadUTF8String();
            info.OrderId = Stream.ReadUTF8String();
            info.Processed = Stream.ReadBool();
            info.Reciept = Stream.ReadUTF8String();
            m_Transactions.Add(info);
        }

        iSize = Stream.ReadInt32();
        for (int i = 0; i < iSize; ++i)
        {
            string itemKey = Stream.ReadUTF8String();
            SkillStateInfo info = new SkillStateInfo();
            info.Level = Stream.ReadInt32();
            m_SkillStates.Add(itemKey, info);
        }
    }
    /// <summary>
    /// Must write in exactly the order Reader_V14 reads: weapons, items, mercenaries, packs, armor,
    /// transactions, skills. Each section starts with its Int32 count.
    /// </summary>
    private void Writer_V14(Stream Stream)
    {
        Stream.WriteInt32(m_WeaponStates.Count);
        foreach( KeyValuePair<string, WeaponStateInfo> entry in m_WeaponStates )
        {
            Stream.WriteUTF8String(entry.Key);
            Stream.WriteInt32(entry.Value.EnhanceLevel);
            Stream.WriteInt32(entry.Value.BlueprintLevel);
            Stream.WriteBool(entry.Value.Buyed);
        }

        Stream.WriteInt32(m_ItemStates.Count);
        foreach( KeyValuePair<string, ItemStateInfo> entry in m_ItemStates )
        {
            Stream.WriteUTF8String(entry.Key);
            // Only stage 0 is written, which matches the readers.
            Stream.WriteInt32(entry.Value.Counters[0]);
        }

        Stream.WriteInt32(m_MercenaryStates.Count);
        foreach( KeyValuePair<string, MercenaryStateInfo> entry in m_MercenaryStates )
        {
            Stream.WriteUTF8String(entry.Key);
            Stream.WriteBool(entry.Value.Buyed);
            Stream.WriteInt32(entry.Value.Exp);
            Stream.WriteBool(entry.Value.Active);
            Stream.WriteUTF8String(entry.Value.Name);
        }

        Stream.WriteInt32(m_PackStates.Count);
        foreach( KeyValuePair<string, PackStateInfo> entry in m_PackStates )
        {
            Stream.WriteUTF8String(entry.Key);
            Stream.WriteBool(entry.Value.Buyed);
        }

        Stream.WriteInt32(m_ArmorStates.Count);
        foreach( KeyValuePair<string, ArmorStateInfo> entry in m_ArmorStates )
        {
            Stream.WriteUTF8String(entry.Key);
            Stream.WriteInt32(entry.Value.EnhanceLevel);
        }

        Stream.WriteInt32(m_Transactions.Count);
        foreach(var transaction in m_Transactions)
        {
            Stream.WriteUTF8String(transaction.ProductId);
            Stream.WriteUTF8String(transaction.Token);
            Stream.WriteUTF8String(transaction.OrderId);
            Stream.WriteBool(transaction.Processed);
            Stream.WriteUTF8String(transaction.Reciept);
        }

        Stream.WriteInt32(m_SkillStates.Count);
        foreach(var skill in m_SkillStates)
        {
            Stream.WriteUTF8String( skill.Key );
            Stream.WriteInt32( skill.Value.Level );
        }
    }

    /// <summary>
    /// Empties all six state dictionaries so that the readers' Add calls start clean. The
    /// transaction list is not cleared here.
    /// </summary>
    public override void SetDefaults()
    {
        m_ArmorStates.Clear();
        m_WeaponStates.Clear();
        m_ItemStates.Clear();
        m_MercenaryStates.Clear();
        m_PackStates.Clear();
        m_SkillStates.Clear();
    }
}
