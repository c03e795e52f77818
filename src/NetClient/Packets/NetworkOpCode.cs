namespace NetClient.Packets
{
    /// <summary>
    /// Type ids of the server packets whose handlers and monitors name them; each equals the
    /// CustomTypeId of its packet.
    /// </summary>
    public static class NetworkOpCode
    {
        public const int NS_PlayerLookAt = 7;
        public const int NS_PlayerWeapon = 9;
        public const int NS_HealthStatus = 11;
        public const int NS_ItemUse = 14;
        public const int NS_BattleFinished = 19;
        public const int NS_AchievementUpdate = 127;
    }
}
