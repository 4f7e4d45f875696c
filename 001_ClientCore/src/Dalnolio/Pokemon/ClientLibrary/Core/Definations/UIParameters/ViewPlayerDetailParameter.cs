/*
 * Carries what a player-detail screen needs: the player entity, whether it is the viewer, whether
 * it is online, whether it is blacklisted, and whether attack information is shown.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class ViewPlayerDetailParameter : IUIParameter
    {
        /// <summary>
        /// Typed as the interface, so a client BasePlayer or any other IBasePlayerEntity can be
        /// passed in.
        /// </summary>
        private IBasePlayerEntity _player;
        /// <summary>
        /// Set by the caller; nothing here compares Player with the current player.
        /// </summary>
        private bool _isSelf;
        private bool _isOnline;
        private bool _isInBlackList;
        private Action<Guid> _buttonHandler;
        private bool _isViewAttackInfo;

        public IBasePlayerEntity Player
        {
            get { return _player; }
            set { _player = value; }
        }

        public bool IsSelf
        {
            get { return _isSelf; }
            set { _isSelf = value; }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set { _isOnline = value; }
        }

        public bool IsInBlackList
        {
            get { return _isInBlackList; }
            set { _isInBlackList = value; }
        }

        public Action<Guid> ButtonAction
        {
            get { return _buttonHandler; }
        }

        public bool IsViewAttackInfo
        {
            get { return _isViewAttackInfo; }
            set { _isViewAttackInfo = value; }
        }
        
    }
}
