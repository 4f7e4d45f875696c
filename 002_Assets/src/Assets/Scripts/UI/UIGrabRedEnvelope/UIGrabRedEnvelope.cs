/*
 * Shows a clickable red-envelope or rice-dumpling panel that lets the player claim one envelope
 * picked at random from RedEnvelopeLogic.RedEnvelopeList. On initialization it hooks the click
 * handler, raises the panel depth, and loads two textures into a dictionary keyed by asset id;
 * those textures are handed back to ResourceManager when the UI is destroyed. While enabled it
 * listens to RedEnvelopeLogic.ResetRedEnvelopeUi, which hides the panel, moves it, and refreshes
 * it from the list. A click hides the panel, asks the game logic to claim the chosen envelope,
 * shows a tip for any result other than Success, and then refreshes again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using ResourceManager = Dalnolio.Pokemon.ClientLibrary.Core.Managers.ResourceManager;

namespace Assets.Scripts.UI.UIGrabRedEnvelope
{
    internal class UIGrabRedEnvelope : UIBase
    {
        /// <summary>
        /// Passed to SetDepth in InitializeComponents; the texture and its child sprite are then
        /// set to 100000 and 100001, each one above the last.
        /// </summary>
        private const int PanelDepthValue = 99999;
        public UITexture TexGrabRedEnvelope;
        public UILabel LblCongratulations;
        /// <summary>
        /// Parent of the texture, so showing, hiding and moving act on the whole group rather than
        /// the texture alone.
        /// </summary>
        private Transform _root;

        /// <summary>
        /// Envelope currently on screen and the one a click claims; it stays null until UpdateUi
        /// finds a non-empty list.
        /// </summary>
        private RedEnvelope _redEnvelope;
        /// <summary>
        /// Filled by CoLoadIcon's callbacks; UpdateUi indexes it directly by one of the two ids, so
        /// both loads must have finished before a refresh shows an envelope.
        /// </summary>
        private readonly Dictionary<string, Texture> _textureDict = new Dictionary<string, Texture>(); 

        public UIGrabRedEnvelope()
        {
        }

        public override bool NeedMainMenuMask
        {
            get { return false; }
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        protected override void InitializeComponents()
        {
            // Must be set before ResetPosition or ShowHideThisUi can run, since both use _root.
            _root = TexGrabRedEnvelope.transform.parent;
            UIEventListener.Get(TexGrabRedEnvelope.gameObject).onClick = TexGrabRedEnvelope_Click;

            SetDepth(PanelDepthValue);
            TexGrabRedEnvelope.depth = 100000;
            TexGrabRedEnvelope.transform.GetComponentInChildren<UISprite>().depth = 100001;
            // These ids must match the keys UpdateUi looks up for each content type.
            StartCoroutine(CoLoadIcon(new List<string>
                {
                    "grabredenvelope",
                    "grabricedumplings"
                }));
        }

        protected override void OnStartInternal(IUIParameter param)
        {
        }

        protected override void OnEnableInternal()
        {
            // Subscribing here and unsubscribing in OnDisableInternal keeps the handler off a
            // disabled panel and avoids adding it twice when the panel is re-enabled.
            RedEnvelopeLogic.ResetRedEnvelopeUi += ResetPosition;
        }

        protected override void OnDisableInternal()
        {
            RedEnvelopeLogic.ResetRedEnvelopeUi -= ResetPosition;
        }

        protected override void OnDestroyInternal()
        {
            // Every texture that finished loading is released through the same manager that loaded
            // it.
            foreach (var kv in _textureDict)
            {
                SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(kv.Value);
            }
        }

        private IEnumerator CoLoadIcon(IEnumerable<string> texAssetIds)
        {
            foreach (var texAssetId in texAssetIds)
            {
                // Per-iteration copy so the callback adds the texture under the id its load was
                // started for.
                var texAssetIdCopy = texAssetId;
                // Each load is awaited before the next starts; because the callback uses Add,
                // loading the same id twice would throw ArgumentException.
                yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(texAssetId, delegate(string id, Texture2D o, string v, ResourceLoadResult result, string data)
                    {
                        _textureDict.Add(texAssetIdCopy, o);
                    }, true, false, false, null));
            }
        }

        private void UpdateUi()
        {
                // A null or empty list hides the panel and leaves _redEnvelope as it was.
                if (RedEnvelopeLogic.RedEnvelopeList != null && RedEnvelopeLogic.RedEnvelopeList.Count > 0)
                {
                    ShowHideThisUi(true);
                    // Next(0, Count) returns an index from 0 to Count - 1; with three envelopes it
                    // picks index 0, 1 or 2.
                    _redEnvelope = RedEnvelopeLogic.RedEnvelopeList[new System.Random().Next(0,RedEnvelopeLogic.RedEnvelopeList.Count)];
                    LblCongratulations.text = GetGrabRedEnvelopeString(_redEnvelope);
                    // Money content uses "grabredenvelope"; every other content type uses
                    // "grabricedumplings".
                    TexGrabRedEnvelope.mainTexture = _textureDict[_redEnvelope.Content == RedEnvelopeContentTypes.Money ? "grabredenvelope" : "grabricedumplings"];
                }
                else
                {
                    ShowHideThisUi(false);
                }
        }

        /// <summary>
        /// Always hides first; a null position leaves the panel hidden without moving or refreshing
        /// it.
        /// </summary>
        private void ResetPosition(RedEnvolopeLocalPosition redEnvolopeLocalPosition)
        {
            ShowHideThisUi(false);
            if (redEnvolopeLocalPosition != null)
            {
                _root.localPosition = redEnvolopeLocalPosition.PanelLocalPosition;
                // UpdateUi shows the panel again only if the list still has envelopes.
                UpdateUi();
            }
        }

        /// <summary>
        /// Picks a message by content type, then by trigger; content other than Money or
        /// RiceDumplings returns the empty string, and a trigger not listed in a branch throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetGrabRedEnvelopeString(RedEnvelope redEnvelope)
        {
            var str = string.Empty;

            if (redEnvelope.Content == RedEnvelopeContentTypes.Money)
            {
                switch (redEnvelope.Trigger)
                {
                    case RedEnvelopeTriggers.FirstGiftForNewbie:
                    case RedEnvelopeTriggers.CostPerHourEqualOrMoreThan2500:
                        str = _("发红包啦！快来抢，手慢就没咯！");
                        break;
                    case RedEnvelopeTriggers.Buy5000Diamond:
                        // SendCount fills the {0} slot, so the message shows the envelope's send
                        // count.
                        str = string.Format(_("{0}钻石大红包来袭，来拼手速吧！"), redEnvelope.SendCount);
                        break;
                    case RedEnvelopeTriggers.GetSrPokemon:
                        // The cache lookup can return null, in which case the template name is
                        // replaced with an empty string.
                        var template1 = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonTemplate>(redEnvelope.TemplateId);
                        str = string.Format(_("恭喜 {0} 获得 6星精灵{1}，包了一个大红包！"), redEnvelope.PlayerName, template1 == null ? string.Empty : template1.Name);
                        break;
                    case RedEnvelopeTriggers.Charge30:
                    case RedEnvelopeTriggers.Charge68:
                    case RedEnvelopeTriggers.Charge128:
                    case RedEnvelopeTriggers.Charge256:
                    case RedEnvelopeTriggers.Charge328:
                    case RedEnvelopeTriggers.Charge648:
                    case RedEnvelopeTriggers.ChargeHappyCard:
                    case RedEnvelopeTriggers.ChargeGoldCard:
                    case RedEnvelopeTriggers.ChargeGrouthFund:
                        str = string.Format(_("训练师 {0} 购买钻石后来发福利啦，先到先得！"), redEnvelope.PlayerName);
                        break;
                    case RedEnvelopeTriggers.Charge30Tg:
                    case RedEnvelopeTriggers.Charge68Tg:
                    case RedEnvelopeTriggers.Charge128Tg:
                    case RedEnvelopeTriggers.Charge256Tg:
                    case RedEnvelopeTriggers.Charge328Tg:
                    case RedEnvelopeTriggers.Charge648Tg:
                    case RedEnvelopeTriggers.ChargeHappyCardTg:
                    case RedEnvelopeTriggers.ChargeHappyCardPurTg:
                    case RedEnvelopeTriggers.ChargeGoldCardTg:
                        str = string.Format(_("我们战团的 {0} 购买了钻石，发出一个红包！"), redEnvelope.PlayerName);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (redEnvelope.Content == RedEnvelopeContentTypes.RiceDumplings)
            {
                switch (redEnvelope.Trigger)
                {
                    case RedEnvelopeTriggers.FirstGiftForNewbie:
                    case RedEnvelopeTriggers.CostPerHourEqualOrMoreThan2500:
                        str = _("一波粽子出炉啦，拼人品抢粽子咯！");
                        break;
                    case RedEnvelopeTriggers.Buy5000Diamond:
                        str = string.Format(_("一大波美味的粽子来袭，手慢就没有咯！"));
                        break;
                    case RedEnvelopeTriggers.GetSrPokemon:
                        var template2 = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonTemplate>(redEnvelope.TemplateId);
                        str = string.Format(_("恭喜{0}获得6星精灵{1}，准备请大家吃粽子!"), redEnvelope.PlayerName, template2 == null ? string.Empty : template2.Name);
                        break;
                    case RedEnvelopeTriggers.Charge30:
                    case RedEnvelopeTriggers.Charge68:
                    case RedEnvelopeTriggers.Charge128:
                    case RedEnvelopeTriggers.Charge256:
                    case RedEnvelopeTriggers.Charge328:
                    case RedEnvelopeTriggers.Charge648:
                    case RedEnvelopeTriggers.ChargeHappyCard:
                    case RedEnvelopeTriggers.ChargeGoldCard:
                    case RedEnvelopeTriggers.ChargeGrouthFund:
                        str = string.Format(_("训练师{0}购买了钻石，带着一大波粽子发福利啦！"), redEnvelope.PlayerName);
                        break;
                    case RedEnvelopeTriggers.Charge30Tg:
                    case RedEnvelopeTriggers.Charge68Tg:
                    case RedEnvelopeTriggers.Charge128Tg:
                    case RedEnvelopeTriggers.Charge256Tg:
                    case RedEnvelopeTriggers.Charge328Tg:
                    case RedEnvelopeTriggers.Charge648Tg:
                    case RedEnvelopeTriggers.ChargeHappyCardTg:
                    case RedEnvelopeTriggers.ChargeHappyCardPurTg:
                    case RedEnvelopeTriggers.ChargeGoldCardTg:
                        str = string.Format(_("我们战团的{0}购买了钻石，请大家吃粽子！"), redEnvelope.PlayerName);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return str;
        }

        private void TexGrabRedEnvelope_Click(GameObject go)
        {
            // With nothing selected, the click only logs and refreshes, so a later click can act
            // on a newly picked envelope.
            if (_redEnvelope != null)
            {
                StartCoroutine(CoGetRedEnvelope());
            }
            else
            {
                DebugLog.LogError("_redEnvelope is null");
                UpdateUi();
            }
        }

        private IEnumerator CoGetRedEnvelope()
        {
            // Hidden before the request so the player cannot start a second claim while this one
            // runs.
            ShowHideThisUi(false);
            // The typed StartCoroutine wrapper lets the code wait on ActualCoroutine and then read
            // the GameErrorCode the claim produced.
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.RedEnvelopeLogic.CoGetRedEnvelope(_redEnvelope));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                // The error code is turned into text by GetGameErrorCodeString and shown through
                // Manager.ShowTipBox with 2.0f as the second argument.
                Manager.ShowTipBox(GetGameErrorCodeString(co.ReturnValue), 2.0f);
            }

            // Runs whether or not the claim succeeded: it picks a new random envelope, or keeps
            // the panel hidden if the list is now empty.
            UpdateUi();
        }

        private void ShowHideThisUi(bool isShow)
        {
            // Acts on the parent object, so the texture, its sprite and the label appear or
            // disappear together.
            _root.gameObject.SetActive(isShow);
        }
    }
}
