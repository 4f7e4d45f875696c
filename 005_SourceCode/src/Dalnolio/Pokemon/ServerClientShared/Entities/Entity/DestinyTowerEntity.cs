/*
 * Stores tower progress, namely the layer, the sweep counts and the times of the last sweep and
 * the last boss fight, as settable properties over private fields. The private constructor means
 * instances come only from CreateForNet, and IsClientEntity always returns false.
 */
using System;


namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
	public class DestinyTowerEntity : IDestinyTowerEntity
	{
		private byte _Layer;
		private byte _SweepCount;
		private byte _BuySweepCount;
		private DateTime _LastSweepTime;
		private DateTime _LastFightWithBossTime;

		private DestinyTowerEntity() { }
		public static DestinyTowerEntity CreateForNet() {
			return new DestinyTowerEntity();
		}

		public byte Layer { get { return _Layer; } set { _Layer = value; } }

		public byte SweepCount { get { return _SweepCount; } set { _SweepCount = value; } }

		public byte BuySweepCount { get { return _BuySweepCount; } set { _BuySweepCount = value; } }

		/// <summary>
		/// Both timestamps hold DateTime.MinValue until assigned.
		/// </summary>
		public DateTime LastSweepTime { get { return _LastSweepTime; } set { _LastSweepTime = value; } }

		public DateTime LastFightWithBossTime { get { return _LastFightWithBossTime; } set { _LastFightWithBossTime = value; } }

		public bool IsClientEntity { get { return false; } }
	}
}
