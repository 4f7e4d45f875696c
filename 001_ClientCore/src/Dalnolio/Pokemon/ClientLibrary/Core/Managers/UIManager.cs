/*
 * Manages the game's stack of windows. It loads a root prefab once, then loads each window prefab
 * by name, parents it under UIRoot, records it under a fresh Guid and remembers the order windows
 * were shown in. That order sets each window's depth (index × 1000) and picks the current window,
 * which is the last entry. Hiding destroys a window and its children recursively, then recomputes
 * both. A per-type counter caps how many windows of one component type are open, and message
 * boxes, tips and loading indicators are forwarded to the ICommonUIManager found on UIRoot, so
 * CoInit must finish before anything else is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;


namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    /// <summary>
    /// Implements ICommonUIManager itself but forwards every such call to the component found on
    /// UIRoot, so callers can hold either.
    /// </summary>
    public class UIManager : SingletonMonoBehaviourBase<UIManager>, ICommonUIManager
    {
        private UIManager()
        {
        }

        public GameObject GetUIRoot()
        {
            return _uiParent;
        }

        /// <summary>
        /// Linear scan over open windows comparing GameObject names; CoShowUI renames each loaded
        /// window to the requested uiName, so this tells whether a window loaded under that name is
        /// still open.
        /// </summary>
        public bool IsUIExistByName(string uiName)
        {
            foreach (IUI ui in _dicUIWnds.Values)
            {
                if (ui.gameObject.name == uiName)
                    return true;
            }

            return false;
        }

        protected override void OnAwake()
        {
            //Do nothing when awake.
        }

        /// <summary>
        /// Loads the root prefab and waits for it; on any non-success result the callback leaves
        /// _uiParent null and the method throws. Event handlers are hooked only after UIRoot and
        /// its ICommonUIManager are found, because they call into it.
        /// </summary>
        public IEnumerator CoInit()
        {
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource("UIManager",
                (string assetId, GameObject o, string v, ResourceLoadResult result, string data) =>
                {
                    if (result != ResourceLoadResult.Success)
                        return;

                    // Strips the suffix Unity appends to instantiated objects so the root keeps
                    // its prefab name.
                    o.name = o.name.Replace("(Clone)", "");
                    _uiParent = o;
                }, false));

            if (_uiParent == null)
                throw new Exception("UIManager load failed.");

            // Keeps the whole UI tree alive across scene loads.
            DontDestroyOnLoad(_uiParent);

            _uiRoot = _uiParent.transform.FindChild("UIRoot").gameObject;
            _commonUIManager = (ICommonUIManager) _uiRoot.GetComponent(typeof (ICommonUIManager));

            // Started shows the network-linking indicator; completed and failed both hide it.
            EventCenter.NetworkEvents.NetworkRequestStarted += NetworkEvents_NetworkRequestStarted;
            EventCenter.NetworkEvents.NetworkRequestCompleted += NetworkEvents_NetworkRequestCompleted;
            EventCenter.NetworkEvents.NetworkRequestFailed += NetworkEvents_NetworkRequestFailed;
            UIEventHolder.OnUiManagerReady();
            EventCenter.LogicEvents.ServerResultError += ShowServerResultErrorMessageBox;
        }

        private void NetworkEvents_NetworkRequestFailed(object sender, EventArgs e)
        {
            _commonUIManager.ShowHideNetLinking(false);
        }

        private void NetworkEvents_NetworkRequestCompleted(object sender, EventArgs e)
        {
            _commonUIManager.ShowHideNetLinking(false);
        }

        private void NetworkEvents_NetworkRequestStarted(object sender, EventArgs e)
        {
            _commonUIManager.ShowHideNetLinking(true);
        }

        private void ShowWaitLoading()
        {
            _commonUIManager.ShowHideMiniLoading(true);
        }

        private void DoShowWaitLoading()
        {
            _commonUIManager.ShowHideMiniLoading(true);
        }
        
        private void HideWaitLoading()
        {
            _commonUIManager.ShowHideMiniLoading(false);
        }

        /// <summary>
        /// Depth-first: children, enumerated from the IUI itself, go before the parent, each
        /// raising OnUIHidden, lowering its type count and leaving both the order list and the map.
        /// An id not in the map returns at once, so a repeated call does nothing.
        /// </summary>
        private void DestroyUI(Guid uiId)
        {
            if (!_dicUIWnds.ContainsKey(uiId))
                return;

            IUI ui = _dicUIWnds[uiId];
            foreach (IUI child in ui)
            {
                DestroyUI(child.Id);
            }

            UIEventHolder.OnUIHidden(ui);

            ChangeUICountOfType(ui, -1);

            _uiShowedList.Remove(uiId);
            _dicUIWnds.Remove(uiId);

            ResourceManager.Instance.DestroyCachedResource(ui.gameObject);
        }

        /// <summary>
        /// Coroutine whose yielded values carry the outcome: the new window's Guid on success, or
        /// Guid.Empty when the prefab fails to load, the type limit is reached or the component
        /// leaves ContinueLoad false. The mini loading indicator is shown during the load.
        /// </summary>
        public IEnumerator CoShowUI(string uiName, IUI parentUI = null, IUIParameter param = null,
            bool ignoreDepth = false, bool needPlayShowAnimation = true)
        {
            Guid newUiId = Guid.NewGuid();
            GameObject newUiObject = null;
            ShowWaitLoading();
            yield return
                StartCoroutine(
                    ResourceManager.Instance.CoLoadResource(uiName,
                        (string id, GameObject go, string assetName, ResourceLoadResult result, string data) =>
                        {
                            if (go == null)
                                return;
                            go.name = uiName;
                            newUiObject = go;
                        }, true));
            // A null object means the load callback received nothing; no count or list has changed
            // yet.
            if (newUiObject == null)
            {
                HideWaitLoading();
                yield return Guid.Empty;
                yield break;
            }
            IUI newUiComponent = GetUIComponent(newUiObject);
            // UI_Depot bypasses the type limit. Example: with MaxInstanceCount 1 and one window of
            // that type open, 1 < 1 fails and the new object is destroyed below.
            if (CanShowMoreUIOfThisType(newUiComponent) || uiName == "UI_Depot")
            {
                newUiComponent.Id = newUiId;
                // CoOnLoading runs before the window is registered and can reject it by leaving
                // ContinueLoad false.
                yield return StartCoroutine(newUiComponent.CoOnLoading(param));
                // Windows marked here keep their own depth; UpdateWndDepthByListOrder skips them.
                if (ignoreDepth)
                {
                    if (!_ignoreUIDictionary.ContainsKey(newUiComponent.Id))
                        _ignoreUIDictionary.Add(newUiComponent.Id,newUiComponent);
                }

                if (newUiComponent.ContinueLoad)
                {
                    // Counted together with registration so DestroyUI's -1 balances it.
                    ChangeUICountOfType(newUiComponent, 1);

                    newUiObject.transform.parent = _uiRoot.transform;
                    newUiObject.transform.localScale = Vector3.one;
                    newUiObject.transform.ChangeLayersRecursively("NGUI");
                    _dicUIWnds[newUiId] = newUiComponent;
                    // Appended last, so this window becomes the top of the order and the current
                    // id.
                    _uiShowedList.Add(newUiId);

                    if (parentUI != null)
                    {
                        newUiComponent.Parent = parentUI;
                        // Linking to the parent lets DestroyUI remove this window when the parent
                        // is hidden.
                        parentUI.Add(newUiComponent);
                    }

                    UpdateWndDepthByListOrder();
                    SetCurrentUiId();

                    newUiComponent.InitializeAndStart(param);

                    HideWaitLoading();
                    UIEventHolder.OnUIShowed(newUiComponent);
                    yield return newUiId;
                    yield break;
                }
                else
                {
                    DebugLog.LogDebug("[DEBUG] UI {0} load failed.", newUiComponent.GetType().Name);
                }
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] No more same type ui {0} should be shown.",
                    newUiComponent.GetType().Name); // For debug.
            }

            // Rejected windows are destroyed without touching counts or lists.
            ResourceManager.Instance.DestroyCachedResource(newUiObject);
            yield return Guid.Empty;            
            HideWaitLoading();
        }

        // Handles UI count by particular type(for reuse the same type ui).
        // Returns current ui count.
        private int ChangeUICountOfType(IUI ui, int delta)
        {
            // Keyed by the runtime component type, not the prefab name; a type seen for the first
            // time starts at 0, so the first +1 gives 1.
            Type type = ui.GetType();
            if (!_uiCountByType.ContainsKey(type))
                _uiCountByType[type] = 0;

            _uiCountByType[type] += delta;

            return _uiCountByType[type];
        }

        private bool CanShowMoreUIOfThisType(IUI ui)
        {
            int count;
            // TryGetValue leaves count at 0 for a type never shown, so any window whose
            // MaxInstanceCount is above 0 passes.
            _uiCountByType.TryGetValue(ui.GetType(), out count);

            return count < ui.MaxInstanceCount;
        }

        /// <summary>
        /// Current id and depths are recomputed from the list only after DestroyUI has removed this
        /// window and its children.
        /// </summary>
        public void HideUI(Guid id)
        {
            if(_ignoreUIDictionary.ContainsKey(id))
                _ignoreUIDictionary.Remove(id);

            DestroyUI(id);
            SetCurrentUiId();
            UpdateWndDepthByListOrder();
        }

        private IUI GetUIComponent(GameObject go)
        {
            return (IUI) go.GetComponent(typeof (IUI));
        }

        private void SetCurrentUiId()
        {
            // The current window is the most recently shown one still open, or Guid.Empty when
            // none are.
            _currentUiId = _uiShowedList.Count > 0 ? _uiShowedList[_uiShowedList.Count - 1] : Guid.Empty;
        }

        public Guid GetCurrentUiId()
        {
            return _currentUiId;
        }

        public int GetViewNum()
        {
            return _uiShowedList.Count;
        }

        /// <summary>
        /// Depth is list index times 1000: the first window gets 0, the third 2000, giving each
        /// window a band of 1000 for its own widgets. Hiding a window moves every later window down
        /// one band.
        /// </summary>
        private void UpdateWndDepthByListOrder()
        {
            for (int i = 0; i < _uiShowedList.Count; i++)
            {
                var depth = i * 1000;
                var ui = _dicUIWnds[_uiShowedList[i]];
                
                if(_ignoreUIDictionary.ContainsKey(ui.Id))
                {
                    //Do not change the ui that should ignore.
                }
                else
                    ui.SetDepth(depth);
            }
        }

        /// <summary>
        /// Places a window one band above all open ones: with 3 open it gets 3000, above the last
        /// window's band of 2000 to 2999.
        /// </summary>
        private void SetTopLayer(GameObject go)
        {
            var ui = (IUI) go.GetComponent(typeof (IUI));
            // Set current ui widget depth to the highest.
            // _uiShowedList.Count * 1000 will cover last ui's sub ui.(1000 is one ui's depth count)
            ui.SetDepth(_uiShowedList.Count*1000);
        }

        public void ShowMessageBox(string title, string message, string okButtonCaption, string cancelButtonCaption
            , bool isOKOnly = false
            , bool closeAsOKOrCancel = true
            , bool outsideClickAsClose = false
            , Action confirmCallback = null
            , Action cancelCallback = null)
        {
            _commonUIManager.ShowMessageBox(title, message, okButtonCaption, cancelButtonCaption, isOKOnly,
                closeAsOKOrCancel, outsideClickAsClose, confirmCallback, cancelCallback);
        }

        public void ShowTipBox(string text, float duration = 2)
        {
            _commonUIManager.ShowTipBox(text, duration);
        }

        public void ShowAttributeChangeTipBox(string text, Color color, float duration = 2.0f)
        {
            _commonUIManager.ShowAttributeChangeTipBox(text, color, duration);
        }

        /// <summary>
        /// Explicit implementations are reachable only through an ICommonUIManager reference and
        /// forward to the UIRoot component.
        /// </summary>
        void ICommonUIManager.ShowHideNetLinking(bool show)
        {
            _commonUIManager.ShowHideNetLinking(show);
        }

        void ICommonUIManager.ShowHideLoading(bool show)
        {
            _commonUIManager.ShowHideLoading(show);
        }

        void ICommonUIManager.ShowHideMiniLoading(bool show)
        {
            _commonUIManager.ShowHideMiniLoading(show);
        }

        /// <summary>
        /// Handler for ServerResultError: shows an OK-only box whose button runs the supplied
        /// action, with closeAsOKOrCancel and outsideClickAsClose both false; its texts pass
        /// through _.
        /// </summary>
        public void ShowServerResultErrorMessageBox(Action action)
        {
            ShowMessageBox(_("提示"), _("网络异常，请重试！"), _("重试"), "", true, false, false, action);
        }

        private GameObject _uiParent;
        private GameObject _uiRoot;
        private Guid _currentUiId;
        private readonly List<Guid> _uiShowedList = new List<Guid>(); // UI mini stack, always showes last one.
        /// <summary>
        /// Every open window by id; entries here and in _uiShowedList are added and removed
        /// together.
        /// </summary>
        private readonly Dictionary<Guid, IUI> _dicUIWnds = new Dictionary<Guid, IUI>();
        /// <summary>
        /// Open count per runtime IUI type, compared against MaxInstanceCount.
        /// </summary>
        private readonly Dictionary<Type, int> _uiCountByType = new Dictionary<Type, int>();
        private ICommonUIManager _commonUIManager;
        private Dictionary<Guid, IUI> _ignoreUIDictionary = new Dictionary<Guid, IUI>(); //Those UIs not need dynamic depth.
    }
}
