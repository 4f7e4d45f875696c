/*
 * Drives one row of the player skill list: it shows the skill's icon, name, cost and a level-based
 * description, and chooses whether the row offers a learn button, a level-up button or a lock
 * showing the player level needed. The parent UIPlayerSkill is attached through SetPlayerSkill,
 * then UpdateData pulls the template and redraws the row; most later state changes go back through
 * UpdateData. Learning is checked locally first and then requested in a coroutine. Level-up uses
 * the press listener together with Update: a tap raises the target by one, while holding past
 * LongPressMinTime raises it one level per further half second as a live preview. On release, or
 * when money or player level runs out, the target is sent in a single request, and the row goes
 * back to the press-start level if that request fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIPlayerSkill
{
    class UIPlayerSkillEntry : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Seconds a press must last to count as a long press; Update also divides the held time by
        /// it, so each further interval of this length adds one level.
        /// </summary>
        private const float LongPressMinTime = 0.5f;

        PokemonSkillTemplate _pokemonSkillTemplate;
        byte _unlockPlayerLevel;
        byte _skillLevel;
        UIPlayerSkill _playerSkill;

        public UITexture TexIcon;
        public UILabel LblName;
        public UILabel LblCost;
        public UILabel LblIntro;
        public UIButton BtnLevelup;
        public UIButton BtnLearn;
        public Transform TfmLock;
        public UILabel LblLock;

        /// <summary>
        /// Target level for the pending level-up request; each press event resets it to
        /// _skillLevel.
        /// </summary>
        private byte _reachSkillLevel;
        private bool _pressing;
        private bool _longPressing;
        private bool _isClick;
        /// <summary>
        /// Time of press down from Time.timeSinceLevelLoad; float.MaxValue when not pressed, which
        /// makes the elapsed time negative.
        /// </summary>
        private float _pressStartTime;
        /// <summary>
        /// Level when the press began; it is the base for the hold step count and the level
        /// restored when the request fails.
        /// </summary>
        private byte _currentSkillLevel;
        /// <summary>
        /// Running gold total that Update compares with the player's money during a long press.
        /// </summary>
        private ulong _totalNeedMoney;

        void Awake()
        {
            BtnLevelup.transform.FindChild("Label").GetComponent<UILabel>().text = _("升级");
            // Level-up listens to onPress rather than onClick so that both press down and release
            // arrive, which the long-press timing needs.
            UIEventListener.Get(BtnLevelup.gameObject).onPress = BtnLevelup_OnPress;
            UIEventListener.Get(BtnLearn.gameObject).onClick = btnLearn_Click;
            BtnLearn.transform.FindChild("Label").GetComponent<UILabel>().text =_("学习");
        }

        internal void SetPlayerSkill(UIPlayerSkill uiPlayerSkill)
        {
            _playerSkill = uiPlayerSkill;
        }

        /// <summary>
        /// The level argument is stored in _skillLevel, so each preview in Update, which passes
        /// _reachSkillLevel, also moves _skillLevel; the release handler reads that value back.
        /// </summary>
        internal void UpdateData(string templateId, byte unlockPlayerLevel, byte skillLevel)
        {
            _pokemonSkillTemplate = GameManager.Instance.PlayerSkillLogic.GetPlayerSkillTemplateBySkillId(templateId);
            _unlockPlayerLevel = unlockPlayerLevel;
            _skillLevel = skillLevel;
            // An unlearned skill (level 0) is described at level 1, so the row shows what learning
            // would give.
            LblIntro.text = GetSkillLevelupDescription(_pokemonSkillTemplate, _skillLevel == 0 ? (byte)1 : _skillLevel);
            StartCoroutine(CoLoadIcon(_pokemonSkillTemplate.Picture));
            UpdateRightInfo();
        }

        /// <summary>
        /// The callback dereferences _playerSkill, so SetPlayerSkill must run before the icon
        /// finishes loading; each asset id is added to the parent's dictionary at most once.
        /// </summary>
        IEnumerator CoLoadIcon(string assetId)
        {
            DestroyTexture();
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId,
                delegate(string id, Texture2D o, string v, ResourceLoadResult result, string data)
                {
                    TexIcon.mainTexture = o;
                    if (!_playerSkill.IconsDictionary.ContainsKey(assetId))
                    {
                        _playerSkill.IconsDictionary.Add(assetId, o);
                    }
                }));
        }

        void DestroyTexture()
        {
            var texSource = TexIcon.mainTexture;
            TexIcon.mainTexture = null;
            if (texSource == null)
            {
                return;
            }
            ResourceManager.Instance.DestroyCachedResource(texSource);
        }

        void OnDestroy()
        {
            DestroyTexture();
        }

        void UpdateRightInfo()
        {
            // Each case starts with all four elements hidden and then shows only its own.
            UITools.Instance.HideGameObject(BtnLevelup.gameObject, BtnLearn.gameObject, TfmLock.gameObject, LblCost.gameObject);
            if (ClientApplication.Instance.CurrentPlayer.Level < _unlockPlayerLevel)
            {
                UITools.Instance.ShowGameObject(TfmLock.gameObject);
                LblName.text = string.Format(_("{0}"), _pokemonSkillTemplate.Name);
                LblLock.text = string.Format(_("{0}级解锁"), _unlockPlayerLevel);
                return;
            }

            UITools.Instance.ShowGameObject(LblCost.gameObject);
            // Level 0 means not learned: the cost comes from the player template's table, keyed by
            // the skill id.
            if (_skillLevel == 0)
            {
                UITools.Instance.ShowGameObject(BtnLearn.gameObject);
                LblName.text = string.Format(_("{0}"), _pokemonSkillTemplate.Name);
                var playerTemplate = GameManager.Instance.PlayerSkillLogic.GetCurrentPlayerTemplate();
                LblCost.text = playerTemplate.ConsumeGameMoneyOfSkill[_pokemonSkillTemplate.Id].ToString(CultureInfo.InvariantCulture);
                return;
            }

            // Level-up cost grows linearly, e.g. a parameter of 100 at level 3 shows 300.
            LblCost.text = (_pokemonSkillTemplate.PlayerLevelUpParameter * _skillLevel).ToString(CultureInfo.InvariantCulture);
            LblName.text = string.Format(_("{0} LV.{1}"), _pokemonSkillTemplate.Name, _skillLevel);
            // Skill level may not pass player level: a level 10 player with a level 10 skill sees
            // a lock reading 11.
            if (ClientApplication.Instance.CurrentPlayer.Level <= _skillLevel)
            {
                UITools.Instance.ShowGameObject(TfmLock.gameObject);
                LblLock.text = string.Format(_("{0}级解锁"), _skillLevel + 1);
                return;
            }

            UITools.Instance.ShowGameObject(BtnLevelup.gameObject);
            return;
        }

        string GetSkillLevelupDescription(PokemonSkillTemplate skill, byte skillLevel)
        {
            // Each type fills the template's format string with one value; effect ratios are
            // scaled to percent and rounded, e.g. 0.153 becomes 15. Unknown types give an empty
            // string.
            switch (skill.DiscribeType)
            {
                case SkillDescribeTypes.Power:
                    return string.Format(skill.Discribe,
                        skill.GetPowerByLevel(skillLevel));
                case SkillDescribeTypes.SelfHpChange:
                    return string.Format(skill.Discribe,
                        Math.Round(skill.GetSelfHpChangeForSelfSkill(skillLevel)*100));
                case SkillDescribeTypes.SelfHpEffect:
                    return string.Format(skill.Discribe,
                        Math.Round(skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Hp*100));
                case SkillDescribeTypes.SelfAttackEffect:
                    return string.Format(skill.Discribe,
                        Math.Round(skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Attack*100));
                case SkillDescribeTypes.SelfSpAtkEffect:
                    return string.Format(skill.Discribe,
                        Math.Round(skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).SpAtk*100));
                case SkillDescribeTypes.SelfDefenseEffect:
                    return string.Format(skill.Discribe,
                        Math.Round(skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Defense*100));
                case SkillDescribeTypes.SelfSpDefEffect:
                    return string.Format(skill.Discribe,
                        Math.Round(skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).SpDef*100));
                case SkillDescribeTypes.SelfSpeedEffect:
                    return string.Format(skill.Discribe,
                        Math.Round(skill.SelfAttributes.GetEffectByLevel(skillLevel, skill.LevelUpIncreasement).Speed * 100));
                default:
                    return string.Empty;
            }
        }

        private IEnumerator CoLevelup(byte reachLevel)
        {
            // One request jumps straight to reachLevel, however many levels the hold added.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.PlayerSkillLogic.CoLevelUpPlayerSkill(_pokemonSkillTemplate.Id, reachLevel));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                if (co.ReturnValue == GameErrorCode.LackOfMoney)
                {
                    UIManager.Instance.ShowMessageBox(_("金币不足"), _("金币不足，是否前往购买金币？"),
                        _("确定"), _("取消"), false, false, true,
                        JumpToBuyGameMoney);
                }
                else
                {
                    UIManager.Instance.ShowTipBox(
                           GameManager.Instance.GetGameErrorCodeString(co.ReturnValue), 2);
                }
                // On failure the row is redrawn at _currentSkillLevel, which undoes the previewed
                // levels.
                UpdateData(_pokemonSkillTemplate.Id, _unlockPlayerLevel, _currentSkillLevel);
            }
            else
            {
                _skillLevel = reachLevel;
                UpdateData(_pokemonSkillTemplate.Id, _unlockPlayerLevel, _skillLevel);
            }
        }

        private void BtnLevelup_OnPress(GameObject go, bool state)
        {
            // These resets run on both press down and release; on release _skillLevel already
            // holds any level previewed by Update.
            _reachSkillLevel = _skillLevel;
            _longPressing = false;
            _pressStartTime = float.MaxValue;
            _totalNeedMoney = (ulong)(_pokemonSkillTemplate.PlayerLevelUpParameter * _reachSkillLevel);

            _pressing = state;

            if (state)
            {
                _pressStartTime = Time.timeSinceLevelLoad;
                _currentSkillLevel = _skillLevel;
            }
            else
            {
                if (_longPressing)
                {
                    _longPressing = false;
                }
                else if (_isClick)
                {
                    var ret = GameManager.Instance.PlayerSkillLogic.CanLevelUpPlayerSkill(_pokemonSkillTemplate.Id);
                    if (ret == GameErrorCode.Success)
                    {
                        _reachSkillLevel++;
                    }
                    else if (ret == GameErrorCode.LackOfMoney)
                    {
                        UIManager.Instance.ShowMessageBox(_("金币不足"), _("金币不足，是否前往购买金币？"),
                            _("确定"), _("取消"), false, false, true,
                            JumpToBuyGameMoney);
                    }
                    else
                    {
                        UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(ret), 2);
                    }
                }
                _pressStartTime = float.MaxValue;
            }

            // Every release, tap or hold, ends in one CoLevelup; after a failed tap check the
            // target is still the current level.
            if (!_pressing)
            {
                StartCoroutine(CoLevelup(_reachSkillLevel));
            }
        }

        public void Update()
        {
            if (!_pressing)
            {
                return;
            }

            // Elapsed time since press down decides between tap and hold on every frame.
            if (Time.timeSinceLevelLoad - _pressStartTime > LongPressMinTime)
            {
                _longPressing = true;
                _isClick = false;
            }
            else
            {
                _isClick = true;
            }

            if (_longPressing)
            {
                var old = _reachSkillLevel;
                // Money is compared with the total gathered before this frame's step; when short,
                // holding stops and the level reached so far is submitted.
                if (ClientApplication.Instance.CurrentPlayer.GameMoney < _totalNeedMoney)
                {
                    UIManager.Instance.ShowMessageBox(_("金币不足"), _("金币不足，是否前往购买金币？"),
                        _("确定"), _("取消"), false, false, true,
                        JumpToBuyGameMoney);
                    _pressing = false;
                    StartCoroutine(CoLevelup(_reachSkillLevel));
                    return;
                }

                // The hold stops at the player's level, as UpdateRightInfo also requires.
                if (ClientApplication.Instance.CurrentPlayer.Level <= _reachSkillLevel)
                {
                    _pressing = false;
                    _pressStartTime = float.MaxValue;
                    StartCoroutine(CoLevelup(_reachSkillLevel));
                    UpdateData(_pokemonSkillTemplate.Id, _unlockPlayerLevel, _reachSkillLevel);
                    return;
                }

                // Example: starting at level 3 and held for 1.3 s, 1.3 / 0.5 = 2.6 truncates to 2,
                // giving 5.
                _reachSkillLevel =
                    (byte)(_currentSkillLevel + (byte)((Time.timeSinceLevelLoad - _pressStartTime) / LongPressMinTime));
                if (old != _reachSkillLevel)
                {
                    // Example: with a parameter of 100 and a press at level 3 the total starts at
                    // 300; reaching 4 adds 400, making 700.
                    _totalNeedMoney += (ulong)(_pokemonSkillTemplate.PlayerLevelUpParameter*_reachSkillLevel);
                }
                UpdateData(_pokemonSkillTemplate.Id, _unlockPlayerLevel, _reachSkillLevel);
            }
        }

        void btnLearn_Click(GameObject go)
        {
            var ret = GameManager.Instance.PlayerSkillLogic.CanLearnPlayerSkill(_pokemonSkillTemplate.Id);
            if (ret == GameErrorCode.Success)
            {
                StartCoroutine(CoLearn());
            }
            else
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(ret), 2);

                // Lack of money shows both the tip and a message box that can open the purchase
                // screen.
                if (ret == GameErrorCode.LackOfMoney)
                {
                    UIManager.Instance.ShowMessageBox(_("金币不足"), _("金币不足，是否前往购买金币？"),
                        _("确定"), _("取消"), false, false, true,
                        JumpToBuyGameMoney);
                }
            }
        }

        void JumpToBuyGameMoney()
        {
            // The purchase screen is opened with the parent panel passed to CoShowUI.
            StartCoroutine(UIManager.Instance.CoShowUI("UI_BuyGameMoney", _playerSkill));
        }

        private IEnumerator CoLearn()
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.PlayerSkillLogic.CoLearnPlayerSkill(_pokemonSkillTemplate.Id));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(co.ReturnValue), 2);
            }
            else
            {
                UIManager.Instance.ShowTipBox(_("学习成功"),2);
                // After success the local level goes from 0 to 1, which turns the learn button
                // into level-up.
                _skillLevel++;
                UpdateData(_pokemonSkillTemplate.Id, _unlockPlayerLevel, _skillLevel);
            }
        }
    }
}
