/*
 * Client-side friend features: each server request runs as a coroutine that waits on the network
 * layer's wrapped result and hands its GameErrorCode to a caller-supplied callback, while separate
 * result methods take server responses and rebuild the lists, tree data and reward values cached
 * here. Request and result methods meet through fields: GetFriendTreeInfo stores the id that
 * FriendTreeInfoResult reads, and StealFruit passes on what StealFruitResult stored. Tree actions
 * go through one shared TreeOperator, rebuilt whenever own or friend tree data arrives. MyTreeInfo
 * must have put the player's own tree into AllFriendsTreeInfo before a friend's tree or
 * CreatTreeOperator can be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Utilities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// Holds the friend state for the current player; instances are set up through Init, and
    /// callers read the public lists after the matching result method has run.
    /// </summary>
    public class FriendOperations : OperationsBase
    {
        #region Field
        
        // 尝试发送请求的最大尝试次数
        private const int MaxTryTimes = 5; 
        
        // 玩家的好友列表
        public List<Friend> MyFriendsList { get; set; }

        // 所有好友树的信息,key:好友,value",Tree" 
        public Dictionary<System.Guid, Tree> AllFriendsTreeInfo { get; private set; }

        // 申请好友列表
        public List<ApplyFriend> BeAppliedFriendsList { get; private set; }

        // 推荐好友列表
        public List<Friend> RecommendFriendsList { get; private set; }
        
        // 书的成长记录
        public TreeGrowth GrowthRecord { get; private set; }

        // 此人的树上信息
        public Tree TreeInfomation { get; private set; }

        // 今日偷过了多少次
        public int StealHistoryCount { get; private set; }

        // 玩家进攻或防守的精灵信息
        public List<Entities.Pokemon> AttackOrDefensePokemonsInfo { get; private set; }

        // 玩家详情精灵列表
        public List<Entities.Pokemon> PlayerDetailsPokemonsInfoList { get; private set; }

        // 玩家详情属性列表--拜访玩家详情的属性列表.
        public PokemonAttribute PlayerAttribute { get; private set; }

        // 玩家详情装备列表--玩家详情装备列表
        public Dictionary<PlayerEquipmentPart, PlayerEquipment> PlayerDetailsEquipmentEntities { get; private set; }

        // 收果时数据信息
        public GatherBerryResponse GatherBerryInfo { get; private set; }

        // 搜索时数据信息
        public GetSearchFriendResponse SearchFriendResultInfo { get; private set; }

        // 黑名单列表
        public List<BasePlayer> ViewBlacklistList { get; private set; }

        private int _recommendCount = 0;  // 刷新次数
        private int _maxRecommendCount = 5;  // 最大刷新次数
        private TreeOperator _sharedTreeOperation;
        private int _reTryTimes = 5;  // 尝试次数
        /// <summary>
        /// Target of the latest GetFriendTreeInfo call; FriendTreeInfoResult uses it to pick that
        /// friend's entry out of the response.
        /// </summary>
        private Guid _currentFriendId;

        /// <summary>
        /// The last steal reward as stored by StealFruitResult, keyed by item key with the count
        /// per key; StealFruit hands this dictionary to its callback.
        /// </summary>
        private Dictionary<string, short> StealBerries = new Dictionary<string, short>();
        /// <summary>
        /// Steal count and game money from the last StealBerryResponse, passed to the StealFruit
        /// callback together with StealBerries.
        /// </summary>
        private int stealCount = 0; 
        private ulong stealMoney = 0; 
        /// <summary>
        /// Handle of the ripe-time timer event registered by SetRemainTreeRipeTime; Guid.Empty
        /// means no registration has been made yet.
        /// </summary>
        private Guid _countdownGetSericeId = Guid.Empty;
        /// <summary>
        /// Title last received through PlayerNewTitleFromServer; CoSetPlayerTitle passes this
        /// value, not its own argument, to its callback.
        /// </summary>
        private string newSigniture;
        #endregion

        #region Property
        // 新的申请好友的数量
        public uint NewApplyFriendCount { get; set; }

        // 好友树距离成熟的剩余时间
        public TimeSpan RemainTreeRipeTime { get; set; }
        #endregion

        #region Method
        /// <summary>
        /// Creates the list and dictionary instances the result methods later clear and refill,
        /// after base setup runs; AllFriendsTreeInfo is not created here but only in MyTreeInfo.
        /// </summary>
        internal override void Init()
        {
            base.Init();

            MyFriendsList = new List<Friend>();
            BeAppliedFriendsList = new List<ApplyFriend>();
            RecommendFriendsList = new List<Friend>();
            ViewBlacklistList = new List<BasePlayer>();
            RemainTreeRipeTime = new TimeSpan();

            AttackOrDefensePokemonsInfo = new List<Entities.Pokemon>();
            PlayerDetailsPokemonsInfoList = new List<Entities.Pokemon>();
            PlayerDetailsEquipmentEntities = new Dictionary<PlayerEquipmentPart, PlayerEquipment>();
        }

        // 当前使用的树操作符
        public TreeOperator SharedTreeOperator
        {
            // Null until MyTreeInfo or FriendTreeInfoResult builds an operator; WaterTreeResult,
            // GatherFruit, GatherFruitResult and StealFruitResult call through it and throw
            // NullReferenceException before that.
            get { return _sharedTreeOperation; }
        }

        /// <summary>
        /// 检查能否进入好友系统
        /// </summary>
        public bool CanAccessFriendUI()
        {
            // Compares the current player's level with the configured unlock level, inclusive:
            // with an unlock level of 10, a level-10 player gets true and a level-9 player false.
            return SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Level >= OperatorBase.CoreSetting.ActiveFriendSystemLevel;
        }

        /// <summary>
        /// 获取好友列表(仅请求列表)
        /// </summary>
        public void GetFriendList(Action<GameErrorCode> callback)
        {
            // Starts the coroutine itself, so callers need not run an enumerator; the callback is
            // invoked without a null check and must not be null.
            base.StartCoroutine(CoGetFriendFromSever(callback));
        }

        /// <summary>
        /// 从服务器协程获取好友列表
        /// </summary>
        private IEnumerator CoGetFriendFromSever(Action<GameErrorCode> callback)
        {
            // StartCoroutine<T> returns a wrapper; yielding its ActualCoroutine waits until the
            // network call ends, and only then is ReturnValue read for the callback.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoGetFriendRequest());
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 从服务器接收响应到好友列表--自己的好友列表中的每个元素为服务器响应的每个FriendEntity
        /// </summary>
        public void SetMyFriendListFromSever(GetFriendsResponse response)
        {
            // Both lists are cleared first so a repeated response replaces the old friends instead
            // of appending duplicates.
            MyFriendsList.Clear();
            SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.FriendList.Clear();

            // Keeps MyFriendsList (full Friend objects) and the current player's FriendList (ids
            // only) in the same order and size, one entry per FriendEntity in the response.
            foreach (var item in response.Friends)
            {
                MyFriendsList.Add(Friend.FromServer(item));
                SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.FriendList.Add(item.PlayerEntity.Id);
            }
        }

        /// <summary>
        /// 从服务器获取推荐好友列表
        /// </summary>
        public IEnumerator CoGetRecommendFriendFromSever(Action<GameErrorCode> callback)
        {
            // Unlike GetFriendList, this returns the enumerator, so nothing is sent until the
            // caller starts it as a coroutine.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoGetRecommendFriend());
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 从服务器接收响应到推荐好友列表
        /// </summary>
        public void GetRecommendResult(GetRecommendFriendsResponse response)
        {
            // Replaces the recommended list contents on the same list instance, so holders of
            // RecommendFriendsList see the new entries.
            RecommendFriendsList.Clear();

            foreach (var item in response.Friends)
            {
                RecommendFriendsList.Add(Friend.FromServer(item));
            }
        }

        /// <summary>
        /// 检查是否可以继续刷新
        /// </summary>
        public bool IsCanGetMore()
        {
            // True while _recommendCount is below _maxRecommendCount; with the starting values 0
            // and 5 this returns true.
            if (_recommendCount < _maxRecommendCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region 请求好友申请列表
        /// <summary>
        /// 请求申请好友列表.
        /// </summary>         
        public IEnumerator GetApplyFriendList(Action<GameErrorCode> callback)
        {
            // Only waits for the request and reports its code; the applicants list changes in
            // FirstAddApplyFriendList.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoGetApplyFriend());
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 第一次添加申请好友列表
        /// </summary>
        public void FirstAddApplyFriendList(GetApplyFriendsResponse response)
        {
            // Clears before filling, so each call leaves exactly the applicants from this
            // response.
            BeAppliedFriendsList.Clear();

            foreach (var item in response.BeAppliedFriends)
            {
                BeAppliedFriendsList.Add(Entities.ApplyFriend.FromServer(item));
            }
        }
        #endregion

        #region 检查是否可以请求加该玩家为好友           
        /// <summary>
        /// 检查是否可以请求加该玩家为好友
        /// </summary>
        /// <returns>The can apply friend state.</returns>
        /// <param name="friend">Friend.</param>
        public GameErrorCode CheckCanApplyFriendState(BasePlayer friend)
        {
            // Passes the current player's remaining daily apply count with the target to the
            // shared FriendOperator rule check and returns its code unchanged.
            return FriendOperator.CheckCanApplyFriend(SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.ApplyFriendCount, friend);
        }
        #endregion

        #region 申请好友     
        /// <summary>
        /// 申请好友
        /// </summary>
        public IEnumerator ApplyFriend(Guid friendId, Action<GameErrorCode, GameObject> callback, GameObject go)
        {
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoApplyFriend(friendId));
            yield return response.ActualCoroutine;

            // On success the target id is recorded in the player's applied list before the change
            // event fires, so event handlers already see it.
            if (response.ReturnValue == GameErrorCode.Succeed)
            {
                SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.AppliedFriendList.Add(friendId);
                LogicEventHolder.OnApplyFriendChanged();
            }

            // This is the only request here that checks its callback for null; the GameObject
            // argument is passed back untouched so the caller can find which UI element started
            // the request.
            if (callback != null)
            {
                callback(response.ReturnValue, go);
            }
        }

        /// <summary>
        /// The count is narrowed to byte, so it has to fit in 0 to 255; in an unchecked context 256
        /// would be stored as 0.
        /// </summary>
        internal void ApplyFriendResult(int count)
        {
            // 更新该角色剩余(每日)可申请次数
            SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.ApplyFriendCount = (byte)count;
        }
        #endregion

        #region 拒绝好友
        /// <summary>
        /// 拒绝好友
        /// </summary>         
        public IEnumerator RejectFriend(Guid friendId, Action<GameErrorCode> callback)
        {
            // Only the result code is reported; no local list is touched here.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoRejectFriend(friendId));
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }
        #endregion

        #region 同意好友

        /// <summary>
        /// 同意好友
        /// </summary>
        public IEnumerator AgreeFriend(BasePlayer player, Action<GameErrorCode> callback)
        {
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoAgreeFriend(player.Id));
            yield return response.ActualCoroutine;
            // On success the applicant is turned into a FriendEntity stamped with the computed
            // server time and appended to MyFriendsList; only MyFriendsList changes in this
            // method.
            if (response.ReturnValue == GameErrorCode.Succeed)
            {
                var friend = Friend.FromServer(
                    FriendEntity.FromIBasePlayerEntity(player, GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime()));    // 将申请好友转换为好友
                MyFriendsList.Add(friend);
            }
            callback(response.ReturnValue);
        }
        #endregion

        #region 删除好友
        /// <summary>
        /// 删除好友
        /// </summary>
        public IEnumerator DeleteFriend(Guid Id, Action<GameErrorCode> callback)
        {
            // On success the friend leaves MyFriendsList and the player's id list, then the change
            // event fires; the callback runs in every case.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoDeleteFriend(Id));
            yield return response.ActualCoroutine;

            if (response.ReturnValue == GameErrorCode.Succeed)
            {
                DeleteFriendItemFromList(Id);
                SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.FriendList.Remove(Id);
                LogicEventHolder.OnFriendListChanged();
            }
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 从好友列表删除好友数据
        /// </summary>
        public bool DeleteFriendItemFromList(Guid id)
        {
            // Linear search by player id; the method returns right after the first removal, so the
            // count cached before the loop never indexes past the shortened list.
            int count = MyFriendsList.Count;
            for (int i = 0; i < count; i++)
            {
                if (id == MyFriendsList[i].PlayerEntity.Id)
                {
                    MyFriendsList.Remove(MyFriendsList[i]);
                    return true;
                }
            }

            // False means the id was not a friend; CoDragToBlacklist uses this to decide whether
            // the friend list and its event need updating.
            return false;
        }
        #endregion

        #region 搜索好友
        /// <summary>
        /// 搜索好友
        /// </summary>
        public IEnumerator SearchFriend(string name, Action<GameErrorCode> callback)
        {
            // The search result arrives separately through SearchResult, which keeps the whole
            // response object.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoSearchFriend(name));
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 搜索好友,服务器直接返回(点击搜索直接显示的)玩家.
        /// </summary>
        public void SearchResult(GetSearchFriendResponse response)
        {
            SearchFriendResultInfo = response;
        }
        #endregion

        #region 好友进攻防守精灵部分

 
        #region 请求查看进攻防守精灵信息
        /// <summary>
        /// 请求查看进攻防守精灵信息
        /// </summary>
        public IEnumerator ViewPokemons(Guid Id, bool attack, Action<GameErrorCode> callback)
        {
            // The attack flag selects which of the target's sides is requested; PokemonsResult
            // fills AttackOrDefensePokemonsInfo with the answer.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoViewPokemons(Id, attack));
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 请求精灵生成精灵实体，且添加
        /// </summary>
        public void PokemonsResult(List<PokemonEntity> Pokemons)
        {
            // The list is cleared and refilled in place, so the previous player's pokemons never
            // mix with the new ones.
            AttackOrDefensePokemonsInfo.Clear();
            foreach (var item in Pokemons)
            {
                AttackOrDefensePokemonsInfo.Add(Entities.Pokemon.FromServer(item));
            }
        }
        #endregion

        #region 查看玩家详情
        /// <summary>
        /// 查看玩家详情
        /// </summary>
        /// <returns>The view player details info.</returns>
        /// <param name="Id">Identifier.</param>
        public IEnumerator CoViewPlayerDetailsInfo(Guid Id, Action<GameErrorCode> callback)
        {
            // The result is delivered separately to ViewPlayerDetailsInfoResult.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoViewPlayerDetailsInfo(Id));
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 查看玩家详情结果,详情中有精灵 和装备.
        /// </summary>
        /// <param name="pokemons">精灵列表</param>
        /// <param name="equipments">装备列表</param>
        /// <param name="playerAttribute">属性</param>
        public void ViewPlayerDetailsInfoResult(List<PokemonEntity> pokemons, Dictionary<PlayerEquipmentPart, PlayerEquipmentEntity> equipments, PokemonAttribute playerAttribute)
        {
            // Both collections are cleared before filling; since the equipment source is itself a
            // dictionary, its keys are unique and Add cannot meet a duplicate.
            PlayerDetailsPokemonsInfoList.Clear();
            PlayerDetailsEquipmentEntities.Clear();

            foreach (var item in pokemons)
            {
                PlayerDetailsPokemonsInfoList.Add(Entities.Pokemon.FromServer(item));
            }
        
            foreach (var item in equipments)
            {
                PlayerDetailsEquipmentEntities.Add(item.Key, PlayerEquipment.FromServer(item.Value));
            }

            // The attribute object is stored as received, replacing the previous player's value.
            PlayerAttribute = playerAttribute;
        }
        #endregion
        #endregion

        #region 树部分

        #region 获取好友(我的)树的信息
        /// <summary>
        /// 浇水
        /// </summary>
        public IEnumerator WaterTree(Guid id, Action<GameErrorCode> callback)
        {
            // Sends the watering request; WaterTreeResult applies the effect to the shared
            // operator.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoWaterTree(id));
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 使用树协同操作符对树进行操作
        /// </summary>
        public void WaterTreeResult()
        {
            // Applies watering at the computed server time, not the device clock, so local timing
            // stays in step with the server.
            SharedTreeOperator.WaterTree(GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());
        }


        /// <summary>
        /// 请求获取树的信息,这个方法是点击自己头像时调用的.
        /// </summary>
        /// <returns>The my tree information.</returns>
        /// <param name="id">Identifier.</param>
        public IEnumerator GetMyTreeInformation(Guid id, Action<GameErrorCode> callback)
        {
            // Hands the current MyFriendsList to the network call together with the id.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoGetFriendTreeInformation(id, MyFriendsList));
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 获取树的结果,这个方法是点击自己树的信息调用的。
        /// </summary>
        /// <param name="response">Response.</param>
        public void MyTreeInfo(GetTreeInformationResponse response)
        {
            // A new dictionary replaces the old one on each call, so trees missing from this
            // response are dropped.
            AllFriendsTreeInfo = new Dictionary<Guid, Tree>();//树的信息集

            foreach (var item in response.Trees)
            {
                AllFriendsTreeInfo.Add(item.Key, Tree.FromServer(item.Value));
            }

            // Own-tree state is rebuilt only if the response holds the current player's tree: the
            // operator gets the own tree, a template for the player's level and null as the friend
            // tree.
            if (response.Trees.ContainsKey(SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id))//如果服务器响应结果中，包含了当前玩家ID
            {
                _sharedTreeOperation = new TreeOperator(
                    AllFriendsTreeInfo[Client.CurrentPlayer.Id],
                    GetFriendTreeTempByTemplateId(Client.CurrentPlayer.Level), null);

                TreeInfomation = AllFriendsTreeInfo[SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id];
                // Restarts the ripe countdown from the tree's remaining time and takes today's
                // steal count from the same own-tree entry.
                SetRemainTreeRipeTime(TreeInfomation.RemainRipeTime);

                StealHistoryCount = AllFriendsTreeInfo[SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id].TodayStealCount;
            }

            // With the own tree missing, the remaining time counts as zero and no notification is
            // scheduled.
            var now = AllFriendsTreeInfo.ContainsKey(Client.CurrentPlayer.Id) ? AllFriendsTreeInfo[Client.CurrentPlayer.Id].RemainRipeTime : TimeSpan.Zero;
            if (now > TimeSpan.Zero)
            {
                // The push time uses the device clock: a remaining time of 2 hours schedules the
                // notice 2 hours from the local now.
                DateTime time = DateTime.Now.Add(now);
                Client.PlatformFunctions.AddNotificationPush(NotificationTypes.FriendTree, "果实成熟".@_(), time.ToTimestamp(), 0);     
            }
        }
        #endregion

        #region 获取其他好友的树的信息
        /// <summary>
        /// 请求获取好友的树的信息
        /// </summary>
        /// <returns>The friend tree information.</returns>
        /// <param name="MyId">My identifier.</param>
        /// <param name="FriendId">我玩家--Friend identifier.</param>
        public IEnumerator GetFriendTreeInfo(Guid MyId, Guid FriendId, Action<GameErrorCode> callback)
        {
            // Stored before the request so FriendTreeInfoResult can select this friend from the
            // response.
            _currentFriendId = FriendId;

            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoGetFriendTreeInformation(MyId, _currentFriendId));
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 点击好友头像，获取其他好友的树的信息响应
        /// </summary>
        /// <param name="response">Response.</param>
        public void FriendTreeInfoResult(GetTreeInformationResponse response)
        {
            // Nothing changes unless the response contains the friend stored by GetFriendTreeInfo;
            // the new operator pairs the own tree already in AllFriendsTreeInfo with the friend's
            // tree and a template chosen by the friend's level.
            if (response.Trees.ContainsKey(_currentFriendId))
            {
                _sharedTreeOperation = new TreeOperator(
                        AllFriendsTreeInfo[SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id],
                        GetFriendTreeTempByTemplateId(response.Trees[_currentFriendId].PlayerLevel),
                        Entities.Tree.FromServer(response.Trees[_currentFriendId]));//获取公共树操作属性

                if (AllFriendsTreeInfo != null)
                {
                    // 好友树的信息集更新该项
                    AllFriendsTreeInfo[_currentFriendId] = Entities.Tree.FromServer(response.Trees[_currentFriendId]);
                }
                
                // The viewed tree becomes the friend's, so TreeInfomation no longer describes the
                // player's own tree after this call.
                TreeInfomation = AllFriendsTreeInfo[_currentFriendId];
            }
        }
        #endregion

        #region 树方法

        /// <summary>
        /// 创建树的操作符
        /// </summary>
        /// <returns>The tree operator.</returns>
        /// <param name="friendtree">Friendtree.</param>
        public TreeOperator CreatTreeOperator(Tree friendtree, int friendlevel)
        {
            // Reads the own tree from AllFriendsTreeInfo, so MyTreeInfo must have run with the own
            // tree present; the returned operator is not stored as the shared one.
            return new TreeOperator(AllFriendsTreeInfo[SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.Id], 
                //这里获取的是本人
                GetFriendTreeTempByTemplateId(friendlevel), friendtree);
        }

        /// <summary>
        /// 获取树模板列表中玩家等级属性
        /// </summary>
        /// <returns>The tree template by template identifier.</returns>
        /// <param name="level">Level.</param>
        public FriendTreeTemplate GetFriendTreeTempByTemplateId(int level)
        {
            //获取树模板列表
            IEnumerable<FriendTreeTemplate> friendTreeList = SingletonMonoBehaviourBase<TemplateManager>.
                Instance.FindTemplateFromCache<FriendTreeTemplate>();

            // Returns the first cached template, in enumeration order, whose upper limit is above
            // the level: with limits 10, 20, 30 in that order, level 15 gets the 20 template, and
            // level 30 gets null.
            foreach (var item in friendTreeList)
            {
                //遍历树模板列表，找到树形模板--模板信息中，Player等级属性大于自己Player等级属性.
                if (item.PlayerLevelUpperLimit > level)
                {
                    return item;//返回树模板.
                }
            }

            return null;
        }
        #endregion

        #region 收果部分
        /// <summary>
        /// 收果
        /// </summary>
        public GameErrorCode GatherFruit()
        {
            // Only the shared operator's local check is used; no request is sent here.
            var response = SharedTreeOperator.CheckCanGatherBerry();//检查是否可以收货

            // Any failing code from the check is reported as CanNotRipe, so callers cannot tell
            // other reasons apart.
            return response == Dalnolio.Pokemon.ServerClientShared.Definations.GameErrorCode.Succeed ? GameErrorCode.Succeed : GameErrorCode.CanNotRipe;//可以收果则返回成功，否则返回未成熟
        }
       
        #region 收果方法
        /// <summary>
        /// 收果发送request
        /// </summary>
        public IEnumerator SendGatherFruitMsgToSever(Action<GameErrorCode> callback)
        {
            // Sends the harvest request; rewards are applied in GatherFruitResult.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoGatherFruit());
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 收果结果
        /// </summary>
        public void GatherFruitResult(GatherBerryResponse response)
        {
            // The operator's tree is updated before the rewards are added to the inventory and
            // money.
            SharedTreeOperator.GatherBerry();

            GatherBerryInfo = response;
            //收果添加道具列表
            foreach (var item in GatherBerryInfo.Berries)
            {
                // Each berry key is added with its count to the current player's inventory.
                Client.CurrentPlayer.ItemInventory.AddItem(item.Key, item.Value);
            }
            //然后增加金币的值
            GameManager.Instance.PlayerLogic.SharedPlayerOperator.IncreaseGameMoney(response.IncreasedGameMoney, response.IncreasedGameMoney, LogEventTypes.GameMoneyChangeReasons.DaShangHarvest);

        }
        #endregion
        #endregion

        #region 偷果
        /// <summary>
        /// 偷果
        /// </summary>
        public IEnumerator StealFruit(Guid id,Action<Dictionary<string, short>, int, ulong, GameErrorCode> callback)
        {
            // StealFruitResult fills the reward fields, and the callback receives whatever they
            // hold when the request ends.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoStealFruit(id));
            yield return response.ActualCoroutine;

            if (response.ReturnValue == GameErrorCode.Succeed)
            {
                // The local steal count rises only on success and stops at the configured maximum:
                // with a maximum of 3, a count of 3 stays 3.
                if (StealHistoryCount < OperatorBase.CoreSetting.MaxStealTreeCount)
                {
                    StealHistoryCount++;
                }
            }

            callback(StealBerries, stealCount, stealMoney, response.ReturnValue);
        }

        /// <summary>
        /// 偷果结果
        /// </summary>
        /// <returns>The fruit result.</returns>
        /// <param name="response">Response.</param>
        public void StealFruitResult(StealBerryResponse response)
        {
            // The response dictionary itself is kept as the new StealBerries, replacing the
            // previous steal's values.
            StealBerries = response.Berries;
            stealCount = response.StealCount;
            stealMoney = response.IncreasedGameMoney;

            foreach (var item in StealBerries)
            {
                Client.CurrentPlayer.ItemInventory.AddItem(item.Key, item.Value);
            }

            // The operator is told the number of distinct berry keys, not the summed counts,
            // narrowed to byte.
            SharedTreeOperator.StealFruit(GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime(), (byte)StealBerries.Count);

            //偷完增加金币
            GameManager.Instance.PlayerLogic.SharedPlayerOperator.IncreaseGameMoney(response.IncreasedGameMoney, response.IncreasedGameMoney, LogEventTypes.GameMoneyChangeReasons.DaShangHarvest);
        }

        #endregion

        #region 成长记录
        /// <summary>
        /// 请求树的成长记录
        /// </summary>
        public IEnumerator SendTreeGrowthRecordRequest(Action<GameErrorCode> callback)
        {
            // The record is stored by GetTreeGrowthRecord when the response arrives.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoGetTreeGrowthRecord());
            yield return response.ActualCoroutine;
            callback(response.ReturnValue);
        }

        /// <summary>
        /// 服务器树的成长记录的响应
        /// </summary>
        /// <param name="response">Get tree growth record response.</param>
        internal void GetTreeGrowthRecord(GetTreeGrowthRecordResponse response)
        {
            // Replaces any earlier record with the converted server record.
            GrowthRecord = TreeGrowth.FromServer(response.GrowthRecord);//服务器返回的成长记录
        }


        #endregion



        /// <summary>
        /// 设置树成熟的剩余时间，并注册成熟事件
        /// </summary>
        public void SetRemainTreeRipeTime(TimeSpan timeSpan)
        {
            // Cancels any earlier countdown so only one ripe event stays registered.
            if (_countdownGetSericeId != Guid.Empty)
            {
                GameManager.Instance.ServerTimerLogic.CancelEvent(_countdownGetSericeId);
            }
            // Reset before the new time is stored, so the tree counts as unripe until the event
            // fires again.
            TreeIsRipe = false;
            RemainTreeRipeTime = timeSpan;

            // Only a negative time fires at once; zero is not below zero, so it registers an event
            // at the current server time.
            if (RemainTreeRipeTime.TotalSeconds < 0)
            {
                TreeRipeEvent();
            }
            else
            {
                // The due time is the computed server time plus the remaining seconds, passed with
                // a one-day TimeSpan; the returned handle is kept for later cancellation.
                _countdownGetSericeId = GameManager.Instance.ServerTimerLogic.RegisterServerTimerEvent(Game.ServerTimerLogic.
                    GetCaculatedServerTime().AddSeconds(RemainTreeRipeTime.TotalSeconds), new TimeSpan(1, 0, 0, 0), TreeRipeEvent
                );
            }
        }

        #region 获取玩家是否时成熟
        /// <summary>
        /// 当设置树成熟时间时调用此方法，也有可能为0时间才会调用该方法
        /// </summary>
        public void TreeRipeEvent()
        {
            // The event is raised before TreeIsRipe is set, so handlers reading TreeIsRipe during
            // it still see false.
            LogicEventHolder.OnPlayerTreeRipe();
            TreeIsRipe = true;
        }
        #endregion

        #region 获取玩家是否是成熟状态
        /// <summary>
        /// Set to false by SetRemainTreeRipeTime and to true by TreeRipeEvent.
        /// </summary>
        public bool TreeIsRipe { get; set; }
        #endregion

        #region 黑名单请求
     

        /// <summary>
        /// 获得黑名单请求
        /// </summary>
        public void GetBlacklistRequest(Action<GameErrorCode> callback)
        {
            // Starts the coroutine itself; the list is filled by SetBlacklistFromSever.
            base.StartCoroutine(CoGetBlacklistFromSever(callback));
        }

        private IEnumerator CoGetBlacklistFromSever(Action<GameErrorCode> callback)
        {
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoViewBlacklistRequest());
            yield return response.ActualCoroutine;

            callback(response.ReturnValue);
        }

        /// <summary>
        /// 获得黑名单响应
        /// </summary>
        /// <param name="response">Response.</param>
        internal void SetBlacklistFromSever(ViewBlacklistResponse response)
        {
            // Clears and refills in place, so the list holds only the players in this response.
            ViewBlacklistList.Clear();
            foreach (var item in response.Blacklist)
            {
                ViewBlacklistList.Add(BasePlayer.FromServer(item));
            }
        }

        #region 拖黑名单&移除黑名单
        public IEnumerator CoDragToBlacklist(Guid id, Action<GameErrorCode> callback)
        {
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoDragToBlacklistRequest(id));
            yield return response.ActualCoroutine;

            // On success the id joins the player's blacklist; the friend list and its change event
            // are updated only if the player was a friend.
            if (response.ReturnValue == GameErrorCode.Succeed)
            {
                SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.AddBlacklistPlayerId(id);
                if (DeleteFriendItemFromList(id))
                {
                    SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.FriendList.Remove(id);
                    LogicEventHolder.OnFriendListChanged();
                }
            }
            callback(response.ReturnValue);
        }

        public IEnumerator CoRemoveFromBlacklist(Guid id, Action<GameErrorCode> callback)
        {
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoRemoveFromBlacklistRequest(id));
            yield return response.ActualCoroutine;

            // Only the blacklist id is removed; the player is not added back as a friend.
            if (response.ReturnValue == GameErrorCode.Succeed)
            {
                SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.DeleteBlacklistPlayerId(id);
            }

            callback(response.ReturnValue);
        }
        #endregion

        #region 玩家寄语
        public IEnumerator CoSetPlayerTitle(string newStr, Action<GameErrorCode, string> callback)
        {
            // The callback gets the title last stored by PlayerNewTitleFromServer together with
            // the result code.
            var response = StartCoroutine<GameErrorCode>(Network.Friend.CoUpdatePlayerTitle(newStr));
            yield return response.ActualCoroutine;
            callback(response.ReturnValue, newSigniture);
        }

        internal void PlayerNewTitleFromServer(string newTitle)
        {
            // 获取新的玩家寄语
            newSigniture = newTitle;
        }
        #endregion
        #endregion
        #endregion
        #endregion
    }
}
