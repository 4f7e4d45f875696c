// Part of the game server stand-in: its small in-memory world (accounts, sessions, players) and its own seed (World.xml).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Stubs.GameServer
{
    /// <summary>An account: made by register, guest login or a channel SDK login.</summary>
    public sealed class Account
    {
        internal Account(UserEntity user)
        {
            User = user;
        }

        public UserEntity User { get; private set; }

        public Guid Id
        {
            get { return User.Id; }
        }

        public string Password { get; set; }

        /// <summary>The device a guest account belongs to.</summary>
        public string DeviceId { get; set; }

        public LoginSdkTypes SdkType { get; set; }

        /// <summary>The session of the last login (a new one per login).</summary>
        public Guid SessionId { get; internal set; }

        /// <summary>The player selected (or created) last, by server path.</summary>
        public Dictionary<string, Guid> SelectedPlayers = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>A player of an account on one server, with what a SelectPlayerResponse carries beside the player entity.</summary>
    public sealed class PlayerState
    {
        internal PlayerState(Account account, string serverPath, PlayerEntity entity)
        {
            Account = account;
            ServerPath = serverPath;
            Entity = entity;
            Tutorial = TutorialEntity.CreateEmptyTutorialEntity();
            Recharge = RechargeEntity.CreateForNet();
            Gacha = GachaEntity.CreateForNet();
            Gacha.IsFirstRareGacha = true;
            CountdownGift = new CountdownGiftInfo();
            FriendList = new List<Guid>();
            AppliedFriendList = new List<Guid>();
            AwardedLoginPokemonActivityNumbers = new List<int>();
            Mails = new List<MailEntity>();
            Tree = new TreeEntity { Id = entity.Id };
        }

        public Account Account { get; private set; }

        /// <summary>The server the player lives on: the path of its ServerUri ("/game").</summary>
        public string ServerPath { get; private set; }

        public PlayerEntity Entity { get; private set; }

        public Guid Id
        {
            get { return Entity.Id; }
        }

        public TutorialEntity Tutorial { get; set; }
        public RechargeEntity Recharge { get; set; }
        public GachaEntity Gacha { get; set; }
        public CountdownGiftInfo CountdownGift { get; set; }
        public List<Guid> FriendList { get; private set; }
        public List<Guid> AppliedFriendList { get; private set; }
        public List<int> AwardedLoginPokemonActivityNumbers { get; private set; }
        public byte ApplyFriendCount { get; set; }
        public byte DestinyTowerLayer { get; set; }
        public byte DestinyTowerSweepCount { get; set; }
        public byte DestinyTowerBuySweepCount { get; set; }
        public DateTime DestinyTowerLastSweepTime { get; set; }

        /// <summary>The templates of every pokemon the player has owned (its gallery; World.Recount keeps it).</summary>
        public readonly HashSet<string> OwnedPokemons = new HashSet<string>();

        /// <summary>The player's friend tree (planted by FriendCommands on first use: UniqueTreeId 0 until then).</summary>
        public TreeEntity Tree { get; private set; }
        public DateTime TreeRipeTime { get; set; }

        /// <summary>The player's shop (ShopCommands), null until the first visit.</summary>
        public ShopEntity Shop { get; set; }
        /// <summary>The player's mail box (MailCommands).</summary>
        public List<MailEntity> Mails { get; private set; }

        /// <summary>How many of the world's chat messages the player's polls have been given (ChatCommands).</summary>
        public int ChatMessagesGiven { get; set; }
    }

    /// <summary>
    /// The stand-in's world: the template data, its own seed (World.xml: core setting, what a new player starts with,
    /// the announcement) and what requests put into it. All access goes through the server's one lock.
    /// </summary>
    public sealed partial class World
    {
        private readonly Dictionary<Guid, Account> _accounts = new Dictionary<Guid, Account>();
        private readonly Dictionary<string, Account> _accountsByName = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> _guestsByDevice = new Dictionary<string, Account>(StringComparer.Ordinal);
        private readonly Dictionary<string, Account> _sdkAccounts = new Dictionary<string, Account>(StringComparer.Ordinal);
        private readonly Dictionary<Guid, Account> _sessions = new Dictionary<Guid, Account>();
        private readonly Dictionary<Guid, PlayerState> _players = new Dictionary<Guid, PlayerState>();
        private readonly Dictionary<string, string> _coreSetting = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private int _guestNumber;

        public World(TemplateData templates)
        {
            Templates = templates;
            Random = new Random();
            Announcement = string.Empty;
            InitSharedRules();
            ReadSeed();
        }

        public TemplateData Templates { get; private set; }

        public string Announcement { get; set; }

        public ulong NewPlayerGameMoney { get; set; }
        public uint NewPlayerRealMoney { get; set; }
        public ushort NewPlayerPokemonBagCellCount { get; set; }
        public ushort NewPlayerEquipmentBagCellCount { get; set; }
        public string NewPlayerPokemonBagExpandId { get; set; }
        public bool NewPlayerTreeRipe { get; set; }
        public string NewPlayerEquipmentBagExpandId { get; set; }
        public string NewPlayerForgeTemplateId { get; set; }
        public byte NewPlayerStageNum { get; set; }
        public string NewPlayerItems { get; set; }
        public string NewPlayerEquipments { get; set; }

        /// <summary>The pokemons (templateid|level, comma separated) a new player has in the depot beside the team's.</summary>
        public string NewPlayerPokemons { get; set; }

        /// <summary>A pokemon's skill slots (the team screen shows six, the locked ones too).</summary>
        private const int SkillSlotCount = 6;

        /// <summary>The mails a new player finds in the mail box (World.xml Mail rows).</summary>
        public readonly List<MailEntity> NewPlayerMails = new List<MailEntity>();

        /// <summary>The chat messages sent on this world, oldest first (ChatCommands).</summary>
        public readonly List<MessageEntity> ChatMessages = new List<MessageEntity>();

        private ulong _lastMailId;

        public ulong NextMailId()
        {
            return ++_lastMailId;
        }

        /// <summary>The world's one source of draws (what the templates give weights, ranges or rates for).</summary>
        public Random Random { get; set; }

        /// <summary>A whole number within lower..upper (lower where upper is below it).</summary>
        public int DrawWithin(int lower, int upper)
        {
            return Random.Next(lower, Math.Max(lower, upper) + 1);
        }

        /// <summary>One of the choices drawn by its weight (negative weighs nothing); the default where they weigh nothing.</summary>
        public T DrawByWeight<T>(IList<T> choices, Func<T, long> weight)
        {
            var total = choices.Sum(choice => Math.Max(0, weight(choice)));
            if (total <= 0)
                return default(T);
            var pick = (long)(Random.NextDouble() * total);
            foreach (var choice in choices)
            {
                pick -= Math.Max(0, weight(choice));
                if (pick < 0)
                    return choice;
            }
            return default(T);
        }

        /// <summary>Up to COUNT of the choices, each drawn from those left, in the order drawn.</summary>
        public List<T> DrawDistinct<T>(IEnumerable<T> choices, int count)
        {
            var left = choices.ToList();
            var drawn = new List<T>();
            while (drawn.Count < count && left.Count > 0)
            {
                var index = Random.Next(left.Count);
                drawn.Add(left[index]);
                left.RemoveAt(index);
            }
            return drawn;
        }

        /// <summary>Where the server writes warnings (null: nowhere).</summary>
        public TextWriter Log { get; set; }

        public IEnumerable<Account> Accounts
        {
            get { return _accounts.Values; }
        }

        public IEnumerable<PlayerState> Players
        {
            get { return _players.Values; }
        }

        /// <summary>The guilds of all servers (GuildCommands).</summary>
        public readonly List<GuildState> Guilds = new List<GuildState>();

        #region Accounts and sessions

        public Account FindAccountByName(string userName)
        {
            Account account;
            return userName != null && _accountsByName.TryGetValue(userName, out account) ? account : null;
        }

        public Account FindGuest(string deviceId)
        {
            Account account;
            return deviceId != null && _guestsByDevice.TryGetValue(deviceId, out account) ? account : null;
        }

        public Account FindSdkAccount(LoginSdkTypes sdk, string uid)
        {
            Account account;
            return _sdkAccounts.TryGetValue(SdkKey(sdk, uid), out account) ? account : null;
        }

        /// <summary>A registered account: its user name bound.</summary>
        public Account CreateAccount(string userName, string password)
        {
            var account = NewAccount(userName, userName);
            account.Password = password;
            account.User.HasUserNameBound = true;
            _accountsByName[userName] = account;
            return account;
        }

        /// <summary>A guest account of a device (it replaces the device's earlier guest).</summary>
        public Account CreateGuest(string deviceId)
        {
            _guestNumber++;
            var name = "guest" + _guestNumber.ToString(CultureInfo.InvariantCulture);
            while (_accountsByName.ContainsKey(name))
                name += "_";
            var account = NewAccount(name, name);
            account.Password = string.Empty;
            account.DeviceId = deviceId ?? string.Empty;
            account.User.HasUserNameBound = false;
            _guestsByDevice[account.DeviceId] = account;
            return account;
        }

        /// <summary>An account of a channel SDK user.</summary>
        public Account CreateSdkAccount(LoginSdkTypes sdk, string uid, string token)
        {
            var account = NewAccount(uid, uid);
            account.SdkType = sdk;
            account.Password = string.Empty;
            account.User.IsThirdParty = true;
            account.User.HasUserNameBound = true;
            account.User.ThirdPartyUser.ThirdPartyUid = uid;
            account.User.ThirdPartyUser.AccessToken = token ?? string.Empty;
            _sdkAccounts[SdkKey(sdk, uid)] = account;
            return account;
        }

        /// <summary>Gives a guest account a user name and password.</summary>
        public void BindUserName(Account account, string userName, string password)
        {
            if (account.User.UserName != null && FindAccountByName(account.User.UserName) == account)
                _accountsByName.Remove(account.User.UserName);
            account.User.UserName = userName;
            account.User.NickName = userName;
            account.User.HasUserNameBound = true;
            account.Password = password;
            _accountsByName[userName] = account;
            if (!string.IsNullOrEmpty(account.DeviceId) && FindGuest(account.DeviceId) == account)
                _guestsByDevice.Remove(account.DeviceId);
        }

        /// <summary>Starts a new session for the account (ending its earlier one) and returns its id.</summary>
        public Guid StartSession(Account account)
        {
            if (account.SessionId != Guid.Empty)
                _sessions.Remove(account.SessionId);
            account.SessionId = Guid.NewGuid();
            _sessions[account.SessionId] = account;
            return account.SessionId;
        }

        public Account FindSession(Guid sessionId)
        {
            Account account;
            return _sessions.TryGetValue(sessionId, out account) ? account : null;
        }

        private Account NewAccount(string userName, string nickName)
        {
            var user = UserEntity.CreateUserEntityForNet();
            user.Id = Guid.NewGuid();
            user.UserName = userName;
            user.NickName = nickName;
            user.RegisterTime = DateTime.Now;
            user.IsActivated = true;
            user.BannedUntil = DateTime.MinValue;
            user.ThirdPartyUser.AccessToken = string.Empty;
            user.ThirdPartyUser.RefreshToken = string.Empty;
            user.ThirdPartyUser.ThirdPartyUid = string.Empty;
            var account = new Account(user);
            _accounts[user.Id] = account;
            if (!string.IsNullOrEmpty(userName) && !_accountsByName.ContainsKey(userName))
                _accountsByName[userName] = account;
            return account;
        }

        private static string SdkKey(LoginSdkTypes sdk, string uid)
        {
            return ((int)sdk).ToString(CultureInfo.InvariantCulture) + ":" + uid;
        }

        #endregion

        #region Players

        public PlayerState FindPlayer(Guid playerId)
        {
            PlayerState player;
            return _players.TryGetValue(playerId, out player) ? player : null;
        }

        public List<PlayerState> PlayersOf(Account account, string serverPath)
        {
            return _players.Values
                .Where(p => p.Account == account && string.Equals(p.ServerPath, serverPath, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public PlayerState FindPlayerByName(string serverPath, string name)
        {
            return _players.Values.FirstOrDefault(p =>
                string.Equals(p.ServerPath, serverPath, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(p.Entity.Name, name, StringComparison.Ordinal));
        }

        /// <summary>
        /// Makes a player from its Player.xml row: name from the request; gender, level, icon and first pokemon
        /// (initpokemonid at initpokemonlevel, in the fight team) from the row; money and bag sizes from World.xml.
        /// </summary>
        public PlayerState CreatePlayer(Account account, string serverPath, string name, TemplateRow template)
        {
            var now = DateTime.Now;
            var entity = PlayerEntity.CreatePlayerEntityForNet();
            entity.Id = Guid.NewGuid();
            entity.Name = name;
            entity.TemplateId = template.Id;
            entity.IsMale = !string.Equals(template.Get("gender"), GenderTypes.Female.ToString(), StringComparison.OrdinalIgnoreCase) &&
                            template.Get("gender") != ((int)GenderTypes.Female).ToString(CultureInfo.InvariantCulture);
            entity.Level = Math.Max((byte)1, template.GetByte("initlevel", 1));
            entity.Exp = 0;
            entity.VipLevel = 0;
            entity.AvatarIconId = template.Get("icon", string.Empty);
            entity.UploadAvatarTime = DateTime.MinValue;
            entity.Title = string.Empty;
            entity.GuildName = string.Empty;
            entity.LastActiveTime = now;
            entity.CreateTime = now;
            entity.GameMoney = NewPlayerGameMoney;
            entity.RealMoney = NewPlayerRealMoney;
            entity.PokemonInventoryEntity.PokemonBagCellCount = NewPlayerPokemonBagCellCount;
            entity.PokemonInventoryEntity.PokemonBagExpandId = NewPlayerPokemonBagExpandId;
            entity.PlayerEquipmentInventory.EquipmentBagCellCount = NewPlayerEquipmentBagCellCount;
            entity.PlayerEquipmentInventory.EquipmentBagExpandId = NewPlayerEquipmentBagExpandId;
            entity.PlayerEquipmentInventory.ForgeTemplateId = NewPlayerForgeTemplateId;
            entity.MaxStageNum = NewPlayerStageNum;
            entity.CurrentStageNum = NewPlayerStageNum;
            entity.AwardedStageNum = NewPlayerStageNum;

            var pokemonId = template.Get("initpokemonid");
            if (!string.IsNullOrEmpty(pokemonId))
            {
                var pokemon = AddNewPokemon(entity, pokemonId, Math.Max((byte)1, template.GetByte("initpokemonlevel", 1)));
                pokemon.IsMale = entity.IsMale;
                entity.FightPokemons.Add(pokemon.Id);
            }
            foreach (var start in (NewPlayerPokemons ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = start.Split('|');
                var pokemon = AddNewPokemon(entity, parts[0], parts.Length > 1 ? byte.Parse(parts[1], CultureInfo.InvariantCulture) : (byte)1);
                pokemon.IsMale = entity.IsMale;
            }

            BackpackCommands.GiveNewPlayerItems(this, entity);
            PlayerEquipmentCommands.WearNewPlayerEquipment(this, entity, template);

            var player = new PlayerState(account, serverPath, entity);
            player.ApplyFriendCount = NewCoreSetting(null).MaxApplyFriendCount;
            foreach (var mail in NewPlayerMails)
                player.Mails.Add(MailCommands.Copy(mail, NextMailId(), now));
            _players[entity.Id] = player;
            Recount(player);
            return player;
        }

        /// <summary>A new pokemon of a Pokemon.xml row (its skills at level 0) put in the player's bag (and counted: Recount).</summary>
        public PokemonEntity AddNewPokemon(PlayerEntity entity, string templateId, byte level)
        {
            var pokemon = PokemonEntity.CreateForNet();
            pokemon.Id = Guid.NewGuid();
            pokemon.TemplateId = templateId;
            pokemon.Level = level;
            pokemon.IsMale = Random.Next(2) == 0;
            pokemon.CreateTime = DateTime.Now;
            var pokemonTemplate = Templates.Find("Pokemon", templateId);
            var skillCount = pokemonTemplate == null ? 0 : pokemonTemplate.GetByte("skillcount");
            for (var i = 0; i < Math.Max(skillCount, SkillSlotCount); i++)
                pokemon.SkillLevels.Add(0);
            entity.PokemonInventoryEntity.Pokemons.Add(pokemon.Id, pokemon);
            entity.PokemonCount++;
            var owner = FindPlayer(entity.Id);
            if (owner != null)
                Recount(owner);
            return pokemon;
        }

        /// <summary>A new equipment of a PlayerEquipment.xml row put in the player's equipment bag.</summary>
        public PlayerEquipmentEntity AddNewEquipment(PlayerEntity entity, string templateId)
        {
            var equipment = PlayerEquipmentCommands.NewEquipment(this, templateId) ?? PlayerEquipmentEntity.CreateForNet();
            equipment.Id = Guid.NewGuid();
            equipment.TemplateId = templateId;
            entity.PlayerEquipmentInventory.Equipments.Add(equipment.Id, equipment);
            return equipment;
        }

        #endregion

        #region Seed (World.xml)

        /// <summary>The core setting Hello carries: World.xml's CoreSetting row, ServerId set to the server's id.</summary>
        public CoreSettingEntity NewCoreSetting(string serverId)
        {
            var entity = new CoreSettingEntity();
            foreach (var property in typeof(CoreSettingEntity).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                string text;
                if (!property.CanWrite || !_coreSetting.TryGetValue(property.Name, out text))
                    continue;
                object value;
                if (TryConvert(text, property.PropertyType, out value))
                    property.SetValue(entity, value);
                else
                    Warn("World.xml CoreSetting {0}=\"{1}\" is not a {2}", property.Name.ToLowerInvariant(), text, property.PropertyType.Name);
            }
            if (entity.RefreshArenaShopHours == null)
                entity.RefreshArenaShopHours = new List<byte>();
            entity.ServerId = serverId ?? entity.ServerId ?? string.Empty;
            entity.MapServer = ResolveMapServer(entity.MapServer);
            entity.NormalGachaItemTemplateId = entity.NormalGachaItemTemplateId ?? string.Empty;
            entity.RareGachaItemTemplateId = entity.RareGachaItemTemplateId ?? string.Empty;
            entity.MaleGenerateItem = entity.MaleGenerateItem ?? string.Empty;
            entity.LevelUpEquipmentConsumeMaterialTemplateId = entity.LevelUpEquipmentConsumeMaterialTemplateId ?? string.Empty;
            return entity;
        }

        private void ReadSeed()
        {
            var document = new XmlDocument();
            using (var stream = typeof(World).Assembly.GetManifestResourceStream("Stubs.GameServer.World.xml"))
            {
                if (stream == null)
                    return;
                document.Load(stream);
            }
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                var element = node as XmlElement;
                if (element == null)
                    continue;
                var row = TemplateData.ToRow(element);
                switch (element.Name)
                {
                    case "Server":
                        Announcement = row.Get("announcement", string.Empty);
                        break;
                    case "NewPlayer":
                        NewPlayerGameMoney = (ulong)Math.Max(0, row.GetInt64("gamemoney"));
                        NewPlayerRealMoney = (uint)Math.Max(0, row.GetInt64("realmoney"));
                        NewPlayerPokemonBagCellCount = (ushort)Math.Max(0, row.GetInt64("pokemonbagcellcount"));
                        NewPlayerEquipmentBagCellCount = (ushort)Math.Max(0, row.GetInt64("equipmentbagcellcount"));
                        NewPlayerPokemonBagExpandId = row.Get("pokemonbagexpandid", string.Empty);
                        NewPlayerEquipmentBagExpandId = row.Get("equipmentbagexpandid", string.Empty);
                        NewPlayerForgeTemplateId = row.Get("forgetemplateid", string.Empty);
                        NewPlayerStageNum = (byte)Math.Max(1, row.GetInt64("stagenum"));
                        NewPlayerItems = row.Get("items", string.Empty);
                        NewPlayerEquipments = row.Get("equipments", string.Empty);
                        NewPlayerPokemons = row.Get("pokemons", string.Empty);
                        NewPlayerTreeRipe = row.Get("treeripe") == "1";
                        break;
                    case "SeedPlayer":
                        var seed = CreatePlayer(NewAccount(null, null), GameServer.GamePath, row.Get("name"), Templates.Find("Player", row.Get("templateid")));
                        seed.Entity.Level = row.GetByte("level", 1);
                        Recount(seed);
                        break;
                    case "Mail":
                        NewPlayerMails.Add(MailCommands.FromSeed(row));
                        break;
                    case "CoreSetting":
                        foreach (var name in row.Names)
                            _coreSetting[name] = row.Get(name);
                        break;
                    case "CdKey":
                        CdKeys[row.Get("code")] = row.Get("giftname");
                        CdKeyGifts[row.Get("code")] = MailCommands.FromSeed(row);
                        break;
                    default:
                        ReadArenaSeedRow(element.Name, row);
                        break;
                }
            }
        }

        private static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            var invariant = CultureInfo.InvariantCulture;
            try
            {
                if (type == typeof(string))
                    value = text;
                else if (type == typeof(List<byte>))
                    value = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => byte.Parse(s.Trim(), invariant)).ToList();
                else if (type == typeof(DateTime))
                    value = DateTime.Parse(text, invariant);
                else if (type == typeof(bool))
                    value = text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
                else if (type.IsEnum)
                    value = Enum.Parse(type, text, true);
                else if (type.IsPrimitive)
                    value = Convert.ChangeType(text, type, invariant);
                else
                    return false;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        internal void Warn(string format, params object[] args)
        {
            if (Log != null)
                Log.WriteLine("[GameServer] " + string.Format(CultureInfo.InvariantCulture, format, args));
        }

        #endregion
    }
}
