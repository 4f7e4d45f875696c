/*
 * Shows one Pokémon's skill in a detail panel, with its level, effect text, accuracy, critical
 * chance, cooldown and icon, and offers a level-up button. InitializeComponents caches the
 * widgets, wires the buttons and hides everything. OnStartInternal reads a SkillUIParameter,
 * decides whether level-up is allowed, writes the unlock hint and then shows and fills the detail
 * view. Choosing level-up opens the UI_SkillLevelUp screen with the same slot, Pokémon and
 * template, and closes this one after that screen has been shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.Skill
{
    // ReSharper disable once InconsistentNaming
    class UISkill : UIBase
    {
        public override bool NeedMainMenuMask { get { return true; } }

        /// <summary>
        /// Assigned in InitializeDetailView from the BtnLevelUp child, which replaces any value set
        /// in the inspector.
        /// </summary>
        public GameObject BtnLevelUpGameObject = null;

        public UILabel SkillUnLockUILabel = null;

        /// <summary>
        /// _currentSkillTemplate, _currentPokemon and _skillSlot are set in OnStartInternal and
        /// read by InitDetailData and the level-up handlers.
        /// </summary>
        private PokemonSkillTemplate _currentSkillTemplate = null;
        private Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon _currentPokemon = null;
        private byte _skillSlot=0;

        private GameObject _bigBG = null;

        #region SkillDetailView

        
        private GameObject _detailPanel = null;
        private UITexture _detailIcon = null;
        private UITexture _detailLight = null;
        private UISprite _detailLight2 = null;
        private UILabel _detailLevelLabel = null;
        private UILabel _detailName = null;
        private UILabel _detailTitle = null;
        private UILabel _detailEffectLabel = null;
        private UILabel _detailAccuracyLabel = null;
        private UILabel _detailCriticalLabel = null;
        private UILabel _detailCdLabel = null;
        private GameObject _effectBorder = null;
        #endregion


        protected override void OnEnableInternal()
        {
        }
        protected override void OnDisableInternal()
        {
        }
        protected override void OnDestroyInternal()
        {
        }

        /// <summary>
        /// Caches, for each wake-up count, the EvolvePostfix of a PlusEvolve Pokémon template whose
        /// SkillCount equals that count.
        /// </summary>
        Dictionary<int,string> _plusNumWithWakeUpCount = new Dictionary<int, string>();  
        /// <summary>
        /// On a cache miss it scans the cached Pokémon templates and stores the first match. A
        /// count with no matching template is never added, and the final indexer then throws
        /// KeyNotFoundException.
        /// </summary>
        private string GetNeedPlusNum(int wakeCount)
        {
            if (!_plusNumWithWakeUpCount.ContainsKey(wakeCount))
            {  
                var pokemonTemplate =TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>();
                foreach (var pokemonTemplate1 in pokemonTemplate)
                {
                    if (pokemonTemplate1.EvolveType == EvolveTypes.PlusEvolve && !_plusNumWithWakeUpCount.ContainsKey(wakeCount) && pokemonTemplate1.SkillCount == wakeCount)  
                    {
                        _plusNumWithWakeUpCount.Add(wakeCount, pokemonTemplate1.EvolvePostfix);
                    }
                    if (_plusNumWithWakeUpCount.Count == 5)
                    {
                        break;
                    }
                }
            }
            return _plusNumWithWakeUpCount[wakeCount];
         }



        protected override void OnStartInternal(IUIParameter param)
        {
            var parameters = param as SkillUIParameter;
            if (parameters == null)
            {
                Manager.ShowMessageBox(_("错误"), _("发生了意外错误，请重试。"), _("关闭"), string.Empty, true, true, true, OnCloseClicked);
                return;
            }

            _currentSkillTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonSkillTemplate>(parameters.SkillTemplateId);
            // The level-up button is shown only outside view mode and only when the skill needs no
            // wake-up, that is when RequiredWakeUpCount is below 1.
            BtnLevelUpGameObject.SetActive(!parameters.ViewMode && parameters.RequiredWakeUpCount < 1);

            // Resets the hint to a single space so no text from an earlier opening stays visible.
            SkillUnLockUILabel.text = " ";

            // For a locked skill, the hint's first line gives the wake-up count that unlocks it.
            // The second line names the evolution postfix the Pokémon must reach to allow that
            // many wake-ups.
            if (parameters.RequiredWakeUpCount > 0)  
            {
                string tmp = "(" + _("精灵达到{0}后可进行{1}次觉醒") + ")";
                String s = string.Format(_("{0}次觉醒开启"), parameters.RequiredWakeUpCount)+ "\n"+string.Format(tmp, GetNeedPlusNum(parameters.RequiredWakeUpCount), parameters.RequiredWakeUpCount); 

                SkillUnLockUILabel.text = s; 
            }



            _currentPokemon = parameters.SelectedPokemon;
            _skillSlot = parameters.Slot;

            ShowDetailView();
        }

        protected override void InitializeComponents()
        {
            // Only the close button is wired here. The level-up button is wired in
            // InitializeDetailView.
            transform.Find("Bg1Panel/Bg1/BtnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnCloseClicked));


            _bigBG = transform.Find("Bg1Panel").gameObject;

            // InitializeDetailView must run before HideAll, because HideAll deactivates
            // _detailPanel, which InitializeDetailView sets.
            InitializeDetailView();

            HideAll();
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        /// <summary>
        /// Waits for the resource coroutine to finish and then passes the texture to the callback.
        /// itemIndex and cellIndex are passed through unchanged.
        /// </summary>
        private IEnumerator CoLoadCachedIcon(string assetId, int itemIndex, int cellIndex, Action<Texture2D,int,int> callback)
        {
            Texture2D tex = null;

            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId, (id, o, v, result, data) => tex = o, true));

            callback(tex, itemIndex, cellIndex);
        }

        private void InitializeDetailView()
        {
            _detailPanel = transform.Find("SkillDetailPanel").gameObject ;
            _detailTitle = transform.Find("SkillDetailPanel/Title").GetComponent<UILabel>();
            _detailIcon = transform.Find("SkillDetailPanel/IconBg/Texture").GetComponent<UITexture>();
            _detailLight = transform.Find("SkillDetailPanel/IconBg/Light").GetComponent<UITexture>();
            _detailLight2 = transform.Find("SkillDetailPanel/IconBg/Light2").GetComponent<UISprite>();
            _detailLevelLabel = transform.Find("SkillDetailPanel/Bar1/Label1").GetComponent<UILabel>();
            _detailName = transform.Find("SkillDetailPanel/Bar1/Label2").GetComponent<UILabel>();
            transform.Find("SkillDetailPanel/Sprite1/Label1").GetComponent<UILabel>().text = _("技能效果");
            transform.Find("SkillDetailPanel/Sprite2/Label1").GetComponent<UILabel>().text = _("命中几率");
            transform.Find("SkillDetailPanel/Sprite3/Label1").GetComponent<UILabel>().text = _("暴击几率");
            transform.Find("SkillDetailPanel/Sprite4/Label1").GetComponent<UILabel>().text = _("冷却时间");
            _detailEffectLabel = transform.Find("SkillDetailPanel/Sprite1/Label2").GetComponent<UILabel>();
            _detailAccuracyLabel = transform.Find("SkillDetailPanel/Sprite2/Label2").GetComponent<UILabel>();
            _detailCriticalLabel = transform.Find("SkillDetailPanel/Sprite3/Label2").GetComponent<UILabel>() ;
            _detailCdLabel = transform.Find("SkillDetailPanel/Sprite4/Label2").GetComponent<UILabel>();
            _effectBorder = transform.Find("SkillDetailPanel/IconBg/EffectFrameSprite").gameObject;

            UIButton btn = transform.Find("SkillDetailPanel/SkillViewButtons/BtnLevelUp").GetComponent<UIButton>();
            BtnLevelUpGameObject = btn.gameObject;

            btn.onClick.Add(new EventDelegate(OnSwitchToLevelUpClicked));
            btn.transform.Find("Label").GetComponent<UILabel>().text = _("升级");
        }

        private void InitDetailData()
        {
            _detailTitle.text = _("技能查看");
            // A stored level of 0 is shown as level 1, and that level drives the label, the border
            // tier and the description.
            var level = Math.Max((byte) 1, _currentPokemon.SkillLevels[_skillSlot]);

            _detailLevelLabel.text = string.Format(_("Lv. {0}"), level);

            // Uses the same border tier formula as the skill cards: for example, level 5 gives
            // ceil(3.0) = 3.
            CommonUtility.SetBorderColor(HSBShader, _detailLight, _detailLight2, (byte)Math.Ceiling((level + 1.0) / 2.0));
            _effectBorder.SetActive(level == _currentSkillTemplate.MaxLevel);

            _detailName.text = _currentSkillTemplate.Name;
            _detailEffectLabel.text = string.Format(GetSkillDescription(_currentSkillTemplate, level==0?(byte)1: level));
            _detailAccuracyLabel.text = _currentSkillTemplate.Accuracy + "%";
            _detailCriticalLabel.text =_currentSkillTemplate.Critical + "%";
            // Clears the old icon before the asynchronous load, so a previous skill's picture is
            // not shown while the new one loads.
            _detailIcon.mainTexture = null;
            _detailCdLabel.text = string.Format(_("{0}回合"), _currentSkillTemplate.Cd);
            StartCoroutine(CoLoadCachedIcon(_currentSkillTemplate.Picture, 0, 0,
                    SetSkillDetailIcon));
        }

        private void SetSkillDetailIcon(Texture2D tex,int i, int j)
        {
            _detailIcon.mainTexture  = tex;
        }


        /// <summary>
        /// Compares the stored level with MaxLevel, not the level clamped to 1, and shows a
        /// two-second tip instead of opening the level-up screen once the skill is at its cap.
        /// </summary>
        private void OnSwitchToLevelUpClicked()
        {
            if (_currentPokemon.SkillLevels[_skillSlot] >= _currentSkillTemplate.MaxLevel)
            {

                Manager.ShowTipBox(_("该技能等级已达到最高，无法继续提升。"), 2.0f);
                return;
            }

            StartCoroutine(CoShowLevelUpAndCloseMe());

        }

        /// <summary>
        /// Waits until UI_SkillLevelUp has been shown and only then hides this UI, and passes the
        /// same Parent so the new screen sits where this one did.
        /// </summary>
        private IEnumerator CoShowLevelUpAndCloseMe()
        {
            yield return StartCoroutine(Manager.CoShowUI("UI_SkillLevelUp", Parent, new SkillUIParameter { Slot = _skillSlot, SelectedPokemon = _currentPokemon, SkillTemplateId = _currentSkillTemplate.Id }, false));
            OnCloseClicked();
        }


        private void OnCloseClicked()
        {
            Manager.HideUI(Id);
        }

        private void HideAll()
        {
            _bigBG.SetActive(false);
            _detailPanel.SetActive(false);
        }

        private void ShowDetailView()
        {
            _bigBG.SetActive(true);
            _detailPanel.SetActive(true);

            InitDetailData();
        }

        /// <summary>
        /// Uses the same value selection as the skill card's level-up text, but formats the
        /// template's Discribe string instead. Fractions are scaled by 100 and rounded, and unknown
        /// types return an empty string.
        /// </summary>
        private String GetSkillDescription(PokemonSkillTemplate skill, byte skillLevel)
        {
             switch (skill.DiscribeType)
            {
                 case SkillDescribeTypes.FixedDamage:
                    return String.Format(skill.Discribe, skill.GetPowerByLevel(skillLevel));
                 case SkillDescribeTypes.SelfHpPercentDamage:
                    return String.Format(skill.Discribe, Math.Round((skill.GetSelfHpChangeForSelfSkill(skillLevel))*100));
                 case SkillDescribeTypes.SelfAttrChangeHp:
                    return String.Format(skill.Discribe, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel,skill.LevelUpIncreasement).Hp) * 100));
                 case SkillDescribeTypes.SelfAttrChangeAttack:
                    return String.Format(skill.Discribe, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Attack) * 100));
                case SkillDescribeTypes.SelfAttrChangeSpAtk:
                    return String.Format(skill.Discribe, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).SpAtk) * 100));
                 case SkillDescribeTypes.SelfAttrChangeDef:
                    return String.Format(skill.Discribe, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Defense) * 100));
                 case SkillDescribeTypes.SelfAttrChangeSpDef:
                    return String.Format(skill.Discribe, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).SpDef) * 100));
                 case SkillDescribeTypes.SelfAttrChangeSpeed:
                    return String.Format(skill.Discribe, Math.Round((skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Speed) * 100));

                default: return String.Empty;
            }
        }
    }
}
