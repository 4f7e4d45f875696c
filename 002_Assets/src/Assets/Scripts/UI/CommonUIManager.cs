/*
 * Implements ICommonUIManager over a fixed child hierarchy. Awake finds each part by path, wires
 * the message box buttons and mask, and hides everything. The single message box is reused, so
 * each ShowMessageBox call overwrites the texts and callbacks of the one before. OK, Cancel and,
 * when allowed, a mask click all close it and then run the stored callback. Tips show for a set
 * time through a coroutine, and the three indicators are plain show/hide toggles.
 */
using System;
using System.Collections;
using Assets.Scripts.UI.CommonControls;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The common UI under UIRoot: one message box, a tip, an attribute tip, and the loading
    /// (BigLoading), waiting (MiniLoading) and network (MiniLinking) indicators.
    /// </summary>
    public class CommonUIManager : ExtendedMonoBehaviour, ICommonUIManager
    {
        private GameObject _messageBox;
        private UILabel _title;
        private UILabel _message;
        private UIButton _okButton;
        private UIButton _cancelButton;
        private UILabel _okCaption;
        private UILabel _cancelCaption;
        private Action _confirmCallback;
        private Action _cancelCallback;
        private bool _closeAsOKOrCancel;
        private bool _outsideClickAsClose;
        private GameObject _tipBox;
        private UILabel _tip;
        private GameObject _attributeTipBox;
        private UILabel _attributeTip;
        private GameObject _bigLoading;
        private GameObject _miniLoading;
        private GameObject _miniLinking;

        private void Awake()
        {
            // Paths are fixed: a missing child makes Find return null and the following access
            // throws, so the prefab must keep these names.
            _messageBox = transform.Find("MessageBox").gameObject;
            _title = transform.Find("MessageBox/Title").GetComponent<UILabel>();
            _message = transform.Find("MessageBox/Message").GetComponent<UILabel>();
            _okButton = transform.Find("MessageBox/BtnOK").GetComponent<UIButton>();
            _cancelButton = transform.Find("MessageBox/BtnCancel").GetComponent<UIButton>();
            _okCaption = _okButton.GetComponentInChildren<UILabel>();
            _cancelCaption = _cancelButton.GetComponentInChildren<UILabel>();
            // EventDelegate.Set replaces whatever delegates the button already had, so only these
            // handlers run.
            EventDelegate.Set(_okButton.onClick, OnOkClicked);
            EventDelegate.Set(_cancelButton.onClick, OnCancelClicked);
            // The mask's click is routed to OnMaskClicked, which closes the box only when the
            // current box allows outside clicks.
            UIEventListener.Get(transform.Find("MessageBox/Mask").gameObject).onClick = OnMaskClicked;
            _messageBox.SetActive(false);

            _tipBox = transform.Find("TipBox").gameObject;
            _tip = transform.Find("TipBox/Label").GetComponent<UILabel>();
            _tipBox.SetActive(false);
            _attributeTipBox = transform.Find("AttributeTipBox").gameObject;
            _attributeTip = transform.Find("AttributeTipBox/Label").GetComponent<UILabel>();
            _attributeTipBox.SetActive(false);

            _bigLoading = transform.Find("BigLoading").gameObject;
            _bigLoading.GetComponent<BigLoading>();
            _bigLoading.SetActive(false);
            _miniLoading = transform.Find("MiniLoading").gameObject;
            _miniLoading.GetComponent<MiniLoading>();
            _miniLoading.SetActive(false);
            _miniLinking = transform.Find("MiniLinking").gameObject;
            _miniLinking.GetComponent<MiniLinking>();
            _miniLinking.SetActive(false);
        }

        public void ShowMessageBox(string title, string message, string okButtonCaption, string cancelButtonCaption,
            bool isOKOnly = false, bool closeAsOKOrCancel = true, bool outsideClickAsClose = false,
            Action confirmCallback = null, Action cancelCallback = null)
        {
            _title.text = title;
            _message.text = message;
            _okCaption.text = okButtonCaption;
            _cancelCaption.text = cancelButtonCaption;
            // With isOKOnly the cancel button is hidden, leaving OK as the only way out unless
            // outside clicks are allowed.
            _cancelButton.gameObject.SetActive(!isOKOnly);
            _closeAsOKOrCancel = closeAsOKOrCancel;
            _outsideClickAsClose = outsideClickAsClose;
            // Null callbacks are allowed. These fields replace the previous box's callbacks, so a
            // box opened while another is showing takes over its buttons.
            _confirmCallback = confirmCallback;
            _cancelCallback = cancelCallback;
            _messageBox.SetActive(true);
        }

        private void OnOkClicked()
        {
            CloseMessageBox(_confirmCallback);
        }

        private void OnCancelClicked()
        {
            CloseMessageBox(_cancelCallback);
        }

        /// <summary>
        /// A mask click counts as cancel: it runs the cancel callback, never the confirm one.
        /// </summary>
        private void OnMaskClicked(GameObject go)
        {
            if (_outsideClickAsClose)
                CloseMessageBox(_cancelCallback);
        }

        private void CloseMessageBox(Action callback)
        {
            // The box is hidden before the callback runs, so a callback that opens a new message
            // box leaves it showing rather than closed straight after.
            _messageBox.SetActive(false);
            if (callback != null)
                callback();
        }

        public void ShowTipBox(string text, float duration = 2)
        {
            _tip.text = text;
            // Each call starts its own coroutine. A second tip within the duration changes the
            // text at once, and the first coroutine's timer still hides the box at its own time.
            StartCoroutine(CoShowFor(_tipBox, duration));
        }

        public void ShowAttributeChangeTipBox(string text, Color color, float duration = 2.0f)
        {
            _attributeTip.text = text;
            _attributeTip.color = color;
            StartCoroutine(CoShowFor(_attributeTipBox, duration));
        }

        /// <summary>
        /// Shows the box, waits duration seconds of scaled time (Time.timeScale affects it), then
        /// hides it.
        /// </summary>
        private static IEnumerator CoShowFor(GameObject box, float duration)
        {
            box.SetActive(true);
            yield return new WaitForSeconds(duration);
            box.SetActive(false);
        }

        /// <summary>
        /// Calls are not counted: one false hides the indicator no matter how many trues came
        /// before.
        /// </summary>
        public void ShowHideNetLinking(bool show)
        {
            _miniLinking.SetActive(show);
        }

        public void ShowHideLoading(bool show)
        {
            _bigLoading.SetActive(show);
        }

        public void ShowHideMiniLoading(bool show)
        {
            _miniLoading.SetActive(show);
        }
    }
}
