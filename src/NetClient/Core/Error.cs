using System;

namespace NetClient.Core
{
    /// <summary>
    /// ошибки
    /// </summary>
    public enum Error : short
    {
        Ok = 0,
        /// <summary>
        /// Failures are negative and Ok is zero; new codes must fit in a short.
        /// </summary>
        NotEnoughCurrency = -6,
        AuthWrongPassword = -5,
        AuthNickIsEmpty = -4,
        OperationDenied = -3, 
        OperationInvalid = -2,
        InternalServerError = -1,        

        /// <summary>
        /// Kept at the top of the short range so it never collides with the negative error codes.
        /// </summary>
        InvalidAuthentication = Int16.MaxValue /// ошибка сервера, если токен авторизации битый или по нему не нашли пользователя 
    

    }
}
