/*
 * Drives the guild main screen. InitializeComponents looks up the labels, footer buttons and child
 * popups once, wires their click and change events, and subscribes to two global events that
 * OnDestroyInternal later removes. Each start closes every popup and refreshes the header figures
 * from GameLogic.GuildLogic.MyGuild through ReloadData. The member list, donate popup and
 * announcement popup also call ReloadData after they change data. The members button may first
 * fetch from the server inside a coroutine, and a successful check-in redraws the page before
 * showing a tip.
 */
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using static Dalnolio.Pokemon.ClientLibrary.Core.Operations.GuildOperations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Assets.Scripts.UI.Guild
{
    internal class UIGuild : UIBase
    {
        public UIGuild()
        {
            
        }
        
        /// <summary>
        /// Always true for this screen, so anything reading it sees the main-menu mask as required.
        /// </summary>
        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void OnEnableInternal()
        {
            
        }

        /// <summary>
        /// Runs on each start of the screen, so reopening it never shows a popup left open from an
        /// earlier visit and always shows fresh guild figures.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            ResetForm();
        }

        protected override void OnDisableInternal()
        {
            
        }

        /// <summary>
        /// Removes the two handlers added at the end of InitializeComponents, so the global event
        /// centre keeps no reference to a destroyed screen. It then tells the guild logic that the
        /// screen has closed.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            EventCenter.LogicEvents.MyGuildNotExistAnymore -= LogicEvents_MyGuildNotExistAnymore;
            EventCenter.UiEvents.ShowBattlegroupsTipInMainMenu -= ShowBattlegroupsTip;
            GameLogic.GuildLogic.OnGuildUIClosed();
        }

        protected override void InitializeComponents()
        {
            _mainPage = transform.Find("MainPage").gameObject;

            UIButton btn = transform.Find("MainPage/Footer/btnDonate").GetComponent<UIButton>();
            btn.onClick.Add(new EventDelegate(OnOpenDonateButtonClicked));
            btn.GetComponentInChildren<UILabel>().text = "捐献资金".@_();
            
            btn = transform.Find("MainPage/Footer/btnShop").GetComponent<UIButton>();
            btn.onClick.Add(new EventDelegate(OnOpenShopButtonClicked));
            btn.GetComponentInChildren<UILabel>().text = "贡献商店".@_();
            
            btn = transform.Find("MainPage/Footer/btnManage").GetComponent<UIButton>();
            btn.onClick.Add(new EventDelegate(OnOpenManageButtonClicked));
            btn.GetComponentInChildren<UILabel>().text = "战团管理".@_();
            
            btn = transform.Find("MainPage/Footer/btnMember").GetComponent<UIButton>();
            btn.onClick.Add(new EventDelegate(OnOpenMemberButtonClicked));
            btn.GetComponentInChildren<UILabel>().text = "成员列表".@_();


            btn = transform.Find("MainPage/Footer/btnCheckIn").GetComponent<UIButton>();
            btn.onClick.Add(new EventDelegate(OnCheckInClicked));
            btn.GetComponentInChildren<UILabel>().text = "签到领奖".@_();
            

            _lblId = transform.Find("MainPage/BasicInfo/lblId").GetComponent<UILabel>();
            _lblExp = transform.Find("MainPage/BasicInfo/lblExp").GetComponent<UILabel>();
            _lblMemberCount = transform.Find("MainPage/BasicInfo/lblMemberCount").GetComponent<UILabel>();
            _lblLevel = transform.Find("MainPage/BasicInfo/lblLevel").GetComponent<UILabel>();
            _lblAnnouncement = transform.Find("MainPage/BasicInfo/lblAnnouncement").GetComponent<UILabel>();
            _prgExp = transform.Find("MainPage/BasicInfo/prgExp").GetComponent<UIProgressBar>();
            _lblTitle = transform.Find("MainPage/lblTitle").GetComponent<UILabel>();
            _checkInTipSprite = transform.Find("MainPage/Footer/btnCheckIn/Sprite").GetComponent<UISprite>();

            // Member list
            
            _memberList = transform.Find("MemberList").GetComponent<GuildMemberList>();
            // The member list receives this screen as its owner. Its MemberChanged event refreshes
            // the header figures here.
            _memberList.InitializeComponents(this);
            _memberList.MemberChanged += ReloadData;

            // Donate popup
            _donatePopup = transform.Find("DonatePopup").GetComponent<GuildDonatePopup>();
            _donatePopup.InitializeComponents();
            _donatePopup.GuildInfoChanged += ReloadData;

            // Manage popup
            _managePopup = transform.Find("Manage").GetComponent<GuildManagePopup>();
            _managePopup.InitializeComponents();
            // The prerequisite and announcement popups sit under the Manage object. They are kept
            // in their own fields so ResetForm can close each one separately.
            _joinPrerequsitePopup = transform.Find("Manage/JoinPrerequsitePopup").GetComponent<JoinPrerequsitePopup>();
            _announcementPopup = transform.Find("Manage/AnnouncementPopup").GetComponent<AnnouncementPopup>();
            _announcementPopup.AnnouncementChanged += ReloadData;
            
            // Shop popup
            _shop = transform.Find("Shop").GetComponent<GuildShop>();
            _shop.InitializeComponents(_donatePopup);

            // Subscribed here and removed in OnDestroyInternal. Keep the two places in step if
            // either subscription changes.
            EventCenter.LogicEvents.MyGuildNotExistAnymore += LogicEvents_MyGuildNotExistAnymore;
            EventCenter.UiEvents.ShowBattlegroupsTipInMainMenu += ShowBattlegroupsTip;
        }

        /// <summary>
        /// Raised when the player no longer belongs to any guild. The confirm callback of the
        /// message box hides this screen by its Id.
        /// </summary>
        private void LogicEvents_MyGuildNotExistAnymore()
        {
            Manager.ShowMessageBox("错误".@_(), "你已经不在任何战团内，点击确定返回主页面".@_(), "确定".@_(), string.Empty, true, true, false, () => Manager.HideUI(Id));
        }

        /// <summary>
        /// Closes all six child windows before reloading, so the main page is what shows after a
        /// start or a check-in.
        /// </summary>
        private void ResetForm()
        {
            _memberList.CloseWindow();
            _donatePopup.CloseWindow();
            _shop.CloseWindow();
            _managePopup.CloseWindow();
            _joinPrerequsitePopup.CloseWindow();
            _announcementPopup.CloseWindow();

            ReloadData();
        }

        /// <summary>
        /// Reads MyGuild without a null check, so it must run only while the player has a guild.
        /// The experience bar measures progress inside the current level. Its lower bound is the
        /// value GetGuildLevelMaxExp returns for the current level, and its upper bound is the
        /// value for the next level. For example, with 1000 for level 3, 2500 for level 4 and a
        /// TotalContribution of 1600, a level 3 guild shows (1600 - 1000) / (2500 - 1000) = 0.4.
        /// When the next level's value is 0, the bar is set to 0.
        /// </summary>
        private void ReloadData()
        {
            IGuildEntity guild = GameLogic.GuildLogic.MyGuild;

            int nextGuildLevel = guild.Level + 1;
            uint guildLevelMaxExp = GameLogic.GuildLogic.GetGuildLevelMaxExp((byte)nextGuildLevel);
            uint guildLevelMinExp = GameLogic.GuildLogic.GetGuildLevelMaxExp(guild.Level);

            _lblId.text = string.Format("战团ID:{0}".@_(), guild.GuildULongId);
            _lblExp.text = string.Format("经验{0}/{1}".@_(), guild.TotalContribution, guildLevelMaxExp);
            _lblMemberCount.text = string.Format("人数:{0}/{1}".@_(), guild.MemberCount, GameLogic.GuildLogic.GetMaxMemberCountByLevel(guild.Level));
            _lblLevel.text = string.Format("Lv.{0}", guild.Level);
            // A null or empty Title falls back to localized placeholder text.
            _lblAnnouncement.text = string.IsNullOrEmpty(guild.Title) ? "团长很懒，什么都没留下".@_() : guild.Title;
            _prgExp.value = guildLevelMaxExp > 0 ? (float)(guild.TotalContribution - guildLevelMinExp) / (guildLevelMaxExp - guildLevelMinExp) : 0f;
            _lblTitle.text = guild.Name;

            // Raises the main-menu tip event that this screen subscribed ShowBattlegroupsTip to,
            // so the check-in marker refreshes together with the data.
            EventSenders.UIEventHolder.OnShowBattlegroupsTipInMainMenu();
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        private void OnOpenDonateButtonClicked()
        {
            _donatePopup.gameObject.SetActive(true);
            _donatePopup.ResetForm();
        }

        private void OnOpenShopButtonClicked()
        {
            _shop.gameObject.SetActive(true);
            _shop.ResetForm();
        }

        /// <summary>
        /// Permission is checked on the client before the manage popup opens. Without permission,
        /// only a tip is shown.
        /// </summary>
        private void OnOpenManageButtonClicked()
        {
            if (!GameLogic.GuildLogic.CanManagePosition())
            {
                Manager.ShowTipBox("你没有管理战团的权限".@_(), 2);
                return;
            }

            _managePopup.gameObject.SetActive(true);
            _managePopup.ResetForm();
        }

        /// <summary>
        /// A null cache means no member list is held yet, so the coroutine is told to fetch one
        /// from the server. The completion flag is cleared before the coroutine starts, so its wait
        /// loop cannot see a true left over from an earlier fetch.
        /// </summary>
        private void OnOpenMemberButtonClicked()
        {
            GuildMembers cache = GameLogic.GuildLogic.GetGuildMembers();

            _getMemberCompleted = false;
            StartCoroutine(CoShowMembersWindow(cache == null));
        }

        private bool _getMemberCompleted;
        
        /// <summary>
        /// When fetching, this polls _getMemberCompleted once per frame until the GetMembers
        /// callback sets it. It then either stops with an error tip or opens the member list. When
        /// getFromServer is false, the list opens at once from the cache.
        /// </summary>
        private IEnumerator CoShowMembersWindow(bool getFromServer)
        {
            if (getFromServer)
            {
                GameErrorCode err = GameErrorCode.NoError;
                GameLogic.GuildLogic.GetMembers(e =>
                    {
                        // The error code is copied into the captured local before the flag is set,
                        // so the loop reads the final code after it exits.
                        err = e;
                        _getMemberCompleted = true;
                    });

                while (!_getMemberCompleted)
                {
                    yield return null;
                }

                if (err != GameErrorCode.NoError)
                {
                    string msg = GameLogic.GetGameErrorCodeString(err);
                    Manager.ShowTipBox(msg, 2);
                    yield break;
                }
            }

            _memberList.gameObject.SetActive(true);
            _memberList.ResetForm();
        }

        private void OnCheckInClicked()
        {
            GameLogic.GuildLogic.CheckIn(CheckInCallback);
        }

        /// <summary>
        /// On failure, shows the error text and leaves the page unchanged. On success, it refreshes
        /// the check-in marker, reads the last donation change, reloads the page through ResetForm
        /// and then shows the tip.
        /// </summary>
        private void CheckInCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.NoError)
            {
                string msg = GameLogic.GetGameErrorCodeString(err);
                Manager.ShowTipBox(msg, 2);
                return;
            }

            EventSenders.UIEventHolder.OnShowBattlegroupsTipInMainMenu();

            DonationChangedResult result = GameLogic.GuildLogic.GetLastDonationChangeResult();
            // Only the second argument, MyContributeAddend, appears in the message.
            string message = string.Format("签到成功，获得了{1}点战团贡献".@_(), result.GuildContributeAddend, result.MyContributeAddend);
            ResetForm();
            Manager.ShowTipBox(message, 2);
        }

        /// <summary>
        /// Shows the check-in marker sprite only when CheckCheckInConditions returns true. The
        /// error code it returns through out is not used here.
        /// </summary>
        private void ShowBattlegroupsTip()
        {
#pragma warning disable 168
            GameErrorCode err;
#pragma warning restore 168

            if (GameManager.Instance.GuildLogic.CheckCheckInConditions(out err))
            {
                _checkInTipSprite.gameObject.SetActive(true);
            }
            else
            {
                _checkInTipSprite.gameObject.SetActive(false);
            }
        }

#pragma warning disable 414
        private GameObject _mainPage;
        /// <summary>
        /// Header labels and the experience bar, all written by ReloadData.
        /// </summary>
        private UILabel _lblId;
        private UILabel _lblMemberCount;
        private UILabel _lblLevel;
        private UILabel _lblExp;
        private UIProgressBar _prgExp;
        private UILabel _lblAnnouncement;
        private UILabel _lblTitle;
        private UISprite _checkInTipSprite;
        
        /// <summary>
        /// Child windows found in InitializeComponents. ResetForm closes all six of them.
        /// </summary>
        private GuildMemberList _memberList;
        private GuildDonatePopup _donatePopup;
        private GuildManagePopup _managePopup;
        private JoinPrerequsitePopup _joinPrerequsitePopup;
        private AnnouncementPopup _announcementPopup;
        private GuildShop _shop;
#pragma warning restore 414
     }
}
