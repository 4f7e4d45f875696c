/*
 * Client-side pokemon logic covering effort training, skill level-ups, attack team changes, wonder
 * locks, auto-fight rewards, evolution routes and evolution. Rule checks and stat math build a new
 * PokemonOperator on the given pokemon for each call, together with the current player's
 * inventories, operator and server time. Server actions start a network coroutine and pass its
 * GameErrorCode to the caller's callback. The internal TrainCallback, AcceptTrainResultCallback
 * and EvolveCallback apply results locally, using the pokemon and data that Train and CoEvolve
 * stored in fields. Train must therefore come before those two training callbacks, and CoEvolve
 * before EvolveCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// 宝可梦逻辑相关代码。
    /// </summary>
    public class PokemonOperations : OperationsBase
    {
        /// <summary>
        /// Set by Train. GetNewAttributeAfterTrain, AcceptTrainResult and AcceptTrainResultCallback
        /// all read it, so those calls need a prior Train or they see null.
        /// </summary>
        private Entities.Pokemon _trainingPokemon = null;
        /// <summary>
        /// Stored only by TrainCallback. It stays unapplied until AcceptTrainResultCallback writes
        /// it into the pokemon's effort values.
        /// </summary>
        private PokemonAttributeChanges _lastTrainChanges;
        /// <summary>
        /// Recorded by Train. AcceptTrainResult uses it to decide whether accepting applies the
        /// result locally at once or asks the server first.
        /// </summary>
        private bool _isLastTrainByGameMoney = false;
        /// <summary>
        /// _pokemon and _consumePokemons are captured by CoEvolve so that EvolveCallback knows
        /// which pokemon evolved and what it consumed.
        /// </summary>
        private Entities.Pokemon _pokemon = null;
        private List<Entities.Pokemon> _consumePokemons = null;
        //演化涉及的体力/防御战力差值资源｜体力战力deta，防御战力deta
        private Dictionary<string, int> _detaResouce = null;
        /// <summary>
        /// This and the next two fields receive the out values of the shared EvolveOnSuccess call.
        /// </summary>
        private int _detaPlayerFightPoint = 0;
        private int _detaPlayerDefenseFightPoint = 0;
        //演化目标宝可梦的ID
        private string _evolveId = null;
        /// <summary>
        /// 可选宝可梦列表
        /// </summary>
        public List<Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon> ChoosePokemonList { get; set; }
        // 技能升级提示缓存
        public Dictionary<string,int> TeamSlotSkillTipDictionary = new Dictionary<string, int>();
        //技能升级提示更改事件
        public System.Action PokemonSkillTipChanged = null;
        
        /// <summary>
        /// Invoked with no arguments right after a successful evolution has been applied locally,
        /// and only when a handler is attached.
        /// </summary>
        public System.Action PokemonEnvolveAction = null;

        /// <summary>
        /// Race id mapped to the gallery entry with the smallest serial number in that race, built
        /// once in Init. GetPokemonEnvolveRouteInfo starts every route from it.
        /// </summary>
        private readonly Dictionary<int, GalleryTemplate> _firstGalleryByRace = new Dictionary<int, GalleryTemplate>();

        public PokemonOperations()
        {
   
        }

        /// <summary>
        /// Loads all cached gallery templates, groups them by race and keeps the lowest serial
        /// entry of each group. It also creates an empty ChoosePokemonList, which EvolveCallback
        /// later clears.
        /// </summary>
        internal override void Init()
        {
            base.Init();

            var galleryTemplates = TemplateManager.Instance.FindTemplateFromCache<GalleryTemplate>();

            // The SortedList per race orders entries by SerialNumber, so Values[0] is the lowest
            // one. Two entries with the same serial in one race would make SortedList.Add throw
            // ArgumentException.
            var tempDataDict = new Dictionary<int, SortedList<int, GalleryTemplate>>();

            ChoosePokemonList = new List<Entities.Pokemon>();
            
            foreach (var galleryTemplate in galleryTemplates)
            {
                int raceId = galleryTemplate.RaceId;

                if (!tempDataDict.ContainsKey(raceId))
                {
                    tempDataDict.Add(raceId, new SortedList<int, GalleryTemplate>());
                }

                var list = tempDataDict[raceId];

                list.Add(galleryTemplate.SerialNumber, galleryTemplate);
            }

            foreach (var kv in tempDataDict)
            {
                // Example: if race 7 has entries with serials 3 and 1, the entry with serial 1 is
                // stored for race 7.
                _firstGalleryByRace.Add(kv.Key, kv.Value.Values[0]);
            }
        }


        /// <summary>
        /// 获取宝可梦特定等级下的属性。
        /// </summary>
        public PokemonAttribute GetAttributeAtLevel(Entities.Pokemon pokemon, byte level)
        {
            // The operator only computes a value here; the pokemon is not changed. The result is
            // cast to the client PokemonAttribute type.
            PokemonOperator pokemonOperator = new PokemonOperator(pokemon);
            return (PokemonAttribute)pokemonOperator.CalculatePokemonFightAttribute(level);
        }


        #region 对宝可梦进行训练操作

        /// <summary>
        /// 确定是否可以访问训练界面
        /// </summary>
        /// <returns></returns>
        public bool CanAccessTrainPokemonUI(Entities.Pokemon pokemon)
        {
            // A pokemon whose level equals the configured limit already qualifies.
            return pokemon.Level >= OperatorBase.CoreSetting.RefreshPokemonEffectLevelLimited;
        }

        /// <summary>
        /// 获取训练之后会获得的属性，供界面显示
        /// </summary>
        /// <returns></returns>
        public PokemonAttribute GetNewAttributeAfterTrain()
        {
            // Previews the stats after accepting the pending training without touching the
            // pokemon. It adds the stored changes to the current effort values and computes the
            // stats at the current level. Example: Hp effort 20 plus a change of 5 gives 25 as the
            // Hp effort input. Train and TrainCallback must have run first.
            PokemonOperator pokemonOperator = new PokemonOperator(_trainingPokemon);
            var nextAttributes = new PokemonAttribute()
            {
                Hp = (uint)(_trainingPokemon.EffortAttributes.Hp + _lastTrainChanges.Hp),
                Attack = (uint)(_trainingPokemon.EffortAttributes.Attack + _lastTrainChanges.Attack),
                Defense = (uint)(_trainingPokemon.EffortAttributes.Defense + _lastTrainChanges.Defense),
                SpAtk = (uint)(_trainingPokemon.EffortAttributes.SpAtk + _lastTrainChanges.SpAtk),
                SpDef = (uint)(_trainingPokemon.EffortAttributes.SpDef + _lastTrainChanges.SpDef),
                Speed = (uint)(_trainingPokemon.EffortAttributes.Speed + _lastTrainChanges.Speed)
            };
            return (PokemonAttribute)pokemonOperator.CalculatePokemonFightAttribute(_trainingPokemon.Level, nextAttributes);
        }

        /// <summary>
        /// 训练宝可梦属性加成（潜能改造）。请通过协程调用。
        /// </summary>
        public void Train(Entities.Pokemon pokemon, bool byGameMoney, int count, Action<GameErrorCode> callback)
        {
            // Both values are kept before the request so that a later AcceptTrainResult targets
            // this pokemon and picks the matching accept path.
            _trainingPokemon = pokemon;
            _isLastTrainByGameMoney = byGameMoney;

            // Returns at once. The callback fires only when the network coroutine has finished.
            this.StartCoroutine(CoTrain(pokemon.Id, byGameMoney, count, callback)); 
        }

        /// <summary>
        /// 接受本次训练结果。请通过协程调用
        /// </summary>
        public void AcceptTrainResult(Action<GameErrorCode> callback)
        {
            // A result not paid for with game money is applied locally right away and reported as
            // Success. A game-money result must first be confirmed by the server.
            if (_isLastTrainByGameMoney == false)
            {
                AcceptTrainResultCallback();
                callback(GameErrorCode.Success);
            }
            else
            {
                // Only sends the confirmation and reports its code. Nothing here applies the
                // changes locally.
                this.StartCoroutine(CoAcceptTrain(_trainingPokemon.Id, callback));
            }
        }

        private IEnumerator CoTrain(Guid pokemonId, bool byGameMoney, int count, Action<GameErrorCode> callback)
        {
            // The game-money request ignores count; only the real-money request sends it.
            var coroutine = byGameMoney ? Network.Pokemon.CoTrainByGameMoney(pokemonId) : Network.Pokemon.CoTrainByRealMoney(pokemonId, count);
            // The typed StartCoroutine wrapper exposes ActualCoroutine to wait on and ReturnValue
            // to read afterwards. That is why the callback runs only after the yield.
            var _cort = this.StartCoroutine<GameErrorCode>(coroutine);
            yield return _cort.ActualCoroutine;
            callback(_cort.ReturnValue);
        }

        private IEnumerator CoAcceptTrain(Guid pokemonId, Action<GameErrorCode> callback)
        {
            var _coroutine = this.StartCoroutine<GameErrorCode>(Network.Pokemon.CoAcceptGameMoneyTrainResult(pokemonId));
            yield return _coroutine.ActualCoroutine;
            callback(_coroutine.ReturnValue);
        }

        /// <summary>
        /// 判断是否可以使用金币训练
        /// </summary>
        public GameErrorCode CanTrainByGameMoney(Entities.Pokemon pokemon, DateTime serverNow)
        {
            PokemonOperator pokemonOperator = new PokemonOperator(pokemon);
            // The check uses the serverNow passed in by the caller rather than reading the server
            // clock itself.
            return pokemonOperator.CanRefreshEffortByGameMoney(Game.PlayerLogic.SharedPlayerOperator, serverNow);
        }

        public PokemonAttributeChanges GetLastTrainEffortChanged()
        {
            return _lastTrainChanges;
        }

        /// <summary>
        /// Only records the changes. The pokemon keeps its old effort values until the result is
        /// accepted.
        /// </summary>
        internal void TrainCallback(PokemonAttributeChanges changes)
        {
            _lastTrainChanges = changes;
        }

        /// <summary>
        /// Writes the stored effort changes into the pokemon first, then recomputes fight points
        /// from the new efforts. The returned fight and defense points are discarded, and the
        /// fight-point event is raised for this pokemon.
        /// </summary>
        internal void AcceptTrainResultCallback()
        {
            PokemonOperator pokemonOperator = new PokemonOperator(_trainingPokemon);

            pokemonOperator.ChangeEffort(_lastTrainChanges);
            int fightPoint;
            int defensePoint;
            pokemonOperator.ChangeFightPointForEffort(Game.PlayerLogic.SharedPlayerOperator, out fightPoint, out defensePoint);

            EventSenders.LogicEventHolder.OnPokemonFightPointChanged(_trainingPokemon.Id);
        }

        /// <summary>
        /// 判断是否可以使用钻石训练
        /// </summary>
        public GameErrorCode CanTrainByRealMoney(Entities.Pokemon pokemon, DateTime serverNow, int count)
        {
            PokemonOperator pokemonOperator = new PokemonOperator(pokemon);
            // Unlike the game-money check, this one also weighs the player's VIP template and the
            // requested count.
            return pokemonOperator.CanRefreshEffortByRealMoney(Game.PlayerLogic.SharedPlayerOperator, Client.CurrentPlayer.VipTemplate, serverNow, count);
        }

        #endregion

        #region 对宝可梦技能进行升级训练操作

        public GameErrorCode CanLevelUpSkill(Entities.Pokemon pokemon, byte key)
        {
            var op = new PokemonOperator(pokemon);
            // The check uses the item inventory, the shared player operator and the calculated
            // server time.
            return op.CanLevelUpSkill(key, Client.CurrentPlayer.ItemInventory, Game.PlayerLogic.SharedPlayerOperator, Game.ServerTimerLogic.GetCaculatedServerTime());
        }

        public void LevelUpSkill(Entities.Pokemon pokemon, byte slot, Action<GameErrorCode> callback)
        {
            var op = new PokemonOperator(pokemon);
            // The lambda is handed to the network call as its success callback. It always deducts
            // the level-up cost from the inventory and logs the consumed item. Only when success
            // is true does it also raise the skill level and fire the skill-changed event.
            this.StartCoroutine(CoLevelUpSkill(pokemon.Id, slot, callback, success =>
                                                                            {
                KeyValuePair<string, int> itemPair;
                float levelUpProgress;
                op.LevelUpSkillConsume(slot, Client.CurrentPlayer.ItemInventory, Game.PlayerLogic.SharedPlayerOperator, out itemPair, out levelUpProgress);
                DebugTools.DebugLog.LogDebug("Consumed {0} {1}", itemPair.Key, itemPair.Value);
                byte skillSlot;
                if (success)
                {
                    op.LevelUpSkillOnSuccess(slot, out skillSlot);
                    EventSenders.LogicEventHolder.OnPokemonSkillChanged();
                }
            }));
        }

        /// <summary>
        /// The UI callback runs only after the network coroutine ends, so by then any success
        /// handling done inside the request has already happened.
        /// </summary>
        private IEnumerator CoLevelUpSkill(Guid pokemonId, byte slot, Action<GameErrorCode> uiCallback, Action<bool> successCallback)
        {
            var _cort = this.StartCoroutine<GameErrorCode>(Network.Pokemon.CoLevelUpSkill(pokemonId, slot, successCallback));
            yield return _cort.ActualCoroutine;

            uiCallback(_cort.ReturnValue);
        }

        #endregion

        #region 添加宝可梦到阵容
        
        public GameErrorCode CanAddPokemonToTeam()
        {
            // Only checks the shared player operator's attack queue; nothing is sent.
            return GameManager.Instance.PlayerLogic.SharedPlayerOperator.CanAddPokemonIntoAttackQueue();
        }

        public void AddPokemonToTeam(Entities.Pokemon pokemon)
        {
            int index;
            // Changes only the local attack queue and discards the index. The server is told
            // separately through CoSendAddPokemonToTeam.
            GameManager.Instance.PlayerLogic.SharedPlayerOperator.AddPokemonsInCurrentAttackQueue(pokemon, out index);
        }

        /// <summary>
        /// This and CoSendReplacePokemon are public iterators, so the caller has to run them as
        /// coroutines.
        /// </summary>
        public IEnumerator CoSendAddPokemonToTeam(Guid guid, Action<GameErrorCode> callback)
        {
            var _cort = this.StartCoroutine<GameErrorCode>(Network.Pokemon.CoSendAddPokemon(guid));
            yield return _cort.ActualCoroutine;
            callback(_cort.ReturnValue);
        }

        /// <summary>
        /// The handler has an empty body, so the response is not used.
        /// </summary>
        public void GetAddPokemonIntoAttackQueue(Dalnolio.Pokemon.ServerClientShared.Net.Response.ErrorCodeResponse Response)
        {

        }

        #endregion

        #region 将宝可梦替换到队伍中的指定槽位置

        /* 接口：替换掉对应的Slot上的Guid */
        public void ReplacePokemon(byte slot, List<Entities.Pokemon> pokemons, Entities.Pokemon newPokemon)
        {
            // Convert : List<Entities.Pokemon> to List<IPokemonEntity>
            var iPokemonEntities = new List<IPokemonEntity>();
            // A List of the client pokemon type cannot be passed where a List<IPokemonEntity> is
            // expected, because List<T> is not covariant. A new list is filled with the same
            // objects instead.
            foreach(var e in pokemons)
                iPokemonEntities.Add(e);

            int index;
            // Updates the local queue only. CoSendReplacePokemon sends the same slot change to the
            // server.
            GameManager.Instance.PlayerLogic.SharedPlayerOperator.ChangePokemonInAttackQueueInSlot(slot, iPokemonEntities, newPokemon, out index);
        }


        /// <summary>
        /// 改变阵容中的宝可梦
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public IEnumerator CoSendReplacePokemon(byte slot, Guid guid, Action<GameErrorCode> callback)
        {
            // Sends the slot and the guid of the pokemon going into it.
            var _cort = this.StartCoroutine<GameErrorCode>(Network.Pokemon.CoSendReplacePokemon(slot, guid));
            yield return _cort.ActualCoroutine;
            callback(_cort.ReturnValue);
        }

        /// <summary>
        /// The handler has an empty body, so the response is not used.
        /// </summary>
        public void GetChangePokemonInAttackQueue(Dalnolio.Pokemon.ServerClientShared.Net.Response.ErrorCodeResponse Response)
        {

        }
        #endregion

        #region 提示选择: 指定宝可梦上锁/解开封装

        /// <summary>
        /// Lock and unlock each send a single request and pass its error code to the callback.
        /// </summary>
        public IEnumerator CoSendLockForWonder(Guid guid, Action<GameErrorCode> callback)
        {
            var _cort = this.StartCoroutine<GameErrorCode>(Network.Pokemon.CoLockForWonder(guid));
            yield return _cort.ActualCoroutine;
            callback(_cort.ReturnValue);
        }

        public IEnumerator CoSendUnLockForWonder(Guid guid, Action<GameErrorCode> callback)
        {
            var _cort = this.StartCoroutine<GameErrorCode>(Network.Pokemon.CoUnLockForWonder(guid));
            yield return _cort.ActualCoroutine;
            callback(_cort.ReturnValue);
        }

        #endregion

        public byte GetSkillMaxLevel(string skillTemplateId)
        {
            // Looks up the skill template by id in the cache and returns its MaxLevel.
            var template = TemplateManager.Instance.FindTemplateFromCache<PokemonSkillTemplate>(skillTemplateId);
            return template.MaxLevel;

        }

        /// <summary>
        /// Adds the newly won pokemon to the inventory first, so that experience entries for them
        /// can be found below. Each experience key is then looked up in the inventory and leveled
        /// through the operator.
        /// </summary>
        internal void ProcessAutoFightTrophy(List<PokemonEntity> newPokemons, Dictionary<Guid, PokemonExpAndLevel> exp)
        {
            foreach (var cEntity in newPokemons)
            {
                Client.CurrentPlayer.PokemonInventory.AddPokemon(cEntity.Id, Entities.Pokemon.FromServer(cEntity));
            }

            foreach (var kv in exp)
            {
                var item = Client.CurrentPlayer.PokemonInventory.Pokemons[kv.Key];

                PokemonOperator op = new PokemonOperator(item);

                int oldFightPoint, newFightPoint;
                uint newExp;
                byte level;
                // The old level is saved so the level-changed event fires only when the experience
                // gain actually changed the level.
                byte oldLevel = item.Level;
                op.IncreaseExperience(Client.CurrentPlayer, kv.Value.AddExp, Game.PlayerLogic.SharedPlayerOperator, out oldFightPoint, out newFightPoint, out newExp, out level);

                if (item.Level != oldLevel)
                    EventSenders.LogicEventHolder.OnPokemonLevelChanged(item.Id);
            }

        }

        /// <summary>
        /// Builds the whole evolution chain of the given template's race, starting from its first
        /// gallery entry rather than from the given stage. It follows NextGalleryId until the link
        /// is null or empty and numbers the stages 1, 2, 3, and so on. Example: a chain A to B to C
        /// yields three entries with levels 1, 2 and 3. A race missing from the map makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public List<PokemonEnvolveRouteInfo> GetPokemonEnvolveRouteInfo(GalleryTemplate template)
        {
            int envolveLevel = 1;

            var galleryId = _firstGalleryByRace[template.RaceId];

            var pokemonTemplate =
                TemplateManager.Instance.FindTemplateFromCache<ServerClientShared.Templates.PokemonTemplate>(galleryId.PokemonTemplateId);
            var first = new PokemonEnvolveRouteInfo()
            {
                EnvolveLevel = envolveLevel++,
                Template = pokemonTemplate,
                IsBlinkEnvolve = false,
            };

            var info = new List<PokemonEnvolveRouteInfo>();
            info.Add(first);

            while (true)
            {
                var next = galleryId.NextGalleryId;
                if (string.IsNullOrEmpty(next))
                {
                    break;
                }
                else
                {
                    galleryId = TemplateManager.Instance.FindTemplateFromCache<GalleryTemplate>(next);

                    pokemonTemplate =
                        TemplateManager.Instance.FindTemplateFromCache<ServerClientShared.Templates.PokemonTemplate>(galleryId.PokemonTemplateId);
                    var one = new PokemonEnvolveRouteInfo()
                    {
                        EnvolveLevel = envolveLevel++,
                        Template =  pokemonTemplate,
                        IsBlinkEnvolve = false,
                    };
                    
                    info.Add(one);
                }
            }

            return info;
        }

        /// <summary>
        /// One stage of an evolution route. Its level can only be set, and it is never read back
        /// through a property. Every entry built in this code has IsBlinkEnvolve set to false.
        /// </summary>
        public class PokemonEnvolveRouteInfo
        {
            private int _evolveLevel;
            private PokemonTemplate _template;
            private bool _isBlinkEnvolve = false;

            public PokemonEnvolveRouteInfo()
            {
            }

            internal int EnvolveLevel { set { _evolveLevel = value; } }
            public PokemonTemplate Template
            {
                get { return _template; }
                internal set { _template = value; }
            }
            public bool IsBlinkEnvolve
            {
                get { return _isBlinkEnvolve; }
                internal set { _isBlinkEnvolve = value; }
            }
        }
        /// <summary>
        /// 能否进入进化界面
        /// </summary>
        /// <param name="pokemon"></param>
        /// <returns></returns>
        public bool CanAccessEvolvePokemonUI(Entities.Pokemon pokemon)
        {
            // As with training, reaching the configured level exactly is enough.
            return pokemon.Level >= OperatorBase.CoreSetting.PokemonEvolveLevelLimited; ;
        }
        /// <summary>
        /// 检查宝可梦是否满足进化条件
        /// </summary>
        /// <param name="pokemon"></param>
        /// <returns></returns>
        public GameErrorCode CanEvolve(Entities.Pokemon pokemon, List<Entities.Pokemon> consumePms)
        {
            // Validates the evolution against the consumed pokemon, the item and pokemon
            // inventories and the calculated server time.
            var op = new PokemonOperator(pokemon);
            var resultCode = op.CanEvolve(
                Game.PlayerLogic.SharedPlayerOperator,
                consumePms,
                Client.CurrentPlayer.ItemInventory,
                Client.CurrentPlayer.PokemonInventory,
                GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());
            return resultCode;
        }
        /// <summary>
        /// 扣除进化所需要的消耗
        /// </summary>
        /// <param name="pokemon"></param>
        /// <param name="consumePms"></param>
        private void EvolveUseResource(Entities.Pokemon pokemon, List<Entities.Pokemon> consumePms)
        {
            // Called only from EvolveCallback, after the server has answered the evolve request.
            var op = new PokemonOperator(pokemon);
            op.EvolveUseResource(Game.PlayerLogic.SharedPlayerOperator, consumePms, Client.CurrentPlayer.ItemInventory,
                Client.CurrentPlayer.PokemonInventory);
        }
        /// <summary>
        /// 进化成功之后的操作
        /// </summary>
        /// <param name="pokemon"></param>
        private void EvolveOnSuccess(Entities.Pokemon pokemon)
        {
            var op = new PokemonOperator(pokemon);
           // The fight-point changes and the target id are written into the fields rather than
           // returned.
           op.EvolveOnSuccess(Game.PlayerLogic.SharedPlayerOperator, out _detaPlayerFightPoint,
                out _detaPlayerDefenseFightPoint, out _evolveId);

            if (PokemonEnvolveAction != null) PokemonEnvolveAction();
        }
        /// <summary>
        /// 根据指定宝可梦的当前等级来计算战力
        /// </summary>
        /// <param name="pokemon"></param>
        /// <returns></returns>
        public PokemonAttribute CalculatePokemonFightAttribute(Entities.Pokemon pokemon)
        {
            var op = new PokemonOperator(pokemon);

            // Uses the pokemon's own template at its current level.
            PokemonAttribute attr = (PokemonAttribute)op.CalculatePokemonFightAttribute(pokemon.Level);
            return attr;
        }
        /// <summary>
        /// 根据制定宝可梦的当前等级和指定的模板来计算战力
        /// </summary>
        /// <param name="pokemon"></param>
        /// <param name="pokemonTemplate"></param>
        /// <returns></returns>
        public PokemonAttribute CalculatePokemonFightAttribute(Entities.Pokemon pokemon, PokemonTemplate pokemonTemplate)
        {
            var op = new PokemonOperator(pokemon);

            // Uses the passed template in place of the pokemon's own, still at the pokemon's
            // current level.
            PokemonAttribute attr = (PokemonAttribute)op.CalculatePokemonFightAttribute(pokemonTemplate, pokemon.Level);
            return attr;
        }
        /// <summary>
        /// 获得宝可梦的战力
        /// </summary>
        /// <returns></returns>
        public uint GetFightPoint(Entities.Pokemon pokemon, PokemonAttribute attribute)
        {
            // Computes fight points from the attribute the caller supplies, not from the pokemon's
            // stored stats.
            var op = new PokemonOperator(pokemon);
            var fightpoint = op.GetFightPoint(attribute);
            return fightpoint;
        }
        /// <summary>
        /// 使用消耗宝可梦进行进化
        /// </summary>
        /// <param name="pokemon"></param>
        /// <param name="consumePms"></param>
        /// <returns></returns>
        public IEnumerator CoEvolve(Entities.Pokemon pokemon, List<Entities.Pokemon> consumePms)
        {
            // Stores the pokemon and consumed list for EvolveCallback, then sends only their ids
            // to the server.
            _pokemon = pokemon;
            List<Guid> guidList = new List<Guid>();
            foreach (Entities.Pokemon consumePm in consumePms)
            {
                guidList.Add(consumePm.Id);
            }
            _consumePokemons = consumePms;
            var _cort = this.StartCoroutine<GameErrorCode>(Network.Pokemon.CoEvolve(pokemon.Id, guidList));
            yield return _cort.ActualCoroutine;
            if (_cort.ReturnValue == GameErrorCode.Success)
            {   
            }
            else
            {
                // A failed request is only logged; the stored fields keep their values.
                DebugTools.DebugLog.LogDebug("[DEBUG] {0}", _cort.ReturnValue);
            }
            // The error code is the last value this iterator yields, so a caller stepping through
            // it can read the result there.
            yield return _cort.ReturnValue;
        }
        /// <summary>
        /// 进化回调函数
        /// </summary>
        /// <param name="response"></param>
        internal void EvolveCallback(Dalnolio.Pokemon.ServerClientShared.Net.Response.EvolveResponse response)
        {
            // Costs are deducted before the evolution is applied, and both use the pokemon stored
            // by CoEvolve. Game money is then overwritten with the server's value instead of being
            // computed locally, and the candidate list is emptied.
            EvolveUseResource(_pokemon, _consumePokemons);
            EvolveOnSuccess(_pokemon);
            Client.CurrentPlayer.GameMoney = response.GameMoney;
            //清空候选列表
            ChoosePokemonList.Clear();
        }

    }
}
