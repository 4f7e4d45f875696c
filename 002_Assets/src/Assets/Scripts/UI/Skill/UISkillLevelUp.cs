/*
 * Shows a pokemon skill's level-up page: the skill at its current and next level, the material and
 * game money the next level costs, and a level-up button. OnStartInternal takes the pokemon, slot
 * and skill template from a SkillUIParameter and hides the screen if it gets any other parameter.
 * UpdateData reads the slot's level from the pokemon each time it runs. A click first runs the
 * local CanLevelUpSkill check and only then sends LevelUpSkill. On success the callback runs
 * UpdateData again, so the page moves on to the following level or to the maximum-level state.
 */
using System;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.Skill
{
    /// <summary>
    ///     A pokemon skill's level-up page (prefab UI_SkillLevelUp, opened from the skill detail page):
    ///     the skill now and at the next level, the material and money the next level takes, and the level-up.
    /// </summary>
    internal class UISkillLevelUp : UIBase
    {
        private SkillInfoPanel _currentPanel;
        private SkillInfoPanel _nextPanel;
        private SkillLevelUpItem _material;
        private UILabel _lblGameMoney;

        private Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon _pokemon;
        private PokemonSkillTemplate _skill;
        /// <summary>
        /// Index into the pokemon's SkillLevels for the skill shown.
        /// </summary>
        private byte _slot;

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void InitializeComponents()
        {
            _currentPanel = transform.Find("CurrentSkill").GetComponent<SkillInfoPanel>();
            _currentPanel.InitializeComponents();
            _nextPanel = transform.Find("NextSkill").GetComponent<SkillInfoPanel>();
            _nextPanel.InitializeComponents();
            _material = transform.Find("Material").GetComponent<SkillLevelUpItem>();
            _material.InitializeComponents(this);
            _lblGameMoney = transform.Find("lblGameMoney").GetComponent<UILabel>();

            // Closing hides this screen through UIManager by its own Id.
            transform.Find("BtnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(() => Manager.HideUI(Id)));
            var btnLevelUp = transform.Find("BtnLevelUp").GetComponent<UIButton>();
            btnLevelUp.onClick.Add(new EventDelegate(OnLevelUpClicked));
            btnLevelUp.transform.Find("Label").GetComponent<UILabel>().text = _("升级");
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            // Without a SkillUIParameter there is nothing to show, so the screen closes at once.
            var parameter = param as SkillUIParameter;
            if (parameter == null)
            {
                Manager.HideUI(Id);
                return;
            }

            _pokemon = parameter.SelectedPokemon;
            _slot = parameter.Slot;
            _skill = TemplateManager.FindTemplateFromCache<PokemonSkillTemplate>(parameter.SkillTemplateId);
            UpdateData();
        }

        private void UpdateData()
        {
            // A stored level of 0 shows as level 1, so the next level shown is 2.
            var level = Math.Max((byte)1, _pokemon.SkillLevels[_slot]);
            _currentPanel.SetData(_skill, level);
            // At or above MaxLevel there is no next step, so the next panel and the material are
            // hidden and the money label shows the maximum-level text instead.
            if (level >= _skill.MaxLevel)
            {
                _nextPanel.gameObject.SetActive(false);
                _material.gameObject.SetActive(false);
                _lblGameMoney.text = _("该技能等级已达到最高，无法继续提升。");
                return;
            }

            var next = (byte)(level + 1);
            // SkillLevelUps is indexed by the target level. From level 3, entry 4 holds the item,
            // item count and money.
            var levelUp = _skill.SkillLevelUps[next];
            _nextPanel.SetData(_skill, next, true);
            var item = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(levelUp.ItemId);
            // Passes the owned count of the required item and the count needed, read from the
            // inventory when this runs.
            _material.SetData(item, CurrentPlayer.ItemInventory.GetItemCount(levelUp.ItemId), levelUp.ItemCount);
            _lblGameMoney.text = string.Format(_("消耗金币 {0}"), levelUp.ConsumeGameMoney);
        }

        private void OnLevelUpClicked()
        {
            // The local check stops requests that would fail and shows the reason instead.
            var err = GameLogic.PokemonLogic.CanLevelUpSkill(_pokemon, _slot);
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
                return;
            }

            GameLogic.PokemonLogic.LevelUpSkill(_pokemon, _slot, LevelUpCallback);
        }

        private void LevelUpCallback(GameErrorCode err)
        {
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 2f);
                return;
            }

            Manager.ShowTipBox(_("升级成功"), 2f);
            // Redraws from the pokemon's stored slot level.
            UpdateData();
        }

        /// <summary>
        /// No work on enable, disable or destroy.
        /// </summary>
        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            // Nothing to load before the screen starts.
            yield break;
        }
    }
}
