/*
 * Shows the details panel of one generate room and swaps its buttons and pokemon slots to match
 * the room state held in GameManager.Instance.GenerateRoomLogic. Awake binds every button once,
 * and UpdateData is the refresh entry point: it first calls ShowSubPanel to set visibility, then
 * fills the left slot with the room creator's pokemon and the right slot with the partner. Click
 * handlers validate locally, then start GenerateRoomLogic coroutines. Their success callbacks
 * either refresh through UpdateData and UIGenerateRoom.Instance.UpdateState_btnMyRoom or hide the
 * panel. The _player and _pokemon values loaded into the two slot components are read back later
 * as arguments to the server requests.
 */
using UnityEngine;

using System.Collections;

using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;

using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared;
using Assets.Scripts.UI.Tools;

namespace Assets.Scripts.UI.UIGenerateRoom
{
    internal class UIGenerateRoomDetails : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Grid that is repositioned after lblRoomNo is shown or hidden, so the layout closes the
        /// gap when the room has no number yet.
        /// </summary>
        public UIGrid grdTitle;
        public UILabel lblRoomNo;
        public UIButton btnExit;
        public UIGrid grdPokemonInfo;
        /// <summary>
        /// Container for the generate item, hidden in the None state and shown in every other
        /// handled state.
        /// </summary>
        public Transform tfmGenerateItem;
        /// <summary>
        /// Texture whose shader UpdateData switches between UIBase.GrayShader and null to show
        /// whether the item looks available.
        /// </summary>
        public UITexture texGenerateItem;
        /// <summary>
        /// Left slot, always showing the room creator's side; its _pokemon is read when the gray
        /// shader is chosen and when a generate succeeds.
        /// </summary>
        public UIGeneratePlayerPokemonL pdlPokemoInfo;
        /// <summary>
        /// Right slot for the partner; its _player and _pokemon are passed to the generate and
        /// get-back requests, so its content must match the state before those buttons are pressed.
        /// </summary>
        public UIGeneratePlayerPokemonR pdrPokemoInfo;
        public UIButton btnRoomSignature;
        public UIButton btnCreateRoom;
        public UIButton btnCheckOut;
        public UIButton btnSendToBattleGroup;
        public UIButton btnSendToChat;
        public UIButton btnVerifyGenerate;
        public UIButton btnVerifyApply;
        public UIButton btnGetBackPokemon;
        public UIButton btnCancel;

		void Awake()
		{
			// Assigning onClick replaces any earlier handler rather than adding one. Each button's
			// caption is looked up through a child named "Label" and localised through _(), so a
			// button prefab without that child makes Awake fail.
			UIEventListener.Get(btnExit.gameObject).onClick = btnExit_Click;

            UIEventListener.Get(btnRoomSignature.gameObject).onClick = btnRoomSignature_Click;
            btnRoomSignature.transform.FindChild("Label").GetComponent<UILabel>().text = _("签名");
            UIEventListener.Get(btnCreateRoom.gameObject).onClick = btnCreateRoom_Click;
            btnCreateRoom.transform.FindChild("Label").GetComponent<UILabel>().text = _("开房");
            UIEventListener.Get(btnCheckOut.gameObject).onClick = btnCheckOut_Click;
            btnCheckOut.transform.FindChild("Label").GetComponent<UILabel>().text = _("退房");
            UIEventListener.Get(btnSendToBattleGroup.gameObject).onClick = btnSendToBattleGroup_Click;
            btnSendToBattleGroup.transform.FindChild("Label").GetComponent<UILabel>().text = _("发送到战团");
            UIEventListener.Get(btnSendToChat.gameObject).onClick = btnSendToChat_Click;
            btnSendToChat.transform.FindChild("Label").GetComponent<UILabel>().text = _("发送到聊天");
            UIEventListener.Get(btnVerifyGenerate.gameObject).onClick = btnVerifyGenerate_Click;
            btnVerifyGenerate.transform.FindChild("Label").GetComponent<UILabel>().text = _("确认孵化");
            UIEventListener.Get(btnGetBackPokemon.gameObject).onClick = btnGetBackPokemon_Click;
            btnGetBackPokemon.transform.FindChild("Label").GetComponent<UILabel>().text = _("取回精灵");
            UIEventListener.Get(btnCancel.gameObject).onClick = btnCancel_Click;
            btnCancel.transform.FindChild("Label").GetComponent<UILabel>().text = _("取消");
		}
		
		/// <summary>
        /// 更新界面数据
        /// </summary>
        internal void UpdateData()
        {
            // Visibility is set before any data is filled in, so the slots that end up empty or
            // hidden for this state are already decided.
            ShowSubPanel();

            UITools.Instance.ShowGameObject(lblRoomNo.gameObject);
            // A RoomId of 0 means no room exists yet, which is the case in the None state before
            // the create request succeeds. The number label is hidden then.
            if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId == 0)
            {
                UITools.Instance.HideGameObject(lblRoomNo.gameObject);
            }

