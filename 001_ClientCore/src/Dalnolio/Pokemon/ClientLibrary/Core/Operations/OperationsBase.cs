/*
 * Pairs a monster's hit points with its contest mob template, and gives operation components a
 * base that holds the client, network and game singletons. Subclasses must call Init before using
 * Client, Network or Game, since these stay null until then.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class MonsterInfo
    {
        private long _hp;

        private PokemonContestMobTemplate _template;

        public MonsterInfo()
        {
        }

        /// <summary>
        /// Copies the hit points, then looks up the template again in the template cache by the
        /// source template's id, so the source and its template must be non-null.
        /// </summary>
        public MonsterInfo(MonsterInfo monster)
        {
            Hp = monster.Hp;
            Template = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonContestMobTemplate>(monster.Template.Id);
        }

        /// <summary>
        /// Stores the cached template found by template.Id, which may not be the instance passed
        /// in.
        /// </summary>
        public MonsterInfo(long hp, PokemonContestMobTemplate template)
        {
            Hp = hp;
            Template = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonContestMobTemplate>(template.Id);
        }

        public long Hp { get => _hp; set => _hp = value; }

        public PokemonContestMobTemplate Template { get => _template; set => _template = value; }
    }

    public class OperationsBase : ExtendedMonoBehaviour
    {
        protected NetworkManager Network;
        protected ClientApplication Client;
        protected GameManager Game;

        internal virtual void Init()
        {
            Client = SingletonMonoBehaviourBase<ClientApplication>.Instance;
            Network = SingletonMonoBehaviourBase<NetworkManager>.Instance;
            Game = SingletonMonoBehaviourBase<GameManager>.Instance;
        }

        protected void ProcessGameErrorCode(GameErrorCode err)
        {
            // None means success; any other code is only logged, not thrown, so callers keep
            // running.
            if (err == GameErrorCode.None) return;

            DebugLog.LogError("[ERROR] Request failed, server returned {0}", err);
        }
    }
}
