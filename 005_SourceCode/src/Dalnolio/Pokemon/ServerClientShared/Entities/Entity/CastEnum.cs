/*
 * Defines the battle enums that server and client share. Two are bit-flag sets: one describes what
 * an action does, the other how a cast resolves. The other two are byte-sized: a group kind and an
 * effect level. Each enum gives second names to some of its values, and each alias compares equal
 * to its base member.
 */
#region

using System;

#endregion

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    /// <summary>
    /// Each member is a distinct power of two, up to 8388608, so several outcomes can be combined
    /// with | into one int and tested with HasFlag or &amp;. None (0) means no outcome. For
    /// example, Hit | Critical is 3.
    /// </summary>
    [Flags]
    public enum ActionType
    {
        None = 0,
        Hit = 1,
        Critical = 2,
        OneHitKo = 4,
        RemoveSelfFreeze = 8,
        RemoveSelfBurn = 16,
        RemoveSelfPosion = 32,
        AddSelfBuff = 64,
        SkillHpChange = 128,
        RemoveEnemyFreeze = 256,
        RemoveEnemyBurn = 512,
        AddEnemyBuff = 1024,
        AddEnemyEffect = 2048,
        SelfDrain = 4096,
        SelfRecoil = 8192,
        RemoveEnemyEffects = 16384,
        Confused = 32768,
        Paralysis = 65536,
        Infatuated = 131072,
        Sleep = 262144,
        Burn = 524288,
        Freeze = 1048576,
        Poison = 2097152,
        Afraid = 4194304,
        AddSelfPokemonBuff = 8388608,

        /// <summary>
        /// These aliases reuse existing bits instead of adding new ones, so Normal | Hit is still
        /// 1. ToString on such a value may print either name.
        /// </summary>
        Normal = Hit,
        ReleaseSelfFreezed = RemoveSelfFreeze,
        ReleaseSelfBurn = RemoveSelfBurn,
        ReleaseSelfPoison = RemoveSelfPosion,
        ImproveAttribute = AddSelfBuff,
        RecoverHp = SkillHpChange,
        ReleaseFreezed = RemoveEnemyFreeze,
        ReleaseBurn = RemoveEnemyBurn,
        TargetAttribute = AddEnemyBuff,
        AddEffect = AddEnemyEffect,
        Drain = SelfDrain,
        Recoil = SelfRecoil,
        RemoveEffect = RemoveEnemyEffects,
        Paralysed = Paralysis,
        Sleeping = Sleep,
        Freezed = Freeze,
        Scared = Afraid,
    }

    /// <summary>
    /// The values count up from Player = 0 to Robot = 6 and fit in one byte. Stage and
    /// GuildExerciseType both equal Minion, so all three names mean the same value.
    /// </summary>
    public enum GroupTypes : byte
    {
        Player = 0,
        Boss,
        Minion,
        GuildBoss,
        DestinyBoss,
        DestinyTowerAi,
        Robot,

        NormalType = Player,
        BossType = Boss,
        GuildExerciseType = Minion,
        GuildExerciseBossType = GuildBoss,
        StageBossType = DestinyBoss,
        Npc = Robot,
        Destiny = DestinyTowerAi,
        Stage = Minion,
    }

    /// <summary>
    /// A combination can hold targeting and status together. For example, OneEnemy | Sleep is 16384
    /// + 32 = 16416.
    /// </summary>
    [Flags]
    public enum CastType
    {
        None = 0,
        SelfEffectActive = 1,
        Dead = 4,
        ReleaseSkill = 8,
        NoCd = 16,
        Sleep = 32,
        RemoveSelfAfraid = 64,
        Paralysis = 128,
        Infatuated = 256,
        Freeze = 512,
        Afraid = 1024,
        Self = 2048,
        SelfSingle = 4096,
        SelfAll = 8192,
        OneEnemy = 16384,
        AllEnemy = 32768,
        SelfAllBuff = 65536,
        SelfBuff = 131072,
        Berserk = 262144,

        UnableSkill = SelfEffectActive,
        EscapeAfterInjure = Dead,
        Normal = ReleaseSkill,
        NoEffectCast = NoCd,
        Sleeping = Sleep,
        Paralysed = Paralysis,
        Freezed = Freeze,
        Scared = Afraid,
        RageDamage = Berserk,
    }

    public enum EffectLevels : byte
    {
        /// <summary>
        /// An unset field defaults to None (0). NormalEffect below is another name for Normal (1).
        /// </summary>
        None = 0,
        Normal,
        Good,
        Bad,

        NormalEffect = Normal,
    }
}
