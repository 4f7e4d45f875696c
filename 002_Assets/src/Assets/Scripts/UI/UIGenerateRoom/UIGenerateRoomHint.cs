/*
 * Shows one modal dialog that works in three modes: a confirm prompt, a search by room number, or
 * an edit of the current room's signature. UpdateData picks the mode, shows the matching panel and
 * fills in its fields. The buttons that Awake wires up then act on that panel. Each path ends in
 * btnEixt_Click, which hides the whole dialog. The search path chains two coroutines from
 * GenerateRoomLogic: it looks up the room, then tries to enter it.
 */
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Assets.Scripts.UI.UIGenerateRoom
{
    internal class UIGenerateRoomHint : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Mode last chosen by UpdateData; it is only read inside that method.
        /// </summary>
        private HintType EnmHintType;
        public Transform GenerateHint;
        public Transform RoomSearch;
        public Transform RoomSignature;
        public UIButton btnEixt;
        public UIButton btnEnsureGenerateHint;
        public UIButton btnCancelGenerateHint;
        public UIButton btnSearch;
        public UIButton btnEnsureRoomSignature;
        public UIButton btnCancelRoomSignature;
        public UILabel lblTitle;
        public UILabel lblHint;
        public UILabel lblInputRoomNo;
        public UIInput iptRoomNo;
        public UIInput iptRoomSignature;
        public UILabel lblInputLimit;
        /// <summary>
        /// Kept only from a GenerateHint call and left in place until the next one, so a later
        /// confirm runs whatever action was stored last, which may be null.
        /// </summary>
        private System.Action _generateHintAction;

        /// <summary>
        /// The signature limit text reads iptRoomSignature.characterLimit, so it matches whatever
        /// limit the input is configured with.
        /// </summary>
        void Awake()
        {
            UIEventListener.Get(btnEixt.gameObject).onClick = btnEixt_Click;
            UIEventListener.Get(btnEnsureGenerateHint.gameObject).onClick = btnEnsureGenerateHint_Click;
            btnEnsureGenerateHint.transform.FindChild("Label").GetComponent<UILabel>().text = @_("确认");
            UIEventListener.Get(btnCancelGenerateHint.gameObject).onClick = btnCancelGenerateHint_Click;
            btnCancelGenerateHint.transform.FindChild("Label").GetComponent<UILabel>().text = @_("取消");
            UIEventListener.Get(btnSearch.gameObject).onClick = btnSearch_Click;
            btnSearch.transform.FindChild("Label").GetComponent<UILabel>().text = @_("搜索");
            UIEventListener.Get(btnEnsureRoomSignature.gameObject).onClick = btnEnsureRoomSignature_Click;
            btnEnsureRoomSignature.transform.FindChild("Label").GetComponent<UILabel>().text = @_("确认");
            UIEventListener.Get(btnCancelRoomSignature.gameObject).onClick = btnCancelRoomSignature_Click;
            btnCancelRoomSignature.transform.FindChild("Label").GetComponent<UILabel>().text = @_("取消");

            lblInputRoomNo.text = @_("请输入房间号");
            lblInputLimit.text = string.Format(@_("最多输入{0}个字符。"), iptRoomSignature.characterLimit);
        }

        /// <summary>
        /// All three panels are hidden first, so at most one is visible. pstr means the prompt text
        /// in GenerateHint mode and the starting signature in RoomSignature mode, and is ignored
        /// for RoomSearch. paction and pisEnsureEnable apply only to GenerateHint.
        /// </summary>
        internal void UpdateData(string pstr, HintType phinttype,System.Action paction = null,bool pisEnsureEnable = true)
        {
            EnmHintType = phinttype;
            UITools.Instance.HideGameObject(GenerateHint.gameObject, RoomSearch.gameObject, RoomSignature.gameObject);
            if (EnmHintType == HintType.GenerateHint)
            {
                UITools.Instance.ShowGameObject(GenerateHint.gameObject);
                lblTitle.text = @_("确认提示");
                lblHint.text = pstr;
                _generateHintAction = paction;
                btnEnsureGenerateHint.isEnabled = pisEnsureEnable;
            }
            else if (EnmHintType == HintType.RoomSearch)
            {
                UITools.Instance.ShowGameObject(RoomSearch.gameObject);
                lblTitle.text = @_("搜索房间");
                // Resets the field to "0", which btnSearch_Click rejects, so the user must type a
                // real number before searching.
                iptRoomNo.value = "0";
            }
            else if (EnmHintType == HintType.RoomSignature)
            {
                UITools.Instance.ShowGameObject(RoomSignature.gameObject);
                lblTitle.text = @_("签名");
                iptRoomSignature.value = pstr;
            }
        }

        /// <summary>
        /// The stored action runs before the dialog hides; if the action throws, the hide step is
        /// never reached.
        /// </summary>
        void btnEnsureGenerateHint_Click(GameObject go)
        {
            if(_generateHintAction != null)
            {
                _generateHintAction();
            }
            btnEixt_Click(btnCancelGenerateHint.gameObject);
        }

        void btnCancelGenerateHint_Click(GameObject go)
        {
            btnEixt_Click(btnCancelGenerateHint.gameObject);
        }

        void btnEnsureRoomSignature_Click(GameObject go)
        {
            // Writes the typed text straight into the current room's Title; the input's character
            // limit is the only bound on it.
            GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.Title = iptRoomSignature.text;

            btnEixt_Click(btnEixt.gameObject);
        }
        void btnCancelRoomSignature_Click(GameObject go)
        {
            btnEixt_Click(btnEixt.gameObject);
        }

        void btnSearch_Click(GameObject go)
        {
            ulong tmpRoomNo = 0;
            // A failed parse leaves tmpRoomNo at 0. For example, "abc", "-5" or a value above
            // ulong.MaxValue all end up at the same "cannot be 0" tip as a typed "0".
            ulong.TryParse(iptRoomNo.value, out tmpRoomNo);
            if (tmpRoomNo == 0)
            {
                UIManager.Instance.ShowTipBox(@_("房间号不能为0"), 2);
                return;
            }
            // On success the room info starts a second coroutine that enters the room. On failure
            // SearchRoomCallbackFailed shows a tip and closes the dialog.
            StartCoroutine(GameManager.Instance.GenerateRoomLogic.CoQueryGenerateRoom(tmpRoomNo, pgrie => StartCoroutine(SearchRoomCallback(pgrie)),SearchRoomCallbackFailed));
        }

        private System.Collections.IEnumerator SearchRoomCallback(GenerateRoomInfoEntity pgrie)
        {
            var cc = StartCoroutine<GameErrorCode>(GameManager.Instance.GenerateRoomLogic.CoEnterRoom(pgrie, EnterRoomCallback));
            // Waits for the enter attempt to finish before reading its error code. On success the
            // dialog is closed by EnterRoomCallback instead of here.
            yield return cc.ActualCoroutine;
            if (cc.ReturnValue != GameErrorCode.None)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(cc.ReturnValue), 2);
                btnEixt_Click(btnSearch.gameObject);
            }
        }

        private void SearchRoomCallbackFailed()
        {
            UIManager.Instance.ShowTipBox(@_("未找到房间"), 2);
            btnEixt_Click(btnSearch.gameObject);
        }

        private void EnterRoomCallback()
        {
            // Shows the room details panel and refreshes it before this dialog hides itself.
            UITools.Instance.ShowGameObject(UIGenerateRoom.Instance.GenerateRoomDetails.gameObject);
            UIGenerateRoom.Instance.GenerateRoomDetails.UpdateData();
            btnEixt_Click(btnSearch.gameObject);
        }

        /// <summary>
        /// The go argument is ignored; every caller closes the same dialog object.
        /// </summary>
        void btnEixt_Click(GameObject go)
        {
            UITools.Instance.HideGameObject(gameObject);
        }
        public enum HintType
        {
            GenerateHint,
            RoomSearch,
            RoomSignature
        }
    }
}
