/*
 * Declares the codes shared with the server: result codes, the byte keys used in Packet
 * dictionaries, and the sub-operation values stored under the SubOperationCode key.
 */
namespace AlienServer.Common
{
    /// <summary>
    /// Negative values are generic failures and 0 is Ok. Positive values report the outcome of a
    /// specific operation, whether it succeeded or not.
    /// </summary>
    public enum UnityReturnCode : short
    {
        InternalServerError = -1,

        OperationInvalid = -2,

        OperationDenied = -3,

        Ok = 0,

        PlayerIdAlreadyRegistred = 1,

        PlayerSuccesfullRegistred = 2,

        CannotFindPlayerByPlayerId = 3,

        PlayerLoginSuccesfull = 4,

        PlayerAlreadyInGame = 5,

        PlayerProfileNotFound = 6,

        GetLeaderBoardSuccess = 7
    }

    public enum UnityParameterCode : byte
    {
        UserId = 0,

        SubOperationCode = 1,

        UserName = 2,

        Password = 3,

        ChatText = 4,

        PlayerId = 5,

        TopCount = 6,
    }

    /// <summary>
    /// PlayerRegisterPacket and PlayerLoginPacket store PlayerRegister and LoginSecurely under
    /// SubOperationCode.
    /// </summary>
    public enum UnitySubOperationCode : byte
    {
        PlayerRegister = 0,

        LoginSecurely = 1,

        ChatText = 2,

        PingGameServer = 3,

        GetLeaderBoard = 4,
    }
}
