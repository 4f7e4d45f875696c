/*
 * Records countdown gift claims: the last award time and the ids of activities already awarded, a
 * list the constructor starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 倒计时礼包领取情况
    /// </summary>
    public class CountdownGiftInfo
    {
        public CountdownGiftInfo()
        {
            HasAwardedActivityList = new List<int>();
        }

        public DateTime LastAwardTime { get; set; }

        public List<int> HasAwardedActivityList { get; set; }
    }
}
