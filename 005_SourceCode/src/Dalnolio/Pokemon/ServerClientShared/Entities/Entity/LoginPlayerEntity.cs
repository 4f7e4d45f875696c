/*
 * Carries the minimal identity of a logged-in player: an id, a display name and a template id. The
 * factory is the only way to build one, and it stores all three values without checks, so null
 * names or template ids pass through.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  /// <summary>
  /// Provide basic login infomation.
  /// </summary>
  public class LoginPlayerEntity
  {
    private Guid _playerId;
    private string _name;
    private string _templateId;

    private LoginPlayerEntity() { }

    public Guid PlayerId { get { return _playerId; } set { _playerId = value; } }
    public string PlayerName { get { return _name; } set { _name = value; } }
    public string TemplateId { get { return _templateId; } set { _templateId = value; } }

    public override string ToString()
    {
      // Example: name "Ash" and template "t1" give "PlayerId:<guid>, Name:Ash, TemplateId:t1"; a
      // null name prints as an empty string.
      return string.Format("PlayerId:{0}, Name:{1}, TemplateId:{2}", PlayerId, PlayerName, TemplateId);
    }

    public static LoginPlayerEntity CreateLoginPlayerEntity(Guid playerId, string name, string templateId)
    {
      LoginPlayerEntity entity = new LoginPlayerEntity();
      entity.PlayerId = playerId;
      entity.PlayerName = name;
      entity.TemplateId = templateId;
      return entity;
    }
  }
}
