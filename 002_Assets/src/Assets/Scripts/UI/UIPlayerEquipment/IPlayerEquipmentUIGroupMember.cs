using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    /// <summary>
    /// A page shown inside UIPlayerEquipmentGroup: the group hands it the callbacks
    /// to close the group and to switch to another page.
    /// </summary>
    internal interface IPlayerEquipmentUIGroupMember
    {
        void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback);
    }
}
