/*
 * Turns a Pokemon entity into display strings for the UI. Picture ids, attribute, name and rarity
 * come from the cached PokemonTemplate for its TemplateId, and the stat strings come from one
 * PokemonOperator calculation, so the template cache must already hold that id.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using PokemonAttribs = Dalnolio.Pokemon.ServerClientShared.Definations.PokemonAttributes;
using Dalnolio.Pokemon.ServerClientShared.Core;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class UIPokemon
    {
        public string IconId;               // 头像图ID
        public string LargeIconId;          // 大图ID
        public PokemonAttribs AttribName;   // 属性
        public string Name;                 // 宠物名
        public int StarLevel;               // 星级
        public string Fight;                // 战斗力
        public string Sex;                  // 性别
        public string Height;               // 身高
        public string Weight;               // 体重
        public string Feature;              // 特性
        public string Charactor;            // 性格
        public string EvolveCount;          // 进化数量
        public string Hp;                   // 体力
        public string Atk;                  // 攻击力
        public string Def;                  // 防御
        public string MAtk;                 // 魔攻
        public string MDef;                 // 魔防
        public string Spd;                  // 速度

        /// <summary>
        /// Every field is filled once here, so a UIPokemon does not follow later changes to the
        /// entity.
        /// </summary>
        public UIPokemon(Entities.Pokemon pe)
        {
            PokemonTemplate template = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(pe.TemplateId);
            PokemonOperator op = new PokemonOperator(pe);
            // Hp through Spd at the end are all read from this single calculation result.
            var att = op.CalculatePokemonFightAttribute(1);
            this.IconId = template.PictureLittle;
            this.LargeIconId = template.PictureBig;
            this.AttribName = template.Attribute;
            this.Name = template.Name;
            // StarLevel comes from the template's Rarity, not from the entity.
            this.StarLevel = template.Rarity;
            this.Fight = pe.PokemonFightPoint.ToString();
            // Any entity whose IsMale is false gets the second label.
            this.Sex = pe.IsMale ? "雄" : "雌";
            // Height is read through pe.Temeplate rather than the template looked up above, then
            // divided by 100: a stored 150 gives 1.5, shown as "1.5m".
            var height = (float)pe.Temeplate.Height / 100;
            // Weight is divided by 1000: a stored 6500 gives 6.5, shown as "6.5kg".
            var weight = (float)(float)pe.Temeplate.Weight / 1000;
            // The #0.0 pattern keeps at least one integer digit and rounds to one decimal, so 0.07
            // becomes "0.1", not ".1".
            var hei = string.Format("{0:#0.0}", height);
            var wei = string.Format("{0:#0.0}", weight);
            this.Height = hei + "m";
            this.Weight = wei + "kg";
            this.Feature = "无";
            this.Charactor = "";
            this.EvolveCount = "2";
            this.Hp = att.Hp.ToString();
            this.Atk = att.Attack.ToString();
            this.Def = att.Defense.ToString();
            this.MAtk = att.SpAtk.ToString();
            this.MDef = att.SpDef.ToString();
            this.Spd = att.Speed.ToString();
        }
    }
}
