/*
 * UI parameter that carries the stage number for which item drops are shown.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class ItemDropUIParameter : IUIParameter
    {
        public ItemDropUIParameter()
        {
        }

        public int StageNum { get; set; }
    }
}
