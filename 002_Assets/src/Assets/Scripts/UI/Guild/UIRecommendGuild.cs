/*
 * Shows the guild browser: a fixed set of prebuilt list rows filled with recommended guilds, plus
 * popups for creating a guild and for joining one by ID. InitializeComponents finds the widgets by
 * hierarchy path and wires the buttons once. ResetForm runs on every start: it clears the inputs,
 * hides the popups and rows, and starts CoLoadGuilds. Joining from a row, joining by typed ID and
 * creating a guild all end in JoinGuildCallback, which on success opens the guild screen and then
 * hides this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI.Login;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using static Dalnolio.Pokemon.ClientLibrary.Core.Operations.GuildOperations;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using GuildEntity = Dalnolio.Pokemon.ClientLibrary.Core.Entities.Guild;

namespace Assets.Scripts.UI.Guild
{
    public class UIRecommendGuild : UIBase
    {
        public UIRecommendGuild()
        {
            
        }

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void OnEnableInternal()
        {
            
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            ResetForm();
        }

        protected override void OnDisableInternal()
        {
            
        }

        protected override void OnDestroyInternal()
        {

        }

        protected override void InitializeComponents()
        {
            UILabel lblTitle = gameObject.transform.Find("Background/TitleBar/lblTitle").GetComponent<UILabel>();
            lblTitle.text = "推荐战团".@_();

            UILabel lblListHeader = gameObject.transform.Find("List/Header/lblHeader").GetComponent<UILabel>();
            lblListHeader.text = "战团ID       等级         名字          战团人数".@_();

            UIButton btnSearch = gameObject.transform.Find("Footer/btnSearch").GetComponent<UIButton>();
            btnSearch.transform.Find("Label").GetComponent<UILabel>().text = "战团搜索".@_();
            UIButton btnRefresh = gameObject.transform.Find("Footer/btnRefresh").GetComponent<UIButton>();
            btnRefresh.transform.Find("Label").GetComponent<UILabel>().text = "刷新列表".@_();
            UIButton btnCreate = gameObject.transform.Find("Footer/btnCreate").GetComponent<UIButton>();
            btnCreate.transform.Find("Label").GetComponent<UILabel>().text = "创建战团".@_();

            btnSearch.onClick.Add(new EventDelegate(OnSearchClicked));
            btnRefresh.onClick.Add(new EventDelegate(OnRefreshClicked));
            btnCreate.onClick.Add(new EventDelegate(OnCreateClicked));

            // The rows already under the grid are collected once and the list never grows, so at
            // most _items.Length guilds can appear. GetComponentsInChildren without
            // includeInactive skips inactive objects, so the rows must be active in the prefab
            // when this runs.
            _items = gameObject.transform.Find("List/Container/Grid").GetComponentsInChildren<GuildListItem>();

            _createPopup = gameObject.transform.Find("Popups/CreateGuild").gameObject;
            _searchPopup = gameObject.transform.Find("Popups/SearchGuild").gameObject;

            UILabel lblPopupTitleCreate = gameObject.transform.Find("Popups/CreateGuild/Content/lblTitle").GetComponent<UILabel>();
            lblPopupTitleCreate.text = "创建战团".@_();

            _lblCreateHint = gameObject.transform.Find("Popups/CreateGuild/Content/lblHint").GetComponent<UILabel>();

            _txtName = gameObject.transform.Find("Popups/CreateGuild/Content/txtName").GetComponent<UIInput>();
            _txtName.defaultText = "点击输入战团名字，最多6字".@_();

            UIButton btnPopupCreate = gameObject.transform.Find("Popups/CreateGuild/Content/btnCreate").GetComponent<UIButton>();
            btnPopupCreate.onClick.Add(new EventDelegate(OnPopupCreateClicked));
            btnPopupCreate.transform.Find("Label").GetComponent<UILabel>().text = "创建".@_();

            UIButton btnPopupCreateClose = gameObject.transform.Find("Popups/CreateGuild/Window/btnClose").GetComponent<UIButton>();
            btnPopupCreateClose.onClick.Add(new EventDelegate(OnPopupCreateCloseClicked));

            _txtSearchId = gameObject.transform.Find("Popups/SearchGuild/Content/txtId").GetComponent<UIInput>();
            _txtSearchId.defaultText = "点击输入战团ID".@_();

            UIButton btnPopupSearch = gameObject.transform.Find("Popups/SearchGuild/Content/btnSearch").GetComponent<UIButton>();
            btnPopupSearch.onClick.Add(new EventDelegate(OnJoinClicked));
            btnPopupSearch.transform.Find("Label").GetComponent<UILabel>().text = "加入".@_();

            UIButton btnPopupSearchClose = gameObject.transform.Find("Popups/SearchGuild/Window/btnClose").GetComponent<UIButton>();
            btnPopupSearchClose.onClick.Add(new EventDelegate(OnPopupSearchCloseClicked));
        }

        private void ResetForm()
        {
            // The hint is rebuilt each time from CoreSetting.CreateGuildConsume, the same cost
            // that OnPopupCreateClicked compares with the player's RealMoney.
            _lblCreateHint.text = string.Format("创建战团需要消耗{0}".@_(), CoreSetting.CreateGuildConsume);
            _txtName.value = string.Empty;
            _txtSearchId.value = string.Empty;

            _createPopup.SetActive(false);
            _searchPopup.SetActive(false);

            // Rows are hidden before loading, so stale entries do not stay visible while the
            // request is pending.
            foreach (GuildListItem item in _items)
            {
                item.gameObject.SetActive(false);
            }

            StartCoroutine(CoLoadGuilds());
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        /// <summary>
        /// Runs GuildLogic.CoGetRecommendGuilds through the typed Coroutine wrapper, waits on its
        /// ActualCoroutine, then reads ReturnValue. Errors are passed to ShowRefreshError. Row i
        /// shows guild i. Rows past the end of the result stay hidden, so with 8 rows and 5 guilds,
        /// rows 5 to 7 are hidden. Guilds beyond the row count are not shown.
        /// </summary>
        private IEnumerator CoLoadGuilds()
        {
            Coroutine<List<GuildEntity>> co = StartCoroutine<List<GuildEntity>>(GameLogic.GuildLogic.CoGetRecommendGuilds(ShowRefreshError));
            yield return co.ActualCoroutine;

            List<GuildEntity> guilds = co.ReturnValue;

            for (int i = 0; i < _items.Length; ++i)
            {
                GuildListItem item = _items[i];

                item.gameObject.SetActive(false);

                if (i >= guilds.Count)
                    continue;

                var guild = guilds[i];
                // The capacity shown is worked out from the guild's level, not read from the
                // guild.
                ushort maxMemberCount = GameLogic.GuildLogic.GetMaxMemberCountByLevel(guild.Level);
                // Each row gets JoinGuild as its click action, and the row passes back the guild's
                // Guid.
                item.SetData(guild.Id, guild.GuildULongId, guild.Level, guild.Name, guild.MemberCount, maxMemberCount, JoinGuild);

                item.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Returns early on NoError, so a tip appears only for real failures.
        /// </summary>
        private void ShowRefreshError(GameErrorCode err)
        {
            if (err == GameErrorCode.NoError)
                return;

            Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 3);
        }

        private void OnSearchClicked()
        {
            _searchPopup.SetActive(true);
        }

        private void OnCreateClicked()
        {
            _createPopup.SetActive(true);
        }

        private void JoinGuild(Guid guildId)
        {
            GameLogic.GuildLogic.JoinGuild(guildId, JoinGuildCallback);
        }

        private void JoinGuildCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.NoError)
            {
                string message = GameLogic.GetGameErrorCodeString(err);
                Manager.ShowTipBox(message, 2);
                return;
            }

            // Started as a coroutine because showing the guild screen is itself a coroutine.
            StartCoroutine(CoShowGuildUIAndCloseMe());
        }

        /// <summary>
        /// Waits for UI_Guild to finish showing under the same Parent, so this screen is hidden
        /// only after the guild screen is up.
        /// </summary>
        private IEnumerator CoShowGuildUIAndCloseMe()
        {
            yield return StartCoroutine(Manager.CoShowUI("UI_Guild", Parent));

            Manager.HideUI(Id);
        }

        /// <summary>
        /// The search popup's button joins in one step. The text must parse as a ulong guild ID,
        /// which SearchAndJoinGuild uses to find the guild. Empty, negative, non-numeric or
        /// oversized text fails TryParse and shows a tip instead.
        /// </summary>
        private void OnJoinClicked()
        {
            ulong inputId;

            if (!ulong.TryParse(_txtSearchId.value, out inputId))
            {
                Manager.ShowTipBox("请输入战团的数字ID".@_(), 2);
                return;
            }

            GameLogic.GuildLogic.SearchAndJoinGuild(inputId, JoinGuildCallback);
        }

        private void OnPopupSearchCloseClicked()
        {
            _searchPopup.SetActive(false);
        }

        /// <summary>
        /// The checks run in order. The cost is compared with the player's RealMoney first, and a
        /// shortfall also raises the need-more-money event. Then the name is checked after
        /// trimming, so a name of only spaces becomes empty and is refused.
        /// </summary>
        private void OnPopupCreateClicked()
        {
            if (CoreSetting.CreateGuildConsume > ClientApplication.Instance.CurrentPlayer.RealMoney)
            {
                Manager.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(GameErrorCode.NotEnoughGameMoney), 2);
                EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
                return;
            }

            string name = _txtName.value.Trim();

            if (string.IsNullOrEmpty(name))
            {
                Manager.ShowTipBox("请输入战团名称".@_(), 2);
                return;
            }

            GameLogic.GuildLogic.CreateGuild(name, JoinGuildCallback);
        }

        private void OnPopupCreateCloseClicked()
        {
            _createPopup.SetActive(false);
        }

        /// <summary>
        /// Reloads the rows without clearing the inputs or popups, unlike ResetForm.
        /// </summary>
        private void OnRefreshClicked()
        {
            StartCoroutine(CoLoadGuilds());
        }

        /// <summary>
        /// Inputs and popup roots that ResetForm clears or hides.
        /// </summary>
        private UIInput _txtName;
        private UIInput _txtSearchId;

        private UILabel _lblCreateHint;

        private GameObject _createPopup;
        private GameObject _searchPopup;

        private GuildListItem[] _items;
    }
}
