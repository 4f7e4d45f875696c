/*
 * Right-side card of the generate room. Its content and buttons follow the room state held in
 * GenerateRoomLogic.enmGenerateRoomState. For the room creator, UpdateData first runs
 * UpdatePageInfo, which pages through the creator's own pokemon and then other players' requests,
 * picks the pair for the current page and sets the state to Requester or Creator; other players
 * simply see the pair passed in. After the base fills the card, a switch on the state decides
 * which panels, hints and buttons are visible. Cancel, kick and add requests run as
 * GenerateRoomLogic coroutines, whose callbacks refresh this card and the room details.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using static Dalnolio.Pokemon.ClientLibrary.Core.Operations.GenerateRoomOperations;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Assets.Scripts.UI.UIGenerateRoom
{
    internal class UIGeneratePlayerPokemonR : UIGeneratePlayerPokemonBase
    {
        /// <summary>
        /// 按钮-退回申请 btnReturnRequest
        /// </summary>    
        public UIButton btnReturnRequest;
        /// <summary>
        /// 父对象-宠物（无） tfmNoPokemon
        /// </summary>    
        public Transform tfmNoPokemon;
        /// <summary>
        /// 父对象-宠物（精灵存在时）tfmPokemonOn
        /// </summary>    
        public Transform tfmPokemonOn;
        /// <summary>
        /// 父对象-page按钮&页码 tfmPage
        /// </summary>    
        public Transform tfmPage;
        /// <summary>
        /// 标签-最大页码值 lblPageNumMax
        /// </summary>    
        public UILabel lblPageNumMax;
        /// <summary>
        /// 按钮-page上一页 btnPrev
        /// </summary>    
        public UIButton btnPrev;
        /// <summary>
        /// 按钮-page下一页 btnNext
        /// </summary>    
        public UIButton btnNext;
        /// <summary>
        /// 标签-孵化提示{请点击+位置添加精灵} lblCreatorHint
        /// </summary>    
        public UILabel lblCreatorHint;
        /// <summary>
        /// 标签-孵化提示{已添加精灵可更换} lblRequesterHint
        /// </summary>    
        public UILabel lblRequesterHint;
        /// <summary>
        /// 按钮-打开背包按钮 wdtPlus
        /// </summary>    
        public UIWidget wdtPlus;

        /// <summary>
        /// 当前翻页索引
        /// </summary>
        private int _pageIndex = 0;
        /// <summary>
        /// Set to CoreSetting.AskPokemonsInGenerateRoomCount in UpdatePageInfo, and used as the
        /// upper bound on _pageIndex in btnNext_Click and in the next-arrow check.
        /// </summary>
        private long _pageTotalCount = 0;
        /// <summary>
        /// Raised by UpdatePageInfo and lowered again the next time the Creator case shows the page
        /// controls, so that case shows them only after a page update.
        /// </summary>
        private bool IsShowPageUi = false;

        /// <summary>
        /// Wires the buttons, sets the fixed texts and subscribes to depot selections. OnDestroy
        /// removes that subscription.
        /// </summary>
        private void Awake()
        {
            UIEventListener.Get(btnReturnRequest.gameObject).onClick = btnReturnRequest_Click;

            btnReturnRequest.transform.FindChild("Label").GetComponent<UILabel>().text = "退回申请".@_();
            lblPageNumMax.text = "/";

            //翻页
            UIEventListener.Get(btnPrev.gameObject).onClick = btnPrev_Click;
            UIEventListener.Get(btnNext.gameObject).onClick = btnNext_Click;

            lblCreatorHint.text = "点击添加1个精灵单人完成孵化".@_();
            lblRequesterHint.text = "等待房主确认孵化后，即可完成孵化，若精灵未被房主选中，则精灵会被退回。".@_();

            //Click Event
            UIEventListener.Get(wdtPlus.gameObject).onClick = wdtPlus_Click;
            // Picking a pokemon in the depot calls SelectPokemonFromSpriteDepot on this card.
            GameManager.Instance.DepotLogic.GenerateRoomAddPokemonAction += SelectPokemonFromSpriteDepot;
        }

        /// <summary>
        /// For the creator the arguments are ignored, because UpdatePageInfo sets _player, _pokemon
        /// and the room state from the current page. For everyone else the passed pair is stored as
        /// given.
        /// </summary>
        internal override void UpdateData(IBasePlayerEntity pplayer = null, Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon ppokemon = null)
        {
            //房间创建者可翻页
            if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.IsCreator(ClientApplication.Instance.CurrentPlayer.Id))
            {
                UpdatePageInfo();
            }
            else
            {
                _player = pplayer;
                _pokemon = ppokemon;
            }


            // The base shows or hides the common card fields according to whether both _player and
            // _pokemon are set.
            base.UpdateData(_player, _pokemon);

            // Every state-dependent part is hidden here, so each case below only needs to show its
            // own parts.
            UITools.Instance.HideGameObject(tfmNoPokemon.gameObject, tfmPokemonOn.gameObject);
            UITools.Instance.HideGameObject(btnReturnRequest.gameObject, tfmPage.gameObject);
            UITools.Instance.HideGameObject(
                lblCreatorHint.gameObject,
                lblPokemonName.transform.parent.gameObject,
                lblPokemonPower.transform.parent.gameObject,
                lblRequesterHint.gameObject);

            DebugLog.LogDebug("UIGeneratePlayerPokemonR - " + GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState);
            // None adds nothing. Creator shows the empty slot with the creator hint, and shows
            // page controls only when UpdatePageInfo flagged them. Requester shows the filled
            // slot, name, power, the return button and the page controls. NotParticipate shows the
            // empty slot with the requester hint. Chosen shows the filled slot without any
            // buttons.
            switch (GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState)
            {
                case GenerateRoomState.None:
                    break;
                case GenerateRoomState.Creator:
                    UITools.Instance.ShowGameObject(tfmNoPokemon.gameObject);
                    ShowHideHint(true);
                    if (IsShowPageUi)
                    {
                        UITools.Instance.ShowGameObject(tfmPage.gameObject);
                        IsShowPageUi = false;
                    }
                    break;
                case GenerateRoomState.Requester:
                    UITools.Instance.ShowGameObject(tfmPokemonOn.gameObject);
                    UITools.Instance.ShowGameObject(lblPokemonName.transform.parent.gameObject, lblPokemonPower.transform.parent.gameObject);
                    UITools.Instance.ShowGameObject(btnReturnRequest.gameObject, tfmPage.gameObject);

                    break;
                case GenerateRoomState.NotParticipate:
                    UITools.Instance.ShowGameObject(tfmNoPokemon.gameObject);
                    ShowHideHint(false);
                    break;
                case GenerateRoomState.Chosen:
                    UITools.Instance.ShowGameObject(tfmPokemonOn.gameObject);
                    UITools.Instance.ShowGameObject(lblPokemonName.transform.parent.gameObject, lblPokemonPower.transform.parent.gameObject);
                    break;
            }
        }

        /// <summary>
        /// Clears all hints first. True shows the creator hint together with the name and power
        /// parents; false shows only the requester hint.
        /// </summary>
        private void ShowHideHint(bool pboo)
        {
            UITools.Instance.HideGameObject(
                lblCreatorHint.gameObject,
                lblPokemonName.transform.parent.gameObject,
                lblPokemonPower.transform.parent.gameObject,
                lblRequesterHint.gameObject);
            if (pboo)
            {
                UITools.Instance.ShowGameObject(
               lblCreatorHint.gameObject,
               lblPokemonName.transform.parent.gameObject,
               lblPokemonPower.transform.parent.gameObject);
            }
            else
            {
                UITools.Instance.ShowGameObject(lblRequesterHint.gameObject);
            }

        }


        /// <summary>
        /// 用户退回孵化
        /// </summary>
        private void btnReturnRequest_Click(GameObject go)
        {
            // Only the room creator gets past this check. If the shown pair belongs to the
            // creator, a male pokemon goes through a message box that is handed
            // CancelHomePokemonCallback, and any other pokemon is cancelled directly. A pair from
            // another player is kicked off with CoKickOffAwayPokemon.
            if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePlayer.Id != ClientApplication.Instance.CurrentPlayer.Id)
            {
                UIManager.Instance.ShowTipBox("无法退回申请，当前玩家不是房主，无权退回。".@_(), 2f);
                return;
            }

            if (_player.Id == ClientApplication.Instance.CurrentPlayer.Id)
            {
                if (_pokemon.IsMale)
                {
                    UIManager.Instance.ShowMessageBox("确认退回".@_(), "孵化道具将退回至道具背包".@_(), "确定".@_(), "取消".@_(), false,
                                true, false, CancelHomePokemonCallback, null);
                }
                else
                {
                    CancelHomePokemonCallback();
                }

            }
            else
            {
                StartCoroutine(CoKickOffAwayPokemon());
            }
        }

        /// <summary>
        /// GenerateRoomLogic.CanCancelPokemon decides whether the cancel is sent at all; when it
        /// refuses, only a tip is shown.
        /// </summary>
        private void CancelHomePokemonCallback()
        {
            if (GameManager.Instance.GenerateRoomLogic.CanCancelPokemon())
            {
                StartCoroutine(CoCancelHomePokemon());
            }
            else
            {
                UIManager.Instance.ShowTipBox("无法退回申请".@_(), 2f);
            }

        }

        /// <summary>
        /// 用户退回孵化 - 自己清除孵化宠物
        /// </summary>
        private IEnumerator CoCancelHomePokemon()
        {
            // StartCoroutine<GameErrorCode> wraps the call so that its result can be read from
            // ReturnValue once ActualCoroutine finishes. The card refresh runs in
            // HomeCancelHomePokemonCallback, which is passed to the logic.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoCancelPokemon(_player, _pokemon,
                GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId, HomeCancelHomePokemonCallback));
            yield return co.ActualCoroutine;
           
            if (co.ReturnValue != GameErrorCode.OK)
            {
                UIManager.Instance.ShowTipBox("取消宠物失败".@_(), 2f);
            }
            else
            {
                UIManager.Instance.ShowTipBox("取消宠物成功".@_(), 2f);
            }
        }

        /// <summary>
        /// 房主退回孵化 - 请走孵化宠物
        /// </summary>
        private IEnumerator CoKickOffAwayPokemon()
        {
            // Same pattern as the cancel; on success the refresh runs in
            // KickOffRequestPokemonCallback.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoKickOffRequestPokemon(_player, _pokemon,
                    GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId, KickOffRequestPokemonCallback));
            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.OK)
            {
                UIManager.Instance.ShowTipBox("退回申请失败".@_(), 2f);
            }
            else
            {
                UIManager.Instance.ShowTipBox("退回申请成功".@_(), 2f);
            }
        }

        /// <summary>
        /// 孵化者退回申请
        /// </summary>
        private void HomeCancelHomePokemonCallback()
        {
            // For the creator, passing nulls still refills the pair from the current page through
            // UpdatePageInfo; for anyone else the card is emptied.
            UpdateData(null, null);
            UIGenerateRoom.Instance.GenerateRoomDetails.UpdateData();
        }

        /// <summary>
        /// 取消申请返回
        /// </summary>
        private void KickOffRequestPokemonCallback()
        {
            // Same refresh as after a cancel: the card is rebuilt first, then the room details.
            UpdateData(null, null);
            UIGenerateRoom.Instance.GenerateRoomDetails.UpdateData();
        }

        private void wdtPlus_Click(GameObject go)
        {
        }



        #region 从精灵仓库选择精灵添加到房间
        /// <summary>
        /// Handler for GenerateRoomAddPokemonAction. The choice is stored before the null check, so
        /// a null also replaces the stored pokemon. Anything CanAddRequestPokemon refuses at the
        /// calculated server time stops here; IsGameErrorCodeOk receives the code. The two flags
        /// from GenerateRoomLogic then decide whether a confirmation hint is needed first. In every
        /// case the request itself goes through SendAddPokemonRequest, which sends the stored
        /// _pokemon.
        /// </summary>
        private void SelectPokemonFromSpriteDepot(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon ppokemon)
        {
            _pokemon = ppokemon;
            if (_pokemon == null)
            {
                UIManager.Instance.ShowTipBox("参数ppokemon为null".@_(), 2f);
                return;
            }

            var vpok = GameManager.Instance.GenerateRoomLogic.CanAddRequestPokemon(_pokemon,
                                                                                   GameManager.Instance.
                                                                                       ServerTimerLogic.
                                                                                       GetCaculatedServerTime());
            if (!UIGenerateRoom.Instance.IsGameErrorCodeOk(vpok))
            {
                return;
            }



            // When buying a count is needed, the hint shows the useRealMoney price. If an item is
            // also needed, the hint's last argument is true only when the player holds at least
            // one MaleGenerateItem.
            if (GameManager.Instance.GenerateRoomLogic.buyGenerateCount)
            {
                if (GameManager.Instance.GenerateRoomLogic.useItem)
                {
                    UITools.Instance.ShowGameObject(UIGenerateRoom.Instance.GenerateRoomHint.gameObject);
                    var itemCount = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(CoreSetting.MaleGenerateItem);
                    UIGenerateRoom.Instance.GenerateRoomHint.UpdateData(
                        string.Format("宠物孵化次数不足，是否花费{0}钻石购买并使用1次孵化次数？\n雄性精灵孵化需要提供1个孵化道具，当前剩余{1}个道具。未孵化成功道具将被退回。", GameManager.Instance.GenerateRoomLogic.useRealMoney, itemCount),
                        UIGenerateRoomHint.HintType.GenerateHint, SendAddPokemonRequest, itemCount > 0);
                }
                else
                {
                    UITools.Instance.ShowGameObject(UIGenerateRoom.Instance.GenerateRoomHint.gameObject);
                    UIGenerateRoom.Instance.GenerateRoomHint.UpdateData(string.Format("宠物孵化次数不足，是否花费{0}钻石购买并使用1次孵化次数？", GameManager.Instance.GenerateRoomLogic.useRealMoney),
                        UIGenerateRoomHint.HintType.GenerateHint, SendAddPokemonRequest, true);
                }

            }
            else
            {
                // When only an item is needed, the hint shows the item count, with the same
                // at-least-one rule; with neither flag set, the request is sent immediately.
                if (GameManager.Instance.GenerateRoomLogic.useItem)
                {
                    UITools.Instance.ShowGameObject(UIGenerateRoom.Instance.GenerateRoomHint.gameObject);
                    var itemCount = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(CoreSetting.MaleGenerateItem);
                    UIGenerateRoom.Instance.GenerateRoomHint.UpdateData(string.Format("雄性精灵孵化需要提供1个孵化道具，当前剩余{0}个道具。未孵化成功道具将被退回。", itemCount),
                                               UIGenerateRoomHint.HintType.GenerateHint, SendAddPokemonRequest, itemCount > 0);

                }
                else
                {
                    SendAddPokemonRequest();
                }
            }

        }

        /// <summary>
        /// 选择宠物之后 发送申请消息 - 添加申请宠物
        /// </summary>
        private void SendAddPokemonRequest()
        {
            StartCoroutine(CoAddRequestPokemon());
        }

        /// <summary>
        /// 添加申请宠物
        /// </summary>
        private IEnumerator CoAddRequestPokemon()
        {
            // Once the request finishes, the hint is hidden whatever the result, and a non-OK code
            // shows its error text. The card update runs in AddRequestPokemonCallback.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoAddRequestPokemon(_pokemon,
                GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId, AddRequestPokemonCallback));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.OK)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(co.ReturnValue), 2f);
            }

            UITools.Instance.HideGameObject(UIGenerateRoom.Instance.GenerateRoomHint.gameObject);
        }

        /// <summary>
        /// 添加申请宠物 回调处理
        /// </summary>
        private void AddRequestPokemonCallback()
        {
            // Shows the current player with the added pokemon, then refreshes the room details and
            // the my-room button state.
            UpdateData(ClientApplication.Instance.CurrentPlayer, _pokemon);
            UIGenerateRoom.Instance.GenerateRoomDetails.UpdateData();
            UIGenerateRoom.Instance.UpdateState_btnMyRoom();
        }
#endregion

        #region 翻页

        /// <summary>
        /// 更新翻页信息
        /// </summary>
        private void UpdatePageInfo()
        {
            // Paging applies to the room creator only; for anyone else nothing is changed.
            if (!GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.IsCreator(
                ClientApplication.Instance.CurrentPlayer.Id))
            {
                DebugLog.LogDebug("[Debug] The current player is not creator.");
                return;
            }
            // The page count is fixed by the room's slot setting, and the label reads
            // filled/slots, so two pokemon in a five-slot room show "2/5".
            var num = GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.GetRightPokemonNum();
            _pageTotalCount = CoreSetting.AskPokemonsInGenerateRoomCount;
            lblPageNumMax.text = string.Format("{0}/{1}", num, CoreSetting.AskPokemonsInGenerateRoomCount);
            // Both arrows are shown first. Then prev is hidden on page 0, or else next is hidden
            // on the last page, so at most one arrow is hidden in a call.
            UITools.Instance.ShowGameObject(btnPrev.gameObject, btnNext.gameObject);
            //按钮显隐处理 prev 
            if (_pageIndex == 0)
            {
                UITools.Instance.HideGameObject(btnPrev.gameObject);
            }
            else if (_pageIndex == _pageTotalCount - 1)  // next
            {
                UITools.Instance.HideGameObject(btnNext.gameObject);               
            }
            IsShowPageUi = true;
            // 根据states值信息
            if (_pageIndex < GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.GetRightPokemonNum())
            {
                // Pages below GetRightPokemonNum hold pokemon: first the creator's SelfPokemons in
                // list order, then OthersAskedPokemons in enumeration order, offset by the self
                // count. With 2 own and 3 other requests, page 3 shows the second other request (3
                // - 2 = 1). These pages set the Requester state.
                int selfpcount = 0;
                if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons != null &&
                    GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons.Count > 0)
                {
                    selfpcount = GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons.Count;
                    _player = ClientApplication.Instance.CurrentPlayer;
                    if (_pageIndex < GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons.Count)
                    {
                        _pokemon = GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons[_pageIndex];
                    }
                }
                else
                {
                    selfpcount = 0;
                }

                if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.OthersAskedPokemons != null &&
                    GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.OthersAskedPokemons.Count > 0)
                {
                    int i = 0;
                    foreach (var p in GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.OthersAskedPokemons)
                    {
                        if (_pageIndex - selfpcount == i)
                        {
                            _player = p.Key;
                            _pokemon = p.Value;
                        }
                        i++;
                    }
                }
                GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState = GenerateRoomState.Requester;
            }
            else
            {

                // Pages beyond the filled ones are empty slots: the pair is cleared and the state
                // is set to Creator, which shows the add slot.
                _player = null;
                _pokemon = null;
                GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState = GenerateRoomState.Creator;
            }
        }

        /// <summary>
        /// 翻页 上一页
        /// </summary>
        private void btnPrev_Click(GameObject go)
        {
            // Clamped at 0. UpdateData then rebuilds the pair for the new page through
            // UpdatePageInfo.
            _pageIndex = _pageIndex - 1 < 0 ? 0 : _pageIndex - 1;
            UpdateData(_player, _pokemon);
            UIGenerateRoom.Instance.GenerateRoomDetails.UpdateData();
        }

        /// <summary>
        /// 翻页 下一页
        /// </summary>
        private void btnNext_Click(GameObject go)
        {
            // Stops at _pageTotalCount - 1; with 5 slots, index 4 stays 4.
            _pageIndex = _pageIndex + 1 >= _pageTotalCount ? _pageIndex : _pageIndex + 1;
            UpdateData(_player, _pokemon);
            UIGenerateRoom.Instance.GenerateRoomDetails.UpdateData();
        }
        #endregion

        void OnDestroy()
        {
            // Removes the handler added in Awake, so the depot action no longer calls into this
            // card.
            if (GameManager.Instance.DepotLogic.GenerateRoomAddPokemonAction != null)
            {
                GameManager.Instance.DepotLogic.GenerateRoomAddPokemonAction -= SelectPokemonFromSpriteDepot;
            }
        }
    }


}
