/*
 * Shows a ranking screen with four tabs (arena, pet force, gallery collection and daily red
 * envelope), each backed by a list held in the rank list logic and drawn through one recycled
 * wrap-content list. Loading first clears the list and fetches the arena ranking, whose callback
 * fills the "my ranking" label and the rows. Each tab click sets EnmRankState, syncs the toggles
 * and the label, then either rebuilds the rows from an already-loaded list or fetches that list
 * first. As the wrap list recycles cells it raises an item update event; the handler fills the
 * cell's entry and starts an async avatar or icon load. That load checks that the cell still shows
 * the same item before applying the texture, and every loaded texture is recorded so
 * OnDestroyInternal can release it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Platform;
using Assets.Scripts.UI.NGuiExtend;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Assets.Scripts.UI.RankList
{
    internal class UIRankList : UIBase
    {
        /// <summary>
        /// Assigned in Awake and read through Instance, so it refers to the most recently awakened
        /// instance.
        /// </summary>
        private static UIRankList _instance;

        public UIToggle TglArena;
        public UIToggle TglPetForce;
        public UIToggle TglMapCollection;
        public UIToggle TglRedEnvelope;

        public UIWrapContentItemExt WciePlayerList;
        /// <summary>
        /// Filled once in Awake from the entries under the wrap list and indexed by the cell index
        /// the item update event passes, so there must be at least as many entries as cells the
        /// wrap list reports.
        /// </summary>
        private List<UIRankListEntry> _playerEntryList;

        public UILabel LblMyRanking;
        public UIButton BtnExit;

        /// <summary>
        /// Chooses which ranking list UpdateListData, ShowSubPanel and the item update handler
        /// read; it starts at Arena, matching the list CoOnLoad fetches.
        /// </summary>
        public RankState EnmRankState = RankState.Arena;

        /// <summary>
        /// Avatar textures that LoadPhoto reported as cached; they are released with
        /// DestroyCachedResource on destroy.
        /// </summary>
        private readonly List<Texture2D> _cacheIcon = new List<Texture2D>();
        /// <summary>
        /// Avatar textures reported as not cached; they are released with DestroyResource instead.
        /// </summary>
        private readonly List<Texture2D> _notCacheIcon = new List<Texture2D>();
        /// <summary>
        /// Pet icons keyed by asset id; only the first texture loaded for an id is stored, and each
        /// stored texture is released on destroy.
        /// </summary>
        internal Dictionary<string, Texture2D> IconsDictionary = new Dictionary<string, Texture2D>();


        public enum RankState
        {
            /// <summary>
            ///     竞技场排行
            /// </summary>
            Arena,

            /// <summary>
            ///     宠物战力排行
            /// </summary>
            PetForce,

            /// <summary>
            ///     图鉴收集排行榜
            /// </summary>
            MapCollection,

            /// <summary>
            ///     每日红包排行
            /// </summary>
            RedEnvelope,
            /// <summary>
            /// Shares Arena's underlying value, so a state set to PowerRank takes every Arena
            /// branch in this class.
            /// </summary>
            PowerRank = Arena
        }

        public static UIRankList Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Registers the tab and exit handlers and sets each tab's text; every toggle needs a child
        /// named "Label" with a UILabel, or the chained lookup throws.
        /// </summary>
        private void Awake()
        {
            _instance = this;
            UIEventListener.Get(TglArena.gameObject).onClick = TglArena_Click;
            TglArena.transform.FindChild("Label").GetComponent<UILabel>().text = "竞技场"._();
            UIEventListener.Get(TglPetForce.gameObject).onClick = TglPetForce_Click;
            TglPetForce.transform.FindChild("Label").GetComponent<UILabel>().text = "宠物战力"._();
            UIEventListener.Get(TglMapCollection.gameObject).onClick = TglMapCollection_Click;
            TglMapCollection.transform.FindChild("Label").GetComponent<UILabel>().text = "图鉴收集"._();
            UIEventListener.Get(TglRedEnvelope.gameObject).onClick = TglRedEnvelope_Click;
            TglRedEnvelope.transform.FindChild("Label").GetComponent<UILabel>().text = "每日红包"._();
            UIEventListener.Get(BtnExit.gameObject).onClick = btnExit_Click;

            _playerEntryList = WciePlayerList.GetComponentsInChildren<UIRankListEntry>().ToList();
        }

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        /// <summary>
        /// Init(0) empties the rows before the arena request, so stale rows are not shown while the
        /// screen waits on the server.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            WciePlayerList.Init(0);

            yield return StartCoroutine(CoGetPlayerRankingList());
        }

        protected override void InitializeComponents()
        {
            ShowSubPanel();
        }

        protected override void OnStartInternal(IUIParameter param)
        {
        }

        protected override void OnEnableInternal()
        {
            // Subscribing here and unsubscribing in OnDisableInternal keeps exactly one handler
            // attached across disable and enable cycles.
            WciePlayerList.ItemUpdateEvent += wciePlayerList_ItemUpdateEvent;
        }

        protected override void OnDisableInternal()
        {
            WciePlayerList.ItemUpdateEvent -= wciePlayerList_ItemUpdateEvent;
        }

        protected override void OnDestroyInternal()
        {
            // Clears the ranking data in the logic, so the next time the screen opens, each tab
            // finds an empty list and fetches again.
            GameLogic.RankListLogic.ResetRankListData();
            if (IconsDictionary != null && IconsDictionary.Count > 0)
            {
                // Walks the dictionary by position rather than with foreach; each value is nulled
                // and its texture released through the cached-resource path before the whole
                // dictionary is cleared.
                for (int i = 0; i < IconsDictionary.Count; i++)
                {
                    var tex = IconsDictionary.ElementAt(i).Value;
                    IconsDictionary[IconsDictionary.ElementAt(i).Key] = null;
                    ResourceManager.Instance.DestroyCachedResource(tex);
                }
                IconsDictionary.Clear();
            }

            if (_cacheIcon != null)
            {
                for (int i = 0; i < _cacheIcon.Count; i++)
                {
                    if (_cacheIcon[i] == null) continue;
                    ResourceManager.Instance.DestroyCachedResource(_cacheIcon[i]);
                }
            }

            if (_notCacheIcon != null)
            {
                for (int i = 0; i < _notCacheIcon.Count; i++)
                {
                    if (_notCacheIcon[i] == null) continue;
                    ResourceManager.Instance.DestroyResource(_notCacheIcon[i]);
                }    
            }
            
        }

        /// <summary>
        ///     在这里请求数据 异步加载一次
        /// </summary>
        private IEnumerator CoGetPlayerRankingList()
        {
            // Passes InitArenaRankListCallback so the logic can update the label and rows when
            // arena data arrives; the coroutine then waits for the request's error code.
            var co = StartCoroutine<GameErrorCode>(
                GameManager.Instance.RankListLogic.CoGetPlayerRankingList(InitArenaRankListCallback));
            yield return co.ActualCoroutine;
            // A failed arena request shows the error text for two seconds and calls CancelLoad, so
            // the screen does not finish opening; success rebuilds the rows again from whatever
            // list the logic now holds.
            if (co.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(string.Format("{0}"._(), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 2.0f);
                CancelLoad();
            }
            else
            {
                UpdateListData();
            }
        }

        /// <summary>
        ///     在这里请求数据 异步加载一次
        /// </summary>
        private IEnumerator CoGetPokemonRankingList()
        {
            // Unlike the arena request, a failure here only shows the tip; the rows stay as
            // UpdateListData last left them and the screen stays open.
            var co = StartCoroutine<GameErrorCode>(
                GameManager.Instance.RankListLogic.CoGetPokemonRankingList());
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(string.Format("{0}"._(), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 2.0f);
            }
            else
            {
                UpdateListData();
            }
        }

        /// <summary>
        ///     在这里请求数据 异步加载一次
        /// </summary>
        private IEnumerator CoGetGalleryRankingList()
        {
            // Same pattern as the pet force request, for the gallery ranking list.
            var co = StartCoroutine<GameErrorCode>(
                GameManager.Instance.RankListLogic.CoGetGalleryRankingList());
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(string.Format("{0}"._(), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 2.0f);
            }
            else
            {
                UpdateListData();
            }
        }

        /// <summary>
        ///     在这里请求数据 异步加载一次
        /// </summary>
        private IEnumerator CoGetRedEnvelopeRankingList()
        {
            // Same pattern again, for the red envelope ranking list.
            var co = StartCoroutine<GameErrorCode>(
                GameManager.Instance.RankListLogic.CoGetRedEnvelopeRankingList());
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(string.Format("{0}"._(), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 2.0f);
            }
            else
            {
                UpdateListData();
            }
        }


        private void InitArenaRankListCallback()
        {
            // Refreshes the player's own arena rank label before rebuilding the rows.
            UpdateRankInfo();
            UpdateListData();
        }

        private void UpdateListData()
        {
            // Resetting to zero first means a null or empty list for the current state leaves no
            // rows; for example, with 50 pet force entries the list goes Init(0) then Init(50).
            WciePlayerList.Init(0);
            if (EnmRankState == RankState.Arena)
            {
                if (
                    GameManager.Instance.RankListLogic.PlayerRankingList != null &&
                    GameManager.Instance.RankListLogic.PlayerRankingList.Count > 0)
                {
                    WciePlayerList.Init(GameManager.Instance.RankListLogic.PlayerRankingList.Count);
                }
            }
            else if (EnmRankState == RankState.PetForce)
            {
                if (GameManager.Instance.RankListLogic.PokemonRankingList != null &&
                    GameManager.Instance.RankListLogic.PokemonRankingList.Count > 0)
                {
                    WciePlayerList.Init(GameManager.Instance.RankListLogic.PokemonRankingList.Count);
                }
            }
            else if (EnmRankState == RankState.MapCollection)
            {
                if (GameManager.Instance.RankListLogic.GalleryRankingList != null &&
                    GameManager.Instance.RankListLogic.GalleryRankingList.Count > 0)
                {
                    WciePlayerList.Init(GameManager.Instance.RankListLogic.GalleryRankingList.Count);
                }
            }
            else if (EnmRankState == RankState.RedEnvelope)
            {
                if (GameManager.Instance.RankListLogic.RedEnvelopeRankingList != null &&
                    GameManager.Instance.RankListLogic.RedEnvelopeRankingList.Count > 0)
                {
                    WciePlayerList.Init(GameManager.Instance.RankListLogic.RedEnvelopeRankingList.Count);
                }
            }
        }

        private void ShowSubPanel()
        {
            // Turns on the toggle for the current state; the "my ranking" label is shown only on
            // the arena tab and hidden on the other three.
            if (EnmRankState == RankState.Arena)
            {
                UITools.Instance.SetToggleValue(TglArena, true);
                UITools.Instance.ShowGameObject(LblMyRanking.gameObject);
            }
            else if (EnmRankState == RankState.PetForce)
            {
                UITools.Instance.SetToggleValue(TglPetForce, true);
                UITools.Instance.HideGameObject(LblMyRanking.gameObject);
            }
            else if (EnmRankState == RankState.MapCollection)
            {
                UITools.Instance.SetToggleValue(TglMapCollection, true);
                UITools.Instance.HideGameObject(LblMyRanking.gameObject);
            }
            else if (EnmRankState == RankState.RedEnvelope)
            {
                UITools.Instance.SetToggleValue(TglRedEnvelope, true);
                UITools.Instance.HideGameObject(LblMyRanking.gameObject);
            }
        }

        private void wciePlayerList_ItemUpdateEvent(int pcellindex, int pitemindex)
        {
            // An item index of -1 means the cell currently holds no item, so nothing is drawn into
            // it.
            if (pitemindex == -1) { return; }
            if (EnmRankState == RankState.Arena)
            {
                if (GameManager.Instance.RankListLogic.PlayerRankingList != null &&
                    GameManager.Instance.RankListLogic.PlayerRankingList.Count > 0)
                {
                    // The item index comes from the wrap list, which can still report a row count
                    // from before the list changed; indexes past the end are ignored instead of
                    // throwing.
                    if (pitemindex >= GameManager.Instance.RankListLogic.PlayerRankingList.Count)
                    {
                        return;
                    }
                    // Fills the recycled cell's entry with text data first; the avatar arrives
                    // later through the LoadPhoto callback.
                    _playerEntryList[pcellindex].UpdateData((uint) pitemindex,
                        GameManager.Instance.RankListLogic.PlayerRankingList[pitemindex]);

                    var player = GameManager.Instance.RankListLogic.PlayerRankingList[pitemindex];
                    // The lambda captures both indexes so the callback can check that the cell has
                    // not been reused for another item by the time the photo arrives.
                    UpLoadFileManager.Instance.LoadPhoto(player.Id, player.AvatarIconId,
                        player.UploadAvatarTime, (texture, iscache) =>
                        {
                            LoaeRecordPlayerIconCallback(pitemindex, pcellindex, texture, iscache);
                        });
                }
            }
            else if (EnmRankState == RankState.PetForce)
            {
                if (GameManager.Instance.RankListLogic.PokemonRankingList != null &&
                    GameManager.Instance.RankListLogic.PokemonRankingList.Count > 0)
                {
                    if (pitemindex >= GameManager.Instance.RankListLogic.PokemonRankingList.Count)
                    {
                        return;
                    }
                    _playerEntryList[pcellindex].UpdateData((uint) pitemindex,
                        GameManager.Instance.RankListLogic.PokemonRankingList[pitemindex]);
                    // Pet rows show the template's small picture loaded as a resource, not a
                    // player avatar, so they go through CoLoadIcon and IconsDictionary instead of
                    // the cache lists.
                    StartCoroutine(CoLoadIcon(GameManager.Instance.RankListLogic.PokemonRankingList[pitemindex].Temeplate.PictureLittle, pitemindex, pcellindex));
                }
            }
            else if (EnmRankState == RankState.MapCollection)
            {
                if (GameManager.Instance.RankListLogic.GalleryRankingList != null &&
                    GameManager.Instance.RankListLogic.GalleryRankingList.Count > 0)
                {
                    if (pitemindex >= GameManager.Instance.RankListLogic.GalleryRankingList.Count)
                    {
                        return;
                    }
                    _playerEntryList[pcellindex].UpdateData((uint) pitemindex,
                        GameManager.Instance.RankListLogic.GalleryRankingList[pitemindex]);

                    var player = GameManager.Instance.RankListLogic.GalleryRankingList[pitemindex];
                    UpLoadFileManager.Instance.LoadPhoto(player.Id,
                        player.AvatarIconId,
                        player.UploadAvatarTime, (texture, iscache) =>
                        {
                            LoaeRecordPlayerIconCallback(pitemindex, pcellindex, texture, iscache); 
                        });

                }
            }
            else if (EnmRankState == RankState.RedEnvelope)
            {
                if (GameManager.Instance.RankListLogic.RedEnvelopeRankingList != null &&
                    GameManager.Instance.RankListLogic.RedEnvelopeRankingList.Count > 0)
                {
                    if (pitemindex >= GameManager.Instance.RankListLogic.RedEnvelopeRankingList.Count)
                    {
                        return;
                    }
                    _playerEntryList[pcellindex].UpdateData((uint) pitemindex,
                        GameManager.Instance.RankListLogic.RedEnvelopeRankingList[pitemindex]);

                    RedEnvelopeEntity redEnvelope = GameManager.Instance.RankListLogic.RedEnvelopeRankingList[pitemindex];
                    // Red envelope entries hold the server-side player, which is converted to a
                    // BasePlayer to read the id, avatar icon id and upload time that LoadPhoto
                    // needs.
                    BasePlayer player = BasePlayer.FromServer(redEnvelope.Player);
                    UpLoadFileManager.Instance.LoadPhoto(player.Id,
                        player.AvatarIconId,
                        player.UploadAvatarTime, (texture, iscache) =>
                        {
                            LoaeRecordPlayerIconCallback(pitemindex, pcellindex, texture, iscache); 
                        });
                }
            }
        }

        /// <summary>
        /// Loads a pet icon by asset id and applies it to the cell only if the cell still shows the
        /// same item.
        /// </summary>
        private IEnumerator CoLoadIcon(string assetId, int itemIndex, int cellIndex)
        {
            Texture2D tex = null;
            yield return
                StartCoroutine(
                    ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId,
                        (id, o, v, result, data) =>
                        {
                            // Runs when the resource loader delivers the texture; it is kept in
                            // IconsDictionary even if the cell has moved on, so destroy can still
                            // release it.
                            tex = o;
                            if (!IconsDictionary.ContainsKey(assetId))
                            {
                                IconsDictionary.Add(assetId, o);
                            }
                        }, true, false, false, null));
            // Cells are recycled while scrolling; if cell 3 was asked for item 10 but now shows
            // item 14, the finished texture is not applied to it.
            if (WciePlayerList.GetItemIndexByCell(cellIndex) != itemIndex)
            {
                yield break;
            }
            var item = WciePlayerList.GetChildItem(cellIndex).GetComponent<UIRankListEntry>();
            item.SetIcon(tex);
        }

        /// <summary>
        /// Same stale-cell check as CoLoadIcon, for avatars from LoadPhoto; only a texture that
        /// passes is recorded in the list matching its iscache flag, which decides how destroy
        /// releases it.
        /// </summary>
        private void LoaeRecordPlayerIconCallback(int itemIndex, int cellIndex, Texture2D tex, bool iscache)
        {
            if (WciePlayerList.GetItemIndexByCell(cellIndex) != itemIndex)
            {
                return;
            }
            if (iscache)
            {
                _cacheIcon.Add(tex);
            }
            else
            {
                _notCacheIcon.Add(tex);
            }

            var item = WciePlayerList.GetChildItem(cellIndex).GetComponent<UIRankListEntry>();
            item.SetIcon(tex);
        }

        private void UpdateRankInfo()
        {
            // Reads the arena rank from the current client player, not from the fetched ranking
            // list.
            LblMyRanking.text = string.Format("您的排名：{0}"._(),
                Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication.Instance.CurrentPlayer.ArenaRank);
        }


        /// <summary>
        /// The arena tab never refetches; it redraws from the player ranking list loaded during
        /// CoOnLoad.
        /// </summary>
        private void TglArena_Click(GameObject go)
        {
            EnmRankState = RankState.Arena;
            ShowSubPanel();
            UpdateRankInfo();
            UpdateListData();
        }


        private void TglPetForce_Click(GameObject go)
        {
            EnmRankState = RankState.PetForce;
            ShowSubPanel();
            // Fetches only when no pet ranking data is held yet; after the first load, switching
            // back to this tab reuses the stored list.
            if (GameLogic.RankListLogic.PokemonRankingList != null && GameLogic.RankListLogic.PokemonRankingList.Count > 0)
            {
                UpdateListData();
            }
            else
            {
                StartCoroutine(CoGetPokemonRankingList());    
            }
        }

        private void TglMapCollection_Click(GameObject go)
        {
            EnmRankState = RankState.MapCollection;
            ShowSubPanel();
            // Same cache-or-fetch rule as the pet force tab, for the gallery list.
            if (GameLogic.RankListLogic.GalleryRankingList != null && GameLogic.RankListLogic.GalleryRankingList.Count > 0)
            {
                UpdateListData();
            }
            else
            {
                StartCoroutine(CoGetGalleryRankingList());
            }
        }

        private void TglRedEnvelope_Click(GameObject go)
        {
            EnmRankState = RankState.RedEnvelope;
            ShowSubPanel();
            // Same cache-or-fetch rule, for the red envelope list.
            if (GameLogic.RankListLogic.RedEnvelopeRankingList != null && GameLogic.RankListLogic.RedEnvelopeRankingList.Count > 0)
            {
                UpdateListData();
            }
            else
            {
                StartCoroutine(CoGetRedEnvelopeRankingList());
            }
            
        }

        private void btnExit_Click(GameObject go)
        {
            // Hides this screen through the UI manager using its Id.
            UIManager.Instance.HideUI(Id);
        }
    }
}
