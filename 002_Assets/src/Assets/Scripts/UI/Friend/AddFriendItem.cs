/*
 * Shows one player row in the friend-adding screens. Awake finds the child widgets by fixed paths,
 * sets the button captions and hides every button. SetItemInfo then fills name, level and fight
 * point, reveals the buttons for the given state and requests the avatar through the upload file
 * manager. The avatar callback records whether the texture came from cache, and OnDestroy uses
 * that flag to choose how to release it. Two helpers change the apply button's caption and
 * clickability after a request.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Assets.Scripts.UI.Friend
{
    using Assets.Scripts.Platform;
    using UnityEngine;
    using Dalnolio.Pokemon.ClientLibrary;
    using Dalnolio.Pokemon.ClientLibrary.Core;
    using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
    using Dalnolio.Pokemon.ServerClientShared.Templates;
    using ApplyFriendState = Assets.Scripts.UI.Friend.UIFriend.ApplyFriendState;

    internal class AddFriendItem : ExtendedMonoBehaviour
    {
        #region Public Member
        public UITexture Icon;
        public UILabel Name;
        public UILabel Level;
        public UILabel FightPoint;
        public UIButton ApplyButton;
        public UIButton AgreeButton;
        public UIButton DeleteButton;
        public UIButton CancelButton;
        public UILabel ApplyButtonLabel;
        public UILabel AgreeButtonLabel;
        public UILabel CancelButtonLabel;

        public ApplyFriendState state;
        /// <summary>
        /// Set by SetItemInfo to the player this row currently shows.
        /// </summary>
        public BasePlayer FriendInfo;
        #endregion

        #region Private Member
        private string AvatarId;
        /// <summary>
        /// True when the current icon texture came from the cache; it decides which release call
        /// OnDestroy makes.
        /// </summary>
        private bool _isCachePlayerIcon;
        #endregion

        public AddFriendItem()
        {
            
        }

        
        #region MonoBehaviour

        private void Awake()
        {
            Init();

        }
        #endregion

        private void Init()
        {
            // Each child must exist under exactly these names, including the Label child under
            // each button, or these lookups fail.
            Icon = this.gameObject.transform.FindChild("Icon").GetComponent<UITexture>();
            Name = this.gameObject.transform.FindChild("Name").GetComponent<UILabel>();
            Level = this.gameObject.transform.FindChild("Level").GetComponent<UILabel>();
            FightPoint = this.gameObject.transform.FindChild("FightPoint").GetComponent<UILabel>();
            ApplyButton = this.gameObject.transform.FindChild("ApplyButton").GetComponent<UIButton>();
            AgreeButton = this.gameObject.transform.FindChild("AgreeButton").GetComponent<UIButton>();
            DeleteButton = this.gameObject.transform.FindChild("DeleteButton").GetComponent<UIButton>();
            CancelButton = this.gameObject.transform.FindChild("CancelButton").GetComponent<UIButton>();
            ApplyButtonLabel = this.gameObject.transform.FindChild("ApplyButton/Label").gameObject.GetComponent<UILabel>();
            AgreeButtonLabel = this.gameObject.transform.FindChild("AgreeButton/Label").gameObject.GetComponent<UILabel>();
            CancelButtonLabel = this.gameObject.transform.FindChild("CancelButton/Label").gameObject.GetComponent<UILabel>();

            ApplyButtonLabel.text = _("申请");
            AgreeButtonLabel.text = _("同意");
            CancelButtonLabel.text = _("取消");

            // All buttons start hidden. SetItemInfo only turns buttons on, so the state passed to
            // it decides which ones show.
            ApplyButton.gameObject.SetActive(false);
            AgreeButton.gameObject.SetActive(false);
            DeleteButton.gameObject.SetActive(false);
            CancelButton.gameObject.SetActive(false);
        }

        public void SetItemInfo(BasePlayer info, ApplyFriendState state = ApplyFriendState.Recommend)
        {
            FriendInfo = info;
            Name.text = info.Name;
            Level.text = "LV." + info.Level;
            FightPoint.text = _("战斗力:") + info.TotalFightPoint;
            // Recommend shows Apply, Apply shows Agree and Delete, and Blacklist shows Cancel; any
            // other state leaves every button hidden. Called without a state argument, the row is
            // treated as Recommend.
            switch (state)
            {
                case ApplyFriendState.Recommend:
                    ApplyButton.gameObject.SetActive(true);
                    break;
                case ApplyFriendState.Apply:
                    AgreeButton.gameObject.SetActive(true);
                    DeleteButton.gameObject.SetActive(true);
                    break;
                case ApplyFriendState.Blacklist:
                    CancelButton.gameObject.SetActive(true);
                    break;
            }
            AvatarId = info.AvatarIconId;

            // Passes the player id, avatar icon id and upload time; the texture arrives later
            // through LoadFriendIconCallback.
            SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(info.Id, info.AvatarIconId, info.UploadAvatarTime, LoadFriendIconCallback);
        }

        /// <summary>
        /// profile加载好友头像回调
        /// </summary>
        /// <param name="iscache">缓存与否</param>
        private void LoadFriendIconCallback(Texture2D tex, bool iscache)
        {
            Icon.mainTexture = tex;
            _isCachePlayerIcon = iscache;
        }

        /// <summary>
        /// Passing false shows the applied caption and disables the button; passing true restores
        /// the apply caption and enables it.
        /// </summary>
        public void SetApplyBtnStateCanClick(bool state)
        {
            if (!state)
            {
                ApplyButtonLabel.text = _("已申请");
                ApplyButton.isEnabled=false;
            }
            else
            {
                ApplyButtonLabel.text = _("申请");
                ApplyButton.isEnabled = true;
            }
        }

        /// <summary>
        /// Marks the row as already a friend and disables applying; calling
        /// SetApplyBtnStateCanClick(true) afterwards would undo both.
        /// </summary>
        public void SetApplyBtnLabel()
        {
            ApplyButtonLabel.text = _("已为好友");
            ApplyButton.isEnabled = false;
            
        }

        public void OnDestroy()
        {
            // Clears the widget's reference first, then releases the texture by the cached flag,
            // so a cached texture goes through the cache release.
            var temp = Icon.mainTexture;
            Icon.mainTexture = null;
            if (temp != null)
            {
                if (_isCachePlayerIcon)
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(temp);
                }
                else
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyResource(temp);
                }

            }
        }
    }
}
