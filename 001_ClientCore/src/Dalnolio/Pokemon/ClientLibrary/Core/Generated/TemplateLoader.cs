/*
 * Builds in-memory template objects from parsed XML nodes and records which data file holds each
 * template type. Two static dictionaries, keyed by the template's Type and listing the same types
 * in the same order, are the only state. One maps each type to a reader that fills a new template
 * from the node's attributes and its named child elements. The other maps each type to the base
 * name of its data file. A caller can list the types with GetTemplateTypes, get the file name with
 * GetDataFileNameOfTemplate and get the reader with GetTemplateReadDelegate, then pass record
 * nodes to that reader. Nested-list helpers log and skip a bad entry, while every other conversion
 * failure escapes the reader to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ClientLibrary.Templates;
namespace Dalnolio.Pokemon.ClientLibrary.Core.Generated
{
    /// <summary>
    /// All state lives in the two readonly dictionaries, which their initializers fill when the
    /// class is first used. No method adds, removes or replaces an entry, so the set of supported
    /// template types is fixed. Every reader is static and builds a fresh object on each call, so
    /// calling a reader twice on the same node gives two independent templates. The readers share
    /// no intermediate state; they only call TryGetXmlAttributeValue and one another.
    /// </summary>
    internal static class TemplateLoader
    {
        /// <summary>
        /// Each value is a method group converted to ReadTemplateDelegate, so every reader listed
        /// here must have a signature that converts to that delegate: a NanoXMLNode in and an
        /// ITemplate out. The collection initializer calls Add once per entry. If a type were
        /// listed twice, Add would throw ArgumentException while the class is being initialized,
        /// and that would surface as a TypeInitializationException on the first use of
        /// TemplateLoader. A new template type needs an entry here and one in TemplateXmlFileNames.
        /// GetTemplateTypes lists only the other dictionary, so a type added only there is listed,
        /// but GetTemplateReadDelegate returns null for it.
        /// </summary>
        static readonly Dictionary<Type,ReadTemplateDelegate> ReadTemplateMethods=
            new Dictionary<Type, ReadTemplateDelegate>{
                { typeof(AssetInfoTemplate), ReadAssetInfoTemplateFromXml },
                { typeof(ConfigForLuaTemplate), ReadConfigForLuaTemplateFromXml },
                { typeof(PlayerNamePostfixTemplate), ReadPlayerNamePostfixTemplateFromXml },
                { typeof(PlayerNamePrefixTemplate), ReadPlayerNamePrefixTemplateFromXml },
                { typeof(ServerListTemplate), ReadServerListTemplateFromXml },
                { typeof(ResourceListTemplate), ReadResourceListTemplateFromXml },
                { typeof(ConfigTemplate), ReadConfigTemplateFromXml },
                { typeof(ActivityLoginPokemonGiftTemplate), ReadActivityLoginPokemonGiftTemplateFromXml },
                { typeof(ArenaDailyTemplate), ReadArenaDailyTemplateFromXml },
                { typeof(BuyGameMoneyTemplate), ReadBuyGameMoneyTemplateFromXml },
                { typeof(DestinyTowerTemplate), ReadDestinyTowerTemplateFromXml },
                { typeof(ForgeTemplate), ReadForgeTemplateFromXml },
                { typeof(GalleryTemplate), ReadGalleryTemplateFromXml },
                { typeof(GenerateCountTemplate), ReadGenerateCountTemplateFromXml },
                { typeof(GuildBossTemplate), ReadGuildBossTemplateFromXml },
                { typeof(GuildQuestTemplate), ReadGuildQuestTemplateFromXml },
                { typeof(GuildShopTemplate), ReadGuildShopTemplateFromXml },
                { typeof(GuildTemplate), ReadGuildTemplateFromXml },
                { typeof(JewelTemplate), ReadJewelTemplateFromXml },
                { typeof(PlayerEquipmentForgeTemplate), ReadPlayerEquipmentForgeTemplateFromXml },
                { typeof(PokemonContestMobTemplate), ReadPokemonContestMobTemplateFromXml },
                { typeof(PokemonWonderTradePlusTemplate), ReadPokemonWonderTradePlusTemplateFromXml },
                { typeof(RareGachaPartOneTemplate), ReadRareGachaPartOneTemplateFromXml },
                { typeof(RareGachaPartTwoTemplate), ReadRareGachaPartTwoTemplateFromXml },
                { typeof(RechargeTemplate), ReadRechargeTemplateFromXml },
                { typeof(RelicAttributeTemplate), ReadRelicAttributeTemplateFromXml },
                { typeof(PokemonEquipmentBoxTemplate), ReadPokemonEquipmentBoxTemplateFromXml },
                { typeof(PlayerEquipmentTemplate), ReadPlayerEquipmentTemplateFromXml },
                { typeof(PokemonWonderTradeTemplate), ReadPokemonWonderTradeTemplateFromXml },
                { typeof(RefreshByGameMoneyTemplate), ReadRefreshByGameMoneyTemplateFromXml },
                { typeof(RefreshByRealMoneyTemplate), ReadRefreshByRealMoneyTemplateFromXml },
                { typeof(AttributeTemplate), ReadAttributeTemplateFromXml },
                { typeof(PokemonBagExpandTemplate), ReadPokemonBagExpandTemplateFromXml },
                { typeof(NormalGachaTemplate), ReadNormalGachaTemplateFromXml },
                { typeof(RareGachaTemplate), ReadRareGachaTemplateFromXml },
                { typeof(EquipmentBagExpandTemplate), ReadEquipmentBagExpandTemplateFromXml },
                { typeof(ResourceIconTemplate), ReadResourceIconTemplateFromXml },
                { typeof(ActivityCountdownGiftTemplate), ReadActivityCountdownGiftTemplateFromXml },
                { typeof(ShopTemplate), ReadShopTemplateFromXml },
                { typeof(SloganTemplate), ReadSloganTemplateFromXml },
                { typeof(StageBossTemplate), ReadStageBossTemplateFromXml },
                { typeof(StageTemplate), ReadStageTemplateFromXml },
                { typeof(ArenaShopTemplate), ReadArenaShopTemplateFromXml },
                { typeof(PlayerTemplate), ReadPlayerTemplateFromXml },
                { typeof(PokemonItemTemplate), ReadPokemonItemTemplateFromXml },
                { typeof(PokemonLevelUpTemplate), ReadPokemonLevelUpTemplateFromXml },
                { typeof(FriendTreeTemplate), ReadFriendTreeTemplateFromXml },
                { typeof(PlayerLevelUpTemplate), ReadPlayerLevelUpTemplateFromXml },
                { typeof(PokemonEquipmentLevelUpTemplate), ReadPokemonEquipmentLevelUpTemplateFromXml },
                { typeof(PokemonSkillTemplate), ReadPokemonSkillTemplateFromXml },
                { typeof(PokemonTemplate), ReadPokemonTemplateFromXml },
                { typeof(PokemonEggTemplate), ReadPokemonEggTemplateFromXml },
                { typeof(TreasureBoxTemplate), ReadTreasureBoxTemplateFromXml },
                { typeof(TutorialQuestTemplate), ReadTutorialQuestTemplateFromXml },
                { typeof(TutorialTemplate), ReadTutorialTemplateFromXml },
                { typeof(VipBoxTemplate), ReadVipBoxTemplateFromXml },
                { typeof(VipTemplate), ReadVipTemplateFromXml },
        };
        /// <summary>
        /// Holds the base file name for each template type; none of the stored names carries an
        /// extension or directory. Most names are the type name without its Template suffix, for
        /// example PokemonSkillTemplate gives "PokemonSkill". This does not hold for every entry:
        /// AssetInfoTemplate maps to "Assets", and PlayerEquipmentForgeTemplate keeps the suffix as
        /// "PlayerEquipmentForgeTemplate". File names therefore cannot be derived from type names
        /// and must be read from this table. GetTemplateTypes returns this dictionary's keys, so
        /// this table decides which types a caller sees.
        /// </summary>
        static readonly Dictionary<Type,string> TemplateXmlFileNames=
            new Dictionary<Type, string>{
                { typeof(AssetInfoTemplate), "Assets" },
                { typeof(ConfigForLuaTemplate), "ConfigForLua" },
                { typeof(PlayerNamePostfixTemplate), "PlayerNamePostfix" },
                { typeof(PlayerNamePrefixTemplate), "PlayerNamePrefix" },
                { typeof(ServerListTemplate), "ServerList" },
                { typeof(ResourceListTemplate), "ResourceList" },
                { typeof(ConfigTemplate), "Config" },
                { typeof(ActivityLoginPokemonGiftTemplate), "ActivityLoginPokemonGift" },
                { typeof(ArenaDailyTemplate), "ArenaDaily" },
                { typeof(BuyGameMoneyTemplate), "BuyGameMoney" },
                { typeof(DestinyTowerTemplate), "DestinyTower" },
                { typeof(ForgeTemplate), "Forge" },
                { typeof(GalleryTemplate), "Gallery" },
                { typeof(GenerateCountTemplate), "GenerateCount" },
                { typeof(GuildBossTemplate), "GuildBoss" },
                { typeof(GuildQuestTemplate), "GuildQuest" },
                { typeof(GuildShopTemplate), "GuildShop" },
                { typeof(GuildTemplate), "Guild" },
                { typeof(JewelTemplate), "Jewel" },
                { typeof(PlayerEquipmentForgeTemplate), "PlayerEquipmentForgeTemplate" },
                { typeof(PokemonContestMobTemplate), "PokemonContestMob" },
                { typeof(PokemonWonderTradePlusTemplate), "PokemonWonderTradePlus" },
                { typeof(RareGachaPartOneTemplate), "RareGachaPartOne" },
                { typeof(RareGachaPartTwoTemplate), "RareGachaPartTwo" },
                { typeof(RechargeTemplate), "Recharge" },
                { typeof(RelicAttributeTemplate), "RelicAttribute" },
                { typeof(PokemonEquipmentBoxTemplate), "PokemonEquipmentBox" },
                { typeof(PlayerEquipmentTemplate), "PlayerEquipment" },
                { typeof(PokemonWonderTradeTemplate), "PokemonWonderTrade" },
                { typeof(RefreshByGameMoneyTemplate), "RefreshByGameMoney" },
                { typeof(RefreshByRealMoneyTemplate), "RefreshByRealMoney" },
                { typeof(AttributeTemplate), "Attribute" },
                { typeof(PokemonBagExpandTemplate), "PokemonBagExpand" },
                { typeof(NormalGachaTemplate), "NormalGacha" },
                { typeof(RareGachaTemplate), "RareGacha" },
                { typeof(EquipmentBagExpandTemplate), "EquipmentBagExpand" },
                { typeof(ResourceIconTemplate), "ResourceIcon" },
                { typeof(ActivityCountdownGiftTemplate), "ActivityCountdownGift" },
                { typeof(ShopTemplate), "Shop" },
                { typeof(SloganTemplate), "Slogan" },
                { typeof(StageBossTemplate), "StageBoss" },
                { typeof(StageTemplate), "Stage" },
                { typeof(ArenaShopTemplate), "ArenaShop" },
                { typeof(PlayerTemplate), "Player" },
                { typeof(PokemonItemTemplate), "PokemonItem" },
                { typeof(PokemonLevelUpTemplate), "PokemonLevelUp" },
                { typeof(FriendTreeTemplate), "FriendTree" },
                { typeof(PlayerLevelUpTemplate), "PlayerLevelUp" },
                { typeof(PokemonEquipmentLevelUpTemplate), "PokemonEquipmentLevelUp" },
                { typeof(PokemonSkillTemplate), "PokemonSkill" },
                { typeof(PokemonTemplate), "Pokemon" },
                { typeof(PokemonEggTemplate), "PokemonEgg" },
                { typeof(TreasureBoxTemplate), "TreasureBox" },
                { typeof(TutorialQuestTemplate), "TutorialQuest" },
                { typeof(TutorialTemplate), "Tutorial" },
                { typeof(VipBoxTemplate), "VipBox" },
                { typeof(VipTemplate), "Vip" },
        };
        /// <summary>
        /// Reads attributes only; there are no child elements. Enum.Parse matches a member name
        /// case-sensitively and also accepts numeric text. For example, assettype="3" yields the
        /// member with value 3, or an unnamed value 3 if none is defined. A missing attribute gives
        /// null from TryGetXmlAttributeValue, and Enum.Parse then throws ArgumentNullException. An
        /// unknown name throws ArgumentException. The initializer runs top to bottom, so the first
        /// failing conversion throws and no template is returned.
        /// </summary>
        static ITemplate ReadAssetInfoTemplateFromXml(NanoXMLNode node)
        {
            return new AssetInfoTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                AssetType =(AssetTypes)Enum.Parse(typeof(AssetTypes), TryGetXmlAttributeValue(node,"assettype")),
                AssetClass =(AssetClasses)Enum.Parse(typeof(AssetClasses), TryGetXmlAttributeValue(node,"assetclass")),
                AssetName =TryGetXmlAttributeValue(node,"assetname"),
            };
        }
        /// <summary>
        /// Every field is a plain string and no Parse call is made. A missing filename or id
        /// attribute therefore leaves that property null and does not fail. The node itself must
        /// not be null, because TryGetXmlAttributeValue reads node.Attributes first.
        /// </summary>
        static ITemplate ReadConfigForLuaTemplateFromXml(NanoXMLNode node)
        {
            return new ConfigForLuaTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                FileName =TryGetXmlAttributeValue(node,"filename"),
            };
        }
        /// <summary>
        /// Name stays a raw string, while gender must be a GenderTypes member name or numeric text.
        /// If gender is missing or misspelled, the whole record fails with an exception instead of
        /// being stored with a default.
        /// </summary>
        static ITemplate ReadPlayerNamePostfixTemplateFromXml(NanoXMLNode node)
        {
            return new PlayerNamePostfixTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Name =TryGetXmlAttributeValue(node,"name"),
                Gender =(GenderTypes)Enum.Parse(typeof(GenderTypes), TryGetXmlAttributeValue(node,"gender")),
            };
        }
        /// <summary>
        /// Same shape as the postfix reader but without a gender attribute, so nothing here can
        /// throw a parse exception; absent attributes become null.
        /// </summary>
        static ITemplate ReadPlayerNamePrefixTemplateFromXml(NanoXMLNode node)
        {
            return new PlayerNamePrefixTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Name =TryGetXmlAttributeValue(node,"name"),
            };
        }
        /// <summary>
        /// DateTime.Parse and Int32.Parse use the current thread culture. The day and month order
        /// accepted for serveropentime therefore depends on the machine's culture, and text it
        /// cannot recognise throws FormatException. The Int32 fields accept negative text such as
        /// "-1", unlike the unsigned fields in other readers. Conversions run in initializer order,
        /// so a bad serverzoneid is reported before servertype or serverid is looked at.
        /// </summary>
        static ITemplate ReadServerListTemplateFromXml(NanoXMLNode node)
        {
            return new ServerListTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                ServerName =TryGetXmlAttributeValue(node,"servername"),
                ServerUri =TryGetXmlAttributeValue(node,"serveruri"),
                ChatServerUri =TryGetXmlAttributeValue(node,"chatserveruri"),
                ServerOpenTime =DateTime.Parse(TryGetXmlAttributeValue(node,"serveropentime")),
                ServerZoneId =Int32.Parse(TryGetXmlAttributeValue(node,"serverzoneid")),
                ServerType =(ServerTagTypes)Enum.Parse(typeof(ServerTagTypes), TryGetXmlAttributeValue(node,"servertype")),
                ServerId =Int32.Parse(TryGetXmlAttributeValue(node,"serverid")),
            };
        }
        /// <summary>
        /// Turns the children of an optional container element into a list and never returns null.
        /// A null node (the container is absent) or a container with no children gives an empty
        /// list. Every child element is treated as an entry whatever its element name, and entries
        /// keep the order of SubNodes. Each entry is parsed inside its own try block. If one
        /// conversion fails, that entry is logged and dropped while the rest are still read, so the
        /// list can be shorter than the number of children. The other list helpers below follow
        /// this same pattern with different fields.
        /// </summary>
        static List<ResourceListTemplate.BundleAssetInfo> ReadBundleAssetInfoListFromXml(NanoXMLNode node)
        {
            List<ResourceListTemplate.BundleAssetInfo> bundleAssetInfoList=new  List<ResourceListTemplate.BundleAssetInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        // The instance is added to the list only after every field has converted,
                        // so a half-filled entry never reaches the list.
                        ResourceListTemplate.BundleAssetInfo instance = new ResourceListTemplate.BundleAssetInfo();
                        instance.AssetId =TryGetXmlAttributeValue(subNode,"assetid");
                        instance.Name =TryGetXmlAttributeValue(subNode,"name");
                        instance.AssetPath =TryGetXmlAttributeValue(subNode,"assetpath");
                        instance.AssetVersion =TryGetXmlAttributeValue(subNode,"assetversion");
                        // The flag is true only when the text parses to exactly 1. For example,
                        // "1" gives true, and "0" or "2" give false. "true" is not numeric and
                        // throws FormatException, so that entry is skipped.
                        instance.IsBuiltIn =(Int32.Parse(TryGetXmlAttributeValue(subNode,"isbuiltin"))==1);
                        bundleAssetInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        // The logged text is the exception message followed directly by the child
                        // element's name with no separator. Only the element name, not its
                        // attribute values, identifies which entry was dropped.
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return bundleAssetInfoList;
        }
        /// <summary>
        /// Uses statement assignments instead of an object initializer because the Assets list is
        /// attached after the attributes are set. None of these conversions is guarded, so any
        /// failure propagates out of the reader and the partly built template is discarded. Size is
        /// UInt32: "4294967295" fits, while "-1" throws OverflowException. IsCompressed stays an
        /// Int32 and is not reduced to a bool, so a value such as 2 is kept as given.
        /// </summary>
        static ITemplate ReadResourceListTemplateFromXml(NanoXMLNode node)
        {
            ResourceListTemplate template = new ResourceListTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.RemoteUri =TryGetXmlAttributeValue(node,"remoteuri");
            template.LocalUri =TryGetXmlAttributeValue(node,"localuri");
            template.FileType =(FileTypes)Enum.Parse(typeof(FileTypes), TryGetXmlAttributeValue(node,"filetype"));
            template.Size =UInt32.Parse(TryGetXmlAttributeValue(node,"size"));
            template.FileVersion =TryGetXmlAttributeValue(node,"fileversion");
            template.LastUpdate =Int32.Parse(TryGetXmlAttributeValue(node,"lastupdate"));
            template.IsCompressed =Int32.Parse(TryGetXmlAttributeValue(node,"iscompressed"));
            template.BundleName =TryGetXmlAttributeValue(node,"bundlename");
            template.BundleStage =(BundleStages)Enum.Parse(typeof(BundleStages), TryGetXmlAttributeValue(node,"bundlestage"));
            // SingleOrDefault compares element names with an exact, case-sensitive ==. If there is
            // no child named "Assets", it returns null, which ReadBundleAssetInfoListFromXml turns
            // into an empty list. If there are two children with that name, it throws
            // InvalidOperationException, and that exception is not caught, so the whole record
            // fails.
            NanoXMLNode assetsNode = node.SubNodes.SingleOrDefault(x=>x.Name=="Assets");
            template.Assets=ReadBundleAssetInfoListFromXml(assetsNode);
            return template;
        }
        /// <summary>
        /// Flat record of URIs, names and versions. Developer is true only for the text "1".
        /// Version is UInt64, so it accepts up to 18446744073709551615 but rejects any negative
        /// text with OverflowException. ResourceListVersion and ConfigVersion are Int32, so for
        /// those a negative value parses.
        /// </summary>
        static ITemplate ReadConfigTemplateFromXml(NanoXMLNode node)
        {
            return new ConfigTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                UpdateServerUri =TryGetXmlAttributeValue(node,"updateserveruri"),
                UpgradeAddressUri =TryGetXmlAttributeValue(node,"upgradeaddressuri"),
                UpdateServerDir =TryGetXmlAttributeValue(node,"updateserverdir"),
                ServerStatusUri =TryGetXmlAttributeValue(node,"serverstatusuri"),
                UpdateConfigUri =TryGetXmlAttributeValue(node,"updateconfiguri"),
                UpdateConfigLocalName =TryGetXmlAttributeValue(node,"updateconfiglocalname"),
                ResourceListVersion =Int32.Parse(TryGetXmlAttributeValue(node,"resourcelistversion")),
                Developer =(Int32.Parse(TryGetXmlAttributeValue(node,"developer"))==1),
                ConfigVersion =Int32.Parse(TryGetXmlAttributeValue(node,"configversion")),
                Version =UInt64.Parse(TryGetXmlAttributeValue(node,"version")),
            };
        }
        /// <summary>
        /// List helper reused for Awards of ActivityLoginPokemonGiftTemplate, EvolveItems of
        /// PokemonTemplate and Items of VipBoxTemplate. Count is Int32, so "-3" is accepted.
        /// templateid is stored as raw text and is not checked here against any loaded template.
        /// </summary>
        static List<TemplateWithCount> ReadTemplateWithCountListFromXml(NanoXMLNode node)
        {
            List<TemplateWithCount> templateWithCountList=new  List<TemplateWithCount>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        TemplateWithCount instance = new TemplateWithCount();
                        instance.TemplateId =TryGetXmlAttributeValue(subNode,"templateid");
                        instance.Count =Int32.Parse(TryGetXmlAttributeValue(subNode,"count"));
                        templateWithCountList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return templateWithCountList;
        }
        /// <summary>
        /// RequireLoginDays is a Byte: "7" gives 7, while "256" throws OverflowException and aborts
        /// the whole template, because this reader has no try block. Awards is optional: without an
        /// "Awards" child the list is empty. A bad award entry is only logged and skipped, so the
        /// activity still loads.
        /// </summary>
        static ITemplate ReadActivityLoginPokemonGiftTemplateFromXml(NanoXMLNode node)
        {
            ActivityLoginPokemonGiftTemplate template = new ActivityLoginPokemonGiftTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Type =(ActivityType)Enum.Parse(typeof(ActivityType), TryGetXmlAttributeValue(node,"type"));
            template.SerialNumber =Int32.Parse(TryGetXmlAttributeValue(node,"serialnumber"));
            template.ActivityUniqueId =TryGetXmlAttributeValue(node,"activityuniqueid");
            template.RequireLoginDays =Byte.Parse(TryGetXmlAttributeValue(node,"requirelogindays"));
            template.RelicCount =Int32.Parse(TryGetXmlAttributeValue(node,"reliccount"));
            NanoXMLNode awardsNode = node.SubNodes.SingleOrDefault(x=>x.Name=="Awards");
            template.Awards=ReadTemplateWithCountListFromXml(awardsNode);
            return template;
        }
        /// <summary>
        /// WeekDay is parsed as a plain Int32 with no range check. "9" or "-1" is stored as given,
        /// and nothing here rejects two entries with the same weekday.
        /// </summary>
        static List<AwardsWeekDay> ReadAwardsWeekDayListFromXml(NanoXMLNode node)
        {
            List<AwardsWeekDay> awardsWeekDayList=new  List<AwardsWeekDay>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        AwardsWeekDay instance = new AwardsWeekDay();
                        instance.WeekDay =Int32.Parse(TryGetXmlAttributeValue(subNode,"weekday"));
                        instance.ItemId =TryGetXmlAttributeValue(subNode,"itemid");
                        instance.ItemCount =Int32.Parse(TryGetXmlAttributeValue(subNode,"itemcount"));
                        instance.Description =TryGetXmlAttributeValue(subNode,"description");
                        awardsWeekDayList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return awardsWeekDayList;
        }
        /// <summary>
        /// The rank bounds are independent Int32 values; nothing checks that the lower limit is at
        /// most the upper. RealMoney and Honor are UInt32 and reject negative text with
        /// OverflowException. AwardsByWeekDay comes from an optional "AwardsByWeekDay" child.
        /// </summary>
        static ITemplate ReadArenaDailyTemplateFromXml(NanoXMLNode node)
        {
            ArenaDailyTemplate template = new ArenaDailyTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.ArenaRankLowerLimit =Int32.Parse(TryGetXmlAttributeValue(node,"arenaranklowerlimit"));
            template.ArenaRankUpperLimit =Int32.Parse(TryGetXmlAttributeValue(node,"arenarankupperlimit"));
            template.RealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"realmoney"));
            template.Honor =UInt32.Parse(TryGetXmlAttributeValue(node,"honor"));
            NanoXMLNode awardsByWeekDayNode = node.SubNodes.SingleOrDefault(x=>x.Name=="AwardsByWeekDay");
            template.AwardsByWeekDay=ReadAwardsWeekDayListFromXml(awardsByWeekDayNode);
            return template;
        }
        /// <summary>
        /// Rarity and both multiplier bounds are bytes, so each must be between 0 and 255; for
        /// example "300" throws and the entry is skipped. Weight is Int32 and accepts zero or
        /// negative text unchanged.
        /// </summary>
        static List<BuyGameMoneyCriticalInfo> ReadBuyGameMoneyCriticalInfoListFromXml(NanoXMLNode node)
        {
            List<BuyGameMoneyCriticalInfo> buyGameMoneyCriticalInfoList=new  List<BuyGameMoneyCriticalInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        BuyGameMoneyCriticalInfo instance = new BuyGameMoneyCriticalInfo();
                        instance.Rarity =Byte.Parse(TryGetXmlAttributeValue(subNode,"rarity"));
                        instance.Weight =Int32.Parse(TryGetXmlAttributeValue(subNode,"weight"));
                        instance.MultiLowerLimit =Byte.Parse(TryGetXmlAttributeValue(subNode,"multilowerlimit"));
                        instance.MultiUpperLimit =Byte.Parse(TryGetXmlAttributeValue(subNode,"multiupperlimit"));
                        buyGameMoneyCriticalInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return buyGameMoneyCriticalInfoList;
        }
        /// <summary>
        /// BuyGameMoneyCount is a Byte and RealMoneyCost a UInt32. The optional "CriticalInfos"
        /// child supplies the weighted entries; without it, CriticalInfos is an empty list, not
        /// null.
        /// </summary>
        static ITemplate ReadBuyGameMoneyTemplateFromXml(NanoXMLNode node)
        {
            BuyGameMoneyTemplate template = new BuyGameMoneyTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.BuyGameMoneyCount =Byte.Parse(TryGetXmlAttributeValue(node,"buygamemoneycount"));
            template.RealMoneyCost =UInt32.Parse(TryGetXmlAttributeValue(node,"realmoneycost"));
            NanoXMLNode criticalInfosNode = node.SubNodes.SingleOrDefault(x=>x.Name=="CriticalInfos");
            template.CriticalInfos=ReadBuyGameMoneyCriticalInfoListFromXml(criticalInfosNode);
            return template;
        }
        /// <summary>
        /// List helper shared by DestinyTowerTemplate, GuildBossTemplate and StageBossTemplate. The
        /// id is stored as raw text. Level must fit a Byte, so "255" is the highest value accepted.
        /// </summary>
        static List<SkillInfo> ReadSkillInfoListFromXml(NanoXMLNode node)
        {
            List<SkillInfo> skillInfoList=new  List<SkillInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        SkillInfo instance = new SkillInfo();
                        instance.Id =TryGetXmlAttributeValue(subNode,"id");
                        instance.Level =Byte.Parse(TryGetXmlAttributeValue(subNode,"level"));
                        skillInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return skillInfoList;
        }
        /// <summary>
        /// Single-object reader with no null check, unlike the list helpers. Callers pass the
        /// result of SingleOrDefault. If the child element is absent, node is null, and
        /// TryGetXmlAttributeValue throws NullReferenceException on node.Attributes, which fails
        /// the enclosing template. Probability goes through Single.Parse with the current culture:
        /// "0.25" gives 0.25 only where the decimal separator is a period. ItemsStr is kept as an
        /// unsplit string.
        /// </summary>
        static PassDestinyTowerAward ReadPassDestinyTowerAwardFromXml(NanoXMLNode node)
        {
            return new PassDestinyTowerAward
            {
                Probability =Single.Parse(TryGetXmlAttributeValue(node,"probability")),
                Count =Byte.Parse(TryGetXmlAttributeValue(node,"count")),
                ItemsStr =TryGetXmlAttributeValue(node,"itemsstr"),
            };
        }
        /// <summary>
        /// Reads the tower layer's attributes, then three children in a fixed order. SkillInfos is
        /// optional and becomes an empty list if absent. FirstPassAward and NormalPassAward are
        /// read by the single-object helper, so both children must exist. NextLayerId is only
        /// stored as text, and nothing here follows or validates the chain of layers.
        /// </summary>
        static ITemplate ReadDestinyTowerTemplateFromXml(NanoXMLNode node)
        {
            DestinyTowerTemplate template = new DestinyTowerTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Layer =Byte.Parse(TryGetXmlAttributeValue(node,"layer"));
            template.BossId =TryGetXmlAttributeValue(node,"bossid");
            template.BossLevel =Byte.Parse(TryGetXmlAttributeValue(node,"bosslevel"));
            template.BossHp =UInt32.Parse(TryGetXmlAttributeValue(node,"bosshp"));
            template.BossAttack =UInt32.Parse(TryGetXmlAttributeValue(node,"bossattack"));
            template.BossDefense =UInt32.Parse(TryGetXmlAttributeValue(node,"bossdefense"));
            template.BossSpAtk =UInt32.Parse(TryGetXmlAttributeValue(node,"bossspatk"));
            template.BossSpDef =UInt32.Parse(TryGetXmlAttributeValue(node,"bossspdef"));
            template.BossSpeed =UInt32.Parse(TryGetXmlAttributeValue(node,"bossspeed"));
            template.BossName =TryGetXmlAttributeValue(node,"bossname");
            template.BossAttribute =(PokemonAttributes)Enum.Parse(typeof(PokemonAttributes), TryGetXmlAttributeValue(node,"bossattribute"));
            template.NextLayerId =TryGetXmlAttributeValue(node,"nextlayerid");
            NanoXMLNode skillInfosNode = node.SubNodes.SingleOrDefault(x=>x.Name=="SkillInfos");
            template.SkillInfos=ReadSkillInfoListFromXml(skillInfosNode);
            // Both award children go through the same helper, so their attribute names must match:
            // probability, count and itemsstr.
            NanoXMLNode firstPassAwardNode = node.SubNodes.SingleOrDefault(x=>x.Name=="FirstPassAward");
            template.FirstPassAward=ReadPassDestinyTowerAwardFromXml(firstPassAwardNode);
            NanoXMLNode normalPassAwardNode = node.SubNodes.SingleOrDefault(x=>x.Name=="NormalPassAward");
            template.NormalPassAward=ReadPassDestinyTowerAwardFromXml(normalPassAwardNode);
            return template;
        }
        /// <summary>
        /// Rate uses Single.Parse with the current culture, and Rarity must fit a Byte. Nothing
        /// checks that the rates across entries add up to any total.
        /// </summary>
        static List<ForgeEquipmentInfo> ReadForgeEquipmentInfoListFromXml(NanoXMLNode node)
        {
            List<ForgeEquipmentInfo> forgeEquipmentInfoList=new  List<ForgeEquipmentInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        ForgeEquipmentInfo instance = new ForgeEquipmentInfo();
                        instance.Rarity =Byte.Parse(TryGetXmlAttributeValue(subNode,"rarity"));
                        instance.Rate =Single.Parse(TryGetXmlAttributeValue(subNode,"rate"));
                        forgeEquipmentInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return forgeEquipmentInfoList;
        }
        /// <summary>
        /// Level is a Byte and DoubleAttributesRate a Single. ForgeInfos comes from an optional
        /// "ForgeInfos" child and is empty when that child is missing.
        /// </summary>
        static ITemplate ReadForgeTemplateFromXml(NanoXMLNode node)
        {
            ForgeTemplate template = new ForgeTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Level =Byte.Parse(TryGetXmlAttributeValue(node,"level"));
            template.DoubleAttributesRate =Single.Parse(TryGetXmlAttributeValue(node,"doubleattributesrate"));
            NanoXMLNode forgeInfosNode = node.SubNodes.SingleOrDefault(x=>x.Name=="ForgeInfos");
            template.ForgeInfos=ReadForgeEquipmentInfoListFromXml(forgeInfosNode);
            return template;
        }
        /// <summary>
        /// Shared by Gallery, Jewel and the FixedAttributes of PlayerEquipmentTemplate. All eight
        /// stats are UInt32 and all must be present: a missing one passes null to Parse and throws
        /// ArgumentNullException, and "-5" throws OverflowException. A null node throws
        /// NullReferenceException, so the enclosing reader's child element is required.
        /// </summary>
        static PokemonAttribute ReadPokemonAttributeFromXml(NanoXMLNode node)
        {
            return new PokemonAttribute
            {
                Hp =UInt32.Parse(TryGetXmlAttributeValue(node,"hp")),
                Attack =UInt32.Parse(TryGetXmlAttributeValue(node,"attack")),
                Defense =UInt32.Parse(TryGetXmlAttributeValue(node,"defense")),
                SpAtk =UInt32.Parse(TryGetXmlAttributeValue(node,"spatk")),
                SpDef =UInt32.Parse(TryGetXmlAttributeValue(node,"spdef")),
                Speed =UInt32.Parse(TryGetXmlAttributeValue(node,"speed")),
                Critical =UInt32.Parse(TryGetXmlAttributeValue(node,"critical")),
                AvoidCritical =UInt32.Parse(TryGetXmlAttributeValue(node,"avoidcritical")),
            };
        }
        /// <summary>
        /// The two "next" ids are stored as text without lookup. The "Gallery" child goes through
        /// ReadPokemonAttributeFromXml and is required, so a gallery record without it fails to
        /// load.
        /// </summary>
        static ITemplate ReadGalleryTemplateFromXml(NanoXMLNode node)
        {
            GalleryTemplate template = new GalleryTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.PokemonTemplateId =TryGetXmlAttributeValue(node,"pokemontemplateid");
            template.SerialNumber =Int32.Parse(TryGetXmlAttributeValue(node,"serialnumber"));
            template.RaceId =Int32.Parse(TryGetXmlAttributeValue(node,"raceid"));
            template.NextGalleryTemplateId =TryGetXmlAttributeValue(node,"nextgallerytemplateid");
            template.NextGalleryId =TryGetXmlAttributeValue(node,"nextgalleryid");
            NanoXMLNode galleryNode = node.SubNodes.SingleOrDefault(x=>x.Name=="Gallery");
            template.Gallery=ReadPokemonAttributeFromXml(galleryNode);
            return template;
        }
        /// <summary>
        /// Three numeric limits read in initializer order. GenerateNum and LevelLimited are bytes
        /// (0–255) and ConsumeRealMoney is a UInt32.
        /// </summary>
        static ITemplate ReadGenerateCountTemplateFromXml(NanoXMLNode node)
        {
            return new GenerateCountTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                GenerateNum =Byte.Parse(TryGetXmlAttributeValue(node,"generatenum")),
                LevelLimited =Byte.Parse(TryGetXmlAttributeValue(node,"levellimited")),
                ConsumeRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"consumerealmoney")),
            };
        }
        /// <summary>
        /// Reads nine flags, each true only when its text parses to exactly 1. Every flag attribute
        /// must still be present, even when it is off: a missing one reaches Int32.Parse as null
        /// and throws ArgumentNullException. "0" is the way to turn a flag off.
        /// </summary>
        static SpecialEffect ReadSpecialEffectFromXml(NanoXMLNode node)
        {
            return new SpecialEffect
            {
                Confused =(Int32.Parse(TryGetXmlAttributeValue(node,"confused"))==1),
                Critical =(Int32.Parse(TryGetXmlAttributeValue(node,"critical"))==1),
                Paralysis =(Int32.Parse(TryGetXmlAttributeValue(node,"paralysis"))==1),
                Infatuated =(Int32.Parse(TryGetXmlAttributeValue(node,"infatuated"))==1),
                Sleep =(Int32.Parse(TryGetXmlAttributeValue(node,"sleep"))==1),
                Burn =(Int32.Parse(TryGetXmlAttributeValue(node,"burn"))==1),
                Freeze =(Int32.Parse(TryGetXmlAttributeValue(node,"freeze"))==1),
                Poison =(Int32.Parse(TryGetXmlAttributeValue(node,"poison"))==1),
                OneHitKo =(Int32.Parse(TryGetXmlAttributeValue(node,"onehitko"))==1),
            };
        }
        /// <summary>
        /// SkillInfos is optional and becomes empty if absent. BossEffect goes through
        /// ReadSpecialEffectFromXml, so the "BossEffect" child is required, and each of its nine
        /// flag attributes must be present.
        /// </summary>
        static ITemplate ReadGuildBossTemplateFromXml(NanoXMLNode node)
        {
            GuildBossTemplate template = new GuildBossTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Character =TryGetXmlAttributeValue(node,"character");
            template.Level =Byte.Parse(TryGetXmlAttributeValue(node,"level"));
            template.Hp =UInt32.Parse(TryGetXmlAttributeValue(node,"hp"));
            template.Attack =UInt32.Parse(TryGetXmlAttributeValue(node,"attack"));
            template.Defense =UInt32.Parse(TryGetXmlAttributeValue(node,"defense"));
            template.SpAtk =UInt32.Parse(TryGetXmlAttributeValue(node,"spatk"));
            template.SpDef =UInt32.Parse(TryGetXmlAttributeValue(node,"spdef"));
            template.Speed =UInt32.Parse(TryGetXmlAttributeValue(node,"speed"));
            NanoXMLNode skillInfosNode = node.SubNodes.SingleOrDefault(x=>x.Name=="SkillInfos");
            template.SkillInfos=ReadSkillInfoListFromXml(skillInfosNode);
            NanoXMLNode bossEffectNode = node.SubNodes.SingleOrDefault(x=>x.Name=="BossEffect");
            template.BossEffect=ReadSpecialEffectFromXml(bossEffectNode);
            return template;
        }
        /// <summary>
        /// Content selects a GuildQuestType member by name or number. Parameter is an unsigned
        /// 32-bit value whose meaning is not interpreted here. The player game money award is
        /// UInt64, while the guild experience and contribution awards are UInt32.
        /// </summary>
        static ITemplate ReadGuildQuestTemplateFromXml(NanoXMLNode node)
        {
            return new GuildQuestTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Name =TryGetXmlAttributeValue(node,"name"),
                RequirePlayerLevel =Byte.Parse(TryGetXmlAttributeValue(node,"requireplayerlevel")),
                Description =TryGetXmlAttributeValue(node,"description"),
                Content =(GuildQuestType)Enum.Parse(typeof(GuildQuestType), TryGetXmlAttributeValue(node,"content")),
                Parameter =UInt32.Parse(TryGetXmlAttributeValue(node,"parameter")),
                GuildExpAward =UInt32.Parse(TryGetXmlAttributeValue(node,"guildexpaward")),
                PlayerContributionAward =UInt32.Parse(TryGetXmlAttributeValue(node,"playercontributionaward")),
                PlayerGameMoneyAward =UInt64.Parse(TryGetXmlAttributeValue(node,"playergamemoneyaward")),
            };
        }
        /// <summary>
        /// NeedDefeatBoss is kept as raw text, so an absent attribute gives null and not a parse
        /// error. Count is a Byte, so at most 255 items per entry.
        /// </summary>
        static ITemplate ReadGuildShopTemplateFromXml(NanoXMLNode node)
        {
            return new GuildShopTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                ItemId =TryGetXmlAttributeValue(node,"itemid"),
                Count =Byte.Parse(TryGetXmlAttributeValue(node,"count")),
                Contribution =UInt32.Parse(TryGetXmlAttributeValue(node,"contribution")),
                NeedDefeatBoss =TryGetXmlAttributeValue(node,"needdefeatboss"),
            };
        }
        /// <summary>
        /// GuildBossStr and GuildQuestStr are stored unsplit; any parsing of their contents happens
        /// elsewhere. MaxMemberCount is a Byte, so the largest guild size it can hold is 255.
        /// </summary>
        static ITemplate ReadGuildTemplateFromXml(NanoXMLNode node)
        {
            return new GuildTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Level =Byte.Parse(TryGetXmlAttributeValue(node,"level")),
                LevelUpExp =UInt32.Parse(TryGetXmlAttributeValue(node,"levelupexp")),
                MaxExp =UInt32.Parse(TryGetXmlAttributeValue(node,"maxexp")),
                MaxMemberCount =Byte.Parse(TryGetXmlAttributeValue(node,"maxmembercount")),
                GuildBossStr =TryGetXmlAttributeValue(node,"guildbossstr"),
                GuildQuestStr =TryGetXmlAttributeValue(node,"guildqueststr"),
                DonationConsumeRealmoney =UInt32.Parse(TryGetXmlAttributeValue(node,"donationconsumerealmoney")),
                DonationAwardPlayerContribution =UInt32.Parse(TryGetXmlAttributeValue(node,"donationawardplayercontribution")),
                DonationAwardGuildContribution =UInt32.Parse(TryGetXmlAttributeValue(node,"donationawardguildcontribution")),
            };
        }
        /// <summary>
        /// Field widths vary: LevelUpFailureLuckPoint is UInt32, while MaxLuckPoint and
        /// BaseLevelUpRate are Int32. Negative text is therefore accepted for the latter two but
        /// rejected with OverflowException for the former. The game money costs are UInt64. The
        /// "Attributes" child is read by ReadPokemonAttributeFromXml and must be present.
        /// </summary>
        static ITemplate ReadJewelTemplateFromXml(NanoXMLNode node)
        {
            JewelTemplate template = new JewelTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.ItemId =TryGetXmlAttributeValue(node,"itemid");
            template.Level =Byte.Parse(TryGetXmlAttributeValue(node,"level"));
            template.Type =(JewelType)Enum.Parse(typeof(JewelType), TryGetXmlAttributeValue(node,"type"));
            template.LevelUpTargetItemId =TryGetXmlAttributeValue(node,"leveluptargetitemid");
            template.LevelUpConsumeItemId =TryGetXmlAttributeValue(node,"levelupconsumeitemid");
            template.LevelUpConsumeItemCount =Int32.Parse(TryGetXmlAttributeValue(node,"levelupconsumeitemcount"));
            template.LevelUpFailureLuckPoint =UInt32.Parse(TryGetXmlAttributeValue(node,"levelupfailureluckpoint"));
            template.BaseLevelUpRate =Int32.Parse(TryGetXmlAttributeValue(node,"baseleveluprate"));
            template.MaxLuckPoint =Int32.Parse(TryGetXmlAttributeValue(node,"maxluckpoint"));
            template.LevelUpConsumeGameMoney =UInt64.Parse(TryGetXmlAttributeValue(node,"levelupconsumegamemoney"));
            template.DisassembleReturnItemId =TryGetXmlAttributeValue(node,"disassemblereturnitemid");
            template.DisassembleReturnItemCount =Int32.Parse(TryGetXmlAttributeValue(node,"disassemblereturnitemcount"));
            template.DisassembleConsumeRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"disassembleconsumerealmoney"));
            template.DisassembleConsumeGameMoney =UInt64.Parse(TryGetXmlAttributeValue(node,"disassembleconsumegamemoney"));
            NanoXMLNode attributesNode = node.SubNodes.SingleOrDefault(x=>x.Name=="Attributes");
            template.Attributes=ReadPokemonAttributeFromXml(attributesNode);
            return template;
        }
        /// <summary>
        /// The property HonorForgestr is filled from the attribute "honorforgestr"; both forge
        /// strings are stored unsplit. HonorForgeDoubleRelicRate goes through Single.Parse with the
        /// current culture.
        /// </summary>
        static ITemplate ReadPlayerEquipmentForgeTemplateFromXml(NanoXMLNode node)
        {
            return new PlayerEquipmentForgeTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                LevelUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"levelupperlimit")),
                NormalForgeStr =TryGetXmlAttributeValue(node,"normalforgestr"),
                HonorForgestr =TryGetXmlAttributeValue(node,"honorforgestr"),
                HonorForgeDoubleRelicRate =Single.Parse(TryGetXmlAttributeValue(node,"honorforgedoublerelicrate")),
            };
        }
        /// <summary>
        /// Rank is Int32, GameMoney UInt64 and Honor UInt32. A negative gamemoney or honor throws
        /// OverflowException and drops only that entry.
        /// </summary>
        static List<AwardByRankInfo> ReadAwardByRankInfoListFromXml(NanoXMLNode node)
        {
            List<AwardByRankInfo> awardByRankInfoList=new  List<AwardByRankInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        AwardByRankInfo instance = new AwardByRankInfo();
                        instance.Rank =Int32.Parse(TryGetXmlAttributeValue(subNode,"rank"));
                        instance.GameMoney =UInt64.Parse(TryGetXmlAttributeValue(subNode,"gamemoney"));
                        instance.Honor =UInt32.Parse(TryGetXmlAttributeValue(subNode,"honor"));
                        awardByRankInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return awardByRankInfoList;
        }
        /// <summary>
        /// Hp and TotalHp are Int64, so they hold values above the UInt32 range used by other stat
        /// fields. MedalHonorAward is a Single, while MedalGameMoneyAward is an Int32. LootItemStr
        /// is kept unsplit. AwardByRankList is optional and empty without its child.
        /// </summary>
        static ITemplate ReadPokemonContestMobTemplateFromXml(NanoXMLNode node)
        {
            PokemonContestMobTemplate template = new PokemonContestMobTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.SerialNumber =Int32.Parse(TryGetXmlAttributeValue(node,"serialnumber"));
            template.Name =TryGetXmlAttributeValue(node,"name");
            template.PokemonTemplateId =TryGetXmlAttributeValue(node,"pokemontemplateid");
            template.IsBigMonster =(Int32.Parse(TryGetXmlAttributeValue(node,"isbigmonster"))==1);
            template.Hp =Int64.Parse(TryGetXmlAttributeValue(node,"hp"));
            template.TotalHp =Int64.Parse(TryGetXmlAttributeValue(node,"totalhp"));
            template.LootMedalCount =Byte.Parse(TryGetXmlAttributeValue(node,"lootmedalcount"));
            template.LootMedalTotalCount =Int32.Parse(TryGetXmlAttributeValue(node,"lootmedaltotalcount"));
            template.LootItemCount =Byte.Parse(TryGetXmlAttributeValue(node,"lootitemcount"));
            template.MedalGameMoneyAward =Int32.Parse(TryGetXmlAttributeValue(node,"medalgamemoneyaward"));
            template.MedalHonorAward =Single.Parse(TryGetXmlAttributeValue(node,"medalhonoraward"));
            template.LootItemStr =TryGetXmlAttributeValue(node,"lootitemstr");
            template.Level =Int32.Parse(TryGetXmlAttributeValue(node,"level"));
            NanoXMLNode awardByRankListNode = node.SubNodes.SingleOrDefault(x=>x.Name=="AwardByRankList");
            template.AwardByRankList=ReadAwardByRankInfoListFromXml(awardByRankListNode);
            return template;
        }
        /// <summary>
        /// Three Byte limits. Nothing checks that LowerLimit does not exceed UpperLimit, or that
        /// either stays within TotalUpperLimit.
        /// </summary>
        static ITemplate ReadPokemonWonderTradePlusTemplateFromXml(NanoXMLNode node)
        {
            return new PokemonWonderTradePlusTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                TotalUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"totalupperlimit")),
                LowerLimit =Byte.Parse(TryGetXmlAttributeValue(node,"lowerlimit")),
                UpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"upperlimit")),
            };
        }
        /// <summary>
        /// Same attributes as RareGachaPartTwoTemplate; a separate reader exists because the
        /// dictionary maps each concrete type to its own function. IsShow is true only for "1".
        /// </summary>
        static ITemplate ReadRareGachaPartOneTemplateFromXml(NanoXMLNode node)
        {
            return new RareGachaPartOneTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                ItemId =TryGetXmlAttributeValue(node,"itemid"),
                Weight =Int32.Parse(TryGetXmlAttributeValue(node,"weight")),
                WeightPosition =Int32.Parse(TryGetXmlAttributeValue(node,"weightposition")),
                IsShow =(Int32.Parse(TryGetXmlAttributeValue(node,"isshow"))==1),
            };
        }
        /// <summary>
        /// Mirrors the part-one reader field for field, reading the same attribute names into the
        /// part-two type.
        /// </summary>
        static ITemplate ReadRareGachaPartTwoTemplateFromXml(NanoXMLNode node)
        {
            return new RareGachaPartTwoTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                ItemId =TryGetXmlAttributeValue(node,"itemid"),
                Weight =Int32.Parse(TryGetXmlAttributeValue(node,"weight")),
                WeightPosition =Int32.Parse(TryGetXmlAttributeValue(node,"weightposition")),
                IsShow =(Int32.Parse(TryGetXmlAttributeValue(node,"isshow"))==1),
            };
        }
        /// <summary>
        /// Kind parses into OrderType. RedEnvelopeType and GuildRedEnvelopeType both parse into
        /// RedEnvelopeTriggers, and each must be present. The money and gift counts are UInt32.
        /// ExtraExpRate uses Single.Parse with the current culture. DailyItemGiftStr stays an
        /// unsplit string.
        /// </summary>
        static ITemplate ReadRechargeTemplateFromXml(NanoXMLNode node)
        {
            return new RechargeTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Count =Int32.Parse(TryGetXmlAttributeValue(node,"count")),
                Name =TryGetXmlAttributeValue(node,"name"),
                Code =TryGetXmlAttributeValue(node,"code"),
                Amount =UInt32.Parse(TryGetXmlAttributeValue(node,"amount")),
                BaseRealMoneyCount =UInt32.Parse(TryGetXmlAttributeValue(node,"baserealmoneycount")),
                FirstTimeRealMoneyGift =UInt32.Parse(TryGetXmlAttributeValue(node,"firsttimerealmoneygift")),
                NormalRealMoneyGift =UInt32.Parse(TryGetXmlAttributeValue(node,"normalrealmoneygift")),
                Kind =(OrderType)Enum.Parse(typeof(OrderType), TryGetXmlAttributeValue(node,"kind")),
                DailyRealMoneyGiftDays =UInt32.Parse(TryGetXmlAttributeValue(node,"dailyrealmoneygiftdays")),
                DailyRealMoneyGiftCount =UInt32.Parse(TryGetXmlAttributeValue(node,"dailyrealmoneygiftcount")),
                DailyItemGiftStr =TryGetXmlAttributeValue(node,"dailyitemgiftstr"),
                ExtraExpRate =Single.Parse(TryGetXmlAttributeValue(node,"extraexprate")),
                RedEnvelopeType =(RedEnvelopeTriggers)Enum.Parse(typeof(RedEnvelopeTriggers), TryGetXmlAttributeValue(node,"redenvelopetype")),
                GuildRedEnvelopeType =(RedEnvelopeTriggers)Enum.Parse(typeof(RedEnvelopeTriggers), TryGetXmlAttributeValue(node,"guildredenvelopetype")),
            };
        }
        /// <summary>
        /// Supplies the LevelInfos of RelicAttributeTemplate. All three costs are UInt32, so a
        /// negative value throws and that level entry is dropped, which shifts the positions of the
        /// later entries by one.
        /// </summary>
        static List<PlayerEquipmentLevelInfo> ReadPlayerEquipmentLevelInfoListFromXml(NanoXMLNode node)
        {
            List<PlayerEquipmentLevelInfo> playerEquipmentLevelInfoList=new  List<PlayerEquipmentLevelInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        PlayerEquipmentLevelInfo instance = new PlayerEquipmentLevelInfo();
                        instance.LevelUpConsumeExp =UInt32.Parse(TryGetXmlAttributeValue(subNode,"levelupconsumeexp"));
                        instance.RelicInheritConsumeGameMoney =UInt32.Parse(TryGetXmlAttributeValue(subNode,"relicinheritconsumegamemoney"));
                        instance.RelicLevelUpConsumeGameMoney =UInt32.Parse(TryGetXmlAttributeValue(subNode,"reliclevelupconsumegamemoney"));
                        playerEquipmentLevelInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return playerEquipmentLevelInfoList;
        }
        /// <summary>
        /// Value is a UInt16, so it accepts 0 to 65535; "70000" throws OverflowException and fails
        /// the template. MaxLevel and LevelUpIncrement are Int32. LevelInfos comes from an optional
        /// "LevelInfos" child.
        /// </summary>
        static ITemplate ReadRelicAttributeTemplateFromXml(NanoXMLNode node)
        {
            RelicAttributeTemplate template = new RelicAttributeTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Description =TryGetXmlAttributeValue(node,"description");
            template.Type =(RelicAttributeType)Enum.Parse(typeof(RelicAttributeType), TryGetXmlAttributeValue(node,"type"));
            template.Value =UInt16.Parse(TryGetXmlAttributeValue(node,"value"));
            template.MaxLevel =Int32.Parse(TryGetXmlAttributeValue(node,"maxlevel"));
            template.LevelUpIncrement =Int32.Parse(TryGetXmlAttributeValue(node,"levelupincrement"));
            NanoXMLNode levelInfosNode = node.SubNodes.SingleOrDefault(x=>x.Name=="LevelInfos");
            template.LevelInfos=ReadPlayerEquipmentLevelInfoListFromXml(levelInfosNode);
            return template;
        }
        /// <summary>
        /// ItemId and EquipmentId are stored as text, and EquipmentRarity must fit a Byte. An entry
        /// with missing ids is still added, because only the rarity conversion can throw.
        /// </summary>
        static List<EquipmentBoxInfo> ReadEquipmentBoxInfoListFromXml(NanoXMLNode node)
        {
            List<EquipmentBoxInfo> equipmentBoxInfoList=new  List<EquipmentBoxInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        EquipmentBoxInfo instance = new EquipmentBoxInfo();
                        instance.ItemId =TryGetXmlAttributeValue(subNode,"itemid");
                        instance.EquipmentRarity =Byte.Parse(TryGetXmlAttributeValue(subNode,"equipmentrarity"));
                        instance.EquipmentId =TryGetXmlAttributeValue(subNode,"equipmentid");
                        equipmentBoxInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return equipmentBoxInfoList;
        }
        /// <summary>
        /// The child is looked up as "equipmentBoxInfos" with a lower-case first letter, and the
        /// property is named the same way. The comparison is exact, so an element spelled
        /// "EquipmentBoxInfos" is not found, and the list comes back empty without any error.
        /// </summary>
        static ITemplate ReadPokemonEquipmentBoxTemplateFromXml(NanoXMLNode node)
        {
            PokemonEquipmentBoxTemplate template = new PokemonEquipmentBoxTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.PlayerLevelUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"playerlevelupperlimit"));
            NanoXMLNode equipmentBoxInfosNode = node.SubNodes.SingleOrDefault(x=>x.Name=="equipmentBoxInfos");
            template.equipmentBoxInfos=ReadEquipmentBoxInfoListFromXml(equipmentBoxInfosNode);
            return template;
        }
        /// <summary>
        /// AttributeType must name a FightAttributeTypes member or be numeric text. Both limits are
        /// UInt16, from 0 to 65535, and no check orders them.
        /// </summary>
        static List<RandomAttributeInfo> ReadRandomAttributeInfoListFromXml(NanoXMLNode node)
        {
            List<RandomAttributeInfo> randomAttributeInfoList=new  List<RandomAttributeInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        RandomAttributeInfo instance = new RandomAttributeInfo();
                        instance.AttributeType =(FightAttributeTypes)Enum.Parse(typeof(FightAttributeTypes), TryGetXmlAttributeValue(subNode,"attributetype"));
                        instance.LowerLimit =UInt16.Parse(TryGetXmlAttributeValue(subNode,"lowerlimit"));
                        instance.UpperLimit =UInt16.Parse(TryGetXmlAttributeValue(subNode,"upperlimit"));
                        randomAttributeInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return randomAttributeInfoList;
        }
        /// <summary>
        /// Level is a Byte, Rate a Single under the current culture, ConsumeMaterial an Int32 and
        /// ConsumeGameMoney a UInt32. One bad field drops the whole level entry.
        /// </summary>
        static List<PlayerEquipmentLevelUpInfo> ReadPlayerEquipmentLevelUpInfoListFromXml(NanoXMLNode node)
        {
            List<PlayerEquipmentLevelUpInfo> playerEquipmentLevelUpInfoList=new  List<PlayerEquipmentLevelUpInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        PlayerEquipmentLevelUpInfo instance = new PlayerEquipmentLevelUpInfo();
                        instance.Level =Byte.Parse(TryGetXmlAttributeValue(subNode,"level"));
                        instance.Rate =Single.Parse(TryGetXmlAttributeValue(subNode,"rate"));
                        instance.ConsumeMaterial =Int32.Parse(TryGetXmlAttributeValue(subNode,"consumematerial"));
                        instance.ConsumeGameMoney =UInt32.Parse(TryGetXmlAttributeValue(subNode,"consumegamemoney"));
                        playerEquipmentLevelUpInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return playerEquipmentLevelUpInfoList;
        }
        /// <summary>
        /// Reads many scalar fields, then three children in order. "RandomAttributes" and
        /// "levelUpInfos" are optional lists; note the lower-case first letter in the second name,
        /// which must match exactly. "FixedAttributes" goes through ReadPokemonAttributeFromXml and
        /// is required. IsFusionLoot is true only for "1". RelicAttributeListStr is stored unsplit.
        /// </summary>
        static ITemplate ReadPlayerEquipmentTemplateFromXml(NanoXMLNode node)
        {
            PlayerEquipmentTemplate template = new PlayerEquipmentTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Name =TryGetXmlAttributeValue(node,"name");
            template.Level =Byte.Parse(TryGetXmlAttributeValue(node,"level"));
            template.Rarity =Byte.Parse(TryGetXmlAttributeValue(node,"rarity"));
            template.IsFusionLoot =(Int32.Parse(TryGetXmlAttributeValue(node,"isfusionloot"))==1);
            template.Part =(PlayerEquipmentPart)Enum.Parse(typeof(PlayerEquipmentPart), TryGetXmlAttributeValue(node,"part"));
            template.RandomAttributeCount =Byte.Parse(TryGetXmlAttributeValue(node,"randomattributecount"));
            template.RelicAttributeRate =Single.Parse(TryGetXmlAttributeValue(node,"relicattributerate"));
            template.RelicAttributeListStr =TryGetXmlAttributeValue(node,"relicattributeliststr");
            template.SellGameMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"sellgamemoney"));
            template.BuyGameMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"buygamemoney"));
            template.BuyRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"buyrealmoney"));
            template.FusionPoint =UInt32.Parse(TryGetXmlAttributeValue(node,"fusionpoint"));
            template.NormalForgeConsumeFusionPoint =UInt32.Parse(TryGetXmlAttributeValue(node,"normalforgeconsumefusionpoint"));
            template.HonorForgeConsumeFusionPoint =UInt32.Parse(TryGetXmlAttributeValue(node,"honorforgeconsumefusionpoint"));
            template.HonorForgeConsumeHonorPoint =UInt32.Parse(TryGetXmlAttributeValue(node,"honorforgeconsumehonorpoint"));
            template.PictureBig =TryGetXmlAttributeValue(node,"picturebig");
            template.PictureSmall =TryGetXmlAttributeValue(node,"picturesmall");
            template.MaxLevel =Byte.Parse(TryGetXmlAttributeValue(node,"maxlevel"));
            template.LevelUpIncreasement =Single.Parse(TryGetXmlAttributeValue(node,"levelupincreasement"));
            NanoXMLNode randomAttributesNode = node.SubNodes.SingleOrDefault(x=>x.Name=="RandomAttributes");
            template.RandomAttributes=ReadRandomAttributeInfoListFromXml(randomAttributesNode);
            NanoXMLNode levelUpInfosNode = node.SubNodes.SingleOrDefault(x=>x.Name=="levelUpInfos");
            template.LevelUpInfos=ReadPlayerEquipmentLevelUpInfoListFromXml(levelUpInfosNode);
            NanoXMLNode fixedAttributesNode = node.SubNodes.SingleOrDefault(x=>x.Name=="FixedAttributes");
            template.FixedAttributes=ReadPokemonAttributeFromXml(fixedAttributesNode);
            return template;
        }
        /// <summary>
        /// Rarity is a Byte, and TradePokemonsStr is kept as unsplit text, so a missing list gives
        /// null and no error.
        /// </summary>
        static ITemplate ReadPokemonWonderTradeTemplateFromXml(NanoXMLNode node)
        {
            return new PokemonWonderTradeTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Rarity =Byte.Parse(TryGetXmlAttributeValue(node,"rarity")),
                TradePokemonsStr =TryGetXmlAttributeValue(node,"tradepokemonsstr"),
            };
        }
        /// <summary>
        /// EffortUpperLimit is unsigned, while both change limits are signed Int32. A negative
        /// change such as "-10" therefore parses, but a negative effort limit throws
        /// OverflowException.
        /// </summary>
        static ITemplate ReadRefreshByGameMoneyTemplateFromXml(NanoXMLNode node)
        {
            return new RefreshByGameMoneyTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                EffortUpperLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"effortupperlimit")),
                ChangeLowerLimit =Int32.Parse(TryGetXmlAttributeValue(node,"changelowerlimit")),
                ChangeUpperLimit =Int32.Parse(TryGetXmlAttributeValue(node,"changeupperlimit")),
            };
        }
        /// <summary>
        /// Identical shape and attribute names to the game-money refresh reader, filling
        /// RefreshByRealMoneyTemplate instead.
        /// </summary>
        static ITemplate ReadRefreshByRealMoneyTemplateFromXml(NanoXMLNode node)
        {
            return new RefreshByRealMoneyTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                EffortUpperLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"effortupperlimit")),
                ChangeLowerLimit =Int32.Parse(TryGetXmlAttributeValue(node,"changelowerlimit")),
                ChangeUpperLimit =Int32.Parse(TryGetXmlAttributeValue(node,"changeupperlimit")),
            };
        }
        /// <summary>
        /// Three PokemonAttributes fields and five Single coefficients, all required. A coefficient
        /// written as "1,5" parses as one and a half only under a culture whose decimal separator
        /// is a comma.
        /// </summary>
        static ITemplate ReadAttributeTemplateFromXml(NanoXMLNode node)
        {
            return new AttributeTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                AttackAttribute =(PokemonAttributes)Enum.Parse(typeof(PokemonAttributes), TryGetXmlAttributeValue(node,"attackattribute")),
                FireCoefficient =Single.Parse(TryGetXmlAttributeValue(node,"firecoefficient")),
                WaterCoefficient =Single.Parse(TryGetXmlAttributeValue(node,"watercoefficient")),
                GrassCoefficient =Single.Parse(TryGetXmlAttributeValue(node,"grasscoefficient")),
                LightCoefficient =Single.Parse(TryGetXmlAttributeValue(node,"lightcoefficient")),
                DarknessCoefficient =Single.Parse(TryGetXmlAttributeValue(node,"darknesscoefficient")),
                AdvantageAttribute =(PokemonAttributes)Enum.Parse(typeof(PokemonAttributes), TryGetXmlAttributeValue(node,"advantageattribute")),
                DisadvantageAttribute =(PokemonAttributes)Enum.Parse(typeof(PokemonAttributes), TryGetXmlAttributeValue(node,"disadvantageattribute")),
            };
        }
        /// <summary>
        /// BagTopLimit is a UInt16 (0–65535). NextId is stored as text and not resolved, so a chain
        /// of expansions is followed elsewhere, if at all.
        /// </summary>
        static ITemplate ReadPokemonBagExpandTemplateFromXml(NanoXMLNode node)
        {
            return new PokemonBagExpandTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                BagTopLimit =UInt16.Parse(TryGetXmlAttributeValue(node,"bagtoplimit")),
                ConsumeRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"consumerealmoney")),
                NextId =TryGetXmlAttributeValue(node,"nextid"),
            };
        }
        /// <summary>
        /// Weight and WeightPosition are Int32 with no check between them. This reader has no
        /// IsShow flag, unlike the rare gacha readers.
        /// </summary>
        static ITemplate ReadNormalGachaTemplateFromXml(NanoXMLNode node)
        {
            return new NormalGachaTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                ItemId =TryGetXmlAttributeValue(node,"itemid"),
                Weight =Int32.Parse(TryGetXmlAttributeValue(node,"weight")),
                WeightPosition =Int32.Parse(TryGetXmlAttributeValue(node,"weightposition")),
            };
        }
        /// <summary>
        /// Adds IsFirstGacha to the fields of the part readers. Both flags are true only for the
        /// text "1".
        /// </summary>
        static ITemplate ReadRareGachaTemplateFromXml(NanoXMLNode node)
        {
            return new RareGachaTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                ItemId =TryGetXmlAttributeValue(node,"itemid"),
                Weight =Int32.Parse(TryGetXmlAttributeValue(node,"weight")),
                WeightPosition =Int32.Parse(TryGetXmlAttributeValue(node,"weightposition")),
                IsShow =(Int32.Parse(TryGetXmlAttributeValue(node,"isshow"))==1),
                IsFirstGacha =(Int32.Parse(TryGetXmlAttributeValue(node,"isfirstgacha"))==1),
            };
        }
        /// <summary>
        /// Same attributes and widths as the Pokemon bag expansion reader, filling
        /// EquipmentBagExpandTemplate.
        /// </summary>
        static ITemplate ReadEquipmentBagExpandTemplateFromXml(NanoXMLNode node)
        {
            return new EquipmentBagExpandTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                BagTopLimit =UInt16.Parse(TryGetXmlAttributeValue(node,"bagtoplimit")),
                ConsumeRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"consumerealmoney")),
                NextId =TryGetXmlAttributeValue(node,"nextid"),
            };
        }
        /// <summary>
        /// GameMoneyLowerLimit is UInt64, while the other two thresholds are UInt32; all three
        /// reject negative text. Picture is stored as a raw string.
        /// </summary>
        static ITemplate ReadResourceIconTemplateFromXml(NanoXMLNode node)
        {
            return new ResourceIconTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                GameMoneyLowerLimit =UInt64.Parse(TryGetXmlAttributeValue(node,"gamemoneylowerlimit")),
                RealMoneyLowerLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"realmoneylowerlimit")),
                HonorLowerLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"honorlowerlimit")),
                Picture =TryGetXmlAttributeValue(node,"picture"),
            };
        }
        /// <summary>
        /// SecondCount, Count and RelicCount are Int32. Type parses into ActivityType. TemplateId
        /// is kept as text and not looked up here.
        /// </summary>
        static ITemplate ReadActivityCountdownGiftTemplateFromXml(NanoXMLNode node)
        {
            return new ActivityCountdownGiftTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Type =(ActivityType)Enum.Parse(typeof(ActivityType), TryGetXmlAttributeValue(node,"type")),
                SerialNumber =Int32.Parse(TryGetXmlAttributeValue(node,"serialnumber")),
                ActivityUniqueId =TryGetXmlAttributeValue(node,"activityuniqueid"),
                SecondCount =Int32.Parse(TryGetXmlAttributeValue(node,"secondcount")),
                TemplateId =TryGetXmlAttributeValue(node,"templateid"),
                Count =Int32.Parse(TryGetXmlAttributeValue(node,"count")),
                Picture =TryGetXmlAttributeValue(node,"picture"),
                RelicCount =Int32.Parse(TryGetXmlAttributeValue(node,"reliccount")),
            };
        }
        /// <summary>
        /// ItemCount and the four level and VIP bounds are bytes. ItemDiscount is a Single read
        /// with the current culture. No bound pair is checked for order.
        /// </summary>
        static ITemplate ReadShopTemplateFromXml(NanoXMLNode node)
        {
            return new ShopTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                ItemId =TryGetXmlAttributeValue(node,"itemid"),
                ItemCount =Byte.Parse(TryGetXmlAttributeValue(node,"itemcount")),
                ItemDiscount =Single.Parse(TryGetXmlAttributeValue(node,"itemdiscount")),
                PlayerLevelLowerLimit =Byte.Parse(TryGetXmlAttributeValue(node,"playerlevellowerlimit")),
                PlayerLevelUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"playerlevelupperlimit")),
                PlayerVipLowerLimit =Byte.Parse(TryGetXmlAttributeValue(node,"playerviplowerlimit")),
                PlayerVipUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"playervipupperlimit")),
            };
        }
        /// <summary>
        /// SerialNumber is a UInt32 here, whereas several other readers parse their serial numbers
        /// as Int32, so "-1" throws here. SexType parses into SexTypes.
        /// </summary>
        static ITemplate ReadSloganTemplateFromXml(NanoXMLNode node)
        {
            return new SloganTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                SerialNumber =UInt32.Parse(TryGetXmlAttributeValue(node,"serialnumber")),
                Content =TryGetXmlAttributeValue(node,"content"),
                SexType =(SexTypes)Enum.Parse(typeof(SexTypes), TryGetXmlAttributeValue(node,"sextype")),
            };
        }
        /// <summary>
        /// Same stat attributes as the guild boss reader, but with no BossEffect child. Only the
        /// optional SkillInfos list is read, so a stage boss loads without any child element.
        /// </summary>
        static ITemplate ReadStageBossTemplateFromXml(NanoXMLNode node)
        {
            StageBossTemplate template = new StageBossTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Character =TryGetXmlAttributeValue(node,"character");
            template.Level =Byte.Parse(TryGetXmlAttributeValue(node,"level"));
            template.Hp =UInt32.Parse(TryGetXmlAttributeValue(node,"hp"));
            template.Attack =UInt32.Parse(TryGetXmlAttributeValue(node,"attack"));
            template.Defense =UInt32.Parse(TryGetXmlAttributeValue(node,"defense"));
            template.SpAtk =UInt32.Parse(TryGetXmlAttributeValue(node,"spatk"));
            template.SpDef =UInt32.Parse(TryGetXmlAttributeValue(node,"spdef"));
            template.Speed =UInt32.Parse(TryGetXmlAttributeValue(node,"speed"));
            NanoXMLNode skillInfosNode = node.SubNodes.SingleOrDefault(x=>x.Name=="SkillInfos");
            template.SkillInfos=ReadSkillInfoListFromXml(skillInfosNode);
            return template;
        }
        /// <summary>
        /// Each drop entry has a text id, a Single rate read under the current culture and a Byte
        /// count. A bad rate drops only that entry.
        /// </summary>
        static List<TreasureDropInfo> ReadTreasureDropInfoListFromXml(NanoXMLNode node)
        {
            List<TreasureDropInfo> treasureDropInfoList=new  List<TreasureDropInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        TreasureDropInfo instance = new TreasureDropInfo();
                        instance.Id =TryGetXmlAttributeValue(subNode,"id");
                        instance.TreasureLootRate =Single.Parse(TryGetXmlAttributeValue(subNode,"treasurelootrate"));
                        instance.TreasureLootCount =Byte.Parse(TryGetXmlAttributeValue(subNode,"treasurelootcount"));
                        treasureDropInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return treasureDropInfoList;
        }
        /// <summary>
        /// Only reads the id as text, which never throws when the attribute is missing. An entry
        /// without an id is therefore still added, with a null Id.
        /// </summary>
        static List<BossId> ReadBossIdListFromXml(NanoXMLNode node)
        {
            List<BossId> bossIdList=new  List<BossId>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        BossId instance = new BossId();
                        instance.Id =TryGetXmlAttributeValue(subNode,"id");
                        bossIdList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return bossIdList;
        }
        /// <summary>
        /// Required child of StageTemplate: a missing "Minion" element makes node null and throws
        /// NullReferenceException. It holds many lower and upper limit pairs, each parsed
        /// separately, and nothing checks that a lower limit does not exceed its upper. GameMoney
        /// is UInt64, LootRate a Single and MinionsStr and LootItemsStr unsplit strings.
        /// </summary>
        static MinionInfo ReadMinionInfoFromXml(NanoXMLNode node)
        {
            return new MinionInfo
            {
                MinionsStr =TryGetXmlAttributeValue(node,"minionsstr"),
                Count =Byte.Parse(TryGetXmlAttributeValue(node,"count")),
                LevelLowerLimit =Byte.Parse(TryGetXmlAttributeValue(node,"levellowerlimit")),
                LevelUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"levelupperlimit")),
                HpLowerLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"hplowerlimit")),
                HpUpperLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"hpupperlimit")),
                AttackLowerLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"attacklowerlimit")),
                AttackUpperLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"attackupperlimit")),
                DefenseLowerLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"defenselowerlimit")),
                DefenseUpperLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"defenseupperlimit")),
                SpAtkLowerLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"spatklowerlimit")),
                SpAtkUpperLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"spatkupperlimit")),
                SpDefLowerLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"spdeflowerlimit")),
                SpDefUpperLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"spdefupperlimit")),
                SpeedLowerLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"speedlowerlimit")),
                SpeedUpperLimit =UInt32.Parse(TryGetXmlAttributeValue(node,"speedupperlimit")),
                SkillLevelLowerLimit =Byte.Parse(TryGetXmlAttributeValue(node,"skilllevellowerlimit")),
                SkillLevelUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"skilllevelupperlimit")),
                Exp =UInt32.Parse(TryGetXmlAttributeValue(node,"exp")),
                PlayerExp =UInt32.Parse(TryGetXmlAttributeValue(node,"playerexp")),
                GameMoney =UInt64.Parse(TryGetXmlAttributeValue(node,"gamemoney")),
                LootItemsStr =TryGetXmlAttributeValue(node,"lootitemsstr"),
                LootRate =Single.Parse(TryGetXmlAttributeValue(node,"lootrate")),
                LootCount =Byte.Parse(TryGetXmlAttributeValue(node,"lootcount")),
            };
        }
        /// <summary>
        /// Also a required child of StageTemplate. EnhanceMaterialCount is Int32, so a negative
        /// count parses. GameMoney is UInt64 and LootRate uses the current culture.
        /// </summary>
        static BossInfo ReadBossInfoFromXml(NanoXMLNode node)
        {
            return new BossInfo
            {
                Name =TryGetXmlAttributeValue(node,"name"),
                Exp =UInt32.Parse(TryGetXmlAttributeValue(node,"exp")),
                PlayerExp =UInt32.Parse(TryGetXmlAttributeValue(node,"playerexp")),
                GameMoney =UInt64.Parse(TryGetXmlAttributeValue(node,"gamemoney")),
                LootItemsStr =TryGetXmlAttributeValue(node,"lootitemsstr"),
                LootRate =Single.Parse(TryGetXmlAttributeValue(node,"lootrate")),
                LootCount =Byte.Parse(TryGetXmlAttributeValue(node,"lootcount")),
                EnhanceMaterialId =TryGetXmlAttributeValue(node,"enhancematerialid"),
                EnhanceMaterialCount =Int32.Parse(TryGetXmlAttributeValue(node,"enhancematerialcount")),
            };
        }
        /// <summary>
        /// Scalar attributes are read first, then four children in a fixed order. TreasureDrop and
        /// BossList are optional lists. Minion and BossInfo go through single-object readers and
        /// must exist. Because of that order, a stage lacking "Minion" fails only after both lists
        /// have already been parsed. The Frist… property and attribute names are used exactly as
        /// spelled.
        /// </summary>
        static ITemplate ReadStageTemplateFromXml(NanoXMLNode node)
        {
            StageTemplate template = new StageTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Level =Byte.Parse(TryGetXmlAttributeValue(node,"level"));
            template.Name =TryGetXmlAttributeValue(node,"name");
            template.SerialNum =Byte.Parse(TryGetXmlAttributeValue(node,"serialnum"));
            template.FightPoint =Int32.Parse(TryGetXmlAttributeValue(node,"fightpoint"));
            template.BossFightPoint =Int32.Parse(TryGetXmlAttributeValue(node,"bossfightpoint"));
            template.PlayerLevelLimit =Int32.Parse(TryGetXmlAttributeValue(node,"playerlevellimit"));
            template.OnlineFightDelay =Int32.Parse(TryGetXmlAttributeValue(node,"onlinefightdelay"));
            template.LootEquipmentLevelLowerLimit =Byte.Parse(TryGetXmlAttributeValue(node,"lootequipmentlevellowerlimit"));
            template.LootEquipmentLevelUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"lootequipmentlevelupperlimit"));
            template.LootEquipmentMaxRarity =Byte.Parse(TryGetXmlAttributeValue(node,"lootequipmentmaxrarity"));
            template.DescriptionColor =Byte.Parse(TryGetXmlAttributeValue(node,"descriptioncolor"));
            template.LootDescription =TryGetXmlAttributeValue(node,"lootdescription");
            template.Background =TryGetXmlAttributeValue(node,"background");
            template.ChallengeInterval =Int32.Parse(TryGetXmlAttributeValue(node,"challengeinterval"));
            template.FristAwardGameMoney =UInt64.Parse(TryGetXmlAttributeValue(node,"fristawardgamemoney"));
            template.FristAwardRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"fristawardrealmoney"));
            template.FristAwardPokemon =TryGetXmlAttributeValue(node,"fristawardpokemon");
            NanoXMLNode treasureDropNode = node.SubNodes.SingleOrDefault(x=>x.Name=="TreasureDrop");
            template.TreasureDrop=ReadTreasureDropInfoListFromXml(treasureDropNode);
            NanoXMLNode bossListNode = node.SubNodes.SingleOrDefault(x=>x.Name=="BossList");
            template.BossList=ReadBossIdListFromXml(bossListNode);
            NanoXMLNode minionNode = node.SubNodes.SingleOrDefault(x=>x.Name=="Minion");
            template.Minion=ReadMinionInfoFromXml(minionNode);
            NanoXMLNode bossInfoNode = node.SubNodes.SingleOrDefault(x=>x.Name=="BossInfo");
            template.BossInfo=ReadBossInfoFromXml(bossInfoNode);
            return template;
        }
        /// <summary>
        /// ItemCount is a Byte and ItemPrice a UInt32. The id fields are plain text and cannot
        /// fail.
        /// </summary>
        static ITemplate ReadArenaShopTemplateFromXml(NanoXMLNode node)
        {
            return new ArenaShopTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                ItemId =TryGetXmlAttributeValue(node,"itemid"),
                ItemCount =Byte.Parse(TryGetXmlAttributeValue(node,"itemcount")),
                ItemPrice =UInt32.Parse(TryGetXmlAttributeValue(node,"itemprice")),
            };
        }
        /// <summary>
        /// Most fields are raw strings, including the skill and alternative-id lists, which are
        /// stored unsplit. Only gender, playerattribute and the two Byte levels can throw, and an
        /// absent string attribute simply leaves its property null.
        /// </summary>
        static ITemplate ReadPlayerTemplateFromXml(NanoXMLNode node)
        {
            return new PlayerTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Name =TryGetXmlAttributeValue(node,"name"),
                Gender =(GenderTypes)Enum.Parse(typeof(GenderTypes), TryGetXmlAttributeValue(node,"gender")),
                InitLevel =Byte.Parse(TryGetXmlAttributeValue(node,"initlevel")),
                Icon =TryGetXmlAttributeValue(node,"icon"),
                BigIcon =TryGetXmlAttributeValue(node,"bigicon"),
                FullAvatar =TryGetXmlAttributeValue(node,"fullavatar"),
                PlayerAttribute =(PokemonAttributes)Enum.Parse(typeof(PokemonAttributes), TryGetXmlAttributeValue(node,"playerattribute")),
                InitPokemonId =TryGetXmlAttributeValue(node,"initpokemonid"),
                InitPlayerEquipment =TryGetXmlAttributeValue(node,"initplayerequipment"),
                InitAlternativePokemonIdStr =TryGetXmlAttributeValue(node,"initalternativepokemonidstr"),
                InitPokemonLevel =Byte.Parse(TryGetXmlAttributeValue(node,"initpokemonlevel")),
                Discribe =TryGetXmlAttributeValue(node,"discribe"),
                Skills =TryGetXmlAttributeValue(node,"skills"),
                LearnSkillConsume =TryGetXmlAttributeValue(node,"learnskillconsume"),
            };
        }
        /// <summary>
        /// MaxPileCount is an Int16, so it accepts -32768 to 32767; "40000" throws
        /// OverflowException. IncreaseGameMoney is UInt64 while the buy and sell prices are UInt32.
        /// LootStageStr is kept as text.
        /// </summary>
        static ITemplate ReadPokemonItemTemplateFromXml(NanoXMLNode node)
        {
            return new PokemonItemTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Name =TryGetXmlAttributeValue(node,"name"),
                Rarity =Byte.Parse(TryGetXmlAttributeValue(node,"rarity")),
                Type =(ItemType)Enum.Parse(typeof(ItemType), TryGetXmlAttributeValue(node,"type")),
                IncreaseGameMoney =UInt64.Parse(TryGetXmlAttributeValue(node,"increasegamemoney")),
                IncreaseRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"increaserealmoney")),
                IncreaseExp =UInt32.Parse(TryGetXmlAttributeValue(node,"increaseexp")),
                SellGameMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"sellgamemoney")),
                SellRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"sellrealmoney")),
                BuyGameMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"buygamemoney")),
                BuyRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"buyrealmoney")),
                MaxPileCount =Int16.Parse(TryGetXmlAttributeValue(node,"maxpilecount")),
                JewelId =TryGetXmlAttributeValue(node,"jewelid"),
                Picture =TryGetXmlAttributeValue(node,"picture"),
                LootStageStr =TryGetXmlAttributeValue(node,"lootstagestr"),
                Discribe =TryGetXmlAttributeValue(node,"discribe"),
            };
        }
        /// <summary>
        /// Level is a Byte, and TotalExp and CurrentLevelMaxExp are UInt32. Nothing ties one
        /// level's totals to the next level's.
        /// </summary>
        static ITemplate ReadPokemonLevelUpTemplateFromXml(NanoXMLNode node)
        {
            return new PokemonLevelUpTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Level =Byte.Parse(TryGetXmlAttributeValue(node,"level")),
                TotalExp =UInt32.Parse(TryGetXmlAttributeValue(node,"totalexp")),
                CurrentLevelMaxExp =UInt32.Parse(TryGetXmlAttributeValue(node,"currentlevelmaxexp")),
            };
        }
        /// <summary>
        /// GrowthTime is an Int16, and the berry counts are bytes. The game money bounds are Int32
        /// with no order check. BerryLootRate uses Single.Parse with the current culture.
        /// </summary>
        static ITemplate ReadFriendTreeTemplateFromXml(NanoXMLNode node)
        {
            return new FriendTreeTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Name =TryGetXmlAttributeValue(node,"name"),
                PlayerLevelUpperLimit =Byte.Parse(TryGetXmlAttributeValue(node,"playerlevelupperlimit")),
                Picture =TryGetXmlAttributeValue(node,"picture"),
                GrowthTime =Int16.Parse(TryGetXmlAttributeValue(node,"growthtime")),
                WaterCount =Byte.Parse(TryGetXmlAttributeValue(node,"watercount")),
                WaterIncreaseBerryCount =Byte.Parse(TryGetXmlAttributeValue(node,"waterincreaseberrycount")),
                BaseBerryCount =Byte.Parse(TryGetXmlAttributeValue(node,"baseberrycount")),
                GameMoneyUpperLimit =Int32.Parse(TryGetXmlAttributeValue(node,"gamemoneyupperlimit")),
                GameMoneyLowerLimit =Int32.Parse(TryGetXmlAttributeValue(node,"gamemoneylowerlimit")),
                BerryLootRate =Single.Parse(TryGetXmlAttributeValue(node,"berrylootrate")),
                BerryListStr =TryGetXmlAttributeValue(node,"berryliststr"),
            };
        }
        /// <summary>
        /// Stat gains are Single here, unlike the UInt32 base stats in PokemonTemplate, so
        /// fractional values such as "1.5" are kept. GuildCheckInContribution is UInt64.
        /// </summary>
        static ITemplate ReadPlayerLevelUpTemplateFromXml(NanoXMLNode node)
        {
            return new PlayerLevelUpTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Level =Byte.Parse(TryGetXmlAttributeValue(node,"level")),
                TotalExp =UInt32.Parse(TryGetXmlAttributeValue(node,"totalexp")),
                CurrentLevelMaxExp =UInt32.Parse(TryGetXmlAttributeValue(node,"currentlevelmaxexp")),
                Hp =Single.Parse(TryGetXmlAttributeValue(node,"hp")),
                Attack =Single.Parse(TryGetXmlAttributeValue(node,"attack")),
                Defense =Single.Parse(TryGetXmlAttributeValue(node,"defense")),
                SpAtk =Single.Parse(TryGetXmlAttributeValue(node,"spatk")),
                SpDef =Single.Parse(TryGetXmlAttributeValue(node,"spdef")),
                Speed =Single.Parse(TryGetXmlAttributeValue(node,"speed")),
                GuildCheckInContribution =UInt64.Parse(TryGetXmlAttributeValue(node,"guildcheckincontribution")),
            };
        }
        /// <summary>
        /// Supplies levelUpAttributes of PokemonEquipmentLevelUpTemplate. Level is a Byte and
        /// ConsumeGameMoney a UInt32.
        /// </summary>
        static List<EquipmentLevelUpAttribute> ReadEquipmentLevelUpAttributeListFromXml(NanoXMLNode node)
        {
            List<EquipmentLevelUpAttribute> equipmentLevelUpAttributeList=new  List<EquipmentLevelUpAttribute>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        EquipmentLevelUpAttribute instance = new EquipmentLevelUpAttribute();
                        instance.Level =Byte.Parse(TryGetXmlAttributeValue(subNode,"level"));
                        instance.ConsumeGameMoney =UInt32.Parse(TryGetXmlAttributeValue(subNode,"consumegamemoney"));
                        equipmentLevelUpAttributeList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return equipmentLevelUpAttributeList;
        }
        /// <summary>
        /// Six Single rates, all read under the current culture, and a UInt64 cost. The child is
        /// looked up as "levelUpAttributes" with a lower-case first letter and is optional: without
        /// an exact match, the list is empty.
        /// </summary>
        static ITemplate ReadPokemonEquipmentLevelUpTemplateFromXml(NanoXMLNode node)
        {
            PokemonEquipmentLevelUpTemplate template = new PokemonEquipmentLevelUpTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Rarity =Byte.Parse(TryGetXmlAttributeValue(node,"rarity"));
            template.RarityUpRate =Single.Parse(TryGetXmlAttributeValue(node,"rarityuprate"));
            template.Rarity1Rate =Single.Parse(TryGetXmlAttributeValue(node,"rarity1rate"));
            template.Rarity2Rate =Single.Parse(TryGetXmlAttributeValue(node,"rarity2rate"));
            template.Rarity3Rate =Single.Parse(TryGetXmlAttributeValue(node,"rarity3rate"));
            template.Rarity4Rate =Single.Parse(TryGetXmlAttributeValue(node,"rarity4rate"));
            template.Rarity5Rate =Single.Parse(TryGetXmlAttributeValue(node,"rarity5rate"));
            template.ConsumeGameMoney =UInt64.Parse(TryGetXmlAttributeValue(node,"consumegamemoney"));
            NanoXMLNode levelUpAttributesNode = node.SubNodes.SingleOrDefault(x=>x.Name=="levelUpAttributes");
            template.levelUpAttributes=ReadEquipmentLevelUpAttributeListFromXml(levelUpAttributesNode);
            return template;
        }
        /// <summary>
        /// ConsumeGameMoney is UInt64, while the equipment level helpers use UInt32 for their
        /// costs. SuccessRate is a Single under the current culture, and ItemCount an Int32.
        /// </summary>
        static List<SkillLevelUp> ReadSkillLevelUpListFromXml(NanoXMLNode node)
        {
            List<SkillLevelUp> skillLevelUpList=new  List<SkillLevelUp>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        SkillLevelUp instance = new SkillLevelUp();
                        instance.Level =Byte.Parse(TryGetXmlAttributeValue(subNode,"level"));
                        instance.ConsumeGameMoney =UInt64.Parse(TryGetXmlAttributeValue(subNode,"consumegamemoney"));
                        instance.SuccessRate =Single.Parse(TryGetXmlAttributeValue(subNode,"successrate"));
                        instance.ItemId =TryGetXmlAttributeValue(subNode,"itemid");
                        instance.ItemCount =Int32.Parse(TryGetXmlAttributeValue(subNode,"itemcount"));
                        skillLevelUpList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return skillLevelUpList;
        }
        /// <summary>
        /// Reused for both SelfAttributes and TargetAttributes of PokemonSkillTemplate, so both
        /// children use the same attribute names. All seven values are Single and required, and a
        /// null node throws NullReferenceException.
        /// </summary>
        static SkillAttributeChange ReadSkillAttributeChangeFromXml(NanoXMLNode node)
        {
            return new SkillAttributeChange
            {
                Rate =Single.Parse(TryGetXmlAttributeValue(node,"rate")),
                Hp =Single.Parse(TryGetXmlAttributeValue(node,"hp")),
                Attack =Single.Parse(TryGetXmlAttributeValue(node,"attack")),
                Defense =Single.Parse(TryGetXmlAttributeValue(node,"defense")),
                SpAtk =Single.Parse(TryGetXmlAttributeValue(node,"spatk")),
                SpDef =Single.Parse(TryGetXmlAttributeValue(node,"spdef")),
                Speed =Single.Parse(TryGetXmlAttributeValue(node,"speed")),
            };
        }
        /// <summary>
        /// Two Single values, leech and recoil; both must be present or Single.Parse throws
        /// ArgumentNullException.
        /// </summary>
        static SelfEffect ReadSelfEffectFromXml(NanoXMLNode node)
        {
            return new SelfEffect
            {
                Leech =Single.Parse(TryGetXmlAttributeValue(node,"leech")),
                Recoil =Single.Parse(TryGetXmlAttributeValue(node,"recoil")),
            };
        }
        /// <summary>
        /// Stores each status as a Single, unlike the all-or-nothing flags of
        /// ReadSpecialEffectFromXml, so "0.3" is kept as 0.3. Every attribute, including flinch,
        /// must be present.
        /// </summary>
        static TargetEffect ReadTargetEffectFromXml(NanoXMLNode node)
        {
            return new TargetEffect
            {
                Confused =Single.Parse(TryGetXmlAttributeValue(node,"confused")),
                Paralysis =Single.Parse(TryGetXmlAttributeValue(node,"paralysis")),
                Sleep =Single.Parse(TryGetXmlAttributeValue(node,"sleep")),
                Flinch =Single.Parse(TryGetXmlAttributeValue(node,"flinch")),
                Burn =Single.Parse(TryGetXmlAttributeValue(node,"burn")),
                Freeze =Single.Parse(TryGetXmlAttributeValue(node,"freeze")),
                Poison =Single.Parse(TryGetXmlAttributeValue(node,"poison")),
                Infatuated =Single.Parse(TryGetXmlAttributeValue(node,"infatuated")),
            };
        }
        /// <summary>
        /// Reads the skill's scalar fields and then five children. "LevelUpNodes" is optional.
        /// SelfAttributes, SelfEffect, TargetAttributes and TargetEffect go through single-object
        /// readers, so all four must exist. Accuracy, Cd and Critical are bytes. Turn is kept as
        /// text. The three boolean fields are true only for "1".
        /// </summary>
        static ITemplate ReadPokemonSkillTemplateFromXml(NanoXMLNode node)
        {
            PokemonSkillTemplate template = new PokemonSkillTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Name =TryGetXmlAttributeValue(node,"name");
            template.Rarity =Byte.Parse(TryGetXmlAttributeValue(node,"rarity"));
            template.Type =(PokemonSkillTypes)Enum.Parse(typeof(PokemonSkillTypes), TryGetXmlAttributeValue(node,"type"));
            template.MaxLevel =Byte.Parse(TryGetXmlAttributeValue(node,"maxlevel"));
            template.Power =UInt32.Parse(TryGetXmlAttributeValue(node,"power"));
            template.Accuracy =Byte.Parse(TryGetXmlAttributeValue(node,"accuracy"));
            template.Cd =Byte.Parse(TryGetXmlAttributeValue(node,"cd"));
            template.Critical =Byte.Parse(TryGetXmlAttributeValue(node,"critical"));
            template.FirstStrike =(Int32.Parse(TryGetXmlAttributeValue(node,"firststrike"))==1);
            template.AlwaysHit =(Int32.Parse(TryGetXmlAttributeValue(node,"alwayshit"))==1);
            template.SelfHpChange =Single.Parse(TryGetXmlAttributeValue(node,"selfhpchange"));
            template.ConfusedSkill =(Int32.Parse(TryGetXmlAttributeValue(node,"confusedskill"))==1);
            template.TargetType =(PokemonTargetTypes)Enum.Parse(typeof(PokemonTargetTypes), TryGetXmlAttributeValue(node,"targettype"));
            template.LevelUpIncreasement =Single.Parse(TryGetXmlAttributeValue(node,"levelupincreasement"));
            template.Turn =TryGetXmlAttributeValue(node,"turn");
            template.OneHitKo =(Int32.Parse(TryGetXmlAttributeValue(node,"onehitko"))==1);
            template.Picture =TryGetXmlAttributeValue(node,"picture");
            template.Discribe =TryGetXmlAttributeValue(node,"discribe");
            template.LevelUpDescription =TryGetXmlAttributeValue(node,"levelupdescription");
            template.DiscribeType =(SkillDescribeTypes)Enum.Parse(typeof(SkillDescribeTypes), TryGetXmlAttributeValue(node,"discribetype"));
            template.PlayerLevelUpParameter =Int32.Parse(TryGetXmlAttributeValue(node,"playerlevelupparameter"));
            NanoXMLNode levelUpNodesNode = node.SubNodes.SingleOrDefault(x=>x.Name=="LevelUpNodes");
            template.LevelUpNodes=ReadSkillLevelUpListFromXml(levelUpNodesNode);
            NanoXMLNode selfAttributesNode = node.SubNodes.SingleOrDefault(x=>x.Name=="SelfAttributes");
            template.SelfAttributes=ReadSkillAttributeChangeFromXml(selfAttributesNode);
            NanoXMLNode selfEffectNode = node.SubNodes.SingleOrDefault(x=>x.Name=="SelfEffect");
            template.SelfEffect=ReadSelfEffectFromXml(selfEffectNode);
            NanoXMLNode targetAttributesNode = node.SubNodes.SingleOrDefault(x=>x.Name=="TargetAttributes");
            template.TargetAttributes=ReadSkillAttributeChangeFromXml(targetAttributesNode);
            NanoXMLNode targetEffectNode = node.SubNodes.SingleOrDefault(x=>x.Name=="TargetEffect");
            template.TargetEffect=ReadTargetEffectFromXml(targetEffectNode);
            return template;
        }
        /// <summary>
        /// The longest reader: base, individual and growth stats are all UInt32. The six skill
        /// slots are separate strings, and an empty slot simply comes back null. SerialNumber is a
        /// UInt16. EvolveId is stored as text without lookup. EvolveItems is the only child, read
        /// by the shared count-list helper, and is optional.
        /// </summary>
        static ITemplate ReadPokemonTemplateFromXml(NanoXMLNode node)
        {
            PokemonTemplate template = new PokemonTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Name =TryGetXmlAttributeValue(node,"name");
            template.SerialNumber =UInt16.Parse(TryGetXmlAttributeValue(node,"serialnumber"));
            template.Attribute =(PokemonAttributes)Enum.Parse(typeof(PokemonAttributes), TryGetXmlAttributeValue(node,"attribute"));
            template.Rarity =Byte.Parse(TryGetXmlAttributeValue(node,"rarity"));
            template.EvolvePostfix =TryGetXmlAttributeValue(node,"evolvepostfix");
            template.RaceId =Int32.Parse(TryGetXmlAttributeValue(node,"raceid"));
            template.RaceSerialNumber =Byte.Parse(TryGetXmlAttributeValue(node,"raceserialnumber"));
            template.EvolveType =(EvolveTypes)Enum.Parse(typeof(EvolveTypes), TryGetXmlAttributeValue(node,"evolvetype"));
            template.SkillCount =Byte.Parse(TryGetXmlAttributeValue(node,"skillcount"));
            template.EvolveId =TryGetXmlAttributeValue(node,"evolveid");
            template.EvolveGameMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"evolvegamemoney"));
            template.EvolveConsumePokemonRarity =Byte.Parse(TryGetXmlAttributeValue(node,"evolveconsumepokemonrarity"));
            template.EvolveConsumePokemonCount =Byte.Parse(TryGetXmlAttributeValue(node,"evolveconsumepokemoncount"));
            template.Hp =UInt32.Parse(TryGetXmlAttributeValue(node,"hp"));
            template.Attack =UInt32.Parse(TryGetXmlAttributeValue(node,"attack"));
            template.Defense =UInt32.Parse(TryGetXmlAttributeValue(node,"defense"));
            template.SpAtk =UInt32.Parse(TryGetXmlAttributeValue(node,"spatk"));
            template.SpDef =UInt32.Parse(TryGetXmlAttributeValue(node,"spdef"));
            template.Speed =UInt32.Parse(TryGetXmlAttributeValue(node,"speed"));
            template.IndividualHp =UInt32.Parse(TryGetXmlAttributeValue(node,"individualhp"));
            template.IndividualAttack =UInt32.Parse(TryGetXmlAttributeValue(node,"individualattack"));
            template.IndividualDefense =UInt32.Parse(TryGetXmlAttributeValue(node,"individualdefense"));
            template.IndividualSpAtk =UInt32.Parse(TryGetXmlAttributeValue(node,"individualspatk"));
            template.IndividualSpDef =UInt32.Parse(TryGetXmlAttributeValue(node,"individualspdef"));
            template.IndividualSpeed =UInt32.Parse(TryGetXmlAttributeValue(node,"individualspeed"));
            template.GrowHp =UInt32.Parse(TryGetXmlAttributeValue(node,"growhp"));
            template.GrowAttack =UInt32.Parse(TryGetXmlAttributeValue(node,"growattack"));
            template.GrowDefense =UInt32.Parse(TryGetXmlAttributeValue(node,"growdefense"));
            template.GrowSpAtk =UInt32.Parse(TryGetXmlAttributeValue(node,"growspatk"));
            template.GrowSpDef =UInt32.Parse(TryGetXmlAttributeValue(node,"growspdef"));
            template.GrowSpeed =UInt32.Parse(TryGetXmlAttributeValue(node,"growspeed"));
            template.Height =UInt32.Parse(TryGetXmlAttributeValue(node,"height"));
            template.Weight =UInt32.Parse(TryGetXmlAttributeValue(node,"weight"));
            template.Skill1 =TryGetXmlAttributeValue(node,"skill1");
            template.Skill2 =TryGetXmlAttributeValue(node,"skill2");
            template.Skill3 =TryGetXmlAttributeValue(node,"skill3");
            template.Skill4 =TryGetXmlAttributeValue(node,"skill4");
            template.Skill5 =TryGetXmlAttributeValue(node,"skill5");
            template.Skill6 =TryGetXmlAttributeValue(node,"skill6");
            template.MaxLevel =Byte.Parse(TryGetXmlAttributeValue(node,"maxlevel"));
            template.PictureLittle =TryGetXmlAttributeValue(node,"picturelittle");
            template.PictureBig =TryGetXmlAttributeValue(node,"picturebig");
            template.Description =TryGetXmlAttributeValue(node,"description");
            NanoXMLNode evolveItemsNode = node.SubNodes.SingleOrDefault(x=>x.Name=="EvolveItems");
            template.EvolveItems=ReadTemplateWithCountListFromXml(evolveItemsNode);
            return template;
        }
        /// <summary>
        /// LootCount is a Byte, and LootItemsStr is kept unsplit. PokemonEggId is plain text, so
        /// only lootcount can throw.
        /// </summary>
        static ITemplate ReadPokemonEggTemplateFromXml(NanoXMLNode node)
        {
            return new PokemonEggTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Name =TryGetXmlAttributeValue(node,"name"),
                PokemonEggId =TryGetXmlAttributeValue(node,"pokemoneggid"),
                LootCount =Byte.Parse(TryGetXmlAttributeValue(node,"lootcount")),
                LootItemsStr =TryGetXmlAttributeValue(node,"lootitemsstr"),
            };
        }
        /// <summary>
        /// RequireRealMoney is a signed Int32 and RequireItem a raw string. LootCount is a Byte, so
        /// "0" is accepted and is not treated specially here.
        /// </summary>
        static ITemplate ReadTreasureBoxTemplateFromXml(NanoXMLNode node)
        {
            return new TreasureBoxTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Name =TryGetXmlAttributeValue(node,"name"),
                TreasureBoxId =TryGetXmlAttributeValue(node,"treasureboxid"),
                RequireRealMoney =Int32.Parse(TryGetXmlAttributeValue(node,"requirerealmoney")),
                RequireItem =TryGetXmlAttributeValue(node,"requireitem"),
                LootCount =Byte.Parse(TryGetXmlAttributeValue(node,"lootcount")),
                LootItemsStr =TryGetXmlAttributeValue(node,"lootitemsstr"),
            };
        }
        /// <summary>
        /// SerialNumber is Int32, and the trigger and completion events are stored as raw strings
        /// that nothing here checks.
        /// </summary>
        static ITemplate ReadTutorialQuestTemplateFromXml(NanoXMLNode node)
        {
            return new TutorialQuestTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                SerialNumber =Int32.Parse(TryGetXmlAttributeValue(node,"serialnumber")),
                TriggerEvent =TryGetXmlAttributeValue(node,"triggerevent"),
                CompleteEvent =TryGetXmlAttributeValue(node,"completeevent"),
            };
        }
        /// <summary>
        /// Each entry pairs an unsplit LootStr with an Int32 Count. A non-numeric count drops only
        /// that entry.
        /// </summary>
        static List<TutorialRandomLootInfo> ReadTutorialRandomLootInfoListFromXml(NanoXMLNode node)
        {
            List<TutorialRandomLootInfo> tutorialRandomLootInfoList=new  List<TutorialRandomLootInfo>();
            if(null!=node&&node.SubNodes.Count>0)
            {
                foreach (NanoXMLNode subNode in node.SubNodes)
                {
                    try
                    {
                        TutorialRandomLootInfo instance = new TutorialRandomLootInfo();
                        instance.LootStr =TryGetXmlAttributeValue(subNode,"lootstr");
                        instance.Count =Int32.Parse(TryGetXmlAttributeValue(subNode,"count"));
                        tutorialRandomLootInfoList.Add(instance);
                    }
                    catch(Exception  e)
                    {
                        ClientLibrary.Core.DebugTools.DebugLog.LogFatal("{0}",e.Message+subNode.Name);
                    }
                }
            }
            return tutorialRandomLootInfoList;
        }
        /// <summary>
        /// GameMoney is an Int64 and Exp an Int32, so negative values parse. The three loot strings
        /// are kept unsplit. RandomLoots comes from an optional "RandomLoots" child.
        /// </summary>
        static ITemplate ReadTutorialTemplateFromXml(NanoXMLNode node)
        {
            TutorialTemplate template = new TutorialTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.Position =TryGetXmlAttributeValue(node,"position");
            template.StageId =TryGetXmlAttributeValue(node,"stageid");
            template.Exp =Int32.Parse(TryGetXmlAttributeValue(node,"exp"));
            template.GameMoney =Int64.Parse(TryGetXmlAttributeValue(node,"gamemoney"));
            template.ItemLootStr =TryGetXmlAttributeValue(node,"itemlootstr");
            template.PokemonLootStr =TryGetXmlAttributeValue(node,"pokemonlootstr");
            template.PlayerEquipmentLootStr =TryGetXmlAttributeValue(node,"playerequipmentlootstr");
            NanoXMLNode randomLootsNode = node.SubNodes.SingleOrDefault(x=>x.Name=="RandomLoots");
            template.RandomLoots=ReadTutorialRandomLootInfoListFromXml(randomLootsNode);
            return template;
        }
        /// <summary>
        /// RequireVipLevel is a Byte and ConsumeRealMoney a UInt32. Items reuses the shared
        /// count-list helper and is empty if there is no "Items" child.
        /// </summary>
        static ITemplate ReadVipBoxTemplateFromXml(NanoXMLNode node)
        {
            VipBoxTemplate template = new VipBoxTemplate
                ();
            template.Id =TryGetXmlAttributeValue(node,"id");
            template.ItemId =TryGetXmlAttributeValue(node,"itemid");
            template.RequireVipLevel =Byte.Parse(TryGetXmlAttributeValue(node,"requireviplevel"));
            template.ConsumeRealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"consumerealmoney"));
            NanoXMLNode itemsNode = node.SubNodes.SingleOrDefault(x=>x.Name=="Items");
            template.Items=ReadTemplateWithCountListFromXml(itemsNode);
            return template;
        }
        /// <summary>
        /// Seven Byte counters, four flags true only for "1", and two raw strings. VipBox holds an
        /// id as text and is not resolved against VipBoxTemplate here.
        /// </summary>
        static ITemplate ReadVipTemplateFromXml(NanoXMLNode node)
        {
            return new VipTemplate
            {
                Id =TryGetXmlAttributeValue(node,"id"),
                Level =Byte.Parse(TryGetXmlAttributeValue(node,"level")),
                RealMoney =UInt32.Parse(TryGetXmlAttributeValue(node,"realmoney")),
                BuyGameMoneyCount =Byte.Parse(TryGetXmlAttributeValue(node,"buygamemoneycount")),
                BuyFastFightCount =Byte.Parse(TryGetXmlAttributeValue(node,"buyfastfightcount")),
                BuyFightWithBossCount =Byte.Parse(TryGetXmlAttributeValue(node,"buyfightwithbosscount")),
                ResetDestinyTowerCount =Byte.Parse(TryGetXmlAttributeValue(node,"resetdestinytowercount")),
                RealMoneyRefreshPokemon =(Int32.Parse(TryGetXmlAttributeValue(node,"realmoneyrefreshpokemon"))==1),
                BuyArenaFightCount =Byte.Parse(TryGetXmlAttributeValue(node,"buyarenafightcount")),
                CanSweepBoss =(Int32.Parse(TryGetXmlAttributeValue(node,"cansweepboss"))==1),
                CanRefreshShop =(Int32.Parse(TryGetXmlAttributeValue(node,"canrefreshshop"))==1),
                CustomAvatar =(Int32.Parse(TryGetXmlAttributeValue(node,"customavatar"))==1),
                ForgePlayerEquipmentCount =Byte.Parse(TryGetXmlAttributeValue(node,"forgeplayerequipmentcount")),
                VipBox =TryGetXmlAttributeValue(node,"vipbox"),
                GuildDonationCount =Byte.Parse(TryGetXmlAttributeValue(node,"guilddonationcount")),
                PrivilegeDescription =TryGetXmlAttributeValue(node,"privilegedescription"),
            };
        }
        /// <summary>
        /// Every reader fetches its values through this method, and no caller passes defaultValue,
        /// so a missing attribute always yields null here. The method never converts anything,
        /// which is why string fields tolerate absence while the Parse calls around it throw
        /// ArgumentNullException on a null result. For example, a node without "level" makes
        /// Byte.Parse(null) throw.
        /// </summary>
        static string TryGetXmlAttributeValue(NanoXMLNode node,string attributeName,string defaultValue=null)
        {
            // Returns before any lookup when the node has no attributes at all. A null node is not
            // handled and throws NullReferenceException on this read; that is what makes the
            // single-object children required.
            if(node.Attributes==null||node.Attributes.Count==0)
                return defaultValue;
            NanoXMLAttribute attribute = null;
            attribute=node.GetAttribute(attributeName);
            if(attribute==null)
                return defaultValue;
            else
                return attribute.Value;
        }
        /// <summary>
        /// Returns the dictionary's live key collection, not a copy. Adding through the ICollection
        /// interface throws NotSupportedException. Enumeration order is not documented by
        /// Dictionary to match the declaration order.
        /// </summary>
        public static System.Collections.Generic.ICollection<Type> GetTemplateTypes()
        {
            return TemplateXmlFileNames.Keys;
        }
        /// <summary>
        /// Uses the indexer, so an unregistered type throws KeyNotFoundException and a null type
        /// throws ArgumentNullException. This differs from GetTemplateReadDelegate, which returns
        /// null for an unknown type.
        /// </summary>
        public static string GetDataFileNameOfTemplate(Type templateType)
        {
            return TemplateXmlFileNames[templateType];
        }
        /// <summary>
        /// Returns null instead of throwing when no reader is registered, so callers must check the
        /// result before invoking it. A null templateType still throws ArgumentNullException from
        /// ContainsKey.
        /// </summary>
        public static ReadTemplateDelegate GetTemplateReadDelegate(Type templateType)
        {
            if (!ReadTemplateMethods.ContainsKey(templateType))
                return null;
            ReadTemplateDelegate readDelegate= ReadTemplateMethods[templateType];
            return readDelegate;
        }
    }
}
