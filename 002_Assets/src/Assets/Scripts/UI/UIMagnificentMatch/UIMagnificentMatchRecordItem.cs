/*
 * Fills one row of the revenge list from a RevengeInfo and later updates that row after points are
 * taken back, enabling the revenge button only while points remain.
 */
using System;
using System.Globalization;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.UIMagnificentMatch
{

	internal class UIMagnificentMatchRecordItem:ExtendedMonoBehaviour
	{

		// Inspector
		public UILabel GrabSumNum;
		public UILabel PlayerName;
		public UILabel CanGrabCountNum;
		public UILabel RevengeButtonLabel;
	    public UIButton RevengeButton;

		// Private
		private int _revengeNum;

	    public Guid PlayerGuid { get; private set; }

		public void SetRecordItemInfo(RevengeInfo grabInfo,int revengeConsumeDiamond)
		{
			PlayerName.text = grabInfo.Name;
			RevengeButtonLabel.text = string.Format(_("夺回{0}"),revengeConsumeDiamond);
			PlayerGuid = grabInfo.PlayerId;
			GrabSumNum.text = grabInfo.Revenge.ToString(CultureInfo.InvariantCulture);
			CanGrabCountNum.text = grabInfo.CanGetPoint.ToString(CultureInfo.InvariantCulture);
			_revengeNum = grabInfo.Revenge;
		    // Gray and disabled when nothing can be taken back, white and enabled otherwise.
		    if (grabInfo.CanGetPoint == 0)
		    {
                RevengeButton.isEnabled = false;
                RevengeButtonLabel.color = Color.gray;
		    }
		    else
		    {
                RevengeButton.isEnabled = true;
                RevengeButtonLabel.color = Color.white;
            }
		}
		/// <summary>
		/// Only disables the button at zero and never re-enables it.
		/// </summary>
		public void SetRevengeEnemyInfo(int revengeGetPoint, int canGrabCountNum)
		{
		    if (canGrabCountNum == 0)
		    {
		        RevengeButton.isEnabled = false;
		        RevengeButtonLabel.color = Color.gray;
		    }

			CanGrabCountNum.text = canGrabCountNum.ToString(CultureInfo.InvariantCulture);
		    // Clamped at zero: with 30 stored and 40 regained, the label shows 0, not -10.
		    int tmpValue = _revengeNum - revengeGetPoint;
            if (tmpValue < 0)
            {
                tmpValue = 0;
            }
			GrabSumNum.text = tmpValue.ToString(CultureInfo.InvariantCulture);
		}
	}
}
