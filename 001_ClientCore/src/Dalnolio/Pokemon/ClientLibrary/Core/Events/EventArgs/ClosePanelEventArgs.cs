/*
 * Event data for CloseAllPanelAndOpenOne: the asset id of the panel to open and the parameter
 * handed to it, both fixed once constructed.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    /// <summary>
    /// 关闭所有的二级界面并打开 AssetId 所指的界面
    /// </summary>
    public class ClosePanelEventArgs : System.EventArgs
    {
        public ClosePanelEventArgs(string assetId, IUIParameter param)
        {
            AssetId = assetId;
            Param = param;
        }

        public string AssetId { get; private set; }

        public IUIParameter Param { get; private set; }
    }
}
