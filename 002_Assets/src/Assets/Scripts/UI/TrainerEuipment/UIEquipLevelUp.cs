/*
 * Shows one player equipment's stats and the cost of raising its enhance level by one, and sends
 * the level-up request when the button is pressed. On start the UI parameter supplies the
 * equipment. The labels then get their fixed text, are cleared and laid out again, and are filled
 * by InitPage from the equipment, its template and the current player's item count and money. The
 * icon texture loads in a coroutine and is held until destroy. A successful level-up looks the
 * equipment up again by Id, redraws the page and shows each gain as a timed tip. The close button
 * calls the callback stored by InitCallbacks, so InitCallbacks has to run before that button is
 * clicked.
 */
namespace Assets.Scripts.UI.TrainerEuipment
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ClientLibrary.Core;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
    using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
    using TemplateManager = Dalnolio.Pokemon.ClientLibrary.Core.Managers.TemplateManager;
    using Dalnolio.Pokemon.ServerClientShared.Definations;
    using Dalnolio.Pokemon.ServerClientShared.Templates;
    using Scripts.UI.Tools;
    using UI.UIPlayerEquipment;
    using UnityEngine;

    internal class UIEquipLevelUp : UIBase, IPlayerEquipmentUIGroupMember
    {
        private bool _needMainMenuMask;
        /// <summary>
        /// Used for every gain tip in waitForShowAttributeChange; the float channels equal roughly
        /// (0, 202, 24) out of 255.
        /// </summary>
        private Color greenColor = new Color(0f, 0.7921569f, 0.09411765f);
        private Color redColor = Color.red;
        private UIButton _closeButtonUIButton;
        private UILabel _tittleLabelUILabel;

        //equip infomation
        private UILabel _equipNameUILabel;
        private UITable _attributeTableUITable;
        private UILabel _fightPointUILabel;
        private UILabel _changeAttributeUILabel;
        private UILabel _fixedAttributeUILabel;
        private UILabel _relicInfoAttributeUILabel;
        private UITexture _iconFrameUITexture;
        private UISprite _iconFrameSpriteUISprite;
        private UITexture _iconTextureUITexture;
        private UISprite _iconBgUISprite;
        private UISprite _iconEffectFrameSprite;
        private UISprite _iconEffectCentreSprite;
        private UITable _jewelTable;
        private UILabel _equipLevelUILabel;
        private UILabel _equipTypeUILabel;

        //eqiup expend
        private UILabel _equipExpendUILabel;
        private UIButton _levelUpButtonUIButton;
        private UILabel _levelUpButtonUILabel;
        private UILabel _enhanceLevelInIconUILabel;
        /// <summary>
        /// Set from the start parameter. Both buttons act on this reference, and its Id is what
        /// LevelUpCallback uses to find the refreshed equipment.
        /// </summary>
        private PlayerEquipment _currentPlayerEquipment;
        /// <summary>
        /// Texture returned by ResourceManager for the icon; OnDestroyInternal hands it back
        /// through DestroyCachedResource.
        /// </summary>
        private Texture2D _iconCache;
        private System.Action _closeCallback;
        /// <summary>
        /// Stays null until InitCallbacks is called, and the close button invokes it without a
        /// check.
        /// </summary>
        private System.Action<IUIParameter> _showOtherPageCallback;

        public UIEquipLevelUp()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so this page always asks for the main menu mask.
        /// </summary>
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

        protected override void OnStartInternal(IUIParameter param)
        {
            // Any parameter of another type, or null, ends the start here, and the page keeps
            // whatever it showed before.
            PlayerEquipmentUIParameter Param = param as PlayerEquipmentUIParameter;
            if (Param == null)
            {
                return;
            }

            _currentPlayerEquipment = Param.Equipment;
            InitValue();
            // Clearing comes before InitPage so that the label positions and active states start
            // from a known layout for each equipment.
            ResetLevelUpPage();
            InitPage(_currentPlayerEquipment);
            // The load is asynchronous, so the icon appears after the text, once the coroutine has
            // finished.
            StartCoroutine(CoLoadEquipIcon(_currentPlayerEquipment.Template.PictureSmall, _iconTextureUITexture));
            // Rarity drives the border colour; this runs after ResetLevelUpPage, which turned both
            // frame components off.
            CommonUtility.SetBorderColor(HSBShader, _iconFrameUITexture, _iconFrameSpriteUISprite, _currentPlayerEquipment.Template.Rarity);
            SpriteTools.Instance.SetIconBGByRarity(_iconBgUISprite, _currentPlayerEquipment.Template.Rarity);
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            if (_iconTextureUITexture == null)
            {
                return;
            }

            // The widget is detached from the texture before the cached texture is destroyed, so
            // it never draws a released resource.
            _iconTextureUITexture.mainTexture = null;

            if (_iconCache != null)
            {
                ResourceManager.Instance.DestroyCachedResource(_iconCache);
                _iconCache = null;
            }
        }

        protected override void InitializeComponents()
        {
            // Child lookup has to come first, because the listeners are attached to the button
            // fields it fills.
            InitGameObject();
            AddUIEventListener();
        }

        public override IEnumerator CoOnLoad(IUIParameter parameter)
        {
            yield return null;
        }

        /// <summary>
        /// Paths are relative to this page's transform. A missing child makes FindChild return
        /// null, and the following .gameObject then throws NullReferenceException.
        /// </summary>
        public void InitGameObject()
        {
            _closeButtonUIButton = this.gameObject.transform.FindChild("CloseButton").gameObject.GetComponent<UIButton>();
            _tittleLabelUILabel = this.gameObject.transform.FindChild("TittleLabel").gameObject.GetComponent<UILabel>();

            //equip infomation
            _equipNameUILabel = this.gameObject.transform.FindChild("EquipName").gameObject.GetComponent<UILabel>();
            _attributeTableUITable = this.gameObject.transform.FindChild("AttributeTable").gameObject.GetComponent<UITable>();
            _fightPointUILabel = this.gameObject.transform.FindChild("AttributeTable/FightPoint").gameObject.GetComponent<UILabel>();
            _changeAttributeUILabel = this.gameObject.transform.FindChild("AttributeTable/ChangeAttribute").gameObject.GetComponent<UILabel>();
            _fixedAttributeUILabel = this.gameObject.transform.FindChild("AttributeTable/FixedAttribute").gameObject.GetComponent<UILabel>();
            _relicInfoAttributeUILabel = this.gameObject.transform.FindChild("AttributeTable/ArtifactAttribute").gameObject.GetComponent<UILabel>();
            _iconFrameUITexture = this.gameObject.transform.FindChild("Icon/IconFrame").gameObject.GetComponent<UITexture>();
            _iconFrameSpriteUISprite = this.gameObject.transform.FindChild("Icon/IconFrameSprite").gameObject.GetComponent<UISprite>();
            _iconBgUISprite= this.gameObject.transform.FindChild("Icon/IconBgSprite").gameObject.GetComponent<UISprite>();
            _iconTextureUITexture = this.gameObject.transform.FindChild("Icon/IconTexture").gameObject.GetComponent<UITexture>();
            _iconEffectFrameSprite = this.gameObject.transform.FindChild("Icon/EffectFrameSprite").gameObject.GetComponent<UISprite>();
            _iconEffectCentreSprite = this.gameObject.transform.FindChild("Icon/EffectCentreSprite").gameObject.GetComponent<UISprite>();
            _jewelTable = this.gameObject.transform.FindChild("Icon/Table").gameObject.GetComponent<UITable>();
            _equipLevelUILabel = this.gameObject.transform.FindChild("EquipLevel").gameObject.GetComponent<UILabel>();
            _equipTypeUILabel = this.gameObject.transform.FindChild("EquipType").gameObject.GetComponent<UILabel>();

            //eqiup expend
            _equipExpendUILabel = this.gameObject.transform.FindChild("EquipExpend").gameObject.GetComponent<UILabel>();
            _levelUpButtonUIButton = this.gameObject.transform.FindChild("IntensifyButton").gameObject.GetComponent<UIButton>();
            _levelUpButtonUILabel = this.gameObject.transform.FindChild("IntensifyButton/Label").gameObject.GetComponent<UILabel>();
            _enhanceLevelInIconUILabel = this.gameObject.transform.FindChild("EnhanceLevel").gameObject.GetComponent<UILabel>();           
        }

        private void AddUIEventListener()
        {
            // Assigning onClick replaces any earlier handler, so running this again does not add a
            // second click handler.
            UIEventListener.Get(_closeButtonUIButton.gameObject).onClick = this.CloseEquipIntensify_Click;
            UIEventListener.Get(_levelUpButtonUIButton.gameObject).onClick = this.LevelUpBtn_Click;
        }

        private void InitValue()
        {
            _tittleLabelUILabel.text = "强化成功率100%，熔炼进化过的装备可返还全部强化精华".@_();
            _levelUpButtonUILabel.text = "强化".@_();
        }

        private void ResetLevelUpPage()
        {
            // Blanks every text field so that nothing from a previously shown equipment remains.
            _equipNameUILabel.text = string.Empty;
            _equipLevelUILabel.text = string.Empty;
            _equipTypeUILabel.text = string.Empty;

            _fightPointUILabel.text = string.Empty;
            _changeAttributeUILabel.text = string.Empty;
            _fixedAttributeUILabel.text = string.Empty;
            _relicInfoAttributeUILabel.text = string.Empty;

            _enhanceLevelInIconUILabel.text = string.Empty;


            //right side
            _fightPointUILabel.gameObject.transform.localPosition = new Vector3(0, -100, 0);
            _fixedAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -200, 0);
            _changeAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -300, 0);
            _relicInfoAttributeUILabel.gameObject.transform.localPosition = new Vector3(0, -400, 0);
            _fightPointUILabel.gameObject.SetActive(true);
            _changeAttributeUILabel.gameObject.SetActive(true);
            _fixedAttributeUILabel.gameObject.SetActive(true);
            _relicInfoAttributeUILabel.gameObject.SetActive(true);
            _iconFrameUITexture.enabled = false;
            _iconFrameSpriteUISprite.enabled = false;
            _attributeTableUITable.Reposition();

            // Fills the three cost lines (effect, essence, gold) with empty values until InitPage
            // supplies real ones.
            _equipExpendUILabel.text = string.Format("强化效果：{0}\n消耗精华：{1}\n金　　币：{2}".@_(), string.Empty, string.Empty, string.Empty);           
        }

        private void InitPage(PlayerEquipment playerEquip)
        {
            PlayerEquipmentTemplate playerEquipmentTemplate = playerEquip.Template;
            _equipNameUILabel.color = CommonUtility.GetColorByRarity(playerEquipmentTemplate.Rarity); 
            // For example, template Level 30, Name "Sword" and EnhanceLevel 5 give "LV30 Sword+5".
            _equipNameUILabel.text = string.Format("LV{0} {1}+{2}", playerEquipmentTemplate.Level, playerEquipmentTemplate.Name, playerEquip.EnhanceLevel );
            _enhanceLevelInIconUILabel.text = "+" + playerEquip.EnhanceLevel;
            _equipLevelUILabel.text = string.Format("LV{0}", playerEquipmentTemplate.Level);
            _equipTypeUILabel.text = CommonUtility.GetEquipPartName(playerEquipmentTemplate.Part);
            // The bracketed hex codes and [-] are NGUI colour tags that tint each of the two
            // lines.
            _fightPointUILabel.text = string.Format("[f2d800]基础战斗力 {0}[-]\n[c617bb]强化战斗力 {1}[-]", playerEquip.BaseFightPoint, playerEquip.EnhanceFightPoint);
            string fixedAttributes = string.Empty;
            // handle fix attribute
            foreach (var fixedAttribute in playerEquip.FixedAttributes)
            {
                string tmp = CommonUtility.GetFightAttributeName(fixedAttribute.Key);
                if (fixedAttributes == string.Empty)
                {
                    fixedAttributes = string.Format("{0} +{1}", tmp, fixedAttribute.Value.TotalAttributeValue);
                }
                else
                {
                    fixedAttributes += string.Format("\n{0} +{1}", tmp, fixedAttribute.Value.TotalAttributeValue);
                }
            }

            _fixedAttributeUILabel.text = fixedAttributes;

            string randomAttributes = string.Empty;
            // Built the same way as the fixed list, from the random attributes, with each entry's
            // total value.
            foreach (var randomAttribute in playerEquip.RandomAttributes)
            {
                string tmp = CommonUtility.GetFightAttributeName(randomAttribute.Key);
                if (randomAttributes == string.Empty)
                {
                    randomAttributes = string.Format("{0} +{1}", tmp, randomAttribute.Value.TotalAttributeValue);
                }
                else
                {
                    randomAttributes += string.Format("\n{0} +{1}", tmp, randomAttribute.Value.TotalAttributeValue);
                }
            }

            _changeAttributeUILabel.text = randomAttributes;

            var artifactDescription = string.Empty;
            // Only the first relic entry adds a header line carrying that entry's Level ahead of
            // its description; later entries append a description and value only.
            foreach (var relicAttribute in playerEquip.RelicAttributes)
            {
                var template = TemplateManager.Instance.FindTemplateFromCache<RelicAttributeTemplate>(relicAttribute.Key);
                if (artifactDescription == string.Empty)
                {
                    artifactDescription = string.Format("{0}星神器\n{1} +{2}%", relicAttribute.Value.Level, template.Description, relicAttribute.Value.AttributeValue);
                }
                else
                {
                    artifactDescription += string.Format("\n{0} +{1}", template.Description, relicAttribute.Value.AttributeValue);
                }
            }

            _relicInfoAttributeUILabel.text = artifactDescription;

            // Normal hides both effect sprites, Strengthed shows only the frame, and Enchantmented
            // shows both. Any other value leaves them as they were.
            switch (playerEquip.GetAttribType())
            {
                case EquipAttribType.Normal:
                    _iconEffectFrameSprite.gameObject.SetActive(false);
                    _iconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.Strengthed:
                    _iconEffectFrameSprite.gameObject.SetActive(true);
                    _iconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.Enchantmented:
                    _iconEffectFrameSprite.gameObject.SetActive(true);
                    _iconEffectCentreSprite.gameObject.SetActive(true);
                    break;
            }
            CommonUtility.SetEquipDiamondInfo(_jewelTable, true, playerEquip);
            // Runs after every label text is set, so the table lays out with the new label sizes.
            _attributeTableUITable.Reposition();

            // Essence owned is read from the inventory as the count of the item id that
            // CoreSetting names as the level-up material.
            int curialItemCount = ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(CoreSetting.LevelUpEquipmentConsumeMaterialTemplateId);
            // Exact equality with MaxLevel means no further cost is shown, so "---" stands in both
            // cost positions and the owned amounts are still listed.
            if (playerEquipmentTemplate.MaxLevel == playerEquip.EnhanceLevel)
            {
                _equipExpendUILabel.text = string.Format("强化效果：已为最高等级\n消耗精华：{0}(当前拥有：{1})\n金　　币：{2}(当前拥有：{3})".@_(), "---", curialItemCount, "---", ClientApplication.Instance.CurrentPlayer.GameMoney);
            }
            else
            {
                // cal equipment expend
                PlayerEquipmentLevelUpInfo palyerEquipmentLevelUpInfo = playerEquipmentTemplate.LevelUpInfos[playerEquip.EnhanceLevel];
                string tmpLabel = string.Empty;

                tmpLabel = "强化效果：属性提高10%\n".@_();

                // The owned amount turns red only when the requirement is strictly greater. A cost
                // of 20 with 12 owned shows red; 20 with 20 owned does not.
                if (palyerEquipmentLevelUpInfo.ConsumeMaterial > curialItemCount)
                {
                    tmpLabel += string.Format("消耗精华：{0} (当前拥有：[ff0000]{1}[-])\n".@_(), palyerEquipmentLevelUpInfo.ConsumeMaterial, curialItemCount);
                }
                else
                {
                    tmpLabel += string.Format("消耗精华：{0} (当前拥有：{1})\n".@_(), palyerEquipmentLevelUpInfo.ConsumeMaterial, curialItemCount);
                }

                // Uses the same red-when-short rule as the essence line, comparing the gold cost
                // with the player's GameMoney.
                if (palyerEquipmentLevelUpInfo.ConsumeGameMoney > ClientApplication.Instance.CurrentPlayer.GameMoney)
                {
                    tmpLabel += string.Format("金　　币：{0} (当前拥有：[ff0000]{1}[-])".@_(), palyerEquipmentLevelUpInfo.ConsumeGameMoney, ClientApplication.Instance.CurrentPlayer.GameMoney);
                }
                else
                {
                    tmpLabel += string.Format("金　　币：{0} (当前拥有：{1})".@_(), palyerEquipmentLevelUpInfo.ConsumeGameMoney, ClientApplication.Instance.CurrentPlayer.GameMoney);
                }

                _equipExpendUILabel.text = tmpLabel;
            }      
        }

        /// <summary>
        /// Waits for the resource load. The callback stores the texture only on Success, so a
        /// failed load leaves the icon with a null texture.
        /// </summary>
        private IEnumerator CoLoadEquipIcon(string resId, UITexture icon)
        {
            // Cleared first so that a failed load cannot leave a texture from an earlier load in
            // place.
            _iconCache = null;
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(resId,
                (id, o, v, result, data) =>
                {
                    if (result != ResourceLoadResult.Success)
                    {
                        return;
                    }

                    _iconCache = o;
                }, true, false, false, null));

            // Unity's null check here also catches a widget that was destroyed while the load was
            // pending.
            if (icon == null)
            {
                yield break;
            }

            icon.mainTexture = _iconCache;
        }

        private void CloseEquipIntensify_Click(GameObject go)
        {
            // Goes back to the equipment info page with the same equipment rather than closing the
            // whole panel.
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.Page_EquipInfomation, Equipment = _currentPlayerEquipment });
        }

        private void LevelUpBtn_Click(GameObject go)
        {
            // The local check runs before any request is sent; only Success goes on to the actual
            // level-up.
            var result = GameManager.Instance.PlayerEquipmentLogic.CheckCanLevelUpPlayerEquipment(_currentPlayerEquipment);
            switch (result)
            {
                case GameErrorCode.PlayerEquipmentEnhanceLevelMax:
                    UIManager.Instance.ShowTipBox("强化已达上限！".@_(), 2f);
                    break;
                case GameErrorCode.GameMoneyNotEnough:
                    UIManager.Instance.ShowTipBox("金币不足！".@_(), 2f);
                    break;
                case GameErrorCode.MaterialNotEnough:
                // Both shortage codes lead to the same essence tip.
                case GameErrorCode.ItemNotEnough:
                    UIManager.Instance.ShowTipBox("精华数量不足！".@_(), 2f);
                    break;
                case GameErrorCode.Success:
                    // The lambda reads _currentPlayerEquipment.Id when the response arrives, not
                    // when the button is clicked.
                    GameManager.Instance.PlayerEquipmentLogic.PlayerEquipmentLevelUp(_currentPlayerEquipment, (deltaFightPoint, dic, error) => LevelUpCallback(_currentPlayerEquipment.Id, deltaFightPoint, dic, error));
                    break;
                default:
                    // Any code not listed here is shown as the raw enum name.
                    UIManager.Instance.ShowTipBox(result.ToString(), 2f);
                    break;
            }
        }

        /// <summary>
        /// On failure, shows the error text for four seconds and leaves the page unchanged. On
        /// success, it takes the equipment from the inventory by id, or else searches the worn
        /// equipment by slot for that id, then redraws.
        /// </summary>
        private void LevelUpCallback(Guid id, int deltaFightPoint, Dictionary<FightAttributeTypes, uint> fixedDictionary, GameErrorCode err)
        {
            if (err != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
            }
            else
            {
                PlayerEquipment newEquip = new PlayerEquipment();
                if (ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.Equipments.ContainsKey(id))
                {
                    newEquip = ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.Equipments[id];
                }
                else
                {
                    Dictionary<PlayerEquipmentPart, PlayerEquipment> tmp = ClientApplication.Instance.CurrentPlayer.PlayerEquipments;
                    foreach (var item in tmp)
                    {
                        if (item.Value.Id == id)
                        {
                            newEquip = item.Value;
                        }
                    }
                }

                // Redraws from the looked-up equipment so the new enhance level, attributes and
                // next cost are shown.
                InitPage(newEquip);
                // show update tips
                Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders.UIEventHolder.OnUpdatePlayerEquipFinished(newEquip.Template.Part);
                // The gain tips run in a coroutine so they can be spaced out without blocking the
                // callback.
                StartCoroutine(waitForShowAttributeChange(deltaFightPoint, fixedDictionary));                    
            }
        }

        /// <summary>
        /// Shows the fight-point gain and then each non-zero fixed gain, pausing TipsWaitForSeconds
        /// after each tip. A delta of 120 with Attack 15 and Defense 0 gives two tips; the zero
        /// entry is skipped with no pause.
        /// </summary>
        IEnumerator waitForShowAttributeChange(int deltaFightPoint, Dictionary<FightAttributeTypes, uint> fixedDictionary)
        {            
            // display deltaFightPoint
            Manager.ShowAttributeChangeTipBox(string.Format("战斗力提升 {0}".@_(), deltaFightPoint), greenColor, 2f);
            yield return new WaitForSeconds(CommonUtility.TipsWaitForSeconds);

            //display fixedDictionary     
            foreach (var fixedAttribute in fixedDictionary)
            {
                if (fixedAttribute.Value != 0)
                {
                    string tmp = CommonUtility.GetFightAttributeName(fixedAttribute.Key);
                    Manager.ShowAttributeChangeTipBox(string.Format("{0} + {1}".@_(), tmp, fixedAttribute.Value), greenColor, 2f);
                    yield return new WaitForSeconds(CommonUtility.TipsWaitForSeconds);
                }
            }
        }

        /// <summary>
        /// Both callbacks are stored, but of the two only the show-other-page one is called on this
        /// page.
        /// </summary>
        public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
        {
            _closeCallback = closeCallback;
            _showOtherPageCallback = showOtherPageCallback;
        }

        /// <summary>
        /// Passes the result on to LevelUpCallback using the current equipment's Id, the same route
        /// the button's lambda takes.
        /// </summary>
        private void OnPlayerEquipmentLevelUp(int deltaFightPoint, Dictionary<FightAttributeTypes, uint> dic, GameErrorCode error)
        {
            LevelUpCallback(_currentPlayerEquipment.Id, deltaFightPoint, dic, error);
        }
    }
}
