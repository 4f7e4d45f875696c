/*
 * Gives other code handles to reposition a UITable and reset its UIScrollView position.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.CommonControls
{
    class AttributeTipsScrollView : ExtendedMonoBehaviour
    {
        public UITable Table;

        public UIScrollView ScrollView;

        public void ResetTable()
        {
            Table.Reposition();
        }

        public void ResetScorllView()
        {
            ScrollView.ResetPosition();
        }
    }
}
