using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  /// <summary>
  /// The account a player logs in with.
  /// </summary>
  public class UserEntity : IUserEntity
  {
    private UserEntity() { }

    public bool IsClientEntity { get { return false; } }

    public Guid Id { get; set; }
    public string UserName { get; set; }
    public string NickName { get; set; }
    public DateTime RegisterTime { get; set; }
    public bool IsActivated { get; set; }
    public bool HasUserNameBound { get; set; }
    public DateTime BannedUntil { get; set; }
    public bool IsThirdParty { get; set; }

    /// <summary>
    /// Tokens of the third party account, if any.
    /// </summary>
    public ThirdPartyUserEntity ThirdPartyUser { get; set; }

    /// <summary>
    /// ThirdPartyUser is always created, even when IsThirdParty is false, so readers of an entity
    /// from this factory never meet null.
    /// </summary>
    public static UserEntity CreateUserEntityForNet()
    {
      UserEntity entity = new UserEntity();
      entity.ThirdPartyUser = new ThirdPartyUserEntity();
      return entity;
    }
  }
}
