/*
 * UI parameter that carries the player chosen as the receiver when a chat UI opens.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class ChatUIParameter:IUIParameter
    {
        public ChatUIParameter()
        {
        }

        public BasePlayer Receiver
        {
            get;
            set;
        }
    }
}
