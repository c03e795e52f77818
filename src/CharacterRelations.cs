/*
 * Asset naming one character group and the groups that group treats as enemies or as friends.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterRelations : ScriptableObject
{	
    public CharacterGroup Group;
    public CharacterGroup[] Enemies;
    public CharacterGroup[] Friends;
}
