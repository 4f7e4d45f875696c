/*
 * One row of the recommended guild list. SetData finds the labels and wires the join button on
 * first use, then shows the numeric id, level, name and member count. It also keeps the guild's
 * Guid and the caller's join handler. Tapping join only passes that Guid back to the handler.
 */
using System;
using UnityEngine;

using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.Guild
{
    /// <summary>
    /// One row of the recommended guild list (UIRecommendGuild): shows a guild and joins it when its button is tapped.
    /// </summary>
    public class GuildListItem : ExtendedMonoBehaviour
    {
        private UILabel _lblId;
        private UILabel _lblLevel;
        private UILabel _lblName;
        private UILabel _lblMemberCount;

        private Guid _guildId;
        private Action<Guid> _joinClicked;

        public void SetData(Guid guildId, ulong guildULongId, byte level, string guildName, ushort memberCount, ushort maxMemberCount, Action<Guid> joinClicked)
        {
            InitializeComponents();

            _guildId = guildId;
            _joinClicked = joinClicked;

            _lblId.text = guildULongId.ToString();
            _lblLevel.text = string.Format("Lv.{0}", level);
            _lblName.text = guildName;
            // Shows current over maximum, e.g. 12 members of 30 gives "12/30".
            _lblMemberCount.text = string.Format("{0}/{1}", memberCount, maxMemberCount);
        }

        private void InitializeComponents()
        {
            // _lblId doubles as the initialised flag: once set, later SetData calls skip the
            // lookups, so the join delegate is added only once.
            if (_lblId != null) return;

            _lblId = transform.Find("lblId").GetComponent<UILabel>();
            _lblLevel = transform.Find("lblLevel").GetComponent<UILabel>();
            _lblName = transform.Find("lblName").GetComponent<UILabel>();
            _lblMemberCount = transform.Find("lblMemberCount").GetComponent<UILabel>();

            var btnJoin = transform.Find("btnJoin").GetComponent<UIButton>();
            // Clearing first drops any delegates the prefab carried, leaving OnJoinClicked as the
            // only handler.
            btnJoin.onClick.Clear();
            btnJoin.onClick.Add(new EventDelegate(OnJoinClicked));
            btnJoin.transform.Find("Label").GetComponent<UILabel>().text = _("加入");
        }

        private void OnJoinClicked()
        {
            // A null handler makes the tap do nothing.
            if (_joinClicked != null) _joinClicked(_guildId);
        }
    }
}
