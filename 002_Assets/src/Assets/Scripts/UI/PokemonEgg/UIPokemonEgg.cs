/*
 * Runs the egg-hatching screen that opens with an ItemUIParameter. OnStartInternal stores the
 * item, and InitUi gathers the star widgets and resets the panels. InitData then checks the item
 * and sends the egg gacha request, closing the screen on any error. On success the pokemon's large
 * icon is loaded, and _gachaWaitBegin lets Update reveal it after a short wait, with scale and
 * alpha tweens and a background tinted by star level. Clicking the icon swaps the gacha panel for
 * the detail panel, whose Back button swaps them back.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI.PokemonEgg
{
    using UnityEngine;
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
    using Dalnolio.Pokemon.ServerClientShared.Definations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using System.Collections;
    using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

    class UIPokemonEgg : UIBase
    {
        /// <summary>
        /// Seconds, counted with Time.deltaTime, between the icon finishing loading and the reveal.
        /// </summary>
        const float _gacha1WaitTime = 0.5f;

        public UILabel BtnBackUILabel;
        public UIButton BtnBackUIButton;
        public UISprite BallUISprite;
        public UITexture BgUITexture;
        public UITexture IconUITexture;
        public GameObject GachaPanelGo;
        public GameObject DetailPanelGo;
        public UIEggDetailInfo DetailInfo;
        public UIPokemon PokemonInfo;
        public GameObject  NameBgGo;
        public GameObject Star6BgGo;
        public GameObject Star6Go;
        public UILabel NameUILabel;
        List<UISprite> _gacha1StarUISprites = new List<UISprite>();
        List<UITexture> _bigStarUITextures = new List<UITexture>();
        /// <summary>
        /// Set by the icon-load callback and cleared once the reveal runs, so the reveal happens at
        /// most once per load.
        /// </summary>
        bool _gachaWaitBegin;
        float _gacha1TimeCount;

        Item _itemData;

        private void UpdateNameAndStar(string pkName, byte rarity)
        {

            NameBgGo.SetActive(true);
            Star6BgGo.SetActive(true);
            Star6Go.SetActive(true);
            NameUILabel.text = pkName;

            // restore state to invisible for animation play
            for (var i = 0; i < 6; i++)
            {
                _gacha1StarUISprites[i].alpha = 0;
                CommonUtility.AddTweenAlpha(_gacha1StarUISprites[i].gameObject, 0, 1, 0.1f * i, 0.05f, UITweener.Style.Once);
            }

            CommonUtility.SetSpriteListEnable(_gacha1StarUISprites, rarity);
        }

        void GachaSuccessCallBack(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon pe)
        {
            // Replaces the shown pokemon; OnClickPokemon later passes this same object to the
            // detail panel.
            PokemonInfo = new UIPokemon(pe);
            StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(
                    PokemonInfo.LargeIconId,
                    (string id, Texture2D o, string version, Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult result, string data) =>
                    {
                        IconUITexture.mainTexture = o;
                        // The flag is set only after the texture arrives, so the wait is counted
                        // from the moment the icon is ready.
                        _gachaWaitBegin = true;
                    }));
            GachaPanelGo.SetActive(true);
            FixPanelDepth(GachaPanelGo.GetComponent<UIPanel>(), -1);
        }

        void ShowGachaOneResult()
        {
            if (_gachaWaitBegin == false)
            {
                return;
            }

            // The reveal runs on the first frame where the accumulated time is already at least
            // 0.5; for example, at 60 fps about 30 frames are added first.
            if (_gacha1TimeCount < _gacha1WaitTime)
            {
                _gacha1TimeCount += Time.deltaTime;
                return;
            }

            // The timer is not zeroed here; only ResetGachaUI resets it.
            _gachaWaitBegin = false;

            BallUISprite.enabled = false;
            IconUITexture.enabled = true;

            var ball1IconTs = CommonUtility.AddTweenScale(IconUITexture.gameObject, Vector3.zero, Vector3.one, 0, 0.3f);

            UpdateNameAndStar(PokemonInfo.Name, (byte)PokemonInfo.StarLevel);

            // The Back button, disabled by ResetGachaUI, is enabled only once the icon finishes
            // scaling up.
            EventDelegate.Add(ball1IconTs.onFinished, () =>
                {
                    CommonUtility.SetUiButtonActive(BtnBackUIButton, true);
                });

            // change bg color
            var hsb = CommonUtility.GetGachaHSB(PokemonInfo.StarLevel);

            CommonUtility.SetTextureHSB(BgUITexture, HSBShader, hsb);

            // The four large star textures Bs1 to Bs4 share the background's tint.
            for (var i = 0; i < 4; i++)
            {
                _bigStarUITextures[i].enabled = true;
                CommonUtility.SetTextureHSB(_bigStarUITextures[i], HSBShader, hsb);
            }
        }

        void Update()
        {
            ShowGachaOneResult();
        }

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
        /// Returns to the pre-reveal look: the ball is shown, the icon, big stars, name and stars
        /// are hidden, Back is disabled, the timer is zeroed and the background takes the
        /// star-level-1 tint.
        /// </summary>
        private void ResetGachaUI()
        {
            CommonUtility.SetUiButtonActive(BtnBackUIButton, false);
            _gacha1TimeCount = 0;

            IconUITexture.enabled = false;

            for (var i = 0; i < 4; i++)
            {
                _bigStarUITextures[i].enabled = false;
            }

            BallUISprite.enabled = true;

            // change bg color
            var hsb = CommonUtility.GetGachaHSB(1);

            CommonUtility.SetTextureHSB(BgUITexture, HSBShader, hsb);
            NameBgGo.SetActive(false);
            Star6BgGo.SetActive(false);
            Star6Go.SetActive(false); 
        }
        
        /// <summary>
        /// Finds the six star sprites and the four big-star textures by child path, then hides both
        /// panels until the request succeeds.
        /// </summary>
        private void InitUi()
        {
            for (var i = 0; i < 6; i++)
            {
                _gacha1StarUISprites.Add(transform.Find("PanelGacha/Star6/Bg" + (i + 1)).GetComponent<UISprite>());
            }

            for (var i = 0; i < 4; i++)
            {
                _bigStarUITextures.Add(transform.Find("PanelGacha/Bs" + (i + 1)).GetComponent<UITexture>());
            }

            ResetGachaUI();
            GachaPanelGo.SetActive(false);
            DetailPanelGo.SetActive(false);
            
        }
        
        /// <summary>
        /// Passes this screen to the detail panel so that its Back button can reactivate
        /// GachaPanelGo.
        /// </summary>
        void OnClickPokemon(GameObject go)
        {
            DetailPanelGo.SetActive(true);
            FixPanelDepth(DetailPanelGo.GetComponent<UIPanel>(), -1);
            DetailInfo.UpdateData(PokemonInfo, this);
             
            GachaPanelGo.SetActive(false);
        }

        void InitData()
        {
            BindEvent();
            // Checking locally first means no request is sent when the egg cannot be used; the
            // error text is shown and the screen closes.
            var eggGachaError = GameLogic.GachaLogic.CheckCanEggGacha(_itemData.TemplateId);

            if (eggGachaError == GameErrorCode.OK)
            {
                StartCoroutine(GameManager.Instance.GachaLogic.CoSendEggGachaRequest(_itemData, GachaSuccessCallBack,
                        GachaFailCallback));
            }
            else
            {
                var message = GameManager.Instance.GetGameErrorCodeString(eggGachaError);
                Manager.ShowTipBox(message, 2);
                Manager.HideUI(Id);
            }
        }

        /// <summary>
        /// Closes the screen for every error code.
        /// </summary>
        private void GachaFailCallback(GameErrorCode gameErrorCode)
        {
            Manager.HideUI(Id);
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            var p = param as ItemUIParameter;
            // A missing parameter, or one of another type, closes the screen at once.
            if (p != null)
            {
                _itemData = p.Item;
                InitUi();
                InitData();
            }
            else
            {
                Manager.HideUI(Id);
            }
        }

        public void OnClickBtnBack()
        {
            Manager.HideUI(Id);
        }

        void BindEvent()
        {
            IconUITexture.GetComponent<UIEventListener>().onClick += OnClickPokemon;
        }

        void UnBindEvent()
        {
            IconUITexture.GetComponent<UIEventListener>().onClick -= OnClickPokemon;
        }

        protected override void OnDisableInternal()
        {
            
        }

        /// <summary>
        /// Removes the click handler that BindEvent added and releases the icon texture.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            this.UnBindEvent();
            this.FreeItemRes();
        }

        protected override void InitializeComponents()
        {
            GachaPanelGo = transform.Find("PanelGacha").gameObject;
            DetailPanelGo = DetailInfo.gameObject;
            // Plain assignment replaces any handler already set; the detail panel's Back label is
            // routed to DetailInfo.OnClickBack.
            UIEventListener.Get(BtnBackUIButton.gameObject).onClick = go => OnClickBtnBack();
            UIEventListener.Get(DetailInfo.BtnBackUILabel.gameObject).onClick = go => DetailInfo.OnClickBack();
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        /// <summary>
        /// Clears the reference before destroying the texture, the same way UIEggDetailInfo does.
        /// </summary>
        private void FreeItemRes()
        {
            if (IconUITexture.mainTexture == null)
            {
                return;
            }

            var mainTexture = IconUITexture.mainTexture;
            IconUITexture.mainTexture = null;
            ResourceManager.Instance.DestroyResource(mainTexture);
        }
    }
}
