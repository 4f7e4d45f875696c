/*
 * Static registry for four event holder objects, all assigned in one Init call. Every property
 * reads null until Init runs, so Init must come before any holder is used. A repeated call
 * overwrites all four.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Events
{
    using Utilities;
    public static class EventSenders
    {
        public static INetworkEventHolder NetworkEventHolder { get; private set; }
        public static IResourceEventHolder ResourceEventHolder { get; private set; }
        public static IUIEventHolder UIEventHolder { get; private set; }
        public static ILogicEventHolder LogicEventHolder { get; private set; }
        
        public static void Init(INetworkEventHolder net, IResourceEventHolder res, IUIEventHolder ui, ILogicEventHolder logic)
        {
            NetworkEventHolder = net;
            ResourceEventHolder = res;
            UIEventHolder = ui;
            LogicEventHolder = logic;
        }
    }
}