            grdTitle.Reposition();

            // In None the room has no CreatePlayer yet, so the current player is shown as owner.
            // The two Home states pick the right slot with UpdateRightInfoHomeEnterRoom, and the
            // two Away states use UpdateRightInfoAwayEnterRoom.
            switch (GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState)
            {
                case GenerateRoomOperations.GenerateRoomState.None:
                    pdlPokemoInfo.UpdateData(ClientApplication.Instance.CurrentPlayer, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePokemon);
                    break;

                case GenerateRoomOperations.GenerateRoomState.HomeCreatedGenerateRoom:
                    lblRoomNo.text = GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId.ToString();
                    pdlPokemoInfo.UpdateData(GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePlayer, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePokemon);
                    UpdateRightInfoHomeEnterRoom();
                    break;

                case GenerateRoomOperations.GenerateRoomState.HomeVerifyGenerateRoom:
                    lblRoomNo.text = GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId.ToString();
                    pdlPokemoInfo.UpdateData(GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePlayer, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePokemon);
                    UpdateRightInfoHomeEnterRoom();
                    break;

                case GenerateRoomOperations.GenerateRoomState.AwayApplyGenerateRoom:
                    lblRoomNo.text = GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId.ToString();
                    pdlPokemoInfo.UpdateData(GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePlayer, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePokemon);
                    UpdateRightInfoAwayEnterRoom();
                    break;

                case GenerateRoomOperations.GenerateRoomState.AwayGenerateRoomResult:
                    lblRoomNo.text = GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId.ToString();
                    pdlPokemoInfo.UpdateData(GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePlayer, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePokemon);
                    UpdateRightInfoAwayEnterRoom();
                    break;
            }

