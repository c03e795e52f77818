namespace NetClient.Core
{
    /// <summary>
    /// Keys of the operation and event parameters; the game server listener uses the same keys
    /// as the literals 0 and 1.
    /// </summary>
    public enum ParameterCode : byte
    {
        Request = 0,
        Data = 1
    }
}
