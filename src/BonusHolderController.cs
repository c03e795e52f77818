/*
 * Shows a bonus model on a character and hands that bonus out when the player headshots the
 * character. Awake hooks the host's pre-damage event and builds a table of child models indexed by
 * BonusType value. SetBonusModel then shows one entry of that table and hides the rest.
 */
using UnityEngine;
using ArrayExtension;

public class BonusHolderController : MonoBehaviour
{
    public Transform        BonusNode;
    private BaseCharacterController m_Host;
    private GameObject[]    m_BonusModels;

    public BonusHolderController()
    {

    }

    private void Awake()
    {
        m_Host = GetComponent<BaseCharacterController>();
        // Every pre-damage event marks the next damage as ignored, so the holder takes no damage.
        // Only a player hit to the head removes the bonus node and triggers the carried bonus.
        m_Host.CharacteristicsController.OnPreReceiveDamage.Subscribe((GameEvents.EventInfo e) => {
            m_Host.CharacteristicsController.IgnoreNextDamage = true;

            WeaponHitInfo Info = m_Host.CharacteristicsController.LastHitInfo;
            if (Info != null)
            {
                if (Info.DamagerGroup != CharacterGroup.Player)
                    return;

                if (Info.BodyPart == BodyPart.HEAD)
                {
                    BonusNode.gameObject.SetActive(false);

                    BonusController BController = MainController.Instance.BattleController.BonusController;
                    BController.ActivateCarriedBonus();
                    BController.CancelBonusHolder(8f);
                }
            }
        });

        FillBonusNodeModels();
    }

    private void FillBonusNodeModels()
    {
        var bonuses = System.Enum.GetValues(typeof(BonusType));
        int n = 0;
        for (int i = 0; i < bonuses.Length; i++)
        {
            if ((int)bonuses.GetValue(i) > n)
                n = (int)bonuses.GetValue(i);
        }
        // Sized by the largest enum value plus one so values index the array directly, e.g. values
        // 0, 1 and 2 give length 3.
        m_BonusModels = new GameObject[n + 1];
        for (int i = 0; i < bonuses.Length; i++)
        {
            m_BonusModels[i] = null;
        }

        BonusHolderNodeSelector[] comps = this.gameObject.GetComponentsInChildren<BonusHolderNodeSelector>(true);
        foreach (BonusHolderNodeSelector c in comps)
        {
            // A later selector with the same type overwrites an earlier one in its slot.
            m_BonusModels[(int)c.type] = c.gameObject;
        }
    }

    public void SetBonusModel(BonusType type)
    {
        int n = m_BonusModels.GetLength();
        if (n == 0)
            return;

        int t = (int)type;
        for (int i = 0; i < n; i++)
        {
            if (m_BonusModels[i])
                m_BonusModels[i].SetActive(t == i);
        }
    }
}
