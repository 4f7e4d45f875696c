/*
 * Runs the character-creation screen, where the player picks one of four roles, types or
 * randomizes a name and submits it. CoOnLoad fills four parallel arrays, indexed 0 to 3, with
 * cached player templates and their loaded textures, then sets _loaded; the toggle handler does
 * nothing until that flag is set. Choosing a toggle maps its CreatePlayerToggle.Index to a
 * template, enlarges and highlights that role's big portrait, shrinks the others and refreshes the
 * description, gender icon and a random name. Submitting validates the trimmed name, and _creating
 * blocks repeat submissions until Callback reports success to the SDK or shows the error. On
 * destroy, the loaded textures are released through ResourceManager.
 */
#region Using Directives

using System;
using System.Collections;
using Assets.Scripts.ThirdPartySDK;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using define = Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

#endregion

namespace Assets.Scripts.UI.CreatePlayer
{
    internal class UICreatePlayer : FirstLevelUIBase
    {
        /// <summary>
        /// The selected portrait gets depth 3 and the rest get this value, so the selected one
        /// draws on top where they overlap.
        /// </summary>
        private const int DepthLow = 2;
        /// <summary>
        /// Threshold between the tween's start scale (1.1) and end scale (2). A portrait whose x
        /// scale is at least 1.8 counts as enlarged and is shrunk back when another role is chosen.
        /// A portrait already at 1.1 is left alone.
        /// </summary>
        private const float ToScaleX = 1.8f;
        private const float TweenDuration = 0.3f;

        public UIInput PlayerNameInput;

        public UILabel ErrorMessageLabel;
        public UILabel SelectedRoleInfoLabel;

        public UITexture SelectedRolePokemon;

        public UISprite FemaleSprite;
        public UISprite MaleSprite;

        public UIButton RandomNameButton;
        public UIButton CreatePlayerButton;

        public CreatePlayerToggle Role01;
        public CreatePlayerToggle Role02;
        public CreatePlayerToggle Role03;
        public CreatePlayerToggle Role04;

        public UITexture TexRole01Big;
        public UITexture TexRole02Big;
        public UITexture TexRole03Big;
        public UITexture TexRole04Big;

        public UISprite SprAmbassador;

        /// <summary>
        /// The three texture arrays and _playerTemplates share the slot index set in CoOnLoad. A
        /// slot stays null if its load failed or if there are fewer than four templates.
        /// </summary>
        private readonly Texture2D[] _playerIcons = new Texture2D[4];
        private readonly Texture2D[] _playerHeadIcons = new Texture2D[4];
        private readonly Texture2D[] _playerPokemonIcons = new Texture2D[4];

        private readonly PlayerTemplate[] _playerTemplates = new PlayerTemplate[4];
        private readonly Vector3 _scaleTweenFrom = new Vector3(1.1f, 1.1f, 1.1f);

        private readonly Vector3 _scaleTweenTo = new Vector3(2f, 2f, 2f);
        private bool _creating;

        private bool _loaded;
        /// <summary>
        /// The template of the current toggle. It supplies the Id sent on creation and the gender
        /// used for random names and the gender sprites.
        /// </summary>
        private PlayerTemplate _selected;

        /// <summary>
        /// Submit handler, wired to CreatePlayerButton in InitializeComponents.
        /// </summary>
        public void OnCreatePlayerClicked()
        {
            // Ignores clicks while a request is pending; Callback clears the flag whatever the
            // result.
            if (_creating)
            {
                return;
            }

            // Validation also writes the error text, so an invalid name shows its reason and stops
            // the request here.
            if (!CheckIfPlayerNameValid())
            {
                return;
            }

            // The trimmed name is sent, matching what CheckIfPlayerNameValid checked.
            string playerName = PlayerNameInput.value.Trim();

            _creating = true;

            GameManager.Instance.PlayerLogic.CreatePlayer(playerName, _selected.Id, Callback);
        }


        /// <summary>
        /// Asks PlayerLogic for a name that fits the selected role's gender and puts it in the
        /// input, replacing any typed text. The input's onChange then validates it through
        /// OnPlayerNameChanged.
        /// </summary>
        public void OnRandomNameClicked()
        {
            string name = GameManager.Instance.PlayerLogic.GetRandomPlayerName(_selected.Gender == define.GenderTypes.Male);
            PlayerNameInput.value = name;
        }


