/*
 * Holds one integer amount per currency type for a reward. The amounts are kept in an array
 * indexed by the ArmoryPriceType value and sized by PlayerFund.PriceTypeEnumExposer.Count. The
 * array is built lazily from the inspector list on first access to Funds. Every other member reads
 * and writes through Funds, so that build happens before any change.
 */
using System;
using System.Collections.Generic;

using ArrayExtension;
using NetClient.SharedTypes;

[Serializable]
public class PlayerPureReward
{
    [Serializable]
    public class CurrencyPair
    {
        // We use list (not array) because Unity inspector can't show arrays correctly
        // See http://answers.unity3d.com/questions/270967/multidimensional-array-not-showing-in-inspector.html
        
        public ArmoryPriceType PriceType;
        public int Amount;
    }
    /// <summary>
    /// Only the first build of Funds reads this list. Later edits to it do not reach the amounts.
    /// </summary>
    public List<CurrencyPair> FundList_INSPECTOR_ONLY;
    [NonSerialized]
    int[] m_Funds;
    public PlayerPureReward()
    {
    }

    public PlayerPureReward(List<CurrencyInfo> list)
    {
        ReadFrom(list, needClear:false);
    }

    public int[] Funds
    {
        get
        {
            // The array is built whenever its length reads as zero. Pairs of the same type add up,
            // so 10 and 5 give 15.
            if(m_Funds.GetLength() == 0)
            {
                m_Funds = new int[PlayerFund.PriceTypeEnumExposer.Count];
                if (FundList_INSPECTOR_ONLY != null)
                {                  
                    foreach (var pair in FundList_INSPECTOR_ONLY)
                    {
                        m_Funds[(int)pair.PriceType] += pair.Amount;
                    }
                }
            }
            return m_Funds;
        }
    }

    public void ReadFrom(List<CurrencyInfo> list, bool needClear = true)
    {
        if(needClear)
            Clear();

        foreach (CurrencyInfo item in list)
        {
            // Each currency is overwritten, not added. If the list repeats a type, its last entry
            // wins, and types missing from the list keep their values unless needClear was set.
            Funds[(int)item.CurrencyType] = item.Count;
        }
    }

    public int this[ArmoryPriceType type]
    {
        get { return Funds[(int)type]; }
        set { Funds[(int)type] = value; }
    }

    public virtual void Clear()
    {
        for (int i = 0; i < PlayerFund.PriceTypeEnumExposer.Count; ++i)
        {
            Funds[i] = 0;
        }
    }

    public void Assign(PlayerFund value)
    {
        for (int i = 0; i < PlayerFund.PriceTypeEnumExposer.Count; ++i)
        {
            // The wallet's pocket values are copied over every currency slot.
            Funds[i] = value.Pocket[i].Val;
        }
    }
    
    public void Add(PlayerPureReward item)
    {
        int[] cur = Funds;
        int[] add = item.Funds;

        for (int i = 0; i < PlayerFund.PriceTypeEnumExposer.Count; ++i)
        {
            // The other reward's amounts are added into this reward's own array and the other
            // reward is left unchanged.
            cur[i] += add[i];
        }
    }
}
