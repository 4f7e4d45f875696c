/*
 * Player-side client logic. Init caches player-related templates once. Public calls start
 * coroutines that run a Network.Player request, read Network.Player.LastGameErrorCode after the
 * yield and pass it to ProcessGameErrorCode. They then change Client state, switch the application
 * state or call the caller's callback. Some data (Players, Gallery, the redeem text, the avatar
 * upload time) is written by internal setters or methods and read by the waiting coroutine after
 * its yield, so it must be set before the network coroutine ends. Synchronous queries go straight
 * to SharedPlayerOperator and Client.CurrentPlayer, so they need a player to be selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class PlayerOperations : OperationsBase
    {
        /// <summary>
        /// A single Random instance is reused, so repeated calls to GetRandomPlayerName draw from
        /// one sequence.
        /// </summary>
        private readonly System.Random _random = new System.Random();

        /// <summary>
        /// Template caches filled by Init. Until Init runs, the getters return null and
        /// GetRandomPlayerName throws on the null lists.
        /// </summary>
        private List<PlayerNamePrefixTemplate> _namePrefixes;
        private List<PlayerNamePostfixTemplate> _namePostfixes;
        private List<VipTemplate> _vipTemplates;
        private List<VipBoxTemplate> _vipBoxTemplates;
        private List<RechargeTemplate> _rechargeTemplates;
        private List<GalleryTemplate> _galleryTemplates;

        /// <summary>
        /// Text taken from the redeem response by OnRedeem. CoRedeemCode resets it before each
        /// request, so an earlier code's message never reaches a new callback.
        /// </summary>
        private string _redeemErrorString;

        internal override void Init()
        {
            base.Init();

            _namePrefixes = TemplateManager.Instance.FindTemplateFromCache<PlayerNamePrefixTemplate>().ToList();
            _namePostfixes = TemplateManager.Instance.FindTemplateFromCache<PlayerNamePostfixTemplate>().ToList();
            // Sorted ascending by Level, so GetVipTemplates returns VIP levels in order. VIP boxes
            // are sorted by required VIP level and gallery entries by serial number, and that
            // fixes the order of CoGetGallery's result.
            _vipTemplates = TemplateManager.Instance.FindTemplateFromCache<VipTemplate>().OrderBy(x => x.Level).ToList();
            _vipBoxTemplates = TemplateManager.Instance.FindTemplateFromCache<VipBoxTemplate>().OrderBy(x => x.RequireVipLevel).ToList();
            _rechargeTemplates = TemplateManager.Instance.FindTemplateFromCache<RechargeTemplate>().ToList();
            _galleryTemplates = TemplateManager.Instance.FindTemplateFromCache<GalleryTemplate>().OrderBy(x => x.SerialNumber).ToList();
        }

        #region Properties

        /// <summary>
        /// 当前玩家的共享逻辑（选择玩家后创建）
        /// </summary>
        public PlayerOperator SharedPlayerOperator { get; internal set; }

        /// <summary>
        /// 本次登录是否刚刚创建了玩家
        /// </summary>
        public bool IsNewPlayer { get; set; }

        /// <summary>
        /// 服务器公告
        /// </summary>
        public string AnnounceText { get; set; }

        /// <summary>
        /// 当前服务器上账号拥有的玩家
        /// </summary>
        public PlayerEntitiesInServer Players { get; internal set; }

        /// <summary>
        /// 图鉴（收集过的宝可梦）
        /// </summary>
        public GalleryEntity Gallery { get; internal set; }

        #endregion

        #region Load / Select / Create Player

        /// <summary>
        /// 获取账号在当前服务器的玩家：没有玩家则进入创建玩家，有则选择第一个进入主界面
        /// </summary>
        public void GetPlayerList()
        {
            StartCoroutine(CoGetPlayerList());
        }

        private IEnumerator CoGetPlayerList()
        {
            yield return StartCoroutine(Network.Player.CoGetPlayerList());
            var err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);
            if (err != GameErrorCode.Success)
            {
                // GetPlayerList is handed to the error box as its action, so running it restarts
                // the whole flow from the list fetch.
                UIManager.Instance.ShowServerResultErrorMessageBox(GetPlayerList);
                yield break;
            }

            // Players is read after the list request has run. A null object and an empty list both
            // mean the account has no player here, and both lead to player creation.
            if (Players == null || Players.Players.Count == 0)
            {
                Client.SetApplicationState(ApplicationState.CreatePlayer);
                yield break;
            }

            // Only the first player in the list is selected; any others are not used by this flow.
            yield return StartCoroutine(Network.Player.CoSelectPlayer(Players.Players[0].PlayerId));
            err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);
            if (err != GameErrorCode.Success)
            {
                // A failed select also restarts from the list fetch, not just the select step.
                UIManager.Instance.ShowServerResultErrorMessageBox(GetPlayerList);
                yield break;
            }

            Client.SetApplicationState(ApplicationState.MainMenu);
        }

        /// <summary>
        /// 创建玩家，成功后进入主界面
        /// </summary>
        public void CreatePlayer(string playerName, string templateId, Action<GameErrorCode> callback)
        {
            StartCoroutine(CoCreatePlayer(playerName, templateId, callback));
        }

        private IEnumerator CoCreatePlayer(string playerName, string templateId, Action<GameErrorCode> callback)
        {
            yield return StartCoroutine(Network.Player.CoCreatePlayer(playerName, templateId));
            var err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);

            // The callback gets the code on success and on failure. On success it runs before the
            // switch to MainMenu.
            if (callback != null) callback(err);

            if (err == GameErrorCode.Success)
            {
                Client.SetApplicationState(ApplicationState.MainMenu);
            }
        }

        /// <summary>
        /// 检查玩家名字是否合法
        /// </summary>
        public GameErrorCode IsRoleNameValid(string playerName)
        {
            return PlayerNameChecker.ValidatePlayeName(playerName);
        }

        /// <summary>
        /// 随机生成玩家名字：前缀 + 与性别相符的后缀
        /// </summary>
        public string GetRandomPlayerName(bool isMale)
        {
            var gender = isMale ? GenderTypes.Male : GenderTypes.Female;
            // Only postfixes of the requested gender are candidates; prefixes are not filtered.
            var postfixes = _namePostfixes.Where(x => x.Gender == gender).ToList();

            // An empty list gives an empty part instead of an out-of-range index. For example,
            // with prefixes [A, B] and one male postfix x, Next(2) picks A or B and Next(1) is
            // always 0, so the name is Ax or Bx. With no templates at all the result is the empty
            // string.
            string prefix = _namePrefixes.Count == 0 ? string.Empty : _namePrefixes[_random.Next(_namePrefixes.Count)].Name;
            string postfix = postfixes.Count == 0 ? string.Empty : postfixes[_random.Next(postfixes.Count)].Name;
            return prefix + postfix;
        }

        #endregion

        #region Status

        /// <summary>
        /// 定时向服务器报告状态并取回变化
        /// </summary>
        public void UpdatePlayerStatus()
        {
            // Nothing here waits on the coroutine or reads its error code.
            StartCoroutine(Network.Player.CoUpdatePlayerStatus());
        }

        /// <summary>
        /// 挂机战斗获得的经验和金币
        /// </summary>
        internal void ProcessAutoFightTrophy(ExpAndLevel playerAddExp, PlayerAddGameMoney playerIncreaseGameMoney)
        {
            // Experience and money are applied independently. Each is skipped when its object is
            // null or its amount is zero.
            if (playerAddExp != null && playerAddExp.AddExp > 0)
            {
                uint detaExp;
                byte detaLevel;
                int changeFightPoint;
                // The experience, level and fight-point deltas come back through out parameters
                // that the call requires, but they are not used here.
                SharedPlayerOperator.IncreasePlayerExperince(playerAddExp.AddExp, out detaExp, out detaLevel, out changeFightPoint);
            }

            if (playerIncreaseGameMoney != null && playerIncreaseGameMoney.AddGameMoney > 0)
            {
                // AddGameMoney is passed as both amount arguments, with FightWithMinion as the
                // reason.
                SharedPlayerOperator.IncreaseGameMoney(playerIncreaseGameMoney.AddGameMoney, playerIncreaseGameMoney.AddGameMoney,
                    LogEventTypes.GameMoneyChangeReasons.FightWithMinion);
            }
        }

        /// <summary>
        /// 扫荡或挑战关底Boss胜利，消耗一次挑战次数
        /// </summary>
        internal void SweepFightWinBoss()
        {
            SharedPlayerOperator.SweepFightWinBoss();
        }

        /// <summary>
        /// 今天剩余的免费挑战Boss次数
        /// </summary>
        public int GetFightBossCount()
        {
            // Both counts are evaluated against GetCaculatedServerTime, so "today" follows that
            // calculated server time, not the device clock.
            return SharedPlayerOperator.LeftRefreeCount(Game.ServerTimerLogic.GetCaculatedServerTime());
        }

        /// <summary>
        /// 今天按VIP等级还可购买的挑战Boss次数
        /// </summary>
        public int GetLeftBuyFightCount()
        {
            // The number that can still be bought also depends on the current player's
            // VipTemplate.
            return SharedPlayerOperator.LeftBuyFightCount(Client.CurrentPlayer.VipTemplate,
                Game.ServerTimerLogic.GetCaculatedServerTime());
        }

        /// <summary>
        /// 按玩家等级，该出战位是否已开启
        /// </summary>
        public bool IsTeamSlotUnLocked(byte slot)
        {
            // Slots are zero-based. If the player's level opens 3 slots, slots 0 to 2 are unlocked
            // and slot 3 is not.
            return slot < SharedPlayerOperator.GetSlotCountByLevel(Client.CurrentPlayer.Level);
        }

        /// <summary>
        /// 背包中是否有比该部位已穿戴装备更强的装备
        /// </summary>
        public bool ExistBetterEquip(PlayerEquipmentPart part)
        {
            return Client.CurrentPlayer.HasStrongerEquipmentFor(part);
        }

        /// <summary>
        /// 是否提示可学习的绝技（新建玩家的首次游戏中不提示）
        /// </summary>
        public bool CanShowSkillLearnTip()
        {
            // Depends only on IsNewPlayer, so tips stay hidden as long as that flag remains true.
            return !IsNewPlayer;
        }

        #endregion

        #region Tutorial

        /// <summary>
        /// 完成一步新手教程
        /// </summary>
        public IEnumerator CoTutorialFinished(int serialNumber, Action callback)
        {
            yield return StartCoroutine(Network.Player.CoSendTutorialSerialNumber(serialNumber));
            var err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);
            // On failure the tutorial flag is not set and the callback never runs, so a caller
            // waiting on the callback gets no signal.
            if (err != GameErrorCode.Success) yield break;

            // The step is marked locally only after the server has accepted it.
            Client.CurrentPlayer.TutorialStatus.SetFlag(serialNumber);
            if (callback != null) callback();
        }

        /// <summary>
        /// 完成欢迎引导
        /// </summary>
        public IEnumerator CoWelcomeFinished(Action callback)
        {
            yield return StartCoroutine(Network.Player.CoSendFinishWelcome());
            var err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);
            // Like the tutorial step, the callback runs only on Success.
            if (err != GameErrorCode.Success) yield break;

            if (callback != null) callback();
        }

        #endregion

        #region Vip / Recharge Templates

        public List<VipTemplate> GetVipTemplates()
        {
            // The cached list itself is returned, so a caller that changes it changes what every
            // later caller sees.
            return _vipTemplates;
        }

        public List<VipBoxTemplate> GetVipBoxTemplates()
        {
            return _vipBoxTemplates;
        }

        public List<RechargeTemplate> GetRechargeTemplates()
        {
            return _rechargeTemplates;
        }

        #endregion

        #region Redeem Code

        /// <summary>
        /// 兑换礼包码，奖励通过邮件发放
        /// </summary>
        public void RedeemCode(string code, Action<GameErrorCode, string> callback)
        {
            StartCoroutine(CoRedeemCode(code, callback));
        }

        private IEnumerator CoRedeemCode(string code, Action<GameErrorCode, string> callback)
        {
            _redeemErrorString = string.Empty;
            yield return StartCoroutine(Network.Player.CoRedeemCode(code));
            var err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);
            // The text is whatever OnRedeem stored during the request. It is the empty string if
            // OnRedeem was not called.
            if (callback != null) callback(err, _redeemErrorString);
        }

        internal void OnRedeem(ExChangeCdKeyResponse response)
        {
            // A null response keeps the current text, which CoRedeemCode has already reset to
            // empty.
            if (response == null) return;
            _redeemErrorString = response.ErrorString;
        }

        #endregion

        #region Gallery

        /// <summary>
        /// 取得图鉴：每个图鉴模板及是否已收集
        /// </summary>
        public void GetGallery(Action<GameErrorCode, List<KeyValuePairClass<GalleryTemplate, bool>>> callback)
        {
            StartCoroutine(CoGetGallery(callback));
        }

        private IEnumerator CoGetGallery(Action<GameErrorCode, List<KeyValuePairClass<GalleryTemplate, bool>>> callback)
        {
            yield return StartCoroutine(Network.Player.CoGetGallery());
            var err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);

            // The callback always gets a non-null list. On error, or when Gallery was not filled,
            // the list is empty.
            var result = new List<KeyValuePairClass<GalleryTemplate, bool>>();
            if (err == GameErrorCode.Success && Gallery != null)
            {
                foreach (var template in _galleryTemplates)
                {
                    // Each gallery template is paired with whether Gallery has the flag for its
                    // serial number, in serial-number order.
                    result.Add(new KeyValuePairClass<GalleryTemplate, bool>(template, Gallery.HasFlag(template.SerialNumber)));
                }
            }

            if (callback != null) callback(err, result);
        }

        #endregion

        #region Avatar

        /// <summary>
        /// Server time of the last avatar upload, set by UpLoadAvatarIconResponse. It stays
        /// default(DateTime) until an upload response has been handled.
        /// </summary>
        private DateTime _uploadAvatarTime;

        /// <summary>
        /// 上传自定义头像图片
        /// </summary>
        public IEnumerator CoSendUpLoadAvatarIconRequest(byte[] imageBytes)
        {
            yield return StartCoroutine(Network.Player.CoUpLoadAvatarIcon(imageBytes));
            var err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);
            // The error code is yielded as the coroutine's last value, which is how this coroutine
            // reports its result to a caller that reads it.
            yield return err;
        }

        /// <summary>
        /// 保存玩家头像：默认头像用defaultIconId，自定义头像用uploadIconId
        /// </summary>
        public IEnumerator CoSendSaveAvatarPlayerInfo(string defaultIconId, string uploadIconId, bool isDefault, Action<DateTime> callback)
        {
            // Only one id is sent and stored: defaultIconId when isDefault is true, otherwise
            // uploadIconId.
            string iconId = isDefault ? defaultIconId : uploadIconId;
            yield return StartCoroutine(Network.Player.CoSaveAvatarPlayerInfo(iconId, isDefault));
            var err = Network.Player.LastGameErrorCode;
            ProcessGameErrorCode(err);
            if (err != GameErrorCode.Success) yield break;

            Client.CurrentPlayer.AvatarIconId = iconId;
            // The callback gets the stored upload time even when a default icon was chosen.
            if (callback != null) callback(_uploadAvatarTime);
        }

        internal void UpLoadAvatarIconResponse(DateTime uploadServerTime)
        {
            _uploadAvatarTime = uploadServerTime;
            // The time is kept in both places: the field feeds the save callback and CurrentPlayer
            // keeps it for the player.
            Client.CurrentPlayer.UploadAvatarTime = uploadServerTime;
        }

        #endregion
    }
}
