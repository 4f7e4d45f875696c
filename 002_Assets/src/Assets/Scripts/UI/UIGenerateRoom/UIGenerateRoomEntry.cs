/*
 * Shows one room in a list of rooms and tries to enter it when clicked. UpdateData fills the
 * labels from a GenerateRoomInfoEntity and starts an icon load, which first releases the old
 * texture. OnClick records this entry in a shared static field and runs the enter coroutine; on
 * success, ClickCallback opens the room details panel. While enabled, every entry listens to the
 * room logic's not-found and room-full events, and the static field makes sure only the clicked
 * entry reacts to them. OnDestroy releases the loaded icon.
 */
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Assets.Scripts.UI.UIGenerateRoom
{
    internal class UIGenerateRoomEntry : ExtendedMonoBehaviour
    {
        private GenerateRoomInfoEntity _generateRoomInfo;
        /// <summary>
        /// Shared by all entries and set on click, so that of all the enabled entries receiving the
        /// same not-found and room-full events, only the clicked one responds.
        /// </summary>
        private static UIGenerateRoomEntry _enteringEntry;
        public UITexture texIcon;
        public UILabel lblName;
        public UISprite sprGender;
        public UILabel lblRoomWord;
        public UILabel lblRoomID;

        internal void UpdateData(GenerateRoomInfoEntity pdata)
        {
            _generateRoomInfo = pdata;
            // A null entity is stored, but the previous labels and icon stay on screen.
            if (_generateRoomInfo == null)
            {
                return;
            }
            lblName.text = _generateRoomInfo.CreateBasePlayerEntity.Name;
            if (_generateRoomInfo.IsMale)
            {
                sprGender.spriteName = "male";
            }
            else
            {
                sprGender.spriteName = "female";
            }
            lblRoomWord.text = _generateRoomInfo.Title;
            lblRoomID.text = string.Format(@_("{0}房"), _generateRoomInfo.RoomId);


            // Each call starts a new load. If the load does not report Success, the widget is left
            // without a texture, because CoLoadIcon clears it first.
            StartCoroutine(CoLoadIcon(_generateRoomInfo.CreateBasePlayerEntity.AvatarIconId));
        }

        public System.Collections.IEnumerator CoLoadIcon(string passetid)
        {
            // The current texture is freed before the new one is requested, so repeated UpdateData
            // calls do not leave the previous icon assigned.
            DestroyIcon();
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(passetid, delegate(string id, Texture2D o, string v,Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult result, string data)
            {
                if(result == Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult.Success)
                {
                    texIcon.mainTexture = o;
                }
            },true,false,false,null));
        }

        private void OnClick()
        {
            _enteringEntry = this;
            StartCoroutine(CoClickGenerateRoomEntry());
        }

        private System.Collections.IEnumerator CoClickGenerateRoomEntry()
        {
            // Waits for the enter attempt to finish. Any result other than None shows a tip with
            // the error text for that code.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoEnterRoom(_generateRoomInfo, ClickCallback));
            yield return co.ActualCoroutine;
            if(co.ReturnValue != GameErrorCode.None)
            {
                UIManager.Instance.ShowTipBox(string.Format(@_("进入房间失败，{0}"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)),2);
            }
        }

        private void ClickCallback()
        {
            UITools.Instance.ShowGameObject(UIGenerateRoom.Instance.GenerateRoomDetails.gameObject);
            UIGenerateRoom.Instance.GenerateRoomDetails.UpdateData();
        }

        private void NotFoundRoomCallback()
        {
            if (_enteringEntry != this)
            {
                return;
            }
            UIManager.Instance.ShowTipBox(string.Format(@_("未找到房间{0}"), _generateRoomInfo.RoomId),2);
            // Removes the missing room from the shared room list and asks the room UI to rebuild
            // from that list.
            GameManager.Instance.GenerateRoomLogic.GenerateRoomInfoList.Remove(_generateRoomInfo);
            UIGenerateRoom.Instance.GenerateRoomCallback();
        }

        private void RoomFullCallback()
        {
            if (_enteringEntry != this)
            {
                return;
            }
            UIManager.Instance.ShowTipBox(string.Format(@_("房间{0}已满"), _generateRoomInfo.RoomId),2);
        }

        private void DestroyIcon()
        {
            // The texture is read and detached from the widget before it is handed to the resource
            // manager for destruction.
            Texture mainTexture = texIcon.mainTexture;
            texIcon.mainTexture = null;
            ResourceManager.Instance.DestroyResource(mainTexture);
        }

        void OnEnable()
        {
            GameManager.Instance.GenerateRoomLogic.RoomNotFoundAction += NotFoundRoomCallback;
            GameManager.Instance.GenerateRoomLogic.RoomFullAction += RoomFullCallback;
        }

        void OnDisable()
        {
            // GenerateRoomLogic can be null during teardown, so each unsubscribe is guarded.
            // OnEnable subscribes without such a check.
            if(GameManager.Instance.GenerateRoomLogic != null)
                GameManager.Instance.GenerateRoomLogic.RoomNotFoundAction -= NotFoundRoomCallback;
            if (GameManager.Instance.GenerateRoomLogic != null)
                GameManager.Instance.GenerateRoomLogic.RoomFullAction -= RoomFullCallback;
        }

        void OnDestroy()
        {
            DestroyIcon();
        }
    }
}
