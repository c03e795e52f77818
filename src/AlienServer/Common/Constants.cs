/*
 * Declares the enums shared by the networking code: the host choices that ServerHostProvider maps
 * to connection strings, a one-member byte channel enum, and the PacketTypes tags that each
 * ICustomPacket reports.
 */
namespace AlienServer.Common
{
    public enum ServerHostTypes
    {
        Local,
        Develop,
        DevelopZZZ,
        ZLocal
    }

    public enum Channels : byte
    {
        /// <summary>
        /// Default is the only channel and has the value 0.
        /// </summary>
        Default
    }

    /// <summary>
    /// Values are implicit and follow declaration order, as the trailing comments record. The digit
    /// in a Reserved name is not its value: Reserved11 is 18. Inserting a member shifts every later
    /// tag.
    /// </summary>
    public enum PacketTypes
    {
        PlayerMoveFromToEvent, //0
        RoomSettings, //1
        CharacterStatePacket,//2
        LookAtPacket, //3
        RegularFirePacket, //4
        ExploDamagePacket, //5
        StartMatchPacket, //6
        WeaponReloadPacket, //7
        HealthStatusPacket, //8
        ThrowGrenadePacket, //9
        CharacterInfoPacket, //10
        BattleRoundStartPacket, //11
        BattleRoundEndPacket, //12
        BattleLoadedPacket, //13
        BattleAbortPacket, //14
        BattleStatsUpdatePacket, //15
        Reserved8, //16
        Reserved9, //17
        Reserved11, //18
        Reserved12, //19
        Reserved13, //20
        Reserved14, //21
        Reserved15, //22
        Reserved16, //23
        Reserved17, //24
        Reserved18, //25
        Reserved19, //26
        StartSlideMovePacket, //27
        StopSlideMovePacket, //28
        TakeCoverSlideMovePacket, //29
        SpawnPacket, //30
        Reserved24, //31
        Reserved25, //32
        Reserved26, //33
        Reserved27, //34
        Reserved28, //35
        Reserved29, //36
        Reserved30, //37
    }
}
