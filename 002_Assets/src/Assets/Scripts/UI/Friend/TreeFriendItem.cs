/*
 * A list entry that shows one friend: Awake finds its child widgets by name, UpdateData fills in
 * the name and level labels and picks a status badge from that friend's tree record, and SetIcon
 * supplies the avatar texture. When the object is destroyed, that texture is handed back to the
 * resource manager. UpdateData relies on the widgets found in Awake, so it must run after Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Assets.Scripts.UI.Friend
{
    class TreeFriendItem: ExtendedMonoBehaviour
    {
        UITexture Icon;
        UILabel Name;
        UISprite State;
        UISprite StateBG;
        UILabel level;
        string AvatarId;
        public Dalnolio.Pokemon.ClientLibrary.Core.Entities.Friend FriendInfo;
        public TreeFriendItem() 
        {

        }
        void Awake()
        {
            Init();
        }
        void Init()
        {
            // Each named child must exist under this object; otherwise GetComponent is called on a
            // null transform and throws.
            Icon = gameObject.transform.FindChild("Texture").GetComponent<UITexture>();
            Name = gameObject.transform.FindChild("Label").GetComponent<UILabel>();
            State = gameObject.transform.FindChild("State").GetComponent<UISprite>();
            StateBG = gameObject.transform.FindChild("StateBG").GetComponent<UISprite>();
            level = gameObject.transform.FindChild("Level").GetComponent<UILabel>();

        }
        public void UpdateData(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Friend myFriends)
        {
            // Tree records are keyed by the friend's player id.
            Dictionary<Guid, Tree> dic = GameManager.Instance.FriendLogic.AllFriendsTreeInfo;

            FriendInfo = myFriends;

            Name.text = myFriends.PlayerEntity.Name;

            level.text = string.Format("LV {0}", myFriends.PlayerEntity.Level);

            AvatarId = myFriends.PlayerEntity.AvatarIconId;


            // With no tree record, the badge widgets are left in whatever active state they
            // already had.
            if (dic.ContainsKey(myFriends.PlayerEntity.Id))
            {
                var targetTreeOperator = GameManager.Instance.FriendLogic.CreatTreeOperator(dic[myFriends.PlayerEntity.Id], dic[myFriends.PlayerEntity.Id].playerLevel);

                

                // Ripe badge (76x76): the tree is ripe, not already stolen, and the steal check
                // for the current player returns no error.
                if (dic[myFriends.PlayerEntity.Id].IsRipe == true && targetTreeOperator.IsStoleTarget() == false && targetTreeOperator.CheckCanStealTree(ClientApplication.Instance.CurrentPlayer.Id, myFriends.PlayerEntity.Id) == Dalnolio.Pokemon.ServerClientShared.Definations.GameErrorCode.None)
                {
                    StateBG.gameObject.SetActive(true);
                    State.gameObject.SetActive(true);
                    State.spriteName = "ripe";
                    State.height = 76;
                    State.width = 76;
                }
                else if (targetTreeOperator.IsWateredTarget() == false && targetTreeOperator.TargetRemainWaterCount != 0 && targetTreeOperator.IsStoleTarget() == false &&

                    targetTreeOperator.CheckCanStealTree(ClientApplication.Instance.CurrentPlayer.Id, myFriends.PlayerEntity.Id) !=Dalnolio.Pokemon.ServerClientShared.Definations.GameErrorCode.YouHaveWateredTargetTree)
                {
                    // Water badge (62x89): the tree is not watered, has a nonzero remaining water
                    // count, is not stolen, and the steal check does not report that the player
                    // already watered it.
                    StateBG.gameObject.SetActive(true);
                    State.gameObject.SetActive(true);
                    State.spriteName = "water";
                    State.height = 89;
                    State.width = 62;
                }
                else
                {
                    // Neither case applies, so the badge and its background are hidden.
                    StateBG.gameObject.SetActive(false);
                    State.gameObject.SetActive(false);
                }
            }


        }
        public void SetIcon(Texture2D tex)
        {
            Icon.mainTexture = tex;
        }
        void OnDestroy()
        {
            
            // The texture is released only if one was set through SetIcon.
            if (Icon.mainTexture != null)
            {
                SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyResource(Icon.mainTexture);
            }
        }
    }
}
