namespace NetClient.Core
{
    /// <summary>
    /// Every packet goes out as Request (the game server listener sends the literal 0); Ping must
    /// differ from it, since a one-parameter reply to Ping is taken for the pong.
    /// </summary>
    public enum NetworkOperationCode : byte
    {
        Request = 0,
        Ping = 1
    }
}
