/*
 * Names standard Win32 system error codes by their numeric values, so a native return code can be
 * cast to this enum and compared; a code not listed here still casts but matches no member. With
 * no access modifier the enum is internal to its assembly.
 */
namespace LanvaRen.ViewModels.Utility
{
    enum NetError
    {
        ERROR_SUCCESS = 0,
        ERROR_ACCESS_DENIED = 5,
        ERROR_INVALID_ACCESS = 12,
        ERROR_INVALID_DRIVE = 15,
        ERROR_BAD_NETPATH = 53,
        ERROR_INVALID_PASSWORD = 86,
        ERROR_INVALID_PARAMETER = 87,
        ERROR_SESSION_CREDENTIAL_CONFLICT = 1219,
        ERROR_REMOTE_SESSION_LIMIT_EXCEEDED = 1220,
        ERROR_NO_NETWORK = 1222,
        ERROR_CANCELLED = 1223,
        ERROR_CONNECTION_REFUSED = 1225,
        ERROR_HOST_UNREACHABLE = 1232,
        ERROR_LOGON_FAILURE = 1326,
        ERROR_ACCOUNT_RESTRICTION = 1327,
        ERROR_INVALID_LOGON_HOURS = 1328,
        ERROR_PASSWORD_EXPIRED = 1330,
        ERROR_ACCOUNT_DISABLED = 1331
    }
}
