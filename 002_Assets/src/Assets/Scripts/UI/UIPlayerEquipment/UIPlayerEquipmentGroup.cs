/*
 * Hosts one equipment sub-page at a time inside a single UI group. CoOnLoad instantiates the
 * prefab that matches the parameter's ShowPage, waits for that page to load, gives it two
 * callbacks (close the group, or switch to another page) and parents it under this object.
 * OnStartInternal then starts that first page, so it needs CoOnLoad to have finished. When a page
 * asks for a different page, the new page takes the old page's panel depth and is started before
 * the old page's GameObject is destroyed. _currentUI is the state they share and always refers to
 * the newest page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    internal class UIPlayerEquipmentGroup : UIBase
    {
        public GameObject DetailPage;
        public GameObject EnhancePage;
        public GameObject RefreshPage;
        public GameObject SelectForEquipPage;
        public GameObject SelectForEquipExtPage;
        public GameObject DivineInheritPage;
        public GameObject DivineLevelUpPage;
        public GameObject FusionPage;
        public GameObject ForgePage;
        public GameObject HornorForgePage;
        public GameObject JewelInlayPage;
        public GameObject JewelLevelUpPage;
        public GameObject JewelDetailPage;

        private PlayerEquipmentUIPages _currentPage = PlayerEquipmentUIPages.PlayerEquipmentDetail;
        /// <summary>
        /// Null until the first CoShowPage; each page switch replaces it.
        /// </summary>
        UIBase _currentUI;

        public override bool NeedMainMenuMask
        {
            get
            {
                return true;
            }
        }

        protected override void OnEnableInternal()
        {

        }

        /// <summary>
        /// Starts only the page built by CoOnLoad, passing on this group's Parent. Pages swapped in
        /// later are started in CoShowPageAndChangeDepth instead.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            _currentUI.Parent = Parent;
            _currentUI.InitializeAndStart(param);
        }

        protected override void OnDisableInternal()
        {

        }

        protected override void OnDestroyInternal()
        {

        }

        protected override void InitializeComponents()
        {

        }

        /// <summary>
        /// Given to each page as its close callback; it hides the whole group by its Id, not only
        /// the page.
        /// </summary>
        private void OnClosing()
        {
            Manager.HideUI(Id);
        }

        /// <summary>
        /// The parameter must be a PlayerEquipmentUIParameter, or the cast throws. ShowPage must be
        /// one of the listed cases, because ui stays null for any other value.
        /// </summary>
        private IEnumerator CoShowPage(IUIParameter iUIParameter)
        {
            PlayerEquipmentUIParameter p = (PlayerEquipmentUIParameter)iUIParameter;

            GameObject ui = null;
            switch (p.ShowPage)
            {
                case PlayerEquipmentUIPages.PlayerEquipmentDetail:
                    ui = (GameObject)Instantiate(DetailPage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentEnhance:
                    ui = (GameObject)Instantiate(EnhancePage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentRefresh:
                    ui = (GameObject)Instantiate(RefreshPage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentSelectForEquip:
                    ui = (GameObject)Instantiate(SelectForEquipPage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentSelectForEquipExt:
                    ui = (GameObject)Instantiate(SelectForEquipExtPage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentDivine:
                    ui = (GameObject)Instantiate(DivineInheritPage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentDivineLevelup:
                    ui = (GameObject)Instantiate(DivineLevelUpPage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentFusion:
                    ui = (GameObject)Instantiate(FusionPage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentForge:
                    ui = (GameObject)Instantiate(ForgePage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentHornorForge:
                    ui = (GameObject)Instantiate(HornorForgePage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentJewelInlay:
                    ui = (GameObject)Instantiate(JewelInlayPage);
                    break;
                case PlayerEquipmentUIPages.PlayerEquipmentJewelLevelUp:
                    ui = (GameObject)Instantiate(JewelLevelUpPage);
                    break;
                case PlayerEquipmentUIPages.PlayerJewelDetail:
                    ui = (GameObject)Instantiate(JewelDetailPage);
                    break;

            }

            // This overwrites the reference to the previous page, so ShowOtherPage captures the
            // old GameObject before it calls this.
            _currentPage = p.ShowPage;
            _currentUI = ui.GetComponent<UIBase>();

            // The page loads its own data before it gets callbacks or a parent.
            yield return StartCoroutine(_currentUI.CoOnLoad(iUIParameter));
            // Every page prefab's UIBase must implement IPlayerEquipmentUIGroupMember, or this
            // cast throws.
            var member = (IPlayerEquipmentUIGroupMember)_currentUI;
            member.InitCallbacks(OnClosing, ShowOtherPage);

            // Setting transform.parent keeps world scale, so the local scale is reset to one to
            // undo the parent's scaling.
            ui.transform.parent = transform;
            ui.transform.localScale = Vector3.one;
        }

        public override IEnumerator CoOnLoad(IUIParameter parameter)
        {
            yield return StartCoroutine(CoShowPage(parameter));
        }

        /// <summary>
        /// The old page's panel depth is read now, while _currentUI still points at it.
        /// </summary>
        private void ShowOtherPage(IUIParameter parameter)
        {
            int lastDepth = _currentUI.GetComponent<UIPanel>().depth; ;
            StartCoroutine(CoShowPageAndChangeDepth(parameter, lastDepth, _currentUI.gameObject));
        }

        /// <summary>
        /// The order matters. The new page is loaded, moved to the old depth so it draws at the
        /// same level, and started. Only then is the old page destroyed, so the group is never left
        /// without a page.
        /// </summary>
        private IEnumerator CoShowPageAndChangeDepth(IUIParameter parameter, int depth, GameObject toClose)
        {
            yield return StartCoroutine(CoShowPage(parameter));
            FixPanelDepth(_currentUI.GetComponent<UIPanel>(), depth);
            // Moves the new page's whole hierarchy onto the "NGUI" layer.
            _currentUI.gameObject.transform.ChangeLayersRecursively("NGUI");
            _currentUI.Parent = Parent;
            _currentUI.InitializeAndStart(parameter);
            // toClose may be null, for example if the old page's GameObject was already destroyed.
            if (toClose != null)
            {
                Destroy(toClose);
            }
        }
    }

}
