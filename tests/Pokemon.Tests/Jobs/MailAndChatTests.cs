/*
 * Checks the mailbox and the chat of a client against the shared game server, reading the client's
 * screen lines and the server's world. Messages from other players are made directly in the world
 * by OtherPlayerSays, or sent by a second client in the same process. CellOf finds the chat cell
 * that shows a given text, so later steps can click or compare that cell. TipAfterClick reads a
 * tip box before it goes away. The tests that involve two clients control each client's clock with
 * Engine.Idle or RunFramesUntil, so that a message is delivered while the receiver runs no frames.
 */
using System;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Stubs.GameServer;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class MailAndChatTests
    {
        private const string GamePath = GameServer.GamePath;
        private readonly GameFixture _game;

        public MailAndChatTests(GameFixture game)
        {
            _game = game;
        }

        private PlayerState ServerPlayer(string name)
        {
            // Looks the player up by name under the game path, inside WithWorld.
            return _game.Server.WithWorld(world => world.FindPlayerByName(GamePath, name));
        }

        /// <summary>Another player on the server (made in the world) whose message reaches the chat.</summary>
        private PlayerState OtherPlayerSays(ChatChannel channel, string text, Guid receiverId)
        {
            // Creates a whole account and player in the world, so the message has a real sender
            // whose details can be opened and who can be blacklisted.
            return _game.Server.WithWorld(world =>
            {
                var name = AccountAndPlayerTests.NewPlayerName();
                var account = world.CreateAccount(name, "secret");
                var other = world.CreatePlayer(account, GamePath, name, world.Templates.Find("Player", "player02"));
                // The message is dated one minute back, so it is already older than the receiver's
                // login. Passing Guid.Empty as the receiver is used for the public channels; the
                // private test passes the player's own id.
                world.ChatMessages.Add(new MessageEntity
                {
                    Sender = ChatCommands.BasePlayerOf(other.Entity),
                    ReceiverId = receiverId,
                    SendTime = DateTime.Now.AddMinutes(-1),
                    Channel = channel,
                    Message = text
                });
                return other;
            });
        }

        /// <summary>The chat cell showing the message TEXT ("wcieMessageList/ItemN/").</summary>
        private static string CellOf(GamePlayer player, string text)
        {
            // Single throws unless exactly one message label shows the text, so each text passed
            // in must be unique on screen.
            var line = player.Lines("/_messageLabel").Single(l => l.Contains("\"" + text + "\""));
            // A dump line looks like "…wcieMessageList/Item3/_messageLabel  label \"text\"".
            // Cutting from "wcieMessageList/" and removing the label part leaves
            // "wcieMessageList/Item3/", which is the prefix that sibling elements such as "Frame"
            // or "_playerNameAndIdLabel" are appended to.
            return line.Substring(line.IndexOf("wcieMessageList/", StringComparison.Ordinal)).Replace("_messageLabel  label \"" + text + "\"", string.Empty);
        }

        /// <summary>The tip the last action showed (it shows for 2 s, so read right after the click).</summary>
        private static string TipAfterClick(GamePlayer player, string path)
        {
            // A plain Click followed by 15 frames, rather than Act, keeps the game clock well
            // inside the tip's 2 s.
            player.Click(path);
            player.Frames(15);
            return player.Lines("TipBox/Label").Single();
        }

        [Fact]
        public void TheMailBoxReadsDeletesTakesOneMailsAttachmentsTakesAllAndDeletesAll()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                // Idling the client for 31 s lets the mail check run, so the main menu's mail tip
                // sprite appears.
                player.InvokeStatic("UnityEngine.Engine", "Idle", 31.0);
                player.RunUntilStable();
                Assert.Single(player.Lines("UI_MainMenu/TipMailUISprite"));

                player.Act(p => p.Click("ButtonMail"));
                // Only the LblName line of each mail row is counted, so there is one entry per
                // mail.
                var titles = player.Lines("WcieMails/Item").Where(l => l.Contains("/LblName")).ToArray();
                Assert.Equal(3, titles.Length);
                Assert.Contains("新手礼包", titles[0]);
                Assert.Contains("游戏公告", titles[2]);

                player.Act(p => p.Click("WcieMails/Item0"));
                player.Act(p => p.Click("DetailBox/BtnClose"));
                player.Act(p => p.Click("WcieMails/Item2"));
                Assert.Contains("每日21点竞技场结算。", player.Lines("DetailBox/LblContent").Single());
                // After the gift mail with attachments was opened and closed, the announcement
                // must show an empty attachment grid.
                Assert.Empty(player.Lines("GrdAttarchment/")); // not the previous mail's attachments
                // Opening a mail marks it read on the server.
                Assert.True(ServerPlayer(name).Mails.Single(m => m.Title == "游戏公告").HasRead);

                player.Act(p => p.Click("DetailBox/BtnDelete"));
                Assert.Equal(2, player.Lines("WcieMails/Item").Count(l => l.Contains("/LblName")));
                Assert.Equal(2, ServerPlayer(name).Mails.Count);

                player.Act(p => p.Click("WcieMails/Item0"));
                // Taking the attachments of the gift mail shows gold at 105000 and marks its two
                // attachments as got. The button then turns disabled, and the server adds 2 of
                // item0001 to the 3 the player had.
                player.Act(p => p.Click("DetailBox/BtnGetAll"));
                Assert.Contains("\"105000\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                Assert.Equal(2, player.Lines("GrdAttarchment/").Count(l => l.Contains("/SprGot")));
                Assert.Contains("button (disabled)", player.Lines("DetailBox/BtnGetAll").First());
                Assert.Equal(3 + 2, ServerPlayer(name).Entity.ItemInventory.Items["item0001"].Count);

                player.Act(p => p.Click("DetailBox/BtnClose"));
                // "Get all" on the list takes the remaining attachments of every mail. The
                // diamonds shown are then 150.
                player.Act(p => p.Click("BtnGetAllMail"));
                Assert.Contains("\"150\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                Assert.True(ServerPlayer(name).Mails.All(m => m.HasGetAttachment));

                player.Act(p => p.Click("BtnDeleteAllMail"));
                Assert.Empty(player.Lines("WcieMails/Item"));
                Assert.Empty(ServerPlayer(name).Mails);

                // A second "delete all" with no mails left is refused with a tip.
                Assert.Contains("无可删除邮件", TipAfterClick(player, "BtnDeleteAllMail"));
            }
        }

        [Fact]
        public void AMailWhosePokemonsDoNotFitTheBagIsNotTaken()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                _game.Server.WithWorld(world =>
                {
                    // The mail is built by hand with a new id from the world, and carries 50
                    // copies of one Pokemon, which is more than the bag holds.
                    var mail = new MailEntity { Id = world.NextMailId(), Title = "精灵礼包", Content = "", Sender = "系统", MailType = "System", SendTime = DateTime.Now };
                    mail.Pokemons.AddRange(Enumerable.Repeat("pm001", 50));
                    // Inserting the mail at index 0 makes it the first row, Item0, in the list.
                    world.FindPlayerByName(GamePath, name).Mails.Insert(0, mail);
                    return mail;
                });
                player.Act(p => p.Click("ButtonMail"));
                player.Act(p => p.Click("WcieMails/Item0"));

                Assert.Contains("宠物包裹已满，请先清理宠物包裹再领取", TipAfterClick(player, "DetailBox/BtnGetAll"));
                // The refusal leaves the attachments on the server untaken.
                Assert.False(ServerPlayer(name).Mails[0].HasGetAttachment);
            }
        }

        [Fact]
        public void AMessageSentOnAChannelIsListedAndAnEmptyOneIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonChat"));
                player.Act(p => p.Click("tglServer"));
                // The text carries the player's unique name, so CellOf finds exactly one cell.
                player.Act(p => p.Type("iptMessage", "hello " + name));
                player.Act(p => p.Click("btnSendMessage"));

                var cell = CellOf(player, "hello " + name);
                // The sender's row shows the name with the level; a new player is level 1.
                Assert.Contains("\"" + name + " 1级\"", player.Lines(cell + "_playerNameAndIdLabel").Single());
                var sent = _game.Server.WithWorld(world => world.ChatMessages.Last(m => m.Sender.Name == name));
                Assert.Equal(ChatChannel.Server, sent.Channel);

                // A message of spaces only is taken as empty. The server keeps exactly the one
                // earlier message from this sender.
                player.Act(p => p.Type("iptMessage", "   "));
                Assert.Contains("不能发送空消息", TipAfterClick(player, "btnSendMessage"));
                Assert.Equal(1, _game.Server.WithWorld(world => world.ChatMessages.Count(m => m.Sender.Name == name)));

                player.Act(p => p.Click("btnExit"));
                player.Act(p => p.Click("ButtonChat"));
                player.Act(p => p.Click("tglServer"));
                // After the chat is closed and opened again, the message is shown in the same cell
                // as before.
                Assert.Equal(cell, CellOf(player, "hello " + name));
            }
        }

        [Fact]
        public void AMessageFromAnotherHostShowsAtOnceWhenTheReceiverStoodIdleLongerThanItsDelay()
        {
            using (var receiver = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                // the receiver runs no frame while the sender enters and sends, nor for 11 s more: its clock goes on
                var text = "hello from " + AccountAndPlayerTests.NewPlayerName();
                // The sender is disposed before the receiver runs again, so the message is on the
                // server while the receiver has run no frame.
                using (var sender = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
                {
                    sender.Act(p => p.Click("ButtonChat"));
                    sender.Act(p => p.Click("tglServer"));
                    sender.Act(p => p.Type("iptMessage", text));
                    sender.Act(p => p.Click("btnSendMessage"));
                }
                // Idling the receiver for 11 s moves its clock past its chat delay, so its next
                // frames fetch the new message at once.
                receiver.InvokeStatic("UnityEngine.Engine", "Idle", 11.0);
                receiver.Act(p => p.Click("ButtonChat"));
                receiver.Act(p => p.Click("tglServer"));
                Assert.True(receiver.Lines("/_messageLabel").Any(l => l.Contains("\"" + text + "\"")), receiver.Show());
            }
        }

        [Fact]
        public void AMessageSentWhileTheReceiversHostWaitsForACommandShowsInItsOpenChat()
        {
            using (var receiver = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                receiver.Act(p => p.Click("ButtonChat"));
                receiver.Act(p => p.Click("tglServer"));
                var text = "hello from " + AccountAndPlayerTests.NewPlayerName();
                var waited = TimeSpan.Zero;
                // the host waits 20 s for a command (its real clock skipped ahead as far as each wait asks); the other host sends meanwhile
                UnityPlayer.Program.RunFramesUntil(receiver, wait =>
                {
                    if (waited == TimeSpan.Zero)
                        using (var sender = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
                        {
                            sender.Act(p => p.Click("ButtonChat"));
                            sender.Act(p => p.Click("tglServer"));
                            sender.Act(p => p.Type("iptMessage", text));
                            sender.Act(p => p.Click("btnSendMessage"));
                        }
                    receiver.InvokeStatic("UnityEngine.Engine", "Idle", wait.TotalSeconds);
                    waited += wait;
                    return waited.TotalSeconds >= 20;
                });
                Assert.True(receiver.Lines("/_messageLabel").Any(l => l.Contains("\"" + text + "\"")), receiver.Show());
            }
        }

        [Fact]
        public void AChatOfMoreMessagesThanItsEightCellsShowsTheNewest()
        {
            // Ten texts made unique by a new name each are put into the world channel before the
            // player enters.
            var texts = Enumerable.Range(1, 10).Select(i => "line " + i + " " + AccountAndPlayerTests.NewPlayerName()).ToArray();
            foreach (var text in texts)
                OtherPlayerSays(ChatChannel.World, text, Guid.Empty);
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonChat"));
                // Only the eight newest texts are shown, so the first two are skipped, and they
                // appear in the order they were sent.
                Assert.Equal(texts.Skip(2), texts.Where(text => player.Lines("\"" + text + "\"").Any()));
            }
        }

        [Fact]
        public void ATooLongMessageAndOneSentTooSoonAfterTheLastAreRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonChat"));
                // The text is 101 characters long, over the length the chat accepts.
                player.Act(p => p.Type("iptMessage", new string('a', 101)));
                Assert.Contains("字数太多了", TipAfterClick(player, "btnSendMessage"));

                player.Act(p => p.Type("iptMessage", "first"));
                // The send is done with plain Click and Frames (30 frames) rather than Act, so
                // that little game time passes before "second" is sent.
                player.Click("btnSendMessage");
                player.Frames(30);
                player.Type("iptMessage", "second");
                Assert.Contains("发送太频繁了", TipAfterClick(player, "btnSendMessage"));
                // Only "first" reached the server: both the too-long text and the text sent too
                // soon were refused.
                Assert.Equal(new[] { "first" }, _game.Server.WithWorld(world =>
                    world.ChatMessages.Where(m => m.Sender.Name == name).Select(m => m.Message).ToArray()));
            }
        }

        [Fact]
        public void ASendersDetailsPutHimOnTheBlacklistWhoseMessagesNoLongerReachThePlayerShowItAndRemoveHim()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            var other = OtherPlayerSays(ChatChannel.World, "hi all", Guid.Empty);
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonChat"));
                var cell = CellOf(player, "hi all");

                // Clicking the frame of the sender's cell opens that player's details.
                player.Act(p => p.Click(cell + "Frame"));
                Assert.Contains("\"" + other.Entity.Name + "\"", player.Lines("UI_ViewPlayerDetails/Name").Single());

                player.Act(p => p.Click("MoveBlackButton"));
                Assert.Contains("确认将此人加入黑名单？", player.Lines("MessageBox/Message").Single());
                player.Act(p => p.Click("MessageBox/BtnOK"));
                // Confirming the blacklist closes the details and stores the sender's id in the
                // player's blacklist on the server.
                Assert.Empty(player.Lines("UI_ViewPlayerDetails"));
                Assert.Contains(other.Id, ServerPlayer(name).Entity.Blacklist);
                _game.Server.WithWorld(world =>
                {
                    // A further message from the blacklisted sender is put into the world
                    // directly; after the chat is opened again, it must not be shown.
                    world.ChatMessages.Add(new MessageEntity { Sender = ChatCommands.BasePlayerOf(other.Entity), SendTime = DateTime.Now, Channel = ChatChannel.World, Message = "blocked" });
                    return 0;
                });
                player.Act(p => p.Click("btnExit"));
                player.Act(p => p.Click("ButtonChat"));
                Assert.Empty(player.Lines("\"blocked\""));

                player.Act(p => p.Click(cell + "Frame"));
                Assert.Contains("\"已拉黑\"", player.Lines("MoveBlackButton/Label").Single());
                player.Act(p => p.Click("MoveBlackButton"));
                // While the sender is blacklisted, the blacklist button shows its blacklisted
                // label and opens no confirmation box.
                Assert.Empty(player.Lines("MessageBox/Message"));
                player.Act(p => p.Click("RemoveBlackButton"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                Assert.Empty(player.Lines("RemoveBlackButton"));
                Assert.Contains("\"拉黑\"", player.Lines("MoveBlackButton/Label").Single());
                // Removing the sender hides the remove button, restores the blacklist label and
                // empties the blacklist on the server.
                Assert.Empty(ServerPlayer(name).Entity.Blacklist);
            }
        }

        [Fact]
        public void TheMainMenusChatHintIsHiddenAndAPrivateMessageShowsTheChatsPrivateHint()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                Assert.Empty(player.Lines("UI_MainMenu/TipChatUIGo"));
                // The private message is addressed to this player's server id.
                OtherPlayerSays(ChatChannel.Private, "psst", ServerPlayer(name).Id);

                player.Act(p => p.Click("ButtonChat"));
                // Opening the chat shows its hint sprite; switching to the private tab clears the
                // hint and lists "psst" there.
                Assert.Single(player.Lines("UI_Chat/sprHint"));

                player.Act(p => p.Click("tglPrivate"));
                Assert.Empty(player.Lines("UI_Chat/sprHint"));
                Assert.Single(player.Lines("/_messageLabel"), l => l.Contains("\"psst\""));
            }
        }
    }
}
