/*
 * Holds one relic attribute of an equipment: its template id, level and value.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 遗物属性
    /// </summary>
    public class RelicAttribute
    {
        public string TemplateId { get; set; }

        public byte Level { get; set; }

        public ushort AttributeValue { get; set; }
    }
}
