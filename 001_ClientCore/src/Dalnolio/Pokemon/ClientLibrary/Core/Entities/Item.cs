/*
 * Holds an item's numeric id, template id and count, and resolves its PokemonItemTemplate from the
 * TemplateManager cache once, in the constructor. Template cannot be set again afterward, so later
 * changes to the public TemplateId field leave it unchanged.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    using ServerClientShared.Templates;
    using ServerClientShared.Definations;
using ServerClientShared.Entities;
using ClientLibrary.Core.Extensions;
using ClientLibrary.Core.Events;
using static ClientLibrary.Core.Events.EventSenders;
using ClientLibrary.Core.Managers;
using ClientLibrary.Core.DebugTools;
    using ServerClientShared.Entities.Entity;

    public class Item
    {
        public uint Id;

        public string TemplateId;

        public int Count;

        public PokemonItemTemplate Template { get; private set; }

        public Item(uint pid, string ptemplateid, int pcount)
        {
            Id = pid;
            TemplateId = ptemplateid;
            Count = pcount;
            Template = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonItemTemplate>(ptemplateid);
        }
    }
}
