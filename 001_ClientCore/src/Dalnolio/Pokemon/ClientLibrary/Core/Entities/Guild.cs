/*
 * Wraps a shared GuildEntity so that client code can use it through IGuildEntity. Each property
 * reads and writes the wrapped entity directly, with no events or validation. FromServer is the
 * only member that supplies the wrapped entity, since the public constructor attaches none, so a
 * Guild is meant to be obtained from FromServer before its properties are used.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class Guild : IEntity, IGuildEntity
    {
        private GuildEntity _sharedEntity;
        public Guild()
        {
        }

        /// <summary>
        /// The client wrappers for rooms, inventories and mail return true here, but this one
        /// reports whatever value the wrapped entity holds.
        /// </summary>
        public bool IsClientEntity
        {
            get
            {
                return _sharedEntity.IsClientEntity;
            }
        }

        public Guid PresidentId
        {
            get
            {
                return _sharedEntity.PresidentId;
            }

            set
            {
                _sharedEntity.PresidentId = value;
            }
        }

        public ulong TotalContribution
        {
            get
            {
                return _sharedEntity.TotalContribution;
            }

            set
            {
                _sharedEntity.TotalContribution = value;
            }
        }

        public uint JoinInFightPointLimit
        {
            get
            {
                return _sharedEntity.JoinInFightPointLimit;
            }

            set
            {
                _sharedEntity.JoinInFightPointLimit = value;
            }
        }

        public string Title
        {
            get
            {
                return _sharedEntity.Title;
            }

            set
            {
                _sharedEntity.Title = value;
            }
        }

        public Guid Id
        {
            get
            {
                return _sharedEntity.Id;
            }

            set
            {
                _sharedEntity.Id = value;
            }
        }

        /// <summary>
        /// A numeric identifier kept alongside the Guid Id; the wrapped entity stores the two as
        /// separate fields.
        /// </summary>
        public ulong GuildULongId
        {
            get
            {
                return _sharedEntity.GuildULongId;
            }

            set
            {
                _sharedEntity.GuildULongId = value;
            }
        }

        public byte Level
        {
            get
            {
                return _sharedEntity.Level;
            }

            set
            {
                _sharedEntity.Level = value;
            }
        }

        public string Name
        {
            get
            {
                return _sharedEntity.Name;
            }

            set
            {
                _sharedEntity.Name = value;
            }
        }

        public ushort MemberCount
        {
            get
            {
                return _sharedEntity.MemberCount;
            }

            set
            {
                _sharedEntity.MemberCount = value;
            }
        }

        /// <summary>
        /// Uses the given server entity as the backing store for every property of the returned
        /// Guild.
        /// </summary>
        public static Guild FromServer(GuildEntity entity)
        {
            var guildEntity = new Guild
            {
                _sharedEntity = entity,
            };
            return guildEntity;
        }

    }
}
