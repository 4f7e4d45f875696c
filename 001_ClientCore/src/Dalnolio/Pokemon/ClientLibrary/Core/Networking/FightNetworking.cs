/*
 * Sends fight and stage requests to the server from coroutines and passes successful replies to
 * GameManager.Instance.FightLogic. Each coroutine builds a request body and waits for the
 * inherited CoSendRequest to finish, giving it a command code and a callback. It then yields the
 * entry in LastGameErrorCodeByCommand for that command, which becomes the coroutine's last value.
 * Most callbacks return early when the header status is not Ok or the response Result is not Ok.
 * FightLogic is changed only after both checks pass, so a failed request leaves client fight state
 * as it was.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking {
  using System.Collections;
  using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
  using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
  using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
  using Dalnolio.Pokemon.ServerClientShared.Net;
  using Dalnolio.Pokemon.ServerClientShared.Net.Request;
  using Dalnolio.Pokemon.ServerClientShared.Net.Response;
  using static Dalnolio.Pokemon.ServerClientShared.Net.CommandCodes;
  public class FightNetworking : NetworkingBase {
    public FightNetworking ()
    { }
    #region Test

    /// <summary>
    /// Always returns default, which is null for a class body and a zeroed value for a struct,
    /// whatever the command or request.
    /// </summary>
    protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody> (CommandCodes command, PacketBodyBase requestPacketBody)
    { return default (TResponseBody); }

    #endregion Test

    #region C2S

    /// <summary>
    /// The stage number travels as ChangeStageRequest.StageNum, and the caller reads the outcome
    /// from the coroutine's final yielded value.
    /// </summary>
    internal IEnumerator CoChangeStage (byte _stageNum)
    { var request = new ChangeStageRequest ();
      request.StageNum = _stageNum;
      yield return this.StartCoroutine (this.CoSendRequest<ErrorCodeResponse> (CMD_CHANGE_STAGE, request, this.ChangeStageResponseCallback));
      // This lookup runs only after the nested send coroutine has completed, so it reads the code
      // stored for this command at that moment. The value is boxed so that a caller stepping the
      // enumerator sees it as Current.
      yield return (object)this.LastGameErrorCodeByCommand[CMD_CHANGE_STAGE]; }

    private void ChangeStageResponseCallback (NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
    { if (header.StatusCode != ProtocolStatusCodes.Ok)
        return ;

      if (response.Result != ServerClientShared.Definations.GameErrorCode.Ok)
        return ; }

    /// <summary>
    /// Takes no parameters and sends an EmptyRequest. The returned record replaces the client's
    /// fight record through SetFightRecord.
    /// </summary>
    internal IEnumerator CoGetOnlineStageFightRecord ()
    { yield return this.StartCoroutine (this.CoSendRequest<FightInStageResponse> (CMD_ONLINE_STAGE_FIGHT_RECORD, new EmptyRequest (), this.GetOnlineStageFightRecord));
      yield return (object)this.LastGameErrorCodeByCommand[CMD_ONLINE_STAGE_FIGHT_RECORD]; }

    private void GetOnlineStageFightRecord (NetworkRequestStatus status, IPacketHeader header, FightInStageResponse response)
    { if (header.StatusCode != ProtocolStatusCodes.Ok)
        return ;

      if (response.Result != ServerClientShared.Definations.GameErrorCode.Ok)
        return ;

      GameManager.Instance.FightLogic.SetFightRecord (response); }

    /// <summary>
    /// Uses the same ChangeStageRequest body as a stage change, with only the command code telling
    /// the two apart. The reply is a FightInStageResponse, the same type the fight-record request
    /// gets.
    /// </summary>
    internal IEnumerator CoFightWithStageBoss (byte _stageNum)
    { var request = new ChangeStageRequest ();
      request.StageNum = _stageNum;
      yield return this.StartCoroutine (this.CoSendRequest<FightInStageResponse> (CMD_FIGHT_WITH_STAGE_BOSS, request, this.FightWithStageBossResponseCallback));
      yield return (object)this.LastGameErrorCodeByCommand[CMD_FIGHT_WITH_STAGE_BOSS]; }

    private void FightWithStageBossResponseCallback (NetworkRequestStatus status, IPacketHeader header, FightInStageResponse response)
    { if (header.StatusCode != ProtocolStatusCodes.Ok)
        return ;

      if (response.Result != ServerClientShared.Definations.GameErrorCode.Ok)
        return ;

      GameManager.Instance.FightLogic.FightBossRecord (response); }

    /// <summary>
    /// Sweeping sends the same single-byte stage body as a boss fight but expects a
    /// SweepStageBossResponse.
    /// </summary>
    internal IEnumerator CoSweepStageBoss (byte _stageNum)
    { var request = new ChangeStageRequest ();
      request.StageNum = _stageNum;
      yield return this.StartCoroutine (this.CoSendRequest<SweepStageBossResponse> (CMD_SWEEP_STAGE_BOSS, request, this.SweepStageBossResponseCallback));
      yield return (object)this.LastGameErrorCodeByCommand[CMD_SWEEP_STAGE_BOSS]; }

    private void SweepStageBossResponseCallback (NetworkRequestStatus status, IPacketHeader header, SweepStageBossResponse response)
    { if (header.StatusCode != ProtocolStatusCodes.Ok)
        return ;

      if (response.Result != ServerClientShared.Definations.GameErrorCode.Ok)
        return ;

      // Only the player changes and the game money from the reply reach FightLogic, and any other
      // fields of the response are not used here.
      GameManager.Instance.FightLogic.SweepStageBossAwardResult (response.PlayerChangesAfterFight, response.GameMoney); }

    internal IEnumerator CoQuickFightInStage ()
    { yield return this.StartCoroutine (this.CoSendRequest<QuickFightResponse> (CMD_QUICK_FIGHT_IN_STAGE, new EmptyRequest (), this.QuickFightInStageResponseCallback));
      yield return (object)this.LastGameErrorCodeByCommand[CMD_QUICK_FIGHT_IN_STAGE]; }

    private void QuickFightInStageResponseCallback (NetworkRequestStatus status, IPacketHeader header, QuickFightResponse response)
    { if (header.StatusCode != ProtocolStatusCodes.Ok)
        return ;

      if (response.Result != ServerClientShared.Definations.GameErrorCode.Ok)
        return ;

      GameManager.Instance.FightLogic.SetQucikFightInStageData (response); }

    /// <summary>
    /// The byte is sent unchanged in a SimpleByteRequest as the sell-equipment setting, and the
    /// reply carries only an error code.
    /// </summary>
    internal IEnumerator CoSetOnlineFightSellEquipment (byte value)
    { var request = new SimpleByteRequest ();
      request.Value = value;
      yield return this.StartCoroutine (this.CoSendRequest<ErrorCodeResponse> (CMD_SET_ONLINE_FIGHT_SELL_EQUIPMENT_CONFIG, request, this.SetOnlineFightSellEquipmentCallback));
      yield return (object)this.LastGameErrorCodeByCommand[CMD_SET_ONLINE_FIGHT_SELL_EQUIPMENT_CONFIG]; }

    private void SetOnlineFightSellEquipmentCallback (NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
    { if (header.StatusCode != ProtocolStatusCodes.Ok)
        return ;

      if (response.Result != ServerClientShared.Definations.GameErrorCode.Ok)
        return ; }

    internal IEnumerator CoGetStageStatus ()
    { yield return this.StartCoroutine (this.CoSendRequest<ViewStageStatusResponse> (CMD_QUEST_STAGE_STATUS, new EmptyRequest (), this.SetStageStatusCallback));
      yield return (object)this.LastGameErrorCodeByCommand[CMD_QUEST_STAGE_STATUS]; }

    private void SetStageStatusCallback (NetworkRequestStatus status, IPacketHeader header, ViewStageStatusResponse response)
    { if (header.StatusCode != ProtocolStatusCodes.Ok)
        return ;

      if (response.Result != ServerClientShared.Definations.GameErrorCode.Ok)
        return ;

      // FightLogic gets just the win and loss counts, in that order, from the stage status reply.
      GameManager.Instance.FightLogic.StageStatusResponse (response.StageWinCount, response.StageLossCount); }

    internal IEnumerator CoGetFristFightWithBossAward ()
    { yield return this.StartCoroutine (this.CoSendRequest<FristFightWithBossAwardResponse> (CMD_FRIST_FIGHT_WITH_BOSS_AWARD, new EmptyRequest (), this.GetFristFightWithBossAwardCallback));
      yield return (object)this.LastGameErrorCodeByCommand[CMD_FRIST_FIGHT_WITH_BOSS_AWARD]; }

    /// <summary>
    /// Unlike the other callbacks, this one checks only the request status. It does not look at the
    /// header status code or the response Result before passing the whole response to FightLogic.
    /// </summary>
    private void GetFristFightWithBossAwardCallback (NetworkRequestStatus status, IPacketHeader header, FristFightWithBossAwardResponse response)
    { if (status != NetworkRequestStatus.Ok)
        return ;

      GameManager.Instance.FightLogic.SetFristFightWithBossAward (response); }
    #endregion C2S
  } }
