/*
 * Static registry that exposes four event interfaces globally. Each property is null until Init
 * runs. Init assigns all four at once, and calling it again replaces them.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Events
{
    using Utilities;

    public static class EventCenter
    {
        public static IGuiEvents UiEvents { get; private set; }
        public static ILogicEvents LogicEvents { get; private set; }
        public static IResourceEvents ResourceEvents { get; private set; }
        public static INetworkEvents NetworkEvents { get; private set; }

        public static void Init(INetworkEvents net, IResourceEvents res, IGuiEvents ui, ILogicEvents logic)
        {
            ResourceEvents = res;
            NetworkEvents = net;
            UiEvents = ui;
            LogicEvents = logic;
        }
    }
}
