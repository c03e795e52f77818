/*
 * Asset listing the campaign entries plus the tutorial level name, the hard-mode power multiplier
 * and the energy costs for each campaign difficulty and for multiplayer.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelObjectContainer : ScriptableObject
{
    public string TutorialLevelName;

    public float HardModePowerReqMultiplier;

    public CampaignObject[] CampaignObjects;

    public int CampaignNormalEnergyRequirments = 10;
    public int CampaignHardEnergyRequirments = 15;
    public int CampaignVeryHardEnergyRequirments = 20;

    public int MultiplayerEnergyRequirments = 10;
}
