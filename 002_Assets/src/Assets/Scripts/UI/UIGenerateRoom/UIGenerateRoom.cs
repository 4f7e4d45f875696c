/*
 * Drives the room list screen: it wires its buttons in Awake, then on start either redraws the
 * room info list already held by GameManager's GenerateRoomLogic or forces a fresh fetch. When
 * opened with a CreateGenerateRoomParameter whose IsFromPokemonDetails is set, it checks whether
 * the passed entity may create a room, then shows a confirmation hint or goes straight to the
 * details panel. While enabled it registers its handlers for refresh countdown, birth,
 * room-not-found and kick-off events on GenerateRoomLogic, and removes them on disable. The room
 * details and hint panels are child widgets that this class shows, hides and refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIGenerateRoom
{
    internal class UIGenerateRoom : UIBase
    {
        /// <summary>
        /// Set in Awake and not cleared by any shown code, so Instance returns the most recently
        /// awakened screen, even after that screen is destroyed.
        /// </summary>
        private static UIGenerateRoom _instance;

        /// <summary>
        /// Filled in OnStartInternal from the open parameter and read later by the hint confirm
        /// callbacks, so those callbacks rely on OnStartInternal having run first.
        /// </summary>
        private Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon tmPokemon;

        #region 非静态成员变量

        public UIButton btnSearch;
        public UIButton btnMyRoom;
        public UIButton btnRefresh;
        public UIGrid grdRoomList;
        /// <summary>
        /// Fixed pool of entry widgets taken from the grid once in Awake; GenerateRoomCallback
        /// fills the first entries from the room list and hides the rest, so the pool size caps how
        /// many rooms are drawn.
        /// </summary>
        private List<UIGenerateRoomEntry> _generateRoomList;
        public UIGenerateRoomDetails GenerateRoomDetails;
        public UIGenerateRoomHint GenerateRoomHint;
        public UIButton btnExit;
        #endregion

        #region 静态成员变量
        public static UIGenerateRoom Instance
        {
            get { return _instance; }
        }
        #endregion

        #region override方法

        private void Awake()
        {
            _instance = this;
            // Each handler is assigned with = rather than +=, replacing any click handler already
            // on that listener.
            UIEventListener.Get(btnSearch.gameObject).onClick = btnSearch_Click;
            btnSearch.transform.FindChild("Label").GetComponent<UILabel>().text = @_("搜索");
            UIEventListener.Get(btnMyRoom.gameObject).onClick = btnMyRoom_Click;
            btnMyRoom.transform.FindChild("Label").GetComponent<UILabel>().text = @_("我的房间");
            UIEventListener.Get(btnRefresh.gameObject).onClick = btnRefresh_Click;
            // The refresh label starts at a zero countdown; UpdateRefreshButton rewrites it
            // whenever GenerateRoomLogic reports a new count.
            btnRefresh.transform.FindChild("Label").GetComponent<UILabel>().text = @_("刷新0秒");
            // Unity's GetComponentsInChildren without includeInactive skips inactive objects, so
            // entries must be active at Awake to join the pool; InitializeComponents hides them
            // afterwards.
            _generateRoomList = grdRoomList.GetComponentsInChildren<UIGenerateRoomEntry>().ToList();
            UIEventListener.Get(btnExit.gameObject).onClick = btnExit_Click;
        }

        private void btnExit_Click(GameObject go)
        {
            UIManager.Instance.HideUI(Id);
        }

        public override System.Collections.IEnumerator CoOnLoad(IUIParameter paramter)
        {
            // The loaded object is assigned directly as the details panel's texture, and the
            // coroutine yields until that load finishes.
            DebugLog.LogDebug(OperatorBase.CoreSetting.MaleGenerateItem);
            yield return
                StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D,string>(
                    GameManager.Instance.GenerateRoomLogic.GenerateItemAssetId,
                    (id,o,texture2D,resourceLoadResult,data)=>GenerateRoomDetails.texGenerateItem.mainTexture = o));
        }

        /// <summary>
        /// Starts from a blank state: every pooled entry and both panels are hidden, and the My
        /// Room button is set from the stored room id.
        /// </summary>
        protected override void InitializeComponents()
        {
            for (int i = 0; i < _generateRoomList.Count; i++)
            {
                UITools.Instance.HideGameObject(_generateRoomList[i].gameObject);
            }
            UITools.Instance.HideGameObject(GenerateRoomDetails.gameObject, GenerateRoomHint.gameObject);
            UpdateState_btnMyRoom();
        }

        protected override void OnStartInternal(IUIParameter param)
        {


            // A non-empty cached list is redrawn without a server call; a null or empty list falls
            // through to a forced fetch.
            if (GameManager.Instance.GenerateRoomLogic.GenerateRoomInfoList != null &&
                GameManager.Instance.GenerateRoomLogic.GenerateRoomInfoList.Count > 0)
            {
                DebugLog.LogDebug(string.Format(@_("列表不为空，孵化房列表长度：{0}"), GameManager.Instance.GenerateRoomLogic.GenerateRoomInfoList.Count));
                GenerateRoomCallback();
            }
            else
            {
                DebugLog.LogDebug(string.Format(@_("强制获取孵化房列表")));
                // Calls the click handler directly, which starts CoGetGenerateRoomList with
                // isForceGet true.
                btnRefresh_Click(btnRefresh.gameObject);
            }

            // The creation flow runs only when a CreateGenerateRoomParameter arrives with
            // IsFromPokemonDetails set; otherwise the screen just shows the list.
            if (param != null && (param as CreateGenerateRoomParameter).IsFromPokemonDetails)
            {
                tmPokemon = (param as CreateGenerateRoomParameter).Pokemon;
                if (tmPokemon != null)
                {
                    // Eligibility is checked against the computed server time; any code other than
                    // Ok shows its tip inside IsGameErrorCodeOk and stops the flow here.
                    GameErrorCode innerState = GameManager.Instance.GenerateRoomLogic.CanCreateGenerateRoom(tmPokemon,
                        GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());
                    if (!IsGameErrorCodeOk(innerState))
                    {
                        return;
                    }
                    // Four outcomes: buy and item both set show the price and the held item count
                    // with SpendRealMoneyBuyGenerateCountCallback as confirm; buy alone shows only
                    // the price; item alone shows the item count with
                    // PrepareCreateRoomWithNotSendRequest as confirm; neither opens the details
                    // panel at once.
                    if (GameManager.Instance.GenerateRoomLogic.buyGenerateCount)
                    {
                        if (GameManager.Instance.GenerateRoomLogic.useItem)
                        {
                            UITools.Instance.ShowGameObject(GenerateRoomHint.gameObject);
                            // The count of the item id named by MaleGenerateItem fills the hint
                            // text, and itemNum > 0 is passed so the hint knows whether at least
                            // one is held.
                            int itemNum = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(OperatorBase.CoreSetting.MaleGenerateItem);
                            GenerateRoomHint.UpdateData(
                                string.Format(@_(
                                "孵化次数不足，是否花费{0}钻石购买并使用1次孵化次数？\n雄性精灵孵化需要提供1个孵化道具，当前剩余{1}个道具。未孵化成功道具将被退回。"),
                                GameManager.Instance.GenerateRoomLogic.useRealMoney,
                                itemNum),
                                UIGenerateRoomHint.HintType.GenerateHint,
                                SpendRealMoneyBuyGenerateCountCallback,
                                itemNum > 0);
                        }
                        else
                        {
                            UITools.Instance.ShowGameObject(GenerateRoomHint.gameObject);
                            GenerateRoomHint.UpdateData(
                                string.Format(@_("孵化次数不足，是否花费{0}钻石购买并使用1次孵化次数？"),
                                                    GameManager.Instance.GenerateRoomLogic.useRealMoney),
                                                    UIGenerateRoomHint.HintType.GenerateHint,
                                                    SpendRealMoneyBuyGenerateCountCallback);
                        }

                    }
                    else
                    {
                        if (GameManager.Instance.GenerateRoomLogic.useItem)
                        {
                            UITools.Instance.ShowGameObject(GenerateRoomHint.gameObject);
                            int itemNum = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(OperatorBase.CoreSetting.MaleGenerateItem);
                            GenerateRoomHint.UpdateData(
                                string.Format(@_(
                                "雄性精灵孵化需要提供1个孵化道具，当前剩余{0}个道具。未孵化成功道具将被退回。"),
                                itemNum),
                                UIGenerateRoomHint.HintType.GenerateHint,
                                PrepareCreateRoomWithNotSendRequest,
                                itemNum > 0);
                        }
                        else
                        {
                            PrepareCreateRoomWithNotSendRequest();
                        }

                    }

                }
                else
                {
                    // Reached when the parameter asks for creation but carries no entity; the tip
                    // is shown and nothing else happens.
                    UIManager.Instance.ShowTipBox(@_("所传参数CreateGenerateRoomParameter的Pokemon为null"));
                    return;
                }
            }

        }

        /// <summary>
        /// Three handlers are assigned and one is added with +=; OnDisableInternal must mirror each
        /// one, or repeated enable cycles would stack NotFoundRoomCallback and show its tip several
        /// times per event.
        /// </summary>
        protected override void OnEnableInternal()
        {
            GameManager.Instance.GenerateRoomLogic.UpdateButtonLabelCallback = UpdateRefreshButton;
            GameManager.Instance.GenerateRoomLogic.HasPokemonBornAction = HasPokemonBornCallback;
            GameManager.Instance.GenerateRoomLogic.RoomNotFoundAction += NotFoundRoomCallback;
            GameManager.Instance.GenerateRoomLogic.PokemonKickOffAction = PokemonKickOffCallback;
        }

        protected override void OnDisableInternal()
        {
            GameManager.Instance.GenerateRoomLogic.UpdateButtonLabelCallback = null;
            GameManager.Instance.GenerateRoomLogic.HasPokemonBornAction = null;
            GameManager.Instance.GenerateRoomLogic.RoomNotFoundAction -= NotFoundRoomCallback;
            GameManager.Instance.GenerateRoomLogic.PokemonKickOffAction = null;
        }

        protected override void OnDestroyInternal()
        {
        }

        #endregion

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        #region 非override方法

        /// <summary>
        /// Adds one creation count to the local entity before preparing the room, so the prepared
        /// room sees the bought count; the hint closes at once while the prepare coroutine keeps
        /// running.
        /// </summary>
        private void SpendRealMoneyBuyGenerateCountCallback()
        {
            tmPokemon.CanGeneratePokemonCount++;
             StartCoroutine(GameManager.Instance.GenerateRoomLogic.CoPerpareForCreateRoom(tmPokemon, PerpareForCreateRoomCallback));
            UITools.Instance.HideGameObject(GenerateRoomHint.gameObject);
        }

        /// <summary>
        /// Marks the logic state as creating and builds the current room locally from tmPokemon
        /// without a server request, then shows the details panel with that data.
        /// </summary>
        private void PrepareCreateRoomWithNotSendRequest()
        {
            GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState = GenerateRoomOperations.GenerateRoomState.CreateGenerateRoom;

            GameManager.Instance.GenerateRoomLogic.SetCurrentGenerateRoomFromUi(tmPokemon);

            UITools.Instance.ShowGameObject(GenerateRoomDetails.gameObject);
            GenerateRoomDetails.UpdateData();

        }

        private void PerpareForCreateRoomCallback()
        {
            UITools.Instance.ShowGameObject(GenerateRoomDetails.gameObject);
            GenerateRoomDetails.UpdateData();
        }

        /// <summary>
        /// A room id of 0 means the player has no room, so the button is enabled only for a
        /// non-zero id; the callbacks that change or clear the id call this again.
        /// </summary>
        internal void UpdateState_btnMyRoom()
        {
            btnMyRoom.isEnabled = ClientApplication.Instance.CurrentPlayer.GenerateRoomId != 0;
        }

        private void btnSearch_Click(GameObject go)
        {
            UITools.Instance.ShowGameObject(GenerateRoomHint.gameObject);
            GenerateRoomHint.UpdateData(@_("请输入房间号"), UIGenerateRoomHint.HintType.RoomSearch);
        }

        /// <summary>
        /// Rechecks the id, since the click can arrive before the button state is refreshed; a
        /// non-zero id enters that room and shows the details panel through EnterMyRoom.
        /// </summary>
        private void btnMyRoom_Click(GameObject go)
        {
            if (ClientApplication.Instance.CurrentPlayer.GenerateRoomId == 0)
            {
                UIManager.Instance.ShowTipBox(@_("您没有创建或加入的房间。"));
                return;
            }
            else
            {
                StartCoroutine(
                    GameManager.Instance.GenerateRoomLogic.CoEnterRoom(
                        ClientApplication.Instance.CurrentPlayer.GenerateRoomId, EnterMyRoom));
            }
        }

        private void EnterMyRoom()
        {
            UITools.Instance.ShowGameObject(GenerateRoomDetails.gameObject);
            GenerateRoomDetails.UpdateData();
        }

        private void NotFoundRoomCallback()
        {
            UIManager.Instance.ShowTipBox(string.Format(@_("未找到房间。")));
            // Clears the stored room id so the My Room button disables on the following line and
            // later clicks take the no-room path.
            ClientApplication.Instance.CurrentPlayer.GenerateRoomId = 0;
            UpdateState_btnMyRoom();
        }

        private void PokemonKickOffCallback()
        {
            UIManager.Instance.ShowTipBox(string.Format(@_("您提交的精灵已被房主退回。")));
            // Same reset as NotFoundRoomCallback: once the owner returns the entity, the player no
            // longer counts as in a room.
            ClientApplication.Instance.CurrentPlayer.GenerateRoomId = 0;
            UpdateState_btnMyRoom();
        }

        private void HasPokemonBornCallback()
        {
            UIManager.Instance.ShowTipBox(@_("已孵化出新宠物，请前往邮箱查收。"));
            // Only refreshes the button state; this callback leaves the room id unchanged.
            UpdateState_btnMyRoom();
        }

        private void btnRefresh_Click(GameObject go)
        {
            StartCoroutine(CoGetGenerateRoomList(true));

        }

        /// <summary>
        /// Runs the logic's fetch as a coroutine with a return value and waits for it; on success
        /// the list is drawn through GenerateRoomCallback, and on any other code a tip shows the
        /// code's text.
        /// </summary>
        private System.Collections.IEnumerator CoGetGenerateRoomList(bool isForceGet)
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoGenerateRoom(isForceGet,
                                                                                                         GenerateRoomCallback));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Ok)
            {
                UIManager.Instance.ShowTipBox(string.Format(@_("获取孵化房列表信息失败，{0}"),
                                                            GameManager.Instance.GetGameErrorCodeString(
                                                                co.ReturnValue)));
            }
        }


        /// <summary>
        /// Example: with 10 pooled entries and 3 rooms, entries 0 to 2 are shown and updated and
        /// entries 3 to 9 are shown then hidden at once; a null list gives length 0 and hides every
        /// entry.
        /// </summary>
        internal void GenerateRoomCallback()
        {
            var len = GameManager.Instance.GenerateRoomLogic.GenerateRoomInfoList == null
                          ? 0
                          : GameManager.Instance.GenerateRoomLogic.GenerateRoomInfoList.Count;
            for (int i = 0; i < _generateRoomList.Count; i++)
            {
                UITools.Instance.ShowGameObject(_generateRoomList[i].gameObject);
                if (i >= len)
                {
                    UITools.Instance.HideGameObject(_generateRoomList[i].gameObject);
                    continue;
                }
                _generateRoomList[i].UpdateData(GameManager.Instance.GenerateRoomLogic.GenerateRoomInfoList[i]);
            }

        }

        /// <summary>
        /// cdNum is a byte from 0 to 255; any value above 0 disables the button, and the label
        /// shows the count, so 5 reads as a five second wait and 0 re-enables refreshing.
        /// </summary>
        private void UpdateRefreshButton(byte cdNum)
        {
            if (cdNum > 0)
            {
                btnRefresh.isEnabled = false;
            }
            else
            {
                btnRefresh.isEnabled = true;
            }
            btnRefresh.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(@_("刷新{0}秒"), cdNum);
        }



        /// <summary>
        /// Returns true only for Ok; every other code shows one tip and returns false. Codes
        /// without their own branch fall back to the manager's text for that code.
        /// </summary>
        internal bool IsGameErrorCodeOk(GameErrorCode pgec)
        {
            if (pgec == GameErrorCode.Ok)
            {
                return true;
            }
            if (pgec == GameErrorCode.UnExpectError)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，所添加的宠物性别和房主一致"));
            }
            else if (pgec == GameErrorCode.HatchingRoomAlreadyFull)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，孵化房已满"));
            }
            else if (pgec == GameErrorCode.PokemonAlreadyAddToGenerateRoom)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，你已经在孵化房添加了宠物"));
            }
            else if (pgec == GameErrorCode.CannotDevoteBossPet)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，宠物已上阵"));
            }
            else if (pgec == GameErrorCode.MetamorphosisPokemonBanned)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，变异精灵无法孵化"));
            }
            else if (pgec == GameErrorCode.CannotDevoteLockedPet)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，精灵已锁定"));
            }
            else if (pgec == GameErrorCode.UseBuyCounter)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，孵化次数不足，且无法再购买"));
            }
            else if (pgec == GameErrorCode.NotReachTheLimitedCount)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，NotReachTheLimitedCount"));
            }
            else if (pgec == GameErrorCode.YuanbaoIsNotEnough)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，元宝不足"));
            }
            else if (pgec == GameErrorCode.CannotDevotePetLtMinLevel)
            {
                UIManager.Instance.ShowTipBox(@_("添加宠物失败，宠物未到达孵化等级"));
            }
            else
            {
                UIManager.Instance.ShowTipBox(@_(GameManager.Instance.GetGameErrorCodeString(pgec)));
            }

            return false;
        }

        #endregion



    }
}
