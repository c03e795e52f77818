/*
 * Tags a child model with the BonusType it shows, for lookup by BonusHolderController.
 */
using UnityEngine;

public class BonusHolderNodeSelector : MonoBehaviour
{
    public BonusType type;

    public BonusHolderNodeSelector()
    {

    }
}
