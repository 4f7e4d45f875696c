using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations
{
    /// <summary>
    /// A screen that UIManager loads, stacks and destroys; its child screens are enumerated.
    /// </summary>
    public interface IUI : IEnumerable<IUI>
    {
        Guid Id { get; set; }
        /// <summary>
        /// Lower-case to match Unity's Component.gameObject, so a MonoBehaviour satisfies it
        /// without extra code.
        /// </summary>
        GameObject gameObject { get; }
        IUI Parent { get; set; }
        bool ContinueLoad { get; }
        int MaxInstanceCount { get; }

        IEnumerator CoOnLoading(IUIParameter param);
        void InitializeAndStart(IUIParameter param);
        void Add(IUI child);
        void SetDepth(int depth);
    }

    /// <summary>
    /// What a screen is opened with.
    /// </summary>
    public interface IUIParameter
    {
    }

    /// <summary>
    /// The common UI under UIRoot: message boxes, tips, the loading and linking indicators.
    /// </summary>
    public interface ICommonUIManager
    {
        /// <summary>
        /// Only the title, message and two captions are required. The defaults are
        /// closeAsOKOrCancel true, outsideClickAsClose false and no callbacks.
        /// </summary>
        void ShowMessageBox(string title, string message, string okButtonCaption, string cancelButtonCaption,
            bool isOKOnly = false, bool closeAsOKOrCancel = true, bool outsideClickAsClose = false,
            Action confirmCallback = null, Action cancelCallback = null);
        /// <summary>
        /// Both tip boxes default to a duration of 2.
        /// </summary>
        void ShowTipBox(string text, float duration = 2);
        void ShowAttributeChangeTipBox(string text, Color color, float duration = 2.0f);
        void ShowHideNetLinking(bool show);
        void ShowHideLoading(bool show);
        void ShowHideMiniLoading(bool show);
    }
}
