/*
 * Holds client-side activity state and wraps activity network requests in coroutines that hand
 * back a GameErrorCode. Init loads the countdown-gift and login-pokemon-gift templates from the
 * template cache into dictionaries keyed by serial number. Server callbacks store raw JSON strings
 * and countdown-gift state. The countdown gift works as a chain: the next template is the one
 * after the highest serial already awarded, and it becomes claimable once its seconds have passed
 * since the last award. Login-pokemon gifts claimed in this session are tracked by serial number,
 * so each lookup returns the next unclaimed one. Init must run before any template lookup, because
 * both dictionaries stay null until then.
 */
using System.Linq;
using System.Security.Authentication;
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// Provides APIs in Activity and limit activity model
    /// </summary>
    public class ActivityOperations : OperationsBase
    {
        private Dictionary<int, ActivityCountdownGiftTemplate> _dictCountdownGiftTemplates = null;
        private Dictionary<int, ActivityLoginPokemonGiftTemplate> _dictLoginPokemonGiftTemplates = null;

        /// <summary>
        /// Serial numbers of login-pokemon gifts claimed here. Entries are added only after a
        /// successful CoGetLoginPokemonGift, and GetSecondDayGiftTemplate skips them.
        /// </summary>
        internal List<int> HasGotSecondDayGiftList = new List<int>();

        /// <summary>
        /// Encoded json string
        /// </summary>
        public string StrJson { get; set; }

        /// <summary>
        /// 端午节活动狂欢数据
        /// </summary>
        public string DragonBoatAwardsJson { get; private set; }

        internal override void Init()
        {
            base.Init();
            StrJson = string.Empty;
            // ToDictionary throws on a duplicate key, so each cached template type needs unique
            // SerialNumber values or Init fails.
            _dictCountdownGiftTemplates = TemplateManager.Instance.FindTemplateFromCache<ActivityCountdownGiftTemplate>().ToDictionary(template => template.SerialNumber);
            _dictLoginPokemonGiftTemplates = TemplateManager.Instance.FindTemplateFromCache<ActivityLoginPokemonGiftTemplate>().ToDictionary(template => template.SerialNumber);
        }

        /// <summary>
        /// Request activities info from server
        /// </summary>
        /// <param name="callback">Callback to handle the response of getting activities info from server</param>
        /// <returns></returns>
        public IEnumerator CoSendGetActivitiesInfoRequest(Action<GameErrorCode> callback)
        {
            // Waits on ActualCoroutine before reading ReturnValue, so the callback always gets the
            // finished network result.
            var coroutine = StartCoroutine<GameErrorCode>(Network.Activity.CoGetActivitiesInfoMation());
            yield return coroutine.ActualCoroutine;

            // The callback is invoked without a null check, so a null callback throws here after
            // the request has already completed.
            callback(coroutine.ReturnValue);
            yield break;
        }


        /// <summary>
        /// Callback of getting activity info from server
        /// </summary>
        /// <param name="json"></param>
        internal void SetActivityDataFromServer(string json)
        {
            StrJson = json;
        }

        /// <summary>
        /// Callback of getting activity info from server
        /// </summary>
        /// <param name="json"></param>
        internal void SetDragonBoatAwardsJson(string json)
        {
            DragonBoatAwardsJson = json;
        }

        /// <summary>
        /// 请求发送领取每日登陆豪礼，首日通关豪礼，累计充值豪礼奖励
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="imei"></param>
        /// <param name="callback"></param>
        public void RequestGetAward(byte type, int id, string imei, Action<GameErrorCode> callback)
        {

            // Returns at once. The outcome reaches the caller only through callback, once the
            // coroutine finishes.
            StartCoroutine(CoSendGetLoginAwardRequest(type, id, imei, callback));
        }

        /// <summary>
        /// 发送领取每日登陆豪礼，首日通关豪礼，累计充值豪礼奖励请求
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="imei"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IEnumerator CoSendGetLoginAwardRequest(byte type, int id, string imei, Action<GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.Activity.CoGetAward(type, id, imei));
            yield return coroutine.ActualCoroutine;

            callback(coroutine.ReturnValue);
            yield break;
        }

        /// <summary>
        /// 请求发送领取端午节活动活动狂欢请求
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="imei"></param>
        /// <param name="callback"></param>
        public void RequestGetDragonBoatAward(byte type, int id, string imei, Action<GameErrorCode> callback)
        {

            StartCoroutine(CoSendGetDragonBoatAwardRequest(type, id, imei, callback));
        }

        /// <summary>
        /// 发送领取端午节活动狂欢请求
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="imei"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IEnumerator CoSendGetDragonBoatAwardRequest(byte type, int id, string imei, Action<GameErrorCode> callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(Network.Activity.CoGetDragonBoatAward(type, id, imei));
            yield return coroutine.ActualCoroutine;

            callback(coroutine.ReturnValue);
            yield break;
        }



        internal CountdownGiftInfo CountdownGiftInfo { get; set; }

        public TimeSpan CountdownGiftRemainTimeSpan()
        {
            // Example: LastAwardTime 10:00, SecondCount 600, server time 10:04 gives 6 minutes. At
            // 10:15 it gives minus 5 minutes, because this value is not clamped at zero.
            var dateTimeNow = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
            var countdownGiftTemplate = GetCountdownGiftTemplate();
            // A null template covers both an unset CountdownGiftInfo and the case where the next
            // serial is missing from the table. This guard is also what keeps the
            // CountdownGiftInfo dereference below from failing.
            if (countdownGiftTemplate == null) {
                return TimeSpan.Zero;
            }

            // Calculate remaining time span
            return CountdownGiftInfo.LastAwardTime.AddSeconds(countdownGiftTemplate.SecondCount) - dateTimeNow;
        }

        public GameErrorCode CheckCanReciveCountdwonGiftClock()
        {
            var countdownGiftTemplate = GetCountdownGiftTemplate();
            if (countdownGiftTemplate == null) {
                return GameErrorCode.EzActivityCountdownGiftNotExist;
            }

            // A positive span means the timer is still running. Zero or negative means the gift is
            // due.
            if (CountdownGiftRemainTimeSpan().TotalSeconds > 0.0) {
                return GameErrorCode.EzActivityCountdownGiftInvalidTime;
            }

            return GameErrorCode.Success;
        }

        public IEnumerator CoGetCountdwonGift()
        {
            var template = GetCountdownGiftTemplate();
            // The template is dereferenced without a check, so callers should confirm
            // CheckCanReciveCountdwonGiftClock returns Success before starting this coroutine.
            var coroutine = StartCoroutine<GameErrorCode>(Network.Activity.CoGetCountdwonGift(10, template.SerialNumber, template.ActivityUniqueId));
            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == GameErrorCode.Success) {
            } else {
                DebugLog.LogDebug("[DEBUG] GetCountdwonGift returned {0}.", coroutine.ReturnValue);
            }

            // The error code is yielded as the final value, following the same pattern as the
            // network coroutines read through StartCoroutine<GameErrorCode>.
            yield return coroutine.ReturnValue;
        }

        internal void GetCountdwonGiftCallback(DateTime dateTime)
        {
            // The template must be resolved before the serial is added to HasAwardedActivityList.
            // After the add, GetCountdownGiftTemplate would return the following gift instead.
            var countdownGiftTemplate = GetCountdownGiftTemplate();
            CountdownGiftInfo.HasAwardedActivityList.Add(countdownGiftTemplate.SerialNumber);
            CountdownGiftInfo.LastAwardTime = dateTime;

            // The same TemplateId is looked up in three template tables. If several match, the
            // later check wins: equipment over pokemon over item.
            var pokemonItemTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(countdownGiftTemplate.TemplateId);
            var pokemonTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(countdownGiftTemplate.TemplateId);
            var playerEquipmentTemplate = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>(countdownGiftTemplate.TemplateId);
            string name = string.Empty;

            if (pokemonItemTemplate != null) {
                name = pokemonItemTemplate.Name;
            }

            if (pokemonTemplate != null) {
                name = pokemonTemplate.Name;
            }

            if (playerEquipmentTemplate != null) {
                name = playerEquipmentTemplate.Name;
            }

            // The tip appears only when some table matched. Example: name Potion with Count 3
            // gives the text 获得 Potion +3, which is passed through the @_ extension before
            // formatting.
            if (name != string.Empty)
                UIManager.Instance.ShowAttributeChangeTipBox(string.Format("获得 {0} +{1}".@_(), name, countdownGiftTemplate.Count), Color.green, 2);

        }

        public ActivityCountdownGiftTemplate GetCountdownGiftTemplate()
        {
            if (CountdownGiftInfo != null) {
                int sn = 0;

                // Example: awarded [1,3,2] is sorted descending to [3,2,1], so sn becomes 4; an
                // empty list gives 1. The sort reorders the shared list in place, and gaps below
                // the highest serial are never revisited.
                if (CountdownGiftInfo.HasAwardedActivityList.Count == 0) {
                    sn = 1;
                } else {
                    CountdownGiftInfo.HasAwardedActivityList.Sort((int left, int right) => { return right - left; });
                    sn = CountdownGiftInfo.HasAwardedActivityList[0] + 1;
                }

                // A missing key means the chain is exhausted, for example after the last serial
                // has been awarded, and the method returns null.
                if (_dictCountdownGiftTemplates.ContainsKey(sn)) {
                    return _dictCountdownGiftTemplates[sn];
                }
            }

            return null;
        }



        public ActivityLoginPokemonGiftTemplate GetSecondDayGiftTemplate()
        {
            if (_dictLoginPokemonGiftTemplates == null) return null;
            if (!(_dictLoginPokemonGiftTemplates.Count > 0)) return null;
            // With claims recorded, this returns the first dictionary entry whose key is
            // unclaimed, and null once every key is claimed.
            if (HasGotSecondDayGiftList != null && HasGotSecondDayGiftList.Count > 0) {
                foreach (KeyValuePair<int, ActivityLoginPokemonGiftTemplate> keyValue in _dictLoginPokemonGiftTemplates) {
                    if (HasGotSecondDayGiftList.Contains(keyValue.Key)) {
                        continue;
                    }
                    return keyValue.Value;
                }
                return null;
            }
            // With nothing claimed, this returns the first value in dictionary enumeration order,
            // the same entry the loop would pick.
            return _dictLoginPokemonGiftTemplates.Values.ElementAt(0);
        }

        public TimeSpan SecondDayGiftRemainTimeSpan()
        {
            TimeSpan ReturnValueRes;

            // The deadline is midnight at the start of the day after account creation. Example:
            // created at 15:30, checked at 20:00 the same day, leaves 4 hours.
            var dt = Client.CurrentPlayer.CreateTime;
            var dtDateTime = dt.Date;
            ReturnValueRes = (dtDateTime.AddDays(1) - GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());
            // The result is clamped so it never goes negative after the deadline, unlike
            // CountdownGiftRemainTimeSpan.
            return ReturnValueRes < TimeSpan.Zero ? TimeSpan.Zero : ReturnValueRes;
        }

        public IEnumerator CoGetLoginPokemonGift()
        {
            var template = GetSecondDayGiftTemplate();
            Coroutine<GameErrorCode> coroutine = null;
            // The template is not null-checked. Once every serial is in HasGotSecondDayGiftList,
            // GetSecondDayGiftTemplate returns null and this line throws.
            coroutine = StartCoroutine<GameErrorCode>(Network.Activity.CoGetLoginPokemonGift(11, template.SerialNumber, template.ActivityUniqueId));

            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == GameErrorCode.Success) {
                // Recording the serial makes the next GetSecondDayGiftTemplate call move on to the
                // following gift. The list is only held in memory.
                HasGotSecondDayGiftList.Add(template.SerialNumber);
            } else {
                DebugLog.LogDebug("[DEBUG] GetCountdwonGift returned {0}.", coroutine.ReturnValue);
            }

            yield return coroutine.ReturnValue;
        }
    }
}
