/*
 * Base class of every screen. UIManager drives each screen through CoOnLoading, which waits for
 * the subclass's CoOnLoad; a screen gives itself up during loading by clearing ContinueLoad with
 * CancelLoad. InitializeAndStart then runs InitializeComponents and OnStartInternal, in that
 * order. A screen keeps the screens opened from it in a child list and removes itself from its
 * parent's list when destroyed. SetDepth and FixPanelDepth place the screen's panels from their
 * prefab depths, which are recorded on first use. Static properties give subclasses short paths to
 * the manager singletons and the GameManager's operation objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The base of every screen: UIManager loads it (CoOnLoad), then initializes and starts it;
    /// a screen opened from another is its child and goes with it.
    /// </summary>
    public abstract class UIBase : ExtendedMonoBehaviour, IUI
    {
        /// <summary>
        /// Screens opened from this one. Add does not check for duplicates, so a screen added twice
        /// is listed twice, and Remove drops only one entry.
        /// </summary>
        private readonly List<IUI> _children = new List<IUI>();
        /// <summary>
        /// Each panel's depth as first read, kept as its offset within the screen, so repeated
        /// SetDepth calls don't add up. Panels at 0 and 2 become 100 and 102 after SetDepth(100),
        /// then 200 and 202 after SetDepth(200).
        /// </summary>
        private Dictionary<UIPanel, int> _panelDepths;
        /// <summary>
        /// Base depth from the last SetDepth; 0 until then.
        /// </summary>
        private int _depth;

        /// <summary>The shader that shifts a texture's hue, saturation and brightness (HSB).</summary>
        public static Shader HSBShader
        {
            // Looked up by name on every read; Shader.Find returns null if the shader is not
            // available to the build.
            get { return Shader.Find("Custom/HSB"); }
        }

        protected UIBase()
        {
            // Loading goes on unless a subclass calls CancelLoad.
            ContinueLoad = true;
        }

        public Guid Id { get; set; }

        public IUI Parent { get; set; }

        /// <summary>Set false while loading to give the screen up.</summary>
        public bool ContinueLoad { get; protected set; }

        /// <summary>
        /// Subclasses override this default of 1.
        /// </summary>
        public virtual int MaxInstanceCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Subclasses override this default of true.
        /// </summary>
        public virtual bool NeedMainMenuMask
        {
            get { return true; }
        }

        /// <summary>
        /// These static properties read the singleton's Instance on each access; nothing is cached.
        /// </summary>
        protected static UIManager Manager
        {
            get { return UIManager.Instance; }
        }

        protected static GameManager GameLogic
        {
            get { return GameManager.Instance; }
        }

        protected static GameManager GameManager
        {
            get { return GameManager.Instance; }
        }

        protected static UIManager UIManager
        {
            get { return UIManager.Instance; }
        }

        protected static ResourceManager ResourceManager
        {
            get { return ResourceManager.Instance; }
        }

        protected static TemplateManager TemplateManager
        {
            get { return TemplateManager.Instance; }
        }

        protected static ShopOperations ShopLogic
        {
            get { return GameLogic.ShopLogic; }
        }

        protected static BackpackOperations BackpackLogic
        {
            get { return GameLogic.BackpackLogic; }
        }

        protected static ServerTimerOperations ServerTimerLogic
        {
            get { return GameLogic.ServerTimerLogic; }
        }

        protected static DestinyTowerOperations DestinyTowerLogic
        {
            get { return GameLogic.DestinyTowerLogic; }
        }

        protected static ActivityOperations ActivityLogic
        {
            get { return GameLogic.ActivityLogic; }
        }

        protected static PlayerEquipmentOperations PlayerEquipmentLogic
        {
            get { return GameLogic.PlayerEquipmentLogic; }
        }

        protected static MagnificentMatchOperations MagnificentMatchLogic
        {
            get { return GameLogic.MagnificentMatchLogic; }
        }

        protected static RedEnvelopeOperations RedEnvelopeLogic
        {
            get { return GameLogic.RedEnvelopeLogic; }
        }

        /// <summary>The shader that draws a texture in its own colours.</summary>
        public static Shader ColorShader
        {
            get { return Shader.Find("Unlit/Transparent Colored"); }
        }

        /// <summary>The shader that draws a texture grey (what is locked or not owned).</summary>
        public static Shader GrayShader
        {
            get { return Shader.Find("Unlit/Transparent Colored Gray"); }
        }

        protected static string GetGameErrorCodeString(GameErrorCode code, params object[] formatStrings)
        {
            // Passes any format arguments on to GameManager's message for the code.
            return GameLogic.GetGameErrorCodeString(code, formatStrings);
        }

        /// <summary>Gives the screen up while it loads (UIManager then closes it).</summary>
        protected void CancelLoad()
        {
            ContinueLoad = false;
        }

        protected static Player CurrentPlayer
        {
            get { return ClientApplication.Instance.CurrentPlayer; }
        }

        /// <summary>The number of screens opened from this one.</summary>
        protected int Count
        {
            get { return _children.Count; }
        }

        protected IUI GetChildByIndex(int index)
        {
            return _children[index];
        }

        protected void Remove(IUI child)
        {
            _children.Remove(child);
        }

        public IEnumerator CoOnLoading(IUIParameter param)
        {
            // Runs CoOnLoad as a nested coroutine on this screen, so whoever yields on CoOnLoading
            // waits until loading finishes.
            yield return StartCoroutine(CoOnLoad(param));
        }

        public virtual IEnumerator CoOnLoad(IUIParameter param)
        {
            yield break;
        }

        public void InitializeAndStart(IUIParameter param)
        {
            // Components are looked up before OnStartInternal, which uses the fields they fill.
            InitializeComponents();
            OnStartInternal(param);
        }

        public void Add(IUI child)
        {
            _children.Add(child);
        }

        public IEnumerator<IUI> GetEnumerator()
        {
            return _children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Puts the screen's panels at <paramref name="depth"/>, keeping their order within the screen.
        /// </summary>
        public void SetDepth(int depth)
        {
            _depth = depth;
            foreach (var panel in PanelDepths)
                panel.Key.depth = depth + panel.Value;
        }

        /// <summary>
        /// Puts a panel shown over the screen above the screen's other panels (less <paramref name="offset"/> below that).
        /// </summary>
        protected void FixPanelDepth(UIPanel panel, int offset = 0)
        {
            // Sets the panel above the screen's highest recorded offset. With _depth 100 and
            // offsets 0 and 2 it gives 103 plus offset. A screen with no panels gives _depth + 1 +
            // offset.
            panel.depth = _depth + PanelDepths.Values.DefaultIfEmpty(0).Max() + 1 + offset;
        }

        private Dictionary<UIPanel, int> PanelDepths
        {
            get
            {
                // Filled once and includes inactive panels; panels created later are missing from
                // it, so SetDepth does not move them.
                return _panelDepths ?? (_panelDepths =
                    GetComponentsInChildren<UIPanel>(true).ToDictionary(panel => panel, panel => panel.depth));
            }
        }

        protected abstract void InitializeComponents();

        protected abstract void OnStartInternal(IUIParameter param);

        protected abstract void OnEnableInternal();

        protected abstract void OnDisableInternal();

        protected abstract void OnDestroyInternal();

        private void OnEnable()
        {
            // Unity calls these private messages, which pass each event to the subclass's hook.
            OnEnableInternal();
        }

        private void OnDisable()
        {
            OnDisableInternal();
        }

        private void OnDestroy()
        {
            OnDestroyInternal();
            // On destroy, the screen drops itself from a UIBase parent's child list; any other
            // parent type keeps its list unchanged.
            var parent = Parent as UIBase;
            if (parent != null)
                parent.Remove(this);
        }
    }
}
