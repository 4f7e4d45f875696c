/*
 * Boots to the login screen and reaches the game's TemplateManager and PlayerLogic by reflection,
 * since their types live in the game's own assembly.
 */
using System.Collections;
using System.Linq;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>
    /// Templates as the started game holds them: read from the XML data through TemplateManager and TemplateLoader.
    /// </summary>
    [Collection("game")]
    public class TemplateTests
    {
        /// <summary>
        /// Picks the one-parameter FindTemplateFromCache among its overloads, closes it over the
        /// game type named by typeName, and calls it with id.
        /// </summary>
        private static object FindTemplate(GamePlayer player, string typeName, string id)
        {
            var manager = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.TemplateManager"), "Instance");
            var find = manager.GetType().GetMethods().Single(m => m.Name == "FindTemplateFromCache" && m.GetParameters().Length == 1);
            return find.MakeGenericMethod(player.GameType(typeName)).Invoke(manager, new object[] { id });
        }

        [Fact]
        public void TemplatesAreReadWithTheirAttributesListsAndNestedRows()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                var pokemon = FindTemplate(player, "Dalnolio.Pokemon.ServerClientShared.Templates.PokemonTemplate", "pm001");
                Assert.False(string.IsNullOrEmpty((string)player.Get(pokemon, "Name")));
                Assert.Equal("pm001", player.Get(pokemon, "Id"));
                Assert.NotNull(player.Get(pokemon, "EvolveItems"));

                var vipBox = FindTemplate(player, "Dalnolio.Pokemon.ServerClientShared.Templates.VipBoxTemplate", "vipbox01");
                Assert.NotEmpty((IEnumerable)player.Get(vipBox, "Items"));

                var server = FindTemplate(player, "Dalnolio.Pokemon.ClientLibrary.Templates.ServerListTemplate", "server2");
                // The server template's number and enum come from the data: server2 has id 2 and
                // type Hot.
                Assert.Equal(2, player.Get(server, "ServerId"));
                Assert.Equal("Hot", player.Get(server, "ServerType").ToString());

                // item0001 is not a pokemon template id, so looking it up as one gives null.
                Assert.Null(FindTemplate(player, "Dalnolio.Pokemon.ServerClientShared.Templates.PokemonTemplate", "item0001"));
            }
        }

        [Fact]
        public void RandomPlayerNameJoinsAPrefixAndAPostfixOfTheGender()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                var game = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.GameManager"), "Instance");
                var logic = player.Get(game, "PlayerLogic");
                // The female postfixes are read straight from the data's XML, by their gender
                // attribute.
                var femalePostfixes = System.Xml.Linq.XDocument.Load("Data/StreamingAssets/Templates/PlayerNamePostfix.xml")
                    .Root.Elements().Where(e => (string)e.Attribute("gender") == "Female").Select(e => (string)e.Attribute("name")).ToArray();

                // Ten draws with false must each end in one of those female postfixes.
                for (var i = 0; i < 10; i++)
                {
                    var name = (string)player.Invoke(logic, "GetRandomPlayerName", false);
                    Assert.Contains(femalePostfixes, postfix => name.EndsWith(postfix));
                }
            }
        }
    }
}
