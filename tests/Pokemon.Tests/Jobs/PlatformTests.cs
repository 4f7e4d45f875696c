/*
 * Checks the client's platform-facing parts: the avatar upload and its cache, CD-key exchange, the
 * sound setting, video playback, camera and audio-listener wiring, the SDK's callbacks, and the
 * debug HUD. Most checks reach into the running game by reflection. Instance reads a type's static
 * Instance, and Get or Invoke walk dotted member paths on game objects. Logged searches the
 * client's log for messages that the stubbed engine and SDK write. The last test uses PlayTwice to
 * compare what the client keeps across two logins.
 */
using System;
using System.IO;
using System.Linq;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class PlatformTests
    {
        private readonly GameFixture _game;

        public PlatformTests(GameFixture game)
        {
            _game = game;
        }

        private static object Instance(GamePlayer player, string typeName)
        {
            // Resolves the type by its full name in the game and reads its static Instance member.
            return player.Get(player.GameType(typeName), "Instance");
        }

        /// <summary>Clicks and runs a few frames: the 2 s tip is still up.</summary>
        private static bool Logged(GamePlayer player, string text)
        {
            // A substring match on any logged message; ClearLog can be used to drop earlier lines
            // first.
            return player.Log.Any(line => line.Message.Contains(text));
        }

        [Fact]
        public void AnAvatarPickedFromTheAlbumIsUploadedSavedAndShownAgainFromItsCache()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                var id = (Guid)player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer.Id");
                // The server names the uploaded icon "1_" followed by the player's id and ".png",
                // and this is also the name of the file in the client's cache.
                var iconId = "1_" + id + ".png";
                player.Act(p => p.Click("AvatorUITexture"));
                // Before the change, the details show the default avatar texture.
                Assert.Contains("texture icon_player01", player.Lines("UI_ViewPlayerDetails/Texture").Single());

                // In this build the photo button picks a picture and uploads it. The details, the
                // main menu, the client's current player and the server's saved player must all
                // show the new icon id.
                player.Act(p => p.Click("ChangePhotoButton"));
                Assert.Contains("texture 1_" + id, player.Lines("UI_ViewPlayerDetails/Texture").Single());
                Assert.Contains("texture 1_" + id, player.Lines("UI_MainMenu/AvatorUITexture").Single());
                Assert.Equal(iconId, player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer.AvatarIconId"));
                var saved = _game.Server.WithWorld(world => world.FindPlayer(id).Entity.AvatarIconId);
                Assert.Equal(iconId, saved);
                Assert.True(File.Exists(player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Utilities.GamePath"), "AssetBundlePath") + "/PlayerIconCache/" + iconId));

                // the server no longer has the picture: the screen shows it from the cache
                _game.Server.WithWorld(world => world.Avatars.Remove(iconId));
                player.Act(p => p.Click("CloseDetailsButton"));
                Assert.Empty(player.Lines("UI_ViewPlayerDetails"));
                player.Act(p => p.Click("AvatorUITexture"));
                Assert.Contains("texture 1_" + id, player.Lines("UI_ViewPlayerDetails/Texture").Single());
            }
        }

        [Fact]
        public void ACdKeyIsExchangedOnceAndAnEmptyOrWrongKeyIsRefused()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonGift"));
                Assert.Contains("\"礼包兑换\"", player.Lines("CdKeyPopup/Window/TitleBg/lblTitle").Single());

                // An empty key and a wrong key are each refused with a tip; after the wrong key,
                // the popup is closed.
                Assert.Contains("请先输入兑换码", player.TipAfterClick("CdKeyPopup/Window/btnOk"));
                player.Act(p => p.Type("iptCDKey", "PIKA2016"));
                Assert.Contains("兑换码错误", player.TipAfterClick("CdKeyPopup/Window/btnOk"));
                Assert.Empty(player.Lines("CdKeyPopup"));

                player.Act(p => p.Click("ButtonGift"));
                // Spaces around the key are ignored, so this exchange succeeds.
                player.Act(p => p.Type("iptCDKey", " PIKA2015 "));
                Assert.Contains("兑换成功，请检查邮件领取", player.TipAfterClick("CdKeyPopup/Window/btnOk"));

                player.Act(p => p.Click("ButtonGift"));
                // Repeating the key in lower case is reported as already used, so keys are matched
                // without regard to case.
                player.Act(p => p.Type("iptCDKey", "pika2015"));
                Assert.Contains("兑换码已被使用", player.TipAfterClick("CdKeyPopup/Window/btnOk"));
                player.Act(p => p.Click("ButtonGift"));
                player.Act(p => p.Click("CdKeyPopup/Window/btnCancel"));
                Assert.Empty(player.Lines("CdKeyPopup"));
            }
        }

        [Fact]
        public void TheSoundToggleSwitchesTheMusicAndTheSettingIsKept()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                var audio = Instance(player, "Dalnolio.Pokemon.ClientLibrary.Core.Managers.AudioManager");
                Assert.Contains("toggle on", player.Lines("UI_MainMenu/ChkAudio").Single());

                player.Act(p => p.Click("UI_MainMenu/ChkAudio"));
                Assert.Contains("toggle off", player.Lines("UI_MainMenu/ChkAudio").Single());
                Assert.Equal(false, player.Invoke(audio, "GetMusicIsOpen"));
                // The setting is stored in PlayerPrefs as MusicState. The default of 1 passed here
                // shows that 0 was really written.
                Assert.Equal(0, player.InvokeStatic("UnityEngine.PlayerPrefs", "GetInt", "MusicState", 1));
                // Turning the sound off also sets the UI sound volume to 0, and turning it on sets
                // it back to 1.
                Assert.Equal(0f, player.Get(player.PluginsAssembly.GetType("NGUITools"), "soundVolume"));

                player.Act(p => p.Click("UI_MainMenu/ChkAudio"));
                Assert.Contains("toggle on", player.Lines("UI_MainMenu/ChkAudio").Single());
                Assert.Equal(true, player.Invoke(audio, "GetMusicIsOpen"));
                Assert.Equal(1f, player.Get(player.PluginsAssembly.GetType("NGUITools"), "soundVolume"));
            }
        }

        [Fact]
        public void AVideoPlaysFullScreenUntilTappedAndItsPlayerGoesAway()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                var platform = Instance(player, "Assets.Scripts.Platform.PlatformFunctions");
                var url = (string)player.Invoke(platform, "GetUrlForWWW", "/sdcard/intro.mp4");
                // A local path becomes a file URL.
                Assert.Equal("file:///sdcard/intro.mp4", url);
                player.Invoke(platform, "PlayVideo", url, null);
                player.Frames(1);
                // The stubbed handheld API logs how the movie was played.
                Assert.True(Logged(player, "Handheld: movie file:///sdcard/intro.mp4 played full screen, ended by a tap"));
                var go = player.InvokeStatic("UnityEngine.GameObject", "Find", "VideoPlayer");
                Assert.NotNull(go);
                // After playing, the object named VideoPlayer remains, but its VideoPlayer
                // component has been removed.
                Assert.Null(player.Invoke(go, "GetComponent", player.GameType("Assets.Scripts.Platform.VideoPlayer")));
            }
        }

        [Fact]
        public void TheCameraManagerFindsTheUiCameraAndAScenesCameraCarriesTheAudioListener()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                var cameras = Instance(player, "Dalnolio.Pokemon.ClientLibrary.Core.Managers.CameraManager");
                var uiCamera = player.Get(cameras, "UICamera");
                Assert.NotNull(uiCamera);
                // The UI camera is the game object named "Camera".
                Assert.Equal("Camera", player.Get(uiCamera, "gameObject.name"));

                var scenes = Instance(player, "Dalnolio.Pokemon.ClientLibrary.Core.Managers.SceneManager");
                var scene = Activator.CreateInstance(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Scenes.MainScene"));
                var listener = player.Get(Instance(player, "Dalnolio.Pokemon.ClientLibrary.Core.Managers.AudioManager"), "_audioListenerObject.transform");
                // The scene manager's SceneInitializing and SceneUnloading events are raised by
                // hand with a new MainScene, without loading a scene.
                player.Invoke(player.Get(scenes, "SceneInitializing"), "Invoke", scene);
                var main = player.Get(cameras, "MainCamera");
                Assert.Same(uiCamera, main);
                // On initializing, the main camera is the UI camera, and the audio manager's
                // listener is parented to that camera's transform; on unloading, the listener is
                // detached.
                Assert.Same(player.Get(main, "transform"), player.Get(listener, "parent"));
                player.Invoke(player.Get(scenes, "SceneUnloading"), "Invoke", scene);
                Assert.Null(player.Get(listener, "parent"));
            }
        }

        [Fact]
        public void TheSdksLogoutLoginSwitchUserAndExitCallbacksReachTheGamesHandling()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                Assert.True(Logged(player, "InitSDK result: init success"));
                // The current user's label is saved, so the switch can be checked by comparing the
                // label afterwards.
                var user = player.Lines("NormalLogin/lblCurrentUser").Single();
                player.ClearLog();
                player.Act(p => p.Click("btnChangeUser"));
                Assert.True(Logged(player, "Logout result: logout success"));
                Assert.True(Logged(player, "Login result: login success"));
                Assert.NotEqual(user, player.Lines("NormalLogin/lblCurrentUser").Single());

                // the player switches accounts in the SDK's own menu: the SDK tells the game, which restarts
                player.InvokeStatic("UnityEngine.Engine", "UnitySendMessage", "SdkCallbackObject", "OnSdkCallback",
                    "{\"callbackType\":\"SwitchUser\",\"code\":0,\"data\":\"switch\"}");
                player.Frames(1);
                Assert.True(Logged(player, "SwitcheUser result: switch"));
                Assert.True(Logged(player, "Calling Restart..."));

                // Showing the native quit prompt goes through the SDK's exit. Its callback is what
                // sets QuitRequested from false to true.
                Assert.Equal(false, player.Get(player.GameType("UnityEngine.Engine"), "QuitRequested"));
                player.Invoke(Instance(player, "Assets.Scripts.Platform.PlatformFunctions"), "ShowNativeQuitPrompt");
                player.Frames(1);
                Assert.True(Logged(player, "ExitSDK result: exit"));
                Assert.Equal(true, player.Get(player.GameType("UnityEngine.Engine"), "QuitRequested"));
            }
        }

        [Fact]
        public void TheDevelopmentBuildShowsFramesPerSecondAndMemoryInTheDebugHud()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                var hud = Instance(player, "Dalnolio.Pokemon.ClientLibrary.Core.DebugTools.DebugInfoHUD");
                // The HUD sits under "Singletons", itself under "Scripts".
                Assert.Equal("Scripts/Singletons", player.Get(hud, "transform.parent.parent.name") + "/" + player.Get(hud, "transform.parent.name"));
                player.Frames(1);
                // Sleeping just over a second between two frames lets the HUD take a
                // frames-per-second sample. Any rate from 1 to 1000 is accepted.
                System.Threading.Thread.Sleep(1100);
                player.Frames(1);
                Assert.InRange((int)player.Get(hud, "_lastFps"), 1, 1000);
                Assert.StartsWith("Code ", (string)player.Get(hud, "_memSize"));
            }
        }

        [Fact]
        public void ACdKeysGiftComesAsAMailWhoseAttachmentsAreKeptAtTheNextLogin()
        {
            string kept = null;
            // The first action runs at the first login and the second at the next login of the
            // same player.
            _game.PlayTwice(player =>
            {
                player.Act(p => p.Click("ButtonGift"));
                player.Act(p => p.Type("iptCDKey", "pika2015"));
                player.Act(p => p.Click("CdKeyPopup/Window/btnOk"));
                player.Act(p => p.Click("ButtonMail"));
                var line = player.Lines("WcieMails/Item").Single(l => l.Contains("/LblName") && l.Contains("礼包兑换"));
                // The row prefix, such as "WcieMails/ItemN", is cut from the title line of the
                // CD-key mail.
                player.Act(p => p.Click(line.Substring(0, line.IndexOf("/LblName", StringComparison.Ordinal))));
                player.Act(p => p.Click("DetailBox/BtnGetAll"));
                // After the attachments are taken, the snapshot from Kept holds the game money of
                // 102000. The second login must give back an identical snapshot.
                kept = player.Kept();
                Assert.Contains("GameMoney=102000 ", kept);
            }, player => Assert.Equal(kept, player.Kept()));
        }
    }
}
