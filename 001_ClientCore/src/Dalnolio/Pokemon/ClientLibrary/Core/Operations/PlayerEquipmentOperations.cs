/*
 * Runs the client side of equipment features: enhancement, attribute reroll, fusion of up to six
 * picked items, forging, honor forging, wearing, drilling, jewel inlay and upgrade, and relic
 * inheritance and feeding. Most features follow one pattern: a CheckCan method asks a shared
 * operator for a GameErrorCode, a Co coroutine sends the request through Network.PlayerEquipment
 * and waits, and on success the same change is applied to local state. Several results arrive
 * through internal methods that read fields an earlier call stored, so the check, the send and the
 * result handler must run in that order on one instance. Attribute and fight point changes are
 * shown as a timed series of colored tip boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// Keeps per-feature state between calls: the fusion slots, the item being rerolled or
    /// jewel-upgraded, the forge preview and the last inventory operator. Starting a second flow of
    /// the same feature before the first one's response is handled overwrites that state, and the
    /// first flow's handler then works on the second flow's data.
    /// </summary>
    public class PlayerEquipmentOperations : OperationsBase
    {
        /// <summary>
        /// Delay in seconds between two tip boxes in ShowScrollTips. A list of six tips takes about
        /// 0.42 seconds to finish appearing.
        /// </summary>
        private const float TipsWaitForSeconds = 0.07f;
        /// <summary>
        /// 分解装备列表
        /// </summary>
        public List<PlayerEquipment> CurrentCheckedEquipmentsList = new List<PlayerEquipment>(6) { null, null, null, null, null, null };

        /// <summary>
        /// Snapshot of all cached equipment templates, taken once by Init.
        /// </summary>
        List<PlayerEquipmentTemplate> _playerEquipmentTemplateList;
        /// <summary>
        /// Operator bound to one item by CheckCanLevelUpPlayerEquipment and reused later by
        /// CoEquipLevelUp.
        /// </summary>
        PlayerEquipmentOperator _sharedPlayerEquipmentOperator;
        /// <summary>
        /// Inventory operator that each fusion, forge and honor-forge check rebuilds. The later
        /// apply steps, such as the forge refresh, SetFusionPointAndNewEquipment and
        /// HonorForgePlayerEquipmentResult, use whichever operator was built last.
        /// </summary>
        PlayerEquipmentInventoryOperator<PlayerEquipment> _sharedPlayerEquipmentInventoryOperator;
        /// <summary>
        /// Item sent by CoRefreshPlayerEquipment. RefreshPlayerEquipmentCallback reads it again
        /// when the reroll response arrives.
        /// </summary>
        private PlayerEquipment _refreshedEquipment;
        /// <summary>
        /// Written only through the out argument of CheckCanRefreshPlayerEquipment.
        /// </summary>
        private int lockedCount;
        /// <summary>
        /// Non-null items from the six fusion slots, in slot order. CheckCanFusionPlayerEquipment
        /// rebuilds it, CoFusionEquipment sends it and DeleteFusionEquipmentData consumes it.
        /// </summary>
        private List<PlayerEquipment> _equipListExceptNull = new List<PlayerEquipment>();
        /// <summary>
        /// Gain in fusion points computed by FusionResultSucceed and reported by CoFusionEquipment.
        /// </summary>
        private uint _fusionPointChange;
        /// <summary>
        /// 当前选择格子，用于装备分解
        /// </summary>
        public int CurrentChooseGrid = -1;
        /// <summary>
        /// Items created by the most recent fusion. Each FusionResultSucceed clears the list and
        /// fills it again.
        /// </summary>
        List<PlayerEquipment> _newEquipments = new List<PlayerEquipment>();
        /// <summary>
        /// Forge preview built by SetCanForgeEquipment and handed to every forge callback.
        /// </summary>
        private PlayerEquipment _currentCanForgeEquipment;
        /// <summary>
        /// Several members share underlying values: Normal and AfterRelic both equal NotRelic, and
        /// EquipmentEat equals IsRelic. A comparison or switch on values therefore sees only three
        /// distinct cases.
        /// </summary>
        public enum RelicType
        {
            None,
            IsRelic,
            NotRelic,
            Normal = NotRelic,
            AfterRelic = NotRelic,
            EquipmentEat = IsRelic,
        }
        /// <summary>
        /// Tip color for gains. ShowScrollTips uses it for any tip whose text contains a plus sign.
        /// </summary>
        private readonly Color _greenColor = new Color(0, 0.7921569f, 0.09411765f);

        public PlayerEquipmentOperations()
        {
            
        }

        /// <summary>
        /// Runs the base setup first, then copies the template cache into a list with ToList.
        /// Templates added to the cache after this call are not in that list.
        /// </summary>
        internal override void Init()
        {
            base.Init();
            _playerEquipmentTemplateList = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>().ToList();
        }

        #region 装备强化

        /// <summary>
        /// As a side effect, binds the shared operator to this item. CoEquipLevelUp reuses that
        /// operator and ignores the item it is given, so this check must run first, on the same
        /// item.
        /// </summary>
        public GameErrorCode CheckCanLevelUpPlayerEquipment(PlayerEquipment playerEquipment)
        {
            _sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            return _sharedPlayerEquipmentOperator.CheckCanLevelUpPlayerEquipment(Game.PlayerLogic.SharedPlayerOperator, Client.CurrentPlayer.ItemInventory);
        }

        /// <summary>
        /// Starts the level-up coroutine and returns at once. The outcome reaches the caller only
        /// through callback.
        /// </summary>
        public void PlayerEquipmentLevelUp(PlayerEquipment playerEquipment, Action<int, Dictionary<FightAttributeTypes, uint>, GameErrorCode> callback)
        {
            StartCoroutine(CoEquipLevelUp(playerEquipment, callback));
        }

        private IEnumerator CoEquipLevelUp(PlayerEquipment playerEquipment, Action<int, Dictionary<FightAttributeTypes, uint>,GameErrorCode> callback)
        {
            // Waits for the server. On failure the callback still runs, with level 0, an empty
            // attribute dictionary and the error code.
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoLevelUpEquipment(playerEquipment.Id));
            yield return coroutine.ActualCoroutine;
            var level = 0;
            var expandAttrs = new Dictionary<FightAttributeTypes, uint>();
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                // The fixed attributes are read before the local level-up is applied. The
                // operator's level-up then writes the resulting level into level.
                expandAttrs = _sharedPlayerEquipmentOperator.FixedAttributes();
                _sharedPlayerEquipmentOperator.LevelUpPlayerEquipment(Game.PlayerLogic.SharedPlayerOperator,
                    Client.CurrentPlayer.ItemInventory, out level);
                // Raises the battle point change event only after the local state has been
                // updated.
                LogicEventHolder.OnPlayerEquipmentBattlePointChanged(playerEquipment);
            }
            callback(level, expandAttrs, coroutine.ReturnValue);
        }
        #endregion

        #region 重铸
        /// <summary>
        /// Builds a fresh operator on each call. The selected attributes are reduced to a one-byte
        /// tag by GetLockedAttributeTag, and the operator's locked count is kept in the lockedCount
        /// field.
        /// </summary>
        public GameErrorCode CheckCanRefreshPlayerEquipment(PlayerEquipment playerEquipment, Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> selectRandomAttr)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            return
                sharedPlayerEquipmentOperator.CheckCanRefreshPlayerEquipment(Game.PlayerLogic.SharedPlayerOperator,
                    GetLockedAttributeTag(selectRandomAttr), out lockedCount);
        }

        /// <summary>
        /// The game money price depends only on how many attributes are selected, and a null
        /// selection counts as zero.
        /// </summary>
        public uint RefreshPlayerEquipmentGameMoneyCost(PlayerEquipment playerEquipment,
            Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> selectRandomAttr)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            return sharedPlayerEquipmentOperator.RefreshPlayerEquipmentGameMoneyCost(GetSelectRandomAttrCount(selectRandomAttr));
        }

        /// <summary>
        /// Same as the game money cost, but returns the real money price for the selected count.
        /// </summary>
        public uint RefreshPlayerEquipmentRealMoneyCost(PlayerEquipment playerEquipment,
            Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> selectRandomAttr)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            return sharedPlayerEquipmentOperator.RefreshPlayerEquipmentRealMoneyCost(GetSelectRandomAttrCount(selectRandomAttr));
        }

        /// <summary>
        /// Applies the reroll locally with the selected count, then raises the battle point event.
        /// It is called only after the server reports success.
        /// </summary>
        private void RefreshPlayerEquipment(PlayerEquipment playerEquipment, Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> selectRandomAttr)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            sharedPlayerEquipmentOperator.RefreshPlayerEquipment(Game.PlayerLogic.SharedPlayerOperator, GetSelectRandomAttrCount(selectRandomAttr));
            LogicEventHolder.OnPlayerEquipmentBattlePointChanged(playerEquipment);
        }

        /// <summary>
        /// Stores the item before sending, because RefreshPlayerEquipmentCallback reads it when the
        /// server's new attributes arrive. The request carries the locked-attribute tag, not the
        /// count. The final yield exposes the error code as the enumerator's last Current value.
        /// </summary>
        public IEnumerator CoRefreshPlayerEquipment(PlayerEquipment playerEquipment, Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> selectRandomAttr)
        {
            _refreshedEquipment = playerEquipment;
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoRefreshPlayerEquipment(playerEquipment.Id, GetLockedAttributeTag(selectRandomAttr)));
            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                RefreshPlayerEquipment(playerEquipment, selectRandomAttr);
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
            yield return coroutine.ReturnValue;
        }

        /// <summary>
        /// Applies the server's reroll result to the item stored by CoRefreshPlayerEquipment, and
        /// throws a NullReferenceException if that coroutine never ran. The old base fight point
        /// and random attributes are captured first, so the tips can compare values before and
        /// after.
        /// </summary>
        internal void RefreshPlayerEquipmentCallback(RefreshPlayerEquipmentResponse response)
        {
            var _BaseFightPoint=_refreshedEquipment.BaseFightPoint;
            var _RandomAttributes=_refreshedEquipment.RandomAttributes;
            // Only a worn item changes the player's totals. For each old attribute, the difference
            // between the new and old value of the same type is added to one change set, and the
            // set is applied once. The response must contain every old attribute type, or the
            // lookup throws KeyNotFoundException.
            if (_refreshedEquipment.IsEquipped)
            {
                var attrChanges = new PokemonAttributeChanges();
                foreach (var OldAttrKey in _refreshedEquipment.RandomAttributes.Values)
                {
                    var oldValue = OldAttrKey.BaseAttributeValue;
                    var newValue = response.RandomAttributes[OldAttrKey.Type].BaseAttributeValue;
                    PlayerEquipmentOperator.ModifyAttributeChanges(attrChanges, OldAttrKey.Type, newValue-oldValue);
                }
                
                var gameManager = SingletonMonoBehaviourBase<GameManager>.Instance;
                int battlePointChanged;
                gameManager.PlayerLogic.SharedPlayerOperator.ChangePlayerAttribute(attrChanges, out battlePointChanged);
            }
            
            // The item is overwritten only after the player totals are adjusted, because that
            // adjustment needs the old and new values side by side.
            _refreshedEquipment.RandomAttributes= response.RandomAttributes;
            _refreshedEquipment.BaseFightPoint = response.BaseFightPoint;
            _refreshedEquipment.EnhanceFightPoint = response.EnhanceFightPoint;

            var tipslist = new List<string>();
            // Example: a base fight point of 100 that becomes 120 gives the sign + and 20, so the
            // tip ends in +20 and shows green. Going from 120 to 100 gives no sign and -20, so the
            // tip shows red.
            if (_BaseFightPoint!=_refreshedEquipment.BaseFightPoint)
            {
                var num = (long)_refreshedEquipment.BaseFightPoint - _BaseFightPoint;
                tipslist.Add(string.Format("基础战力{0}{1}", GetSign(_BaseFightPoint, _refreshedEquipment.BaseFightPoint), num));
            }
            // Each new attribute key must also exist in the captured old attributes. Attributes
            // whose value did not change produce no tip.
            foreach (var att in _refreshedEquipment.RandomAttributes)
            {
                if (att.Value.BaseAttributeValue!= _RandomAttributes[att.Key].BaseAttributeValue)
                {
                    tipslist.Add(string.Format("{0}{1}{2}", GetAttrNameByEquipmentAttributeType(att.Value.Type),
                    GetSign(_RandomAttributes[att.Key].BaseAttributeValue, att.Value.BaseAttributeValue), att.Value.BaseAttributeValue- _RandomAttributes[att.Key].BaseAttributeValue));
                }
                
            }
            // The tips run as a coroutine on this object, so this method returns before they
            // appear.
            StartCoroutine(ShowScrollTips(tipslist));
        }
        #endregion

        #region 熔炼
        /// <summary>
        /// A null selection counts as zero selected attributes.
        /// </summary>
        private int GetSelectRandomAttrCount(Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> selectRandomAttr)
        {
            if (selectRandomAttr == null)
            {
                return 0;
            }
            return selectRandomAttr.Count;
        }

        /// <summary>
        /// Adds the integer value of every selected attribute type into one byte. For example,
        /// types with values 2 and 8 give 10, and a null or empty selection gives 0.
        /// </summary>
        private byte GetLockedAttributeTag(Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> selectRandomAttr)
        {
            var lockedCount = (byte) 0;
            if (selectRandomAttr!=null &&selectRandomAttr.Count>0 )
            {
                foreach (var fightAttributeTypese in selectRandomAttr.Keys)
                {
                    lockedCount = (byte) (lockedCount + (int) fightAttributeTypese);
                }
            }
            
            return lockedCount;
        }

        /// <summary>
        /// Stores the picked item in the currently chosen grid, replacing whatever that slot held.
        /// </summary>
        public void SelectEquipmentCallback(PlayerEquipment chooseEquip)
        {
            CurrentCheckedEquipmentsList[CurrentChooseGrid] = chooseEquip;
        }

        /// <summary>
        /// Clears the slots in place, so the list keeps its six entries.
        /// </summary>
        public void ClearCheckedEquipmentList()
        {
            for (var i =0;i< CurrentCheckedEquipmentsList.Count; i++)
            {
                CurrentCheckedEquipmentsList[i] = null;
            }
        }

        /// <summary>
        /// Returns true only when all six slots are null.
        /// </summary>
        public bool CheckCurrentCheckedEquipmentsListIsEmpty()
        {
            for (var i = 0; i < CurrentCheckedEquipmentsList.Count; i++)
            {
                if (CurrentCheckedEquipmentsList[i]!=null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects the non-null slots, in slot order, into _equipListExceptNull and rebuilds the
        /// inventory operator. CoFusionEquipment sends exactly this list, so the check must run
        /// after the last change to the selection.
        /// </summary>
        public GameErrorCode CheckCanFusionPlayerEquipment()
        {
            _sharedPlayerEquipmentInventoryOperator = new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
            _equipListExceptNull.Clear();
            foreach (var equip in CurrentCheckedEquipmentsList)
            {
                if (equip!=null)
                {
                    _equipListExceptNull.Add(equip);
                }
            }
            var returnValue = _sharedPlayerEquipmentInventoryOperator.CheckCanFusionPlayerEquipment(_equipListExceptNull);
            return returnValue;
        }

        /// <summary>
        /// Consumes every item that was sent for fusion from the player's item and equipment
        /// inventories, logging fusion as the reason.
        /// </summary>
        private void DeleteFusionEquipmentData()
        {
            foreach (var equip in _equipListExceptNull)
            {
                PlayerEquipmentOperator.ConsumeEquipment<PlayerEquipment>(equip, Client.CurrentPlayer.ItemInventory,
                    Client.CurrentPlayer.PlayerEquipmentInventory, LogEventTypes.PlayerEquipmentChangeReason.CauseFusion);
            }
        }

        /// <summary>
        /// Sends the list gathered by the last check and clears the slots on success. The callback
        /// reads _fusionPointChange and _newEquipments, which hold whatever FusionResultSucceed
        /// last wrote.
        /// </summary>
        public IEnumerator CoFusionEquipment(Action<uint, List<PlayerEquipment>, GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoFusionEquipment(_equipListExceptNull));
            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                ClearCheckedEquipmentList();
            }
            callback(_fusionPointChange, _newEquipments, coroutine.ReturnValue);
        }

        /// <summary>
        /// The difference is taken before FusionPoint is overwritten. For example, a stored 100 and
        /// a server total of 150 give a change of 50. The consumed items are then removed, and the
        /// server's new items are converted and added.
        /// </summary>
        internal void FusionResultSucceed(uint FusionPoint, List<PlayerEquipmentEntity> Equipments)
        {
            _fusionPointChange = FusionPoint - Client.CurrentPlayer.PlayerEquipmentInventory.FusionPoint;
            Client.CurrentPlayer.PlayerEquipmentInventory.FusionPoint = FusionPoint;
            // Cleared before refilling, so only the items from this fusion are reported.
            _newEquipments.Clear();
            DeleteFusionEquipmentData();
            foreach (var equipment in Equipments)
            {
                _newEquipments.Add(PlayerEquipment.FromServer(equipment));
            }
            foreach (var equipment in _newEquipments)
            {
                Client.CurrentPlayer.PlayerEquipmentInventory.AddEquipment(equipment.Id, equipment, LogEventTypes.PlayerEquipmentChangeReason.CauseFusion);
            }
        }
        #endregion

        #region 装备铭刻
        /// <summary>
        /// Asks the server for the current forge offer. The callback receives the item last built
        /// by SetCanForgeEquipment.
        /// </summary>
        public IEnumerator CoGetForgePlayerEquipmentInfo(Action<PlayerEquipment, GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoGetForgePlayerEquipment());
            yield return coroutine.ActualCoroutine;
            callback(_currentCanForgeEquipment, coroutine.ReturnValue);
        }

        /// <summary>
        /// Builds a preview item from the server's template id and attributes. Random and relic
        /// attributes are copied in, each template fixed attribute above zero is added, and the
        /// base fight point is computed from the result. The offer is also stored on the player's
        /// equipment inventory.
        /// </summary>
        internal void SetCanForgeEquipment(string EquipmentTemplateId, Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> RandomAttributes, Dictionary<string, RelicAttribute>  RelicAttributes)
        {
            var equipmentTemplate = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>(EquipmentTemplateId);
            var equipmentEntity = PlayerEquipmentEntity.CreateForNet();
            equipmentEntity.RandomAttributes = RandomAttributes;
            equipmentEntity.RelicAttributes = RelicAttributes;
            equipmentEntity.TemplateId = equipmentTemplate.Id;
            _currentCanForgeEquipment = PlayerEquipment.FromServer(equipmentEntity);
            foreach (var attr in equipmentTemplate.FixedAttributeDictionary)
            {
                if (attr.Value > 0)
                {
                    _currentCanForgeEquipment.AddFixedAttribute(attr.Key, attr.Value,(int)LogEventTypes.PlayerEquipmentChangeReason.CauseNone);
                }
            }
            // Computed after the fixed attributes are added, so those attributes count toward the
            // base fight point.
            _currentCanForgeEquipment.BaseFightPoint = PlayerEquipmentUtility.CalculateBaseFightPoint(_currentCanForgeEquipment);
            ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.ForgeTemplateId = EquipmentTemplateId;
            ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.ForgeRandomAttributes = RandomAttributes;
            ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.ForgeRelicAttributes = RelicAttributes;
        }

        /// <summary>
        /// Looks up the VIP template for the player's VIP level, and the operator reports the real
        /// money price through realMoneyCost. Also rebuilds the inventory operator that
        /// CoRefreshForgePlayerEquipmentInfo uses later.
        /// </summary>
        public GameErrorCode CheckCanRefreshForgePlayerEquipmentTemplate(out uint realMoneyCost)
        {
            var vipTemplate = Player.FindVipTemplateByVipLevel(Client.CurrentPlayer.VipLevel);
            _sharedPlayerEquipmentInventoryOperator = new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
            var returnValue = _sharedPlayerEquipmentInventoryOperator.CheckCanRefreshForgePlayerEquipmentTemplate(
                Game.PlayerLogic.SharedPlayerOperator, vipTemplate,out realMoneyCost);
            return returnValue;
        }

        /// <summary>
        /// Starts the refresh and returns at once. The caller should pass the price returned by the
        /// check.
        /// </summary>
        public void RefreshForgePlayerEquipmentInfo(uint realMoneyCost, Action<PlayerEquipment, GameErrorCode> callback)
        {
            StartCoroutine(CoRefreshForgePlayerEquipmentInfo(realMoneyCost, callback));
        }

        /// <summary>
        /// On success, the inventory operator built by the last check applies the refresh locally
        /// with realMoneyCost. The callback receives the preview item SetCanForgeEquipment last
        /// built.
        /// </summary>
        private IEnumerator CoRefreshForgePlayerEquipmentInfo(uint realMoneyCost, Action<PlayerEquipment, GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoRefreshForgePlayerEquipment());
            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                _sharedPlayerEquipmentInventoryOperator.RefreshForgePlayerEquipmentTemplate(Game.PlayerLogic.SharedPlayerOperator, realMoneyCost);
            }
            callback(_currentCanForgeEquipment, coroutine.ReturnValue);
        }

        /// <summary>
        /// Rebuilds the inventory operator that SetFusionPointAndNewEquipment later uses to apply
        /// the forge locally.
        /// </summary>
        public GameErrorCode CheckCanForgePlayerEquipment()
        {
            _sharedPlayerEquipmentInventoryOperator = new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
            var returnValue = _sharedPlayerEquipmentInventoryOperator.CheckCanForgePlayerEquipment();
            return returnValue;
        }

        /// <summary>
        /// Only sends the request; the local change happens in SetFusionPointAndNewEquipment. The
        /// callback receives the preview item.
        /// </summary>
        public IEnumerator CoForgePlayerEquipment(Action<PlayerEquipment, GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoForgePlayerEquipment());
            yield return coroutine.ActualCoroutine;
            callback(_currentCanForgeEquipment, coroutine.ReturnValue);
        }

        /// <summary>
        /// Item created by the most recent successful forge.
        /// </summary>
        public PlayerEquipment NewForgedEquip { get; set; }

        /// <summary>
        /// Adds the forged item, then the operator from CheckCanForgePlayerEquipment applies the
        /// forge to local state. The server's fusion point total is compared only afterwards, and a
        /// mismatch is logged, not corrected.
        /// </summary>
        internal void SetFusionPointAndNewEquipment(uint FusionPoint, PlayerEquipmentEntity Equipment)
        {
            NewForgedEquip = PlayerEquipment.FromServer(Equipment);
            Client.CurrentPlayer.PlayerEquipmentInventory.AddEquipment(Equipment.Id, NewForgedEquip, LogEventTypes.PlayerEquipmentChangeReason.CauseForge);
            _sharedPlayerEquipmentInventoryOperator.ForgePlayerEquipment();
            if (FusionPoint != Client.CurrentPlayer.PlayerEquipmentInventory.FusionPoint)
            {
                DebugLog.LogDebug("FusionPoint 同步错误 ");
            }
        }
        #endregion

        #region 神器铭刻
        /// <summary>
        /// 荣耀值用来锻造的竞技场玩家数据
        /// </summary>
        public ArenaPlayer ArenaPlayerForHonor { get; set; }

        /// <summary>
        /// Requests arena data. SetArenaInfoForHonor stores it in ArenaPlayerForHonor, which the
        /// honor forge result handler reads.
        /// </summary>
        public IEnumerator CoGetArenaInfoForHonor(Action<GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoGetArenaInfoForHonor());
            yield return coroutine.ActualCoroutine;
            callback(coroutine.ReturnValue);
        }

        /// <summary>
        /// Replaces ArenaPlayerForHonor with a new conversion of the server entity.
        /// </summary>
        internal void SetArenaInfoForHonor(ArenaEntity ArenaInfo)
        {
            ArenaPlayerForHonor = ArenaPlayer.FromServer(ArenaInfo);
        }
        /// <summary>
        /// Id of the forge template chosen by CreatHonorForgeItemFromTemplate.
        /// CheckCanHonorForgePlayerEquipment looks it up later.
        /// </summary>
        string _currentHonorForgeTempId;
        /// <summary>
        /// Takes the first forge template, in cache order, whose LevelUpperLimit is at least the
        /// player's level. For example, at level 35 with limits 30, 40 and 50 in that order, it
        /// picks 40. Returns that template's equipment templates in listed order. With no match,
        /// the list is empty and the stored forge id keeps its old value.
        /// </summary>
        public List<PlayerEquipmentTemplate> CreatHonorForgeItemFromTemplate()
        {
            var list = new List<PlayerEquipmentTemplate>();
            var idList = new List<string>();
            var level = Client.CurrentPlayer.Level;
            var equipmentForgeTemplates = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentForgeTemplate>();
            foreach (var templates in equipmentForgeTemplates)
            {
                if (templates.LevelUpperLimit >= level)
                {
                    idList = templates.HonorForgeTemplateIds;
                    _currentHonorForgeTempId = templates.Id;
                    break;
                }
            }
            foreach (var id in idList)
            {
                var t=TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>(id);
                list.Add(t);
            }
            return list;
        }

        /// <summary>
        /// Must run after CreatHonorForgeItemFromTemplate, which sets the forge template id used
        /// here. Also rebuilds the inventory operator that HonorForgePlayerEquipmentResult uses.
        /// </summary>
        public GameErrorCode CheckCanHonorForgePlayerEquipment(ArenaPlayer Arena, string tempId)
        {
            _sharedPlayerEquipmentInventoryOperator = new PlayerEquipmentInventoryOperator<PlayerEquipment>(Client.CurrentPlayer.PlayerEquipmentInventory);
            var forgeTemplate = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentForgeTemplate>(_currentHonorForgeTempId);
            var returnValue = _sharedPlayerEquipmentInventoryOperator.CheckCanHonorForgePlayerEquipment(Arena, tempId, forgeTemplate);
            return returnValue;
        }
        /// <summary>
        /// Only sends the request; the result is applied in HonorForgePlayerEquipmentResult.
        /// </summary>
        public IEnumerator CoHonorForgePlayerEquipment(string tempId, Action<GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoHonorForgePlayerEquipment(tempId));
            yield return coroutine.ActualCoroutine;
            callback(coroutine.ReturnValue);
        }


        public PlayerEquipment NewPlayerEquipmentFromHonorForge { get; private set; }

        /// <summary>
        /// Adds the new item, and the operator applies the honor forge locally against
        /// ArenaPlayerForHonor. The server's honor and fusion totals are then compared with the
        /// local values, and mismatches are only logged.
        /// </summary>
        internal void HonorForgePlayerEquipmentResult(uint Honor, uint FusionPoint, PlayerEquipmentEntity Equipment)
        {
            NewPlayerEquipmentFromHonorForge = PlayerEquipment.FromServer(Equipment);
            Client.CurrentPlayer.PlayerEquipmentInventory.AddEquipment(NewPlayerEquipmentFromHonorForge.Id, NewPlayerEquipmentFromHonorForge, LogEventTypes.PlayerEquipmentChangeReason.CauseForge);
            _sharedPlayerEquipmentInventoryOperator.HonorForgePlayerEquipment(ArenaPlayerForHonor, NewPlayerEquipmentFromHonorForge.TemplateId);
            if (Honor != ArenaPlayerForHonor.Honor)
            {
                DebugLog.LogDebug("荣誉值校验出错！");
            }
            if (FusionPoint != Client.CurrentPlayer.PlayerEquipmentInventory.FusionPoint)
            {
                DebugLog.LogDebug("熔炼值校验出错！");
            }
        }

        #endregion

        #region 装备穿戴
         /// <summary>
         /// Wearing follows three steps: check, apply locally, then send. Each step takes the
         /// shared player operator from the GameManager singleton.
         /// </summary>
         public GameErrorCode CheckCanReplacePlayerEquipment(PlayerEquipment equip,PlayerEquipmentPart part)
        {
            var sharedPlayerOperator = SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.SharedPlayerOperator;
            return sharedPlayerOperator.CanChangeEquipment(equip, part);
        }

        /// <summary>
        /// Applies the swap locally and returns the fight point change through detaFightPoint.
        /// </summary>
        public void ReplacePlayerEquipment(PlayerEquipmentInventory equipInventory,PlayerEquipment newEquip,PlayerEquipment oldEquip, PlayerEquipmentPart part, out int detaFightPoint)
        {
            var sharedPlayerOperator = SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.SharedPlayerOperator;
            sharedPlayerOperator.ChangeEquipment(equipInventory, newEquip, oldEquip, part, out detaFightPoint);
        }

        /// <summary>
        /// Sends the slot and the new item's id. The callback receives the server's code; this
        /// method makes no local change.
        /// </summary>
        public IEnumerator CoSendReplacePlayerEquipment(PlayerEquipmentPart part,Guid equipGuid, Action<GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoReplacePlayerEquipment(part, equipGuid));
            yield return coroutine.ActualCoroutine;
            callback(coroutine.ReturnValue);
        }

        /// <summary>
        /// Asks the shared player operator whether the given slot can be emptied.
        /// </summary>
        public GameErrorCode CheckCanRemovePlayerEquipment(PlayerEquipmentInventory equipInventory, PlayerEquipmentPart part)
        {
            var sharedPlayerOperator = SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.SharedPlayerOperator;
            return sharedPlayerOperator.CanRemoveEquipment(equipInventory, part);
        }

        /// <summary>
        /// Removes the item locally and returns the fight point change through detaFightPoint.
        /// </summary>
        public void RemovePlayerEquipment(PlayerEquipmentInventory equipInventory,PlayerEquipmentPart part, PlayerEquipment oldEquip, out int detaFightPoint)
        {
            var sharedPlayerOperator = SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.SharedPlayerOperator;
            sharedPlayerOperator.RemoveEquipment(equipInventory, part, oldEquip, out detaFightPoint);
        }

        /// <summary>
        /// Sends the slot to clear and passes the server's code to callback.
        /// </summary>
        public IEnumerator CoSendRemovePlayerEquipment(PlayerEquipmentPart part, Guid equipGuid, Action<GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoRemovePlayerEquipment(part));
            yield return coroutine.ActualCoroutine;
            callback(coroutine.ReturnValue);
        }

        /// <summary>
        /// Asks the shared player operator whether the item can go into the given empty slot.
        /// </summary>
        public GameErrorCode CheckCanAddPlayerEquipment(PlayerEquipment equipment, PlayerEquipmentPart part)
        {
            var sharedPlayerOperator = SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.SharedPlayerOperator;
            return sharedPlayerOperator.CanAddEquipment(equipment, part);
        }

        /// <summary>
        /// Adds the item locally and returns the fight point change through detaFightPoint.
        /// </summary>
        public void AddPlayerEquipment(PlayerEquipmentInventory equipInventory, PlayerEquipment equip, PlayerEquipmentPart part, out int detaFightPoint)
        {
            var sharedPlayerOperator = SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.SharedPlayerOperator;
            sharedPlayerOperator.AddEquipment(equipInventory, equip, part, out detaFightPoint);
        }

        /// <summary>
        /// Sends the slot and the item's id and passes the server's code to callback.
        /// </summary>
        public IEnumerator CoSendAddPlayerEquipment(PlayerEquipmentPart part, Guid equipGuid, Action<GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoAddPlayerEquipment(part, equipGuid));
            yield return coroutine.ActualCoroutine;
            callback(coroutine.ReturnValue);
        }
        #endregion

        #region 行会装备神器
        /// <summary>
        /// Real money price written by CheckCanDrillPlayerEquipment and read through
        /// DrillNeedRealMoney.
        /// </summary>
        private uint _drillNeedRealMoney;

        public uint DrillNeedRealMoney
        {
            get { return _drillNeedRealMoney; }
        }
        /// <summary>
        /// 检查是否可以打钻
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanDrillPlayerEquipment(PlayerEquipment playerEquipment, byte position)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);

            // As a side effect, stores the operator's real money price in _drillNeedRealMoney.
            return sharedPlayerEquipmentOperator.CheckCanDrillPlayerEquipment(Game.PlayerLogic.SharedPlayerOperator,
                position, Client.CurrentPlayer.ItemInventory,out _drillNeedRealMoney);
        }
        /// <summary>
        /// 获取钻使用需要的游戏币
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public ulong GetDrillGameMoneyCost(PlayerEquipment playerEquipment, byte position)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            return sharedPlayerEquipmentOperator.GetDrillGameMoneyCost(position);
        }
        /// <summary>
        /// 获取使用的钻
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public Item GetDrillItem(PlayerEquipment playerEquipment, byte position)
        {
            // Builds a new Item for display from the template id that the operator maps this
            // position to. The inventory is not touched.
            var itemTempId = PlayerEquipmentOperator.GetDrillItemId(position);
            return new Item(0, itemTempId, (int) LogEventTypes.ItemChangeReason.CauseNone);
        }

        /// <summary>
        /// 真正执行打钻操作
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="position"></param>
        private void DrillPlayerEquipment(PlayerEquipment playerEquipment, byte position)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            // Applies the drill locally; it is called only after the server reports success.
            sharedPlayerEquipmentOperator.DrillPlayerEquipment(Game.PlayerLogic.SharedPlayerOperator, position,
                Client.CurrentPlayer.ItemInventory);
        }

        /// <summary>
        /// 发送打钻协议
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public IEnumerator CoDrillPlayerEquipment(PlayerEquipment playerEquipment, byte position)
        {
            // The local drill is applied only on success. Failures are logged, and the code
            // becomes the enumerator's last Current value in both cases.
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoDrillPlayerEquipment(playerEquipment.Id, position));
            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                DrillPlayerEquipment(playerEquipment, position);
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
            yield return coroutine.ReturnValue;
        }

        /// <summary>
        /// 镶嵌宝石
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="jewelId"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanInlayJewel(PlayerEquipment playerEquipment, string jewelId, byte position)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            return  sharedPlayerEquipmentOperator.CheckCanInlayJewel(jewelId, position, Client.CurrentPlayer.ItemInventory);
        }

        /// <summary>
        /// 嵌入宝石操作
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="jewelId"></param>
        /// <param name="position"></param>
        private void InlayJewel(PlayerEquipment playerEquipment, string jewelId, byte position)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            sharedPlayerEquipmentOperator.InlayJewel(Game.PlayerLogic.SharedPlayerOperator, jewelId, position, Client.CurrentPlayer.ItemInventory);
            
            LogicEventHolder.OnPlayerEquipmentBattlePointChanged(playerEquipment);
        }
        /// <summary>
        /// 发送协议
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="jewelId"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public IEnumerator CoInlayJewel(PlayerEquipment playerEquipment, string jewelId, byte position)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoInlayJewel(playerEquipment.Id, position, jewelId));
            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                // EnhanceFightPoint is read before InlayJewel, so the tip can show the gain.
                var oldValue = playerEquipment.EnhanceFightPoint;

                InlayJewel(playerEquipment, jewelId, position);
                var tipslist = new List<string>();
                if (oldValue != playerEquipment.EnhanceFightPoint)
                {
                    var num = (long)playerEquipment.EnhanceFightPoint - oldValue;
                    tipslist.Add(string.Format("强化战力+{0}", num));
                }
                var jewelTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(jewelId);
                var jt = TemplateManager.Instance.FindTemplateFromCache<JewelTemplate>(jewelTemplate.JewelId);
                // Produces one tip for each nonzero attribute of the jewel template, all prefixed
                // with + so they show green. Values for AvoidCritical and CriticalStrikesPoint are
                // scaled by 0.1 for display, so 25 shows as 2.5.
                foreach (var abilities in jt.AttributeDictionary)
                {
                    if (abilities.Value != 0)
                    {
                        if (abilities.Key == FightAttributeTypes.AvoidCritical || abilities.Key == FightAttributeTypes.CriticalStrikesPoint) //抗暴
                        {
                            tipslist.Add(string.Format("{0}+{1}", GetAttrNameByEquipmentAttributeType(abilities.Key), (float)abilities.Value * 0.1f));
                        }
                        else
                        {
                            tipslist.Add(string.Format("{0}+{1}", GetAttrNameByEquipmentAttributeType(abilities.Key), abilities.Value));
                        }
                    }
                }
                StartCoroutine(ShowScrollTips(tipslist));
                
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
            yield return coroutine.ReturnValue;
        }

        /// <summary>
        /// 能否卸下宝石
        /// 批量卸下宝石
        /// </summary>
        public GameErrorCode CheckCanDigoutJewel(PlayerEquipment playerEquipment,List<byte> positions)
        {
            // Checks all requested positions in one call, on a fresh operator.
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            return sharedPlayerEquipmentOperator.CheckCanDigoutJewel(positions);
        }

        /// <summary>
        /// 卸下宝石真正操作
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="positions"></param>
        private void DigoutJewel(PlayerEquipment playerEquipment, IEnumerable<byte> positions)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            // Applies the removal locally, then raises the battle point event.
            sharedPlayerEquipmentOperator.DigoutJewel(Game.PlayerLogic.SharedPlayerOperator, positions, Client.CurrentPlayer.ItemInventory);
            
            LogicEventHolder.OnPlayerEquipmentBattlePointChanged(playerEquipment);
        }

        /// <summary>
        /// 发送协议
        /// </summary>
        /// <param name="playerEquipment"></param>
        /// <param name="positions"></param>
        /// <returns></returns>
        public IEnumerator CoDigoutJewel(PlayerEquipment playerEquipment, List<byte> positions)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoDigoutJewel(playerEquipment.Id, positions));
            yield return coroutine.ActualCoroutine;
            
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                // The jewel attributes are read before DigoutJewel changes the item, so the tips
                // reflect what was removed. Slots with an empty jewel id are skipped.
                uint oldValue = playerEquipment.EnhanceFightPoint;
                // Keeps a running total per attribute across all removed jewels. For example, two
                // jewels with 10 physical attack each give 20, shown as a single minus tip.
                var temp = new Dictionary<FightAttributeTypes, uint>();
                foreach (var pos in positions)
                {
                    var jewelItem = playerEquipment.JewelList[pos];
                    if (jewelItem.JewelItemId == string.Empty)
                    {
                        continue;
                    }
                    else
                    {
                        var jewelTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(jewelItem.JewelItemId);
                        var jt = TemplateManager.Instance.FindTemplateFromCache<JewelTemplate>(jewelTemplate.JewelId);
                        foreach (var ss in jt.AttributeDictionary)
                        {
                            if (temp.ContainsKey(ss.Key))
                            {
                                temp[ss.Key] = temp[ss.Key] + ss.Value;
                            }
                            else
                            {
                                temp.Add(ss.Key,ss.Value);
                            }
                        }
                    }
                }

                DigoutJewel(playerEquipment, positions);

                var tipslist = new List<string>();
                // A drop gives a negative num, so the text carries its own minus sign and shows
                // red.
                if (oldValue != playerEquipment.EnhanceFightPoint)
                {
                    var num = (long)playerEquipment.EnhanceFightPoint - oldValue;
                    tipslist.Add(string.Format("强化战力{0}", num));
                }

                foreach (var keyValue in temp)
                {
                    if (keyValue.Value != 0)
                    {
                        // The same 0.1 display scale as for inlay applies here, with a minus
                        // prefix so the tip shows red.
                        if (keyValue.Key == FightAttributeTypes.AvoidCritical || keyValue.Key == FightAttributeTypes.CriticalStrikesPoint) //抗暴
                        {
                            tipslist.Add(string.Format("{0}-{1}", GetAttrNameByEquipmentAttributeType(keyValue.Key), (float)keyValue.Value * 0.1f));
                        }
                        else
                        {
                            tipslist.Add(string.Format("{0}-{1}", GetAttrNameByEquipmentAttributeType(keyValue.Key), keyValue.Value));
                        }
                    }
                }
                
                StartCoroutine(ShowScrollTips(tipslist));

            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
            yield return coroutine.ReturnValue;
        }

        /// <summary>
        /// 是否可以升级宝石
        /// 升级单颗宝石
        /// </summary>
        public GameErrorCode CheckCanLevelUpEquippedJewel(PlayerEquipment playerEquipment, byte position)
        {
            // Checks the single jewel at position against the player's items.
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            return sharedPlayerEquipmentOperator.CheckCanLevelUpEquippedJewel(Game.PlayerLogic.SharedPlayerOperator, Client.CurrentPlayer.ItemInventory, position);
        }

        /// <summary>
        /// isSuccess comes from the server response and tells the operator which outcome to apply.
        /// </summary>
        private void LevelUpEquippedJewel(PlayerEquipment playerEquipment, byte position, bool isSuccess)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(playerEquipment);
            sharedPlayerEquipmentOperator.LevelUpEquippedJewel(Game.PlayerLogic.SharedPlayerOperator, Client.CurrentPlayer.ItemInventory, position, isSuccess);
            
            LogicEventHolder.OnPlayerEquipmentBattlePointChanged(playerEquipment);
        }

        /// <summary>
        /// State saved by CoLevelUpEquippedJewel for LevelUpEquippedJewelCallback, which receives
        /// only the response.
        /// </summary>
        private Action _levelupSuccessAction;
        private Action _levelupFailAction;
        private PlayerEquipment _playerEquipment;
        private byte _position;
        /// <summary>
        /// The coroutine changes nothing on success; the upgrade is applied when
        /// LevelUpEquippedJewelCallback receives the server response. Starting another upgrade
        /// before that replaces the saved item, position and actions.
        /// </summary>
        public IEnumerator CoLevelUpEquippedJewel(PlayerEquipment playerEquipment, byte position, Action successCallback, Action failCallback)
        {
            _playerEquipment = playerEquipment;
            _position = position;
            _levelupSuccessAction = successCallback;
            _levelupFailAction = failCallback;
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoLevelUpEquippedJewel(playerEquipment.Id, position));
            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
            yield return coroutine.ReturnValue;
        }

        internal void LevelUpEquippedJewelCallback(LevelUpEquippedJewelResponse response)
        {
            // Reads the jewel template before and after applying the server outcome, then runs the
            // success or failure action. Finally it shows the fight point gain and each attribute
            // difference.
            var oldValue = _playerEquipment.EnhanceFightPoint;
            var oldJewelTemplate = GetJewelTemplate();

            //更新属性
            LevelUpEquippedJewel(_playerEquipment, _position, response.IsSuccess);

            //显示飘胶
            if (response.IsSuccess)
            {
                if (_levelupSuccessAction != null) _levelupSuccessAction();
            }
            else
            {
                if (_levelupFailAction != null) _levelupFailAction();
            }
            //显示属性变动
            var tips = new List<string>();
            if (oldValue != _playerEquipment.EnhanceFightPoint)
            {
                var num = (long)_playerEquipment.EnhanceFightPoint - oldValue;
                tips.Add(string.Format("强化战力+{0}", num));
            }
            
            var newJewelTemplate = GetJewelTemplate();
            // Skipped when either lookup returns null, in which case only the fight point tip can
            // appear. Every attribute in the new template must also be in the old one, or the
            // lookup throws.
            if (oldJewelTemplate != null && newJewelTemplate != null)
            {
                foreach (var attrTemplate in newJewelTemplate.AttributeDictionary)
                {
                    var diff = attrTemplate.Value - oldJewelTemplate.AttributeDictionary[attrTemplate.Key];
                    if (diff != 0)
                    {
                        if (attrTemplate.Key == FightAttributeTypes.AvoidCritical || attrTemplate.Key == FightAttributeTypes.CriticalStrikesPoint) //抗暴
                        {
                            tips.Add(string.Format("{0}+{1}", GetAttrNameByEquipmentAttributeType(attrTemplate.Key), (float)diff * 0.1f));
                        }
                        else
                        {
                            tips.Add(string.Format("{0}+{1}", GetAttrNameByEquipmentAttributeType(attrTemplate.Key), diff));
                        }
                    }
                }
            }
            StartCoroutine(ShowScrollTips(tips));
        }

        /// <summary>
        /// Returns null when the saved slot is missing, holds null, or its item template is not
        /// found.
        /// </summary>
        private JewelTemplate GetJewelTemplate()
        {
            if (_playerEquipment.JewelList.ContainsKey(_position))
            {
                var jewelTemplate = _playerEquipment.JewelList[_position];
                if (jewelTemplate!=null)
                {
                    var jewelItemTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(jewelTemplate.JewelItemId);
                    if (jewelItemTemplate!=null)
                    {
                        var jewel = TemplateManager.Instance.FindTemplateFromCache<JewelTemplate>(jewelItemTemplate.JewelId);
                        return jewel;
                    }
                }
            }
            return null;
        }
        #endregion

        #region 祖物传承
        /// <summary>
        /// 检查祖物是否可以传承
        /// </summary>
        /// <param name="fromEquipment"></param>
        /// <param name="toEquipment"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanInheritRelicEquipment(PlayerEquipment fromEquipment,
            PlayerEquipment toEquipment)
        {
            // The operator is built on the source item, and the target item is passed to it.
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(fromEquipment);

            return sharedPlayerEquipmentOperator.CheckCanInheritRelic(Game.PlayerLogic.SharedPlayerOperator, toEquipment);
        }
        /// <summary>
        /// 进行真正的祖物传承操作
        /// </summary>
        /// <param name="fromEquipment"></param>
        /// <param name="toEquipment"></param>
        public void InheritRelicEquipment(PlayerEquipment fromEquipment,
            PlayerEquipment toEquipment)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(fromEquipment);

            // Applies the inheritance locally; call it only after the check passes.
            sharedPlayerEquipmentOperator.InheritRelic(Game.PlayerLogic.SharedPlayerOperator, toEquipment);
        }

        /// <summary>
        /// 发送祖物传承协议
        /// </summary>
        /// <param name="fromGuid"></param>
        /// <param name="toGuid"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IEnumerator CoSendInheritRelicEquipment(Guid fromGuid,Guid toGuid, Action<GameErrorCode> callback)
        {
            // Sends both ids and passes the server's code to callback, without changing local
            // state.
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoInheritRelicEquipment(fromGuid,toGuid));
            yield return coroutine.ActualCoroutine;
            callback(coroutine.ReturnValue);
        }

        public uint GetInheritRelicCost(PlayerEquipment fromEquipment)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(fromEquipment);
            // The cost is read from an operator built on the source item.
            return sharedPlayerEquipmentOperator.InheritRelicCost;
        }

        #endregion

        #region 祖物吞噬
        /// <summary>
        /// 检查是否可以执行祖物的吞噬功能
        /// </summary>
        /// <param name="desEquipment"></param>
        /// <param name="consumEquipments"></param>
        /// <param name="consumeGameMoney"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanRelicEquipmentEat(PlayerEquipment desEquipment,
            List<PlayerEquipment> consumEquipments, out uint consumeGameMoney)
        {
            // The operator reports the game money price through consumeGameMoney. Pass that value
            // to RelicEquipmentEat.
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(desEquipment);
            return sharedPlayerEquipmentOperator.CheckCanLevelUpRelic(Game.PlayerLogic.SharedPlayerOperator,
                consumEquipments, out consumeGameMoney);
        }

        /// <summary>
        /// 祖物吞噬真正操作
        /// </summary>
        /// <param name="desEquipment"></param>
        /// <param name="consumEquipments"></param>
        /// <param name="consumeGameMoney"></param>
        public void RelicEquipmentEat(PlayerEquipment desEquipment,
            List<PlayerEquipment> consumEquipments, uint consumeGameMoney)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(desEquipment);
            // Applies the feed locally, consuming the listed items from the player's equipment and
            // item inventories with the given money.
            sharedPlayerEquipmentOperator.LevelUpRelic(Game.PlayerLogic.SharedPlayerOperator, consumEquipments,
                ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory, ClientApplication.Instance.CurrentPlayer.ItemInventory, consumeGameMoney);
        }

        /// <summary>
        /// 发送祖物吞噬协议
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="consumGuids"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IEnumerator CoSendRelicEquipmentEat(Guid guid, List<Guid> consumGuids, Action<GameErrorCode> callback)
        {
            // Sends the target id and the consumed ids and passes the server's code to callback.
            var coroutine = StartCoroutine<GameErrorCode>(Network.PlayerEquipment.CoRelicEquipmentEat(guid, consumGuids));
            yield return coroutine.ActualCoroutine;
            callback(coroutine.ReturnValue);
        }

        /// <summary>
        /// 获取所须经验至下一等级
        /// </summary>
        /// <param name="fromEquipment"></param>
        /// <returns></returns>
        public uint GetNeedRelicExpToNextLevel(PlayerEquipment fromEquipment)
        {
            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(fromEquipment);
            // Reads the remaining relic experience from an operator built on this item.
            return sharedPlayerEquipmentOperator.GetNeedRelicExpToNextLevel();
        }

        /// <summary>
        /// 获取吞噬所需的游戏币数值
        /// </summary>
        /// <param name="fromEquipment"></param>
        /// <param name="consumeEquipments"></param>
        /// <returns></returns>
        public uint GetEatNeedGold(PlayerEquipment fromEquipment,List<PlayerEquipment> consumeEquipments)
        {
            // A null or empty list costs 0, and no operator is built.
            if (consumeEquipments == null || consumeEquipments.Count == 0)
            {
                return 0;
            }

            var sharedPlayerEquipmentOperator = new PlayerEquipmentOperator(fromEquipment);
            return sharedPlayerEquipmentOperator.GetNeedRelicGameMoney(consumeEquipments);
        }
        #endregion

        /// <summary>
        /// 获取对应的装备属性名字
        /// </summary>
        /// <param name="fightAttributeTypes"></param>
        /// <returns></returns>
        public string GetAttrNameByEquipmentAttributeType(FightAttributeTypes fightAttributeTypes)
        {
            // Only eight types have a name. Any other type returns the empty string, so its tip
            // text starts directly with the sign.
            string attrNameString = "";
            switch (fightAttributeTypes)
            {
                case FightAttributeTypes.PhysicalAttackPoint:
                    attrNameString = _("物攻");
                    break;
                case FightAttributeTypes.PhysicalDefencePoint:
                    attrNameString = _("物防");
                    break;
                case FightAttributeTypes.LifePoint:
                    attrNameString = _("生命");
                    break;
                case FightAttributeTypes.MagicalAttackPoint:
                    attrNameString = _("魔攻");
                    break;
                case FightAttributeTypes.MagicalDefencePoint:
                    attrNameString = _("魔防");
                    break;
                case FightAttributeTypes.SpeedPoint:
                    attrNameString = _("速度");
                    break;
                case FightAttributeTypes.DodgeRatePoint:
                    attrNameString = _("抗暴");
                    break;
                case FightAttributeTypes.CriticalStrikesPoint:
                    attrNameString = _("暴击");
                    break;
            }
            return attrNameString;
        }

        /// <summary>
        /// Copies the inventory values into a new list. With sort set to false, the list keeps
        /// dictionary enumeration order. With asc true it is ordered by BaseFightPoint ascending,
        /// and with asc false the comparison is negated to give descending order. List.Sort is
        /// unstable, so items with equal points may change order.
        /// </summary>
        private List<PlayerEquipment> GetSortedEquipments(bool sort = true,bool asc = true)
        {
            var list = new List<PlayerEquipment>();
            
            foreach (var playerEquipment in SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.Equipments)
            {
                list.Add(playerEquipment.Value);
            }

            if (sort && asc)
            {   //正序
                list.Sort((x, y) => x.BaseFightPoint.CompareTo(y.BaseFightPoint));
            } else if (sort && !asc)
            {   //逆序
                list.Sort((x, y) => -x.BaseFightPoint.CompareTo(y.BaseFightPoint));
            }

            return list;
        }

        /// <summary>
        /// 获取过滤之后的道具数据
        /// </summary>
        /// <param name="equipmentsFilter"></param>
        /// <returns></returns>
        public List<PlayerEquipment> GetFilterPlayerEquipmentList(IFilter<PlayerEquipment> equipmentsFilter)
        {
            // Applies the filter to the live inventory values; what comes back is decided by the
            // filter.
            return equipmentsFilter.Filter(SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.Equipments.Values);
        }

        /// <summary>
        /// Shows each tip, then waits a fixed delay before the next one. A tip containing + is
        /// green; otherwise one containing - is red; otherwise it uses the default Color, with all
        /// components zero. A null or empty list shows nothing.
        /// </summary>
        public IEnumerator ShowScrollTips(List<string> tips)
        {
            if (tips != null&&tips.Count>0)
            {
                foreach (var tip in tips)
                {
                    var color = new Color();
                    if (tip.Contains("+"))
                    {
                        color = _greenColor;
                    }
                    else if (tip.Contains("-"))
                    {
                        color = Color.red;
                    }
                    UIManager.Instance.ShowAttributeChangeTipBox(tip, color);
                    yield return new WaitForSeconds(TipsWaitForSeconds);
                }
            }
        }

        /// <summary>
        /// Returns + only when the new value is greater. Otherwise it returns empty, so a negative
        /// difference prints its own minus sign. For example, 5 to 8 gives +, while 8 to 5 and 5 to
        /// 5 give empty.
        /// </summary>
        string GetSign<T>(T oldData, T newData) where T : IComparable
        {
            if (newData.CompareTo(oldData) > 0)
                return "+";
            return string.Empty;
        }

        /// <summary>
        /// Sums, over the non-null items, enhance level, relic experience, the three fight points,
        /// fixed and random attribute totals, and jewel attributes, keyed by display label. An
        /// attribute type outside the eight entries in the label map throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, long> GetEquipmentAttrib(List<PlayerEquipment> selectedEquipments)
        {
            var attrNames = new Dictionary<string, long>();

            var attrName = new Dictionary<FightAttributeTypes, string>();
            attrName.Add(FightAttributeTypes.LifePoint,_("生命"));
            attrName.Add(FightAttributeTypes.PhysicalAttackPoint, _("物攻"));
            attrName.Add(FightAttributeTypes.PhysicalDefencePoint, _("物防"));
            attrName.Add(FightAttributeTypes.MagicalAttackPoint, _("魔攻"));
            attrName.Add(FightAttributeTypes.MagicalDefencePoint, _("魔防"));
            attrName.Add(FightAttributeTypes.SpeedPoint, _("速度"));
            attrName.Add(FightAttributeTypes.CriticalStrikesPoint, _("暴击"));
            attrName.Add(FightAttributeTypes.DodgeRatePoint, _("抗暴"));
            // Labels are the dictionary keys, so values from different items add into the same
            // entry whenever their labels match.
            string enhanceLevel = _("增强级别");
            string relicExp = _("神器经验");
            string baseFightPoint = _("基础战斗力");
            string enhanceFightPoint = _("强化战斗力");
            string totalFightPoint = _("总战斗力");

            foreach (var equip in selectedEquipments)
            {
                if (equip == null) continue;

                //计算通用属性
                if (attrNames.ContainsKey(enhanceLevel))
                    attrNames[enhanceLevel] += equip.EnhanceLevel;
                else
                    attrNames[enhanceLevel] = equip.EnhanceLevel;

                if (attrNames.ContainsKey(relicExp))
                    attrNames[relicExp] += equip.RelicExp;
                else
                    attrNames[relicExp] = equip.RelicExp;

                if (attrNames.ContainsKey(baseFightPoint))
                    attrNames[baseFightPoint] += equip.BaseFightPoint;
                else
                    attrNames[baseFightPoint] = equip.BaseFightPoint;
                if (attrNames.ContainsKey(enhanceFightPoint))
                    attrNames[enhanceFightPoint] += equip.EnhanceFightPoint;
                else
                    attrNames[enhanceFightPoint] = equip.EnhanceFightPoint;
                if (attrNames.ContainsKey(totalFightPoint))
                    attrNames[totalFightPoint] += equip.TotalFightPoint;
                else
                    attrNames[totalFightPoint] = equip.TotalFightPoint;

                var fixedAttr = equip.FixedAttributes;
                foreach (var keyValue in fixedAttr)
                {
                    if (attrNames.ContainsKey(attrName[keyValue.Key]))
                        attrNames[attrName[keyValue.Key]] += keyValue.Value.TotalAttributeValue;
                    else
                        attrNames[attrName[keyValue.Key]] = keyValue.Value.TotalAttributeValue;
                }

                var randomAttr = equip.RandomAttributes;
                foreach (var keyValue in randomAttr)
                {
                    if (attrNames.ContainsKey(attrName[keyValue.Key]))
                        attrNames[attrName[keyValue.Key]] += keyValue.Value.TotalAttributeValue;
                    else
                        attrNames[attrName[keyValue.Key]] = keyValue.Value.TotalAttributeValue;
                }
                // Reads jewel slots 0 to 3 on every item and skips empty ids, so each item must
                // have those four slot keys.
                for (var i = 0; i < 4; i++)
                {
                    var id = equip.JewelList[(byte)i].JewelItemId;
                    if (string.IsNullOrEmpty(id))
                        continue;
                    var jewelTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(id);
                    var jt = TemplateManager.Instance.FindTemplateFromCache<JewelTemplate>(jewelTemplate.JewelId);
                    foreach (var keyValue in jt.AttributeDictionary)
                    {
                        if (attrNames.ContainsKey(attrName[keyValue.Key]))
                            attrNames[attrName[keyValue.Key]] += keyValue.Value;
                        else
                            attrNames[attrName[keyValue.Key]] = keyValue.Value;
                    }
                }
            }

            return attrNames;
        }

        /// <summary>
        /// Keeps positive new values, then subtracts the old ones. Equal values are dropped, and a
        /// positive old-only value becomes negative. For example, new {A:50, B:10} and old {A:30,
        /// C:5} give {A:20, B:10, C:-5}. A new value of 0 or less is not kept, so a matching old
        /// value counts as fully removed.
        /// </summary>
        private Dictionary<string, long> GetDiffAttrib(Dictionary<string, long> oldAttributes,Dictionary<string, long> newAttributes)
        {
            Dictionary<string, long> tempAttrib = new Dictionary<string, long>();

            foreach (var attr in newAttributes)
            {
                if (attr.Value > 0)
                {
                    tempAttrib.Add(attr.Key,attr.Value);
                }
            }

            foreach (var attr in oldAttributes)
            {
                if (tempAttrib.ContainsKey(attr.Key))
                {
                    var num = tempAttrib[attr.Key];
                    if (num == attr.Value)
                        tempAttrib.Remove(attr.Key);
                    else
                        tempAttrib[attr.Key] = num - attr.Value;
                }
                else
                {
                    if (attr.Value > 0)
                    {
                        tempAttrib.Add(attr.Key, -attr.Value);
                    }
                }
            }

            return tempAttrib;
        }

        /// <summary>
        /// Returns the new-minus-old differences as a map from label to change, leaving out
        /// unchanged entries. For example, replacing an item with 100 total fight point by one with
        /// 130 gives +30 under the total fight point label.
        /// </summary>
        public Dictionary<string,long> GetEquipmentDiffAttributes(List<PlayerEquipment> oldEquipments,List<PlayerEquipment> newEquipments)
        {
            var oldAttributes = GetEquipmentAttrib(oldEquipments);
            var newAttributes = GetEquipmentAttrib(newEquipments);

            return GetDiffAttrib(oldAttributes, newAttributes);
        }
    }
}
