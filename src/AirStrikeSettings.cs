/*
 * Serializable settings holding the bomb count for an air strike.
 */
using System;

[Serializable]
public class AirStrikeSettings
{
    public int BombCount;
}
