/*
 * Holds the tokens and user id obtained from an outside account provider, with the access token's
 * lifetime stored as an int.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class ThirdPartyUserEntity
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public int AccessTokenExpiresIn { get; set; }

        public string ThirdPartyUid { get; set; }
    }
}
