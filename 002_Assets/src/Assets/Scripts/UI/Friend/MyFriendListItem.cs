/*
 * Shows one entry of the friend list. Awake finds the child widgets by fixed paths and sets the
 * view button caption. UpdateData fills name, level, fight point and an online or offline sprite
 * from the friend's player entity. The avatar is assigned separately through SetIcon.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Assets.Scripts.UI.Friend
{
    using Dalnolio.Pokemon.ClientLibrary.Core.Events;

    class MyFriendListItem : ExtendedMonoBehaviour
    {
        #region Public Member
        public UITexture Icon;
        public UILabel Name;
        public UILabel Level;
        public UISprite StateOL;
        public UILabel FightPoint;
        public UIButton ViewButton;
        public UILabel ViewButtonLabel;

        public Dalnolio.Pokemon.ClientLibrary.Core.Entities.Friend FriendInfo;
        #endregion

        #region Private Member

        private string AvatarId;
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            Init();
            AddUIEventListener();
            InitValue();
        }
        #endregion

        private void Init()
        {
            Icon = this.gameObject.transform.FindChild("Icon").GetComponent<UITexture>();
            Name = this.gameObject.transform.FindChild("Name").GetComponent<UILabel>();
            Level = this.gameObject.transform.FindChild("Level").GetComponent<UILabel>();
            StateOL = this.gameObject.transform.FindChild("State").GetComponent<UISprite>();
            FightPoint = this.gameObject.transform.FindChild("FightPoint").GetComponent<UILabel>();
            ViewButton = this.gameObject.transform.FindChild("ViewButton").GetComponent<UIButton>();
            // The caption is looked up under the view button, not directly under this item.
            ViewButtonLabel = ViewButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
        }

        private void AddUIEventListener()
        {
        }

        public void InitValue()
        {
            ViewButtonLabel.text = _("查看");
        }

        private void ViewDetails_Click(GameObject go)
        {
            
        }

        internal void UpdateData(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Friend myFriends)
        {
            FriendInfo = myFriends;
            Name.text = myFriends.PlayerEntity.Name;
            Level.text = "Lv." + myFriends.PlayerEntity.Level;
            // Online status is judged against the calculated server time, so the sprite reflects
            // the moment UpdateData runs.
            StateOL.spriteName = myFriends.PlayerEntity.IsOnline(GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime()) ? "OnLine" : "OffLine";
            FightPoint.text = _("战斗力:") + myFriends.PlayerEntity.TotalFightPoint;
            AvatarId = myFriends.PlayerEntity.AvatarIconId;
        }

        /// <summary>
        /// profile加载好友头像回调
        /// </summary>
        public void SetIcon(Texture2D tex)
        {
            // Only assigns the texture; nothing in this class releases it.
            Icon.mainTexture = tex;
        }

        private void OnDestroy()
        {
        }
    }
}
