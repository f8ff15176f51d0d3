// Stand-in for the PlayFab client SDK's shared types (PlayFab.PlayFabSettings, PlayFabError, PlayFabErrorCode).
using System.Collections.Generic;
using System.Text;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    /// <summary>
    /// Numbered from zero here, unlike the SDK's fixed codes.
    /// </summary>
    public enum PlayFabErrorCode
    {
        ConnectionError,
        NotAuthenticated,
        InvalidParams,
        AccountNotFound,
        AccountBanned,
        InvalidUsernameOrPassword,
        InvalidEmailAddress,
        EmailAddressNotAvailable,
        UsernameNotAvailable,
        AccountAlreadyLinked,
        LinkedAccountAlreadyClaimed,
        InvalidFacebookToken,
        InvalidGoogleToken,
        ClientOutOfDate,
        ItemNotFound,
        StoreNotFound,
        InsufficientFunds,
        WrongVirtualCurrency,
        WrongPrice,
        UsersAlreadyFriends,
        InvalidReceipt,
        ReceiptAlreadyUsed
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

    }
}
