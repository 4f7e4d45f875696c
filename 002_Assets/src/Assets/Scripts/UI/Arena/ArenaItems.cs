/*
 * One cell reused by two arena lists: the challenge list, filled by UpdateData from an opponent,
 * and the battle-record list, filled by UpdateDataRecordMsg from a fight record. Each fill sets
 * one of EnemyInfo or RecordInfo and nulls the other, so a cell always holds exactly one source.
 * Each fill also clears the icon until SetIcon supplies a texture.
 */
using System;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Assets.Scripts.UI.Arena
{
    /// <summary>
    /// 竞技场挑战列表和战斗记录列表的一格
    /// </summary>
    internal class ArenaItems : ExtendedMonoBehaviour
    {
        public UITexture texIcon;
        public UILabel lblName;
        public UILabel lblLevel;
        public UILabel lblRank;
        public UILabel lblFightPoint;
        public UILabel lblRecord;
        public UILabel lblTime;

        //挑战按钮（FightWithPlayer/Fighting）
        public GameObject FightWithPlayer;

        /// <summary>
        /// 挑战列表中的对手
        /// </summary>
        public BasePlayer EnemyInfo { get; private set; }

        /// <summary>
        /// 战斗记录
        /// </summary>
        public FightWithPlayerEntity RecordInfo { get; private set; }

        /// <summary>
        /// 挑战列表：显示对手
        /// </summary>
        public void UpdateData(BasePlayer enemy, bool canFight)
        {
            EnemyInfo = enemy;
            RecordInfo = null;
            // Clearing the texture keeps a reused cell from showing the previous player's icon
            // until SetIcon is called.
            texIcon.mainTexture = null;

            lblName.text = enemy.Name;
            lblLevel.text = string.Format(_("等级：{0}"), enemy.Level);
            lblRank.text = string.Format(_("排名 {0}"), enemy.ArenaRank);
            lblFightPoint.text = string.Format(_("战斗力：{0}"), enemy.TotalFightPoint);
            lblRecord.text = string.Empty;
            lblTime.text = string.Empty;
            // The challenge button shows only when the caller allows fighting; record cells always
            // hide it.
            FightWithPlayer.SetActive(canFight);
        }

        /// <summary>
        /// 战斗记录列表：显示一场战斗
        /// </summary>
        public void UpdateDataRecordMsg(FightWithPlayerEntity record)
        {
            RecordInfo = record;
            EnemyInfo = null;
            texIcon.mainTexture = null;

            var enemy = record.Enemy;
            lblName.text = enemy.Name;
            lblLevel.text = string.Format(_("等级：{0}"), enemy.Level);
            // An unchanged rank shows once; a change shows both, e.g. 12 then 8 gives "排名 12 → 8".
            lblRank.text = record.PreviousRank == record.CurrentRank
                ? string.Format(_("排名 {0}"), record.CurrentRank)
                : string.Format(_("排名 {0} → {1}"), record.PreviousRank, record.CurrentRank);
            lblFightPoint.text = string.Format(_("战斗力：{0}"), enemy.TotalFightPoint);

            // Picks one of four texts by role and result: as attacker, a won or lost challenge; as
            // defender, a defence that held or failed.
            var format = record.IsAttacker
                ? (record.IsWin ? _("你挑战了{0}，胜利") : _("你挑战了{0}，失败"))
                : (record.IsWin ? _("{0}挑战了你，防守成功") : _("{0}挑战了你，防守失败"));
            lblRecord.text = string.Format(format, enemy.Name);
            lblTime.text = TimeAgo(record.Time);
            FightWithPlayer.SetActive(false);
        }

        public void SetIcon(Texture2D tex)
        {
            texIcon.mainTexture = tex;
        }

        //记录的时间是距今多久
        private static string TimeAgo(TimeSpan time)
        {
            // Uses the largest whole unit: 2.7 days gives "2 天前" and 5.5 hours gives "5 小时前".
            // Under an hour, 30 seconds floors to 0 minutes but is raised to "1 分钟前".
            if (time.TotalDays >= 1)
                return string.Format(_("{0} 天前"), Math.Floor(time.TotalDays));
            if (time.TotalHours >= 1)
                return string.Format(_("{0} 小时前"), Math.Floor(time.TotalHours));
            return string.Format(_("{0} 分钟前"), Math.Max(1, Math.Floor(time.TotalMinutes)));
        }
    }
}
