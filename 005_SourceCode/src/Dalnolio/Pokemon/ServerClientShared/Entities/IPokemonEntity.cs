using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 宝可梦接口
    /// </summary>
    public interface IPokemonEntity : IEntity
    {
        /// <summary>
        /// 宝可梦Id
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// 宝可梦等级
        /// </summary>
        byte Level { get; set; }

        /// <summary>
        /// 宝可梦是否雄性
        /// </summary>
        bool IsMale { get; set; }

        /// <summary>
        /// 经验值
        /// </summary>
        uint Exp { get; set; }

        /// <summary>
        /// 宝可梦模板ID
        /// </summary>
        string TemplateId { get; set; }

        /// <summary>
        /// 宝可梦技能等级
        /// </summary>
        List<byte> SkillLevels { get; set; }

        /// <summary>
        /// 升级技能
        /// </summary>
        void UpdateSkillLevel(byte skillPositionNum);

        /// <summary>
        /// 宝可梦努力属性
        /// </summary>
        PokemonAttribute EffortAttributes { get; set; }

        /// <summary>
        /// 宝可梦是否上锁
        /// </summary>
        bool IsLock { get; set; }

        ///<summary>
        /// 宝可梦召唤时间
        ///</summary>
        DateTime GeneratePokemonTime { get; set; }

        ///<summary>
        /// 宝可梦召唤总次数
        ///</summary>
        byte GeneratePokemonCount { get; set; }

        ///<summary>
        /// 宝可梦可召唤个数
        ///</summary>
        byte CanGeneratePokemonCount { get; set; }

        ///<summary>
        /// 对应宝可梦战斗力
        ///</summary>
        uint PokemonFightPoint { get; set; }

        /// <summary>
        /// 宝可梦是否二阶状态
        /// </summary>
        bool SecondGeneration { get; set; }

        /// <summary>
        /// 是否是变异宝可梦
        /// </summary>
        bool Variant { get; set; }

        /// <summary>
        /// 更新宝可梦努力值
        /// </summary>
        void SetEffortAttributes(uint hp, uint attack, uint defense, uint spatk, uint apdef, uint speed);

        /// <summary>
        /// 创建时间
        /// </summary>
        DateTime CreateTime { get; set; }

        ///<summary>
        /// 是否有宝可梦因为领悟观察达成禁止召唤条件
        ///</summary>
        bool ForbiddenWonder { get; set; }
    }
}
