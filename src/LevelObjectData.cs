/*
 * Query layer over the level container asset, which is loaded from Resources in the constructor.
 * Campaigns each hold a LevelObjects wrapper around an array of level descriptors, and every
 * method here walks or filters that nesting. Levels can be found by campaign position, by position
 * among campaigns of one type, by campaign name, by level name, or by a packed mission id whose
 * second byte is the campaign index and low byte the level index. GetMissionIdByLevelObject builds
 * that id and GetLevelObjectByMissionId reads it back. Nothing is cached, so every call reads the
 * container again.
 */
using System;
using ArrayExtension;
using MissionScripting;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelObjectData
{
    /// <summary>
    /// Set once in the constructor; every query reads CampaignObjects from it.
    /// </summary>
    private readonly LevelObjectContainer _levelObjectContainer;

    public static string ContainerAssetName = "LevelObjectContainer";

    public LevelObjectData()
    {
        _levelObjectContainer = Resources.Load<LevelObjectContainer>(ContainerAssetName);
    }

    public CampaignObject[] GetCampaignObjects()
    {
        return _levelObjectContainer.CampaignObjects;
    }

    public CampaignObject[] GetCampaignObjects(CampaignObject.CampaignTypeEnum campaignType)
    {
        // Keeps the container order of the matching campaigns, so indices into this result count
        // only campaigns of that type.
        return _levelObjectContainer.CampaignObjects.Where(campaign => campaign.CampaignType == campaignType).ToArray();
    }

    public CampaignObject GetCampaignObject(string campaignName)
    {
        // Single throws if no campaign, or more than one, carries this name.
        return _levelObjectContainer.CampaignObjects.Single(campaign => campaign.Name == campaignName);
    }

    public CampaignObject GetCampaignObject(LevelObjectDescriptor levelObject)
    {
        CampaignObject[] campaigns = GetCampaignObjects();
        CampaignObject campaign = null;

        // The scan never stops early, so a level listed in several campaigns resolves to the last
        // of them; null is returned when no campaign contains it.
        campaigns.ForEach(camp =>
        {
            if (camp.LevelObjects.Items.Contains(levelObject))
            {
                campaign = camp;
            }
        });
        return campaign;
    }

    /// <summary>
    /// Get all level objects
    /// </summary>
    public LevelObjectDescriptor[] GetLevelObjects()
    {
        // Flattens the campaigns in container order, giving the same sequence as
        // GetAllLevelObjects.
        return _levelObjectContainer.CampaignObjects.SelectMany(campaign => campaign.LevelObjects.Items).ToArray();

    }

    /// <summary>
    /// Get level objects from campaign, which this level also contains
    /// </summary>
    public LevelObjectDescriptor[] GetLevelObjects(LevelObjectDescriptor levelObject)
    {
        // When no campaign contains the level, GetCampaignObject returns null and this dereference
        // throws.
        return GetCampaignObject(levelObject).LevelObjects.Items;
    }

    /// <summary>
    /// Get all levelObject from all campaigns
    /// </summary>
    public LevelObjectDescriptor[] GetAllLevelObjects()
    {
        // The first pass sums level counts to size the result exactly; the second copies each
        // campaign's items at write offset j. Example: campaigns with 3, 0 and 2 levels give
        // length 5, the empty one is skipped, and the third campaign lands at offset 3.
        int fullLength = 0;
        for (int i = 0; i < _levelObjectContainer.CampaignObjects.Length; i++)
        {
            fullLength += _levelObjectContainer.CampaignObjects[i].LevelObjects.Length;
        }
        LevelObjectDescriptor[] levelObjects = new LevelObjectDescriptor[fullLength];
        int j = 0;
        for (int i = 0; i < _levelObjectContainer.CampaignObjects.Length; i++)
        {
            int campaignLength = _levelObjectContainer.CampaignObjects[i].LevelObjects.Length;
            if (campaignLength > 0)
            {
                _levelObjectContainer.CampaignObjects[i].LevelObjects.Items.CopyTo(levelObjects, j);
                j += campaignLength;
            }
        }
        return levelObjects;
    }

    /// <summary>
    /// Get all levelObect from campaign with index campaignIndex
    /// </summary>
    public LevelObjectDescriptor[] GetLevelObjects(int campaignIndex)
    {
        // campaignIndex is a position in CampaignObjects regardless of campaign type; an
        // out-of-range index throws.
        return _levelObjectContainer.CampaignObjects[campaignIndex].LevelObjects.Items;
    }

    /// <summary>
    /// Get all levelObect from campaign with name campaignName
    /// </summary>
    public LevelObjectDescriptor[] GetLevelObjects(string campaignName)
    {
        // Throws when the name matches no campaign or more than one.
        return _levelObjectContainer.CampaignObjects.Single(campaign => campaign.Name == campaignName).LevelObjects.Items;
    }

    public LevelObjectDescriptor[] GetLevelObjects(int campaignIndex, CampaignObject.CampaignTypeEnum type)
    {
        // Here campaignIndex counts only campaigns of the given type, unlike GetLevelObjects(int).
        return GetCampaignObjects(type)[campaignIndex].LevelObjects.Items;
    }


    public LevelObjectDescriptor GetLevelObjectByLevelName(string levelName)
    {
        LevelObjectDescriptor resultObject = null;
        for (int i = 0; i < _levelObjectContainer.CampaignObjects.Length; i++)
        {
            // SingleOrDefault throws if one campaign holds two levels with this name. The first
            // campaign with a match wins, and null is returned when none matches.
            resultObject =
                GetLevelObjects(i).SingleOrDefault(
                    levelObject => levelObject.LevelName == levelName);
            if (resultObject != null)
            {
                return resultObject;
            }
        }
        return resultObject;
    }

    public LevelObjectDescriptor GetLevelObjectByMissionId(int missionId)
    {
        // Shift binds tighter than &, so bits 8 to 15 give the campaign index and bits 0 to 7 the
        // level index. Example: 515 (0x0203) gives campaign 2, level 3. The campaign index counts
        // all campaigns, whatever their type.
        int campaignIndex = missionId >> 8 & 255;
        int levelIndex = missionId & 255;

        return GetCampaignObjects()[campaignIndex].LevelObjects[levelIndex];
    }

    public int GetCampaignObjectIndex(CampaignObject campaignObject, CampaignObject.CampaignTypeEnum type)
    {
        // The result is relative to campaigns of this type, matching GetLevelObjects(int, type);
        // -1 means not found.
        CampaignObject[] campaignObjects = GetCampaignObjects(type);
        for (int i = 0; i < campaignObjects.Length; i++)
        {
            CampaignObject campaign = campaignObjects[i];
            if (campaign.Equals(campaignObject))
            {
                return i;
            }
        }
        return -1;
    }

    public uint GetMissionIdByLevelObject(LevelObjectDescriptor levelObject)
    {
        CampaignObject[] campaignObjects = GetCampaignObjects();
        // Inverse of GetLevelObjectByMissionId: the campaign index goes into the second byte and
        // the level index into the low byte, e.g. campaign 1, level 4 gives 260. Levels are
        // matched by reference, and 0 is returned when no campaign holds the level, the same value
        // as campaign 0, level 0.
        for (uint i = 0; i < campaignObjects.GetLength(); i++)
        {
            CampaignObject campaign = campaignObjects[i];
            for (uint j = 0; j < campaign.LevelObjects.Items.GetLength(); j++)
            {
                // Compare references
                if (levelObject == campaign.LevelObjects.Items[j])
                {
                    return j + (i << 8);
                }
            }
        }
        return 0;
    }

    public int GetLevelObjectIndex(LevelObjectDescriptor levelObject)
    {
        // The index is within the level's own campaign. This throws when no campaign contains the
        // level, and returns -1 when Equals matches no entry.
        LevelObjectDescriptor[] levelObjects = GetLevelObjects(levelObject);
        for (int i = 0; i < levelObjects.Length; i++)
        {
            LevelObjectDescriptor level = levelObjects[i];
            if (level.Equals(levelObject))
            {
                return i;
            }
        }
        return -1;
    }

    public int GetLevelObjectIndex(string levelName)
    {
        // Resolves the name first, so duplicate names inside one campaign throw here.
        return GetLevelObjectIndex(GetLevelObjectByLevelName(levelName));
    }

    public LevelObjectDescriptor GetLastLevel()
    {
        // Looks only at the first campaign and returns its final level, or null when there are no
        // campaigns or that campaign is empty.
        if (_levelObjectContainer.CampaignObjects.GetLength() == 0)
        {
            return null;
        }
        LevelObjects levelObjects = _levelObjectContainer.CampaignObjects[0].LevelObjects;
        if (levelObjects.IsEmpty())
        {
            return null;
        }
        return levelObjects[levelObjects.Length - 1];
    }

    public LevelObjectDescriptor GetTutorialLevel()
    {
        // Searched by name across all campaigns; null if the configured name matches no level.
        return GetLevelObjectByLevelName(_levelObjectContainer.TutorialLevelName);
    }

    public int GetObjectivesCount()
    {
        // Counts objectives over singleplayer campaigns only, leaving out the tutorial level.
        // GetTutorialLevel is evaluated again for each level as the query is enumerated.
        IEnumerable<LevelObjectDescriptor> allLevels = GetCampaignObjects(CampaignObject.CampaignTypeEnum.Singleplayer).SelectMany(campaign => campaign.LevelObjects.Items).Where(level => level.Equals(GetTutorialLevel()) == false);
        return allLevels.SelectMany(levelObject => levelObject.Objectives.Items).Count();
    }

    public float HardModePowerReqMultiplier
    {
        // Used by LevelObjectDescriptor.GetRecomendedPower in hard mode.
        get { return _levelObjectContainer.HardModePowerReqMultiplier; }
    }

    public int GetUnlockLevelCount()
    {
        // Reads each level's LevelLockState, which consults live game state, so the count reflects
        // current progress.
        return GetLevelObjects().Count(levelObject => levelObject.LevelLockState == LevelLockStateEnum.UNLOCK);
    }
}