            // The item is grayed only when the right slot holds no pokemon and the left pokemon is
            // not male. For example, a male creator with no partner yet keeps the normal shader.
            if (pdrPokemoInfo._pokemon == null && !pdlPokemoInfo._pokemon.IsMale)
            {
                texGenerateItem.shader = UIBase.GrayShader;
            }
            else
            {
                texGenerateItem.shader = null;
            }
        }

        /// <summary>
        /// Fills the right slot for the host. The player's own first pokemon in SelfPokemons wins,
        /// then the first entry of OthersAskedPokemons. If both are null or empty, the slot is
        /// cleared with nulls.
        /// </summary>
        private void UpdateRightInfoHomeEnterRoom()
        {
            if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons != null && GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons.Count > 0)
            {
                pdrPokemoInfo.UpdateData(ClientApplication.Instance.CurrentPlayer, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons[0]);
            }
            else if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.OthersAskedPokemons != null && GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.OthersAskedPokemons.Count > 0)
            {
                // OthersAskedPokemons is enumerated as key/value pairs (player, pokemon), so the
                // loop breaks after the first pair to take it without indexing.
                foreach (var item in GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.OthersAskedPokemons)
                {
                    pdrPokemoInfo.UpdateData(item.Key, item.Value);
                    break;
                }
            }
            else
            {
                pdrPokemoInfo.UpdateData(null, null);
            }
        }

        /// <summary>
        /// Fills the right slot for the guest, who may have at most one pokemon in the room. Zero
        /// or a null list clears the slot. More than one only logs an error and leaves the slot
        /// with whatever it showed before.
        /// </summary>
        private void UpdateRightInfoAwayEnterRoom()
        {
            if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons != null)
            {
                if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons.Count == 1)
                {
                    pdrPokemoInfo.UpdateData(ClientApplication.Instance.CurrentPlayer, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons[0]);
                }
                else if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons.Count > 1)
                {
                    DebugLog.LogError("[Fatal] 客场玩家有多个精灵参与孵化");
                }
                else if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.SelfPokemons.Count == 0)
                {
                    pdrPokemoInfo.UpdateData(null, null);
                }
            }
            else
            {
                pdrPokemoInfo.UpdateData(null, null);
            }
        }

        private void ShowSubPanel()
        {
            // Every optional element is hidden first, then only the set for the current state is
            // shown. A state without a case here leaves all of them hidden, and btnVerifyApply is
            // never shown by this method.
            UITools.Instance.HideGameObject(tfmGenerateItem.gameObject, pdlPokemoInfo.gameObject, pdrPokemoInfo.gameObject);
            UITools.Instance.HideGameObject(btnRoomSignature.gameObject, btnCreateRoom.gameObject, btnCheckOut.gameObject,
                btnSendToBattleGroup.gameObject, btnSendToChat.gameObject, btnCancel.gameObject, btnGetBackPokemon.gameObject, 
                btnVerifyApply.gameObject, btnVerifyGenerate.gameObject);

            DebugLog.LogDebug(GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState.ToString());
            switch (GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState)
            {
                // Before creation, only the owner's slot and the signature and create buttons are
                // visible.
                case GenerateRoomOperations.GenerateRoomState.None:
                    UITools.Instance.ShowGameObject(pdlPokemoInfo.gameObject);
                    UITools.Instance.ShowGameObject(btnRoomSignature.gameObject, btnCreateRoom.gameObject);
                    break;

                case GenerateRoomOperations.GenerateRoomState.HomeCreatedGenerateRoom:
                    UITools.Instance.ShowGameObject(tfmGenerateItem.gameObject, pdlPokemoInfo.gameObject, pdrPokemoInfo.gameObject);
                    UITools.Instance.ShowGameObject(btnCheckOut.gameObject, btnSendToBattleGroup.gameObject, btnSendToChat.gameObject);
                    break;

                case GenerateRoomOperations.GenerateRoomState.HomeVerifyGenerateRoom:
                    UITools.Instance.ShowGameObject(tfmGenerateItem.gameObject, pdlPokemoInfo.gameObject, pdrPokemoInfo.gameObject);
                    UITools.Instance.ShowGameObject(btnCheckOut.gameObject, btnVerifyGenerate.gameObject);
                    break;

                // A guest who has applied sees both slots but no action buttons.
                case GenerateRoomOperations.GenerateRoomState.AwayApplyGenerateRoom:
                    UITools.Instance.ShowGameObject(tfmGenerateItem.gameObject, pdlPokemoInfo.gameObject, pdrPokemoInfo.gameObject);
                    break;

                case GenerateRoomOperations.GenerateRoomState.AwayGenerateRoomResult:
                    UITools.Instance.ShowGameObject(tfmGenerateItem.gameObject, pdlPokemoInfo.gameObject, pdrPokemoInfo.gameObject);
                    UITools.Instance.ShowGameObject(btnGetBackPokemon.gameObject);
                    break;
            }

            // Reposition runs after all visibility changes, so the grid lays out only the slots
            // that ended up active.
            grdPokemonInfo.Reposition();
        }

        /// <summary>
        /// Opens the shared hint panel in RoomSignature mode, seeded with the current room Title,
        /// so the signature can be edited there.
        /// </summary>
        void btnRoomSignature_Click(GameObject go)
        {
            UITools.Instance.ShowGameObject(UIGenerateRoom.Instance.GenerateRoomHint.gameObject);
            UIGenerateRoom.Instance.GenerateRoomHint.UpdateData(GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.Title, UIGenerateRoomHint.HintType.RoomSignature, null, true);
        }

        void btnCreateRoom_Click(GameObject go)
        {
            // The create conditions are checked on the client first, against the pending pokemon
            // and the estimated server time. Only SUCCESS sends the request; any other code is
            // shown as a 2-second tip with its text.
            var err = GameManager.Instance.GenerateRoomLogic.CanRealCreateGenerateRoom(GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePokemon, GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());

            if (err == GameErrorCode.SUCCESS)
            {
                // Sends the pokemon's Id and the room Title. CreateRoomCallback refreshes the
                // panel once the coroutine reports completion.
                StartCoroutine(GameManager.Instance.GenerateRoomLogic.CoCreateRoom(GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePokemon.Id, 
                    GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.Title, CreateRoomCallback));
            }
            else
            {
                UIManager.Instance.ShowTipBox(string.Format(_("创建房间失败，{0}"), GameManager.Instance.GetGameErrorCodeString(err)), 2f);
            }
        }

        /// <summary>
        /// Runs UpdateData again, so the new state and RoomId are shown, and refreshes the my-room
        /// button on the parent UI.
        /// </summary>
        void CreateRoomCallback()
        {
            UpdateData();
            UIGenerateRoom.Instance.UpdateState_btnMyRoom();
        }

        void btnCheckOut_Click(GameObject go)
        {
            // Asks for confirmation before checking out. The message warns that used items go back
            // to the bag. CheckOutCallback is the only callback passed to the dialog.
            UIManager.Instance.ShowMessageBox(_("退房"), _("确认退房？如果使用了孵化道具，孵化道具将被退回至背包。"), _("确定"), _("取消"), false, false, false, CheckOutCallback, null);
        }

        void CheckOutCallback()
        {
            // CanCancelRoom is checked locally first. If it is false, no request is sent and a
            // fixed tip is shown.
            if (GameManager.Instance.GenerateRoomLogic.CanCancelRoom())
            {
                StartCoroutine(CoCheckOutCallback());
            }
            else
            {
                UIManager.Instance.ShowTipBox(_("无法退房"), 2f);
            }
        }

        IEnumerator CoCheckOutCallback()
        {
            // StartCoroutine<GameErrorCode> wraps the request so the code can wait on
            // ActualCoroutine and read ReturnValue afterwards. Success feedback comes from
            // CheckOutRequestCallback, so this coroutine only reports a non-SUCCESS result.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoCancelRoom(CheckOutRequestCallback));
            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.SUCCESS)
            {
                UIManager.Instance.ShowTipBox(string.Format(_("退房失败，{0}"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)), 2f);
            }
        }

        /// <summary>
        /// The whole panel is hidden, since the room it described has been cancelled. The parent's
        /// my-room button is then refreshed.
        /// </summary>
        void CheckOutRequestCallback()
        {
            UITools.Instance.HideGameObject(gameObject);
            UIManager.Instance.ShowTipBox(_("退房成功"), 2f);
            UIGenerateRoom.Instance.UpdateState_btnMyRoom();
        }

        void btnSendToBattleGroup_Click(GameObject go)
        {
            UIManager.Instance.ShowTipBox(_("无战团模块，暂无此功能"), 2f);
        }

        void btnSendToChat_Click(GameObject go)
        {
            // {0} is filled with the numeric RoomId, so a room 123 produces the message with 123
            // in the brackets. The message goes to the World channel, with null as the first
            // argument.
            var message = _("我在【{0}】房间创建了孵化房，快来一起生宝宝吧！");
            GameManager.Instance.ChatLogic.SendChatMessage(null, ChatChannel.World, string.Format(message, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId), SendMessageCallback);
        }

        /// <summary>
        /// Every chat send result ends in a 2-second tip: the error text on failure, or a
        /// confirmation on success.
        /// </summary>
        void SendMessageCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.SUCCESS)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(err), 2f);
            }
            else
            {
                UIManager.Instance.ShowTipBox(_("成功发送到聊天频道"), 2f);
            }
        }

        void btnVerifyGenerate_Click(GameObject go)
        {
            StartCoroutine(CoVerifyGenerate());
        }

        /// <summary>
        /// The partner is the pokemon currently loaded in the right slot, so UpdateData must have
        /// filled it before btnVerifyGenerate is pressed.
        /// </summary>
        IEnumerator CoVerifyGenerate()
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoGeneratePokemon(pdrPokemoInfo._pokemon, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId, GeneratePokemonCallback));
            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.SUCCESS)
            {
                UIManager.Instance.ShowTipBox(string.Format(_("孵化失败{0}"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)), 2f);
            }
        }

        /// <summary>
        /// The generate count is raised by one on the pokemon objects held by both slots. The panel
        /// then closes instead of refreshing.
        /// </summary>
        void GeneratePokemonCallback()
        {
            pdlPokemoInfo._pokemon.GeneratePokemonCount += 1;
            pdrPokemoInfo._pokemon.GeneratePokemonCount += 1;

            UIManager.Instance.ShowTipBox(_("孵化成功"), 2f);
            UIGenerateRoom.Instance.UpdateState_btnMyRoom();
            UITools.Instance.HideGameObject(gameObject);
        }

        void btnGetBackPokemon_Click(GameObject go)
        {
            // CanCancelPokemon is checked locally. When it fails, the tip is shown without calling
            // the server.
            if (GameManager.Instance.GenerateRoomLogic.CanCancelPokemon())
            {
                StartCoroutine(CoAwayGetBackPokemon());
            }
            else
            {
                UIManager.Instance.ShowTipBox(_("取回宠物失败"), 2f);
            }
        }

        IEnumerator CoAwayGetBackPokemon()
        {
            // The right slot's player and pokemon identify what to take back, together with the
            // current RoomId.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoCancelPokemon(pdrPokemoInfo._player, pdrPokemoInfo._pokemon, GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.RoomId, CancelPokemonCallback));
            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.SUCCESS)
            {
                UIManager.Instance.ShowTipBox(string.Format(_("取回宠物失败，{0}"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)), 2f);
            }
        }

        void CancelPokemonCallback()
        {
            // The state is set back to AwayApplyGenerateRoom before UpdateData. ShowSubPanel then
            // drops btnGetBackPokemon, and the away branch reloads the right slot from
            // SelfPokemons. Calling UpdateData first would redraw the old result view.
            GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState = GenerateRoomOperations.GenerateRoomState.AwayApplyGenerateRoom;
            UpdateData();
            UIGenerateRoom.Instance.UpdateState_btnMyRoom();
        }

        void btnCancel_Click(GameObject go)
        {
            // Cancel shares the exit path, so both buttons only hide the panel.
            btnExit_Click(btnExit.gameObject);
        }

        void btnExit_Click(GameObject go)
        {
            // Hiding leaves GenerateRoomLogic's state and CurrentGenerateRoom untouched. The next
            // UpdateData redraws from them.
            UITools.Instance.HideGameObject(gameObject);
        }
    }
}