        /// <summary>
        /// Runs on every toggle change in group 1 and once from OnStartInternal. It reads the index
        /// from the active toggle's CreatePlayerToggle, and that index is assigned in CoOnLoad's
        /// icon callback.
        /// </summary>
        public void OnToggleSelectedChanged()
        {
            // Before CoOnLoad finishes, the template and texture arrays may still be empty, so
            // early toggle events, such as selecting Role01 in InitializeComponents, are dropped.
            if (!_loaded)
            {
                return;
            }

            // Group 1 is the group assigned to all four role toggles in InitializeComponents. A
            // null result means no toggle in the group is on right now.
            UIToggle current = UIToggle.GetActiveToggle(1);

            if (current == null)
            {
                return;
            }

            int selectedIndex = current.GetComponent<CreatePlayerToggle>().Index;
            _selected = _playerTemplates[selectedIndex];

            // Each case grows the chosen portrait from 1.1 to 2 and shrinks any other portrait at
            // 1.8 or more back to 1.1. It also whitens the chosen portrait and grays the rest,
            // raises its depth and sets the ambassador sprite. For example, going from role 0 to
            // role 2 shrinks portrait 1 from 2 to 1.1, leaves 2 and 4 untouched at 1.1 and grows
            // 3.
            switch (selectedIndex)
            {
                case 0:
                    // The chosen portrait is always tweened from 1.1, even if it is already large,
                    // so it snaps back to 1.1 before growing.
                    CommonUtility.AddTweenScale(TexRole01Big.gameObject, _scaleTweenFrom, _scaleTweenTo, 0, TweenDuration, UITweener.Style.Once, false);

                    if (TexRole02Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole02Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    if (TexRole03Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole03Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    if (TexRole04Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole04Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    TexRole01Big.color = Color.white;
                    TexRole02Big.color = Color.gray;
                    TexRole03Big.color = Color.gray;
                    TexRole04Big.color = Color.gray;

                    TexRole01Big.depth = 3;
                    TexRole02Big.depth = DepthLow;
                    TexRole03Big.depth = DepthLow;
                    TexRole04Big.depth = DepthLow;

                    SprAmbassador.spriteName = "ambassador_nature";
                    break;

                case 1:
                    if (TexRole01Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole01Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    CommonUtility.AddTweenScale(TexRole02Big.gameObject, _scaleTweenFrom, _scaleTweenTo, 0, TweenDuration, UITweener.Style.Once, false);

                    if (TexRole03Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole03Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }
                    if (TexRole04Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole04Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    TexRole01Big.color = Color.gray;
                    TexRole02Big.color = Color.white;
                    TexRole03Big.color = Color.gray;
                    TexRole04Big.color = Color.gray;

                    TexRole01Big.depth = DepthLow;
                    TexRole02Big.depth = 3;
                    TexRole03Big.depth = DepthLow;
                    TexRole04Big.depth = DepthLow;

                    SprAmbassador.spriteName = "ambassador_fire";
                    break;


                case 2:
                    if (TexRole01Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole01Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    if (TexRole02Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole02Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    CommonUtility.AddTweenScale(TexRole03Big.gameObject, _scaleTweenFrom, _scaleTweenTo, 0, TweenDuration, UITweener.Style.Once, false);

                    if (TexRole04Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole04Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    TexRole01Big.color = Color.gray;
                    TexRole02Big.color = Color.gray;
                    TexRole03Big.color = Color.white;
                    TexRole04Big.color = Color.gray;
                    TexRole01Big.depth = DepthLow;
                    TexRole02Big.depth = DepthLow;
                    TexRole03Big.depth = 3;
                    TexRole04Big.depth = DepthLow;

                    SprAmbassador.spriteName = "ambassador_tide";
                    break;

                case 3:
                    if (TexRole01Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole01Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    if (TexRole02Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole02Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    if (TexRole03Big.transform.localScale.x >= ToScaleX)
                    {
                        CommonUtility.AddTweenScale(TexRole03Big.gameObject, _scaleTweenTo, _scaleTweenFrom, 0, TweenDuration, UITweener.Style.Once, false);
                    }

                    CommonUtility.AddTweenScale(TexRole04Big.gameObject, _scaleTweenFrom, _scaleTweenTo, 0, TweenDuration, UITweener.Style.Once, false);

                    TexRole01Big.color = Color.gray;
                    TexRole02Big.color = Color.gray;
                    TexRole03Big.color = Color.gray;
                    TexRole04Big.color = Color.white;
                    TexRole01Big.depth = DepthLow;
                    TexRole02Big.depth = DepthLow;
                    TexRole03Big.depth = DepthLow;
                    TexRole04Big.depth = 3;

                    SprAmbassador.spriteName = "ambassador_light";
                    break;

                default:

                    break;
            }

            // These fields apply to every index, but an index outside 0 to 3 would fail at the
            // array access here after the switch's empty default.
            SelectedRolePokemon.mainTexture = _playerPokemonIcons[selectedIndex];
            SelectedRoleInfoLabel.text = _playerTemplates[selectedIndex].Discribe;

            // The two sprites are exclusive: the male one shows only for Male, and the female one
            // for every other gender value.
            MaleSprite.enabled = _selected.Gender == define.GenderTypes.Male;
            FemaleSprite.enabled = !(_selected.Gender == define.GenderTypes.Male);
            // A new role brings a new name matching its gender, which overwrites whatever the
            // player typed.
            OnRandomNameClicked();
        }


        /// <summary>
        /// Wired to the input's onChange, so the error label updates on every edit, including names
        /// set by OnRandomNameClicked.
        /// </summary>
        public void OnPlayerNameChanged()
        {
            CheckIfPlayerNameValid();
        }


        /// <summary>
        /// Completion callback for PlayerLogic.CreatePlayer. It re-enables submission first so a
        /// failed attempt can be retried.
        /// </summary>
        private void Callback(define.GameErrorCode code)
        {
            _creating = false;

            // On success it reports the create-role stage to the SDK, using the server template
            // and the newly current player's data. The screen itself shows no message.
            if (code == define.GameErrorCode.Ok)
            {
                IThirdPartySDKConfig config = SDKConfigHelper.GetConfig();
                // RealMoney is cast to int here, so any fractional part is dropped.
                SdkProvider.Instance.SubmitGameProcessInfo(GameProcessStages.CreateRole, config.AppId,
                                                           ClientApplication.Instance.CurrentPlayer.Id.ToString(),
                                                           ClientApplication.Instance.CurrentPlayer.Name,
                                                           ClientApplication.Instance.CurrentPlayer.Level,
                                                           NetworkManager.Instance.CurrentServerTemplate.ServerId.ToString(),
                                                           NetworkManager.Instance.CurrentServerTemplate.ServerName,
                                                           ClientApplication.Instance.CurrentPlayer.GuildName,
                                                           (int)ClientApplication.Instance.CurrentPlayer.RealMoney,
                                                           ClientApplication.Instance.CurrentPlayer.VipLevel);

                return;
            }

            // Any non-Ok code is shown as text, and the player stays on the screen to try again.
            ErrorMessageLabel.text = GameManager.Instance.GetGameErrorCodeString(code);
        }


        /// <summary>
        /// Returns true only for GameErrorCode.Ok. The label is always overwritten, including with
        /// whatever string the Ok code maps to, which also clears an old error.
        /// </summary>
        private bool CheckIfPlayerNameValid()
        {
            define.GameErrorCode code = GameManager.Instance.PlayerLogic.IsRoleNameValid(PlayerNameInput.value.Trim());
            ErrorMessageLabel.text = GameManager.Instance.GetGameErrorCodeString(code);

            return code == define.GameErrorCode.Ok;
        }

        protected override void OnEnableInternal()
        {
        }


        /// <summary>
        /// Applies the initial selection's visuals once; if loading hasn't finished, the _loaded
        /// guard makes this a no-op.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            OnToggleSelectedChanged();
        }


        protected override void OnDisableInternal()
        {
        }


        /// <summary>
        /// Releases every texture loaded in CoOnLoad through ResourceManager. Null slots from
        /// failed loads or missing templates are skipped.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            foreach (Texture2D texture in _playerHeadIcons)
            {
                if (texture != null)
                {
                    ResourceManager.Instance.DestroyResource(texture);
                }
            }

            foreach (Texture2D texture in _playerIcons)
            {
                if (texture != null)
                {
                    ResourceManager.Instance.DestroyResource(texture);
                }
            }
            foreach (Texture2D texture in _playerPokemonIcons)
            {
                if (texture != null)
                {
                    ResourceManager.Instance.DestroyResource(texture);
                }
            }
        }


        /// <summary>
        /// Sets the button caption, connects the button, input and toggle callbacks, and puts all
        /// four role toggles in group 1, which lets UIToggle.GetActiveToggle(1) find the active
        /// one.
        /// </summary>
        protected override void InitializeComponents()
        {
            ErrorMessageLabel.text = string.Empty;
            CreatePlayerButton.transform.Find("Label").GetComponent<UILabel>().text = _("创建角色");
            // the handlers the screen's prefab wired
            EventDelegate.Set(CreatePlayerButton.onClick, OnCreatePlayerClicked);
            EventDelegate.Set(RandomNameButton.onClick, OnRandomNameClicked);
            EventDelegate.Set(PlayerNameInput.onChange, OnPlayerNameChanged);
            foreach (var role in new[] { Role01, Role02, Role03, Role04 })
            {
                role.GetComponent<UIToggle>().group = 1;
                EventDelegate.Set(role.GetComponent<UIToggle>().onChange, OnToggleSelectedChanged);
            }
            // Makes the first role the default; its visuals are applied only once _loaded is true.
            Role01.Selected = true;
        }


        /// <summary>
        /// Loads up to four player templates from the template cache in enumeration order. For each
        /// one it runs three texture loads in sequence: the big portrait, the starting Pokemon
        /// picture and the small toggle icon. Each yield waits for its coroutine before the next
        /// starts.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            System.Collections.Generic.IEnumerable<PlayerTemplate> templates = TemplateManager.Instance.FindTemplateFromCache<PlayerTemplate>();
            int i = 0;

            foreach (PlayerTemplate template in templates)
            {
                // The slot index i is also passed as the loader's trailing data argument, and each
                // callback reads it back as data to choose the array slot and widget.
                _playerTemplates[i] = template;

                yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, int>(template.BigIcon,
                    delegate(string id, Texture2D o, string v, ResourceLoadResult result, int data)
                    {
                        // A failed load leaves the slot null and the portrait texture unchanged.
                        if (result != ResourceLoadResult.Ok)
                        {
                            return;
                        }

                        _playerHeadIcons[data] = o;

                        switch (data)
                        {
                            case 0:
                                TexRole01Big.mainTexture = _playerHeadIcons[data];
                                break;


                            case 1:
                                TexRole02Big.mainTexture = _playerHeadIcons[data];
                                break;


                            case 2:
                                TexRole03Big.mainTexture = _playerHeadIcons[data];
                                break;


                            case 3:
                                TexRole04Big.mainTexture = _playerHeadIcons[data];
                                break;
                        }
                    }, false, false, false, i));

                // The starting Pokemon picture is looked up through the template's InitPokemonId
                // and shown in SelectedRolePokemon when this role is selected.
                PokemonTemplate monTemplate =
                    TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(
                        template.InitPokemonId);

                yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, int>(monTemplate.PictureBig,
                    delegate(string id, Texture2D o, string v, ResourceLoadResult result, int data)
                    {
                        if (result != ResourceLoadResult.Ok)
                        {
                            return;
                        }

                        _playerPokemonIcons[data] = o;
                    }, false, false, false, i));

                // This callback also assigns the toggle's Index, the value OnToggleSelectedChanged
                // uses to find the template and textures.
                yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, int>(template.Icon,
                    delegate(string id, Texture2D o, string v, ResourceLoadResult result, int data)
                    {
                        if (result != ResourceLoadResult.Ok)
                        {
                            return;
                        }

                        CreatePlayerToggle role = null;

                        switch (data)
                        {
                            case 0:
                                role = Role01;
                                break;


                            case 1:
                                role = Role02;
                                break;


                            case 2:
                                role = Role03;
                                break;


                            case 3:
                                role = Role04;
                                break;


                            default:
                                break;
                        }

                        // data is always one of 0 to 3, because the loop stops at four, so role is
                        // one of the four toggles.
                        role.Icon.mainTexture = o;
                        role.Index = data;

                        _playerIcons[data] = o;
                    }, false, false, false, i));

                i++;

                // Stops after four templates because every array is fixed at length 4; extra
                // cached templates are ignored.
                if (i == 4)
                {
                    break;
                }
            }

            // Set only after all loads have been awaited, which opens the toggle handler.
            _loaded = true;
        }
    }
}
