/*
 * Schedules callbacks against the server clock on a Unity client, and also defines a plain round
 * record holding a duration and a list of attack entries. Each registered event is stored twice:
 * grouped by series id for cancellation, and grouped by a float key, which is its due time
 * converted to Time.realtimeSinceStartup seconds using the last server sync. Update fires nothing
 * until SyncTimeWithServer has been called once. After that, each Update collects the buckets
 * whose key has passed, invokes their callbacks, drops their whole series and, for periodic
 * events, schedules the next occurrence under the same series id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations {
    /// <summary>
    /// Mutable holder pairing a duration with the attack list; the list is stored as passed in the
    /// constructor, not copied.
    /// </summary>
    public class Round {
        #region Fields
        private TimeSpan _duringTime;
        private List<AttackInfo> _attackInfos;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the Round type.
        /// </summary>
        public Round(TimeSpan duringTime, List<AttackInfo> attackInfos) {
            DuringTime = duringTime;
            AttackInfos = attackInfos;
        }
        #endregion

        #region Properties

        public TimeSpan DuringTime {
            get { return _duringTime; }
            set { _duringTime = value; }
        }

        public List<AttackInfo> AttackInfos {
            get { return _attackInfos; }
            set { _attackInfos = value; }
        }
        #endregion
    }

    public class ServerTimerOperations : OperationsBase {
        #region Nested type: TimerEventInfo
        /// <summary>
        /// One scheduled occurrence; every repeat of a periodic event is a new instance that shares
        /// the first one's SerieId.
        /// </summary>
        private class TimerEventInfo : IEquatable<TimerEventInfo> {
            #region Fields
            private readonly ServerTimerOperations _timer;
            private Guid _serieId;
            private Guid _id;
            private Action _eventAction;
            private DateTime _dueTime;
            private TimeSpan _repeatPeriod;
            #endregion

            #region Constructors
            /// <summary>
            /// Creates a new instance of the TimerEventInfo type.
            /// </summary>
            public TimerEventInfo(ServerTimerOperations timer) {
                _timer = timer;

                Id = Guid.NewGuid();
                // A fresh event starts its own series, so the Id returned on registration is also
                // the key CancelEvent expects.
                SerieId = Id;
            }
            #endregion

            #region Properties
            public Guid SerieId {
                get { return _serieId; }
                set { _serieId = value; }
            }

            public Guid Id {
                get { return _id; }
                private set { _id = value; }
            }

            public Action EventAction {
                get { return _eventAction; }
                set { _eventAction = value; }
            }

            public DateTime DueTime {
                get { return _dueTime; }
                set { _dueTime = value; }
            }

            public TimeSpan RepeatPeriod {
                get { return _repeatPeriod; }
                set { _repeatPeriod = value; }
            }

            /// <summary>
            /// Recomputed on each read from the owner's current sync point, so the value changes
            /// after every SyncTimeWithServer.
            /// </summary>
            public float DueTimeToLocalUpTime {
                get {
                    return _timer.ServerTimeToLoaclUpTime(DueTime);
                }
            }
            #endregion

            #region Implementation of IEquatable<TimerEventInfo>
            /// <summary>
            /// Identity is by Id alone; List.Remove in CancelEvent relies on this through the
            /// default equality comparer.
            /// </summary>
            public bool Equals(TimerEventInfo other) {
                if (other == null) return false;
                return Id == other.Id;
            }
            #endregion
        }
        #endregion

        #region Fields
        /// <summary>
        /// Series id to every pending occurrence in that series, so one cancel removes a periodic
        /// event and its queued repeat.
        /// </summary>
        private readonly Dictionary<Guid, List<TimerEventInfo>> _eventsBySerieId =
            new Dictionary<Guid, List<TimerEventInfo>>();

        /// <summary>
        /// Local uptime seconds to the events due at exactly that key; events sharing a float key
        /// fire together.
        /// </summary>
        private readonly Dictionary<float, List<TimerEventInfo>> _eventsByTime =
            new Dictionary<float, List<TimerEventInfo>>();

        private float _lastSyncLocalUpTime;
        private DateTime _lastSyncServerTime;
        private bool _timeSynced;
        /// <summary>
        /// Key of the last bucket handed out by GetEvents; -1 means none, so the next scan starts
        /// from the smallest key.
        /// </summary>
        private float _lastEventTimeFired = -1;
        #endregion

        #region

        internal override void Init() {
            base.Init(); ;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the ServerTimerOperations type.
        /// </summary>
        public ServerTimerOperations() {
        }
        #endregion

        #region Public methods
        public void Update() {
            // Without a sync the uptime mapping has no reference point, so no event may fire.
            if (!_timeSynced) return;

            var events = GetEvents(Time.realtimeSinceStartup);

            foreach (var ev in events){
                try{
                    ev.EventAction(); // invoke
                }
                finally{
                    // Removes every pending event of the series, including this one, even when the
                    // callback throws; the exception still propagates afterwards and ends this
                    // loop.
                    CancelEvent(ev.SerieId);

                    // add repeat events again if they should repeat
                    if (ev.RepeatPeriod > TimeSpan.Zero) AddRepeatEvent(ev);
                }
            }
        }

        private void AddRepeatEvent(TimerEventInfo ev) {
            var repeatEvent = new TimerEventInfo(this);

            // Adds to the scheduled due time rather than the current time, so a periodic series
            // keeps its phase; if the client has fallen behind, the next occurrence can already be
            // due on the following Update.
            repeatEvent.DueTime = ev.DueTime.Add(ev.RepeatPeriod);
            repeatEvent.EventAction = ev.EventAction;
            repeatEvent.RepeatPeriod = ev.RepeatPeriod;
            repeatEvent.SerieId = ev.SerieId;

            AddEvent(repeatEvent);
        }

        private List<TimerEventInfo> GetEvents(float currentTime) {
            List<TimerEventInfo> reval = new List<TimerEventInfo>();
            if (_eventsByTime.Keys.Count == 0) return reval;


            // Dictionary key order is not sorted, so keys are sorted to scan them in due order.
            List<float> keyList = _eventsByTime.Keys.ToList();
            keyList.Sort();

            int prevTimeIndex = keyList.IndexOf(_lastEventTimeFired);

            // When a bucket was handed out earlier but its key is no longer present, nothing is
            // returned this call.
            if (_lastEventTimeFired > 0 && (prevTimeIndex < 0 || prevTimeIndex == keyList.Count)) // single client mode
                return reval;

            // take all events that is later than lastEventTimeFrame, but befre now
            for (int i = (prevTimeIndex + 1); i < keyList.Count; i++){
                // Stops at the first future key. Example: keys 5.0 and 7.5 at time 6 return the
                // 5.0 bucket and set the marker to 5.0; Update then cancels it, the bucket
                // empties, the marker resets to -1 and the next scan starts at 7.5.
                if (currentTime >= keyList[i]){
                    reval.AddRange(_eventsByTime[keyList[i]]);
                    _lastEventTimeFired = keyList[i];
                }
                else{
                    break;
                }
            }

            return reval;
        }

        /// <summary>
        /// Call to update the timer with server time
        /// </summary>
        /// <param name="serverTime"></param>
        public void SyncTimeWithServer(DateTime serverTime) {
            // Snapshot of the buckets, taken before the sync point moves, because their keys are
            // about to be recomputed.
            List<List<TimerEventInfo>> events = _eventsByTime.Values.ToList();

            _lastSyncLocalUpTime = Time.realtimeSinceStartup;
            _lastSyncServerTime = serverTime;

            _timeSynced = true;

            _eventsByTime.Clear();

            foreach (var eventList in events){
                foreach (var ev in eventList){
                    // Read after the sync fields are updated, so the key uses the new mapping.
                    float key = ev.DueTimeToLocalUpTime;
                    if (!_eventsByTime.ContainsKey(key))
                        _eventsByTime.Add(key, new List<TimerEventInfo>());
                    _eventsByTime[key].Add(ev);
                }
            }
        }

        /// <summary>
        /// Get server time with local up time caculation.
        /// </summary>
        /// <returns></returns>
        public DateTime GetCaculatedServerTime() {
            // Inverse of ServerTimeToLoaclUpTime: server time at last sync plus the uptime elapsed
            // since then.
            DateTime serverTime = _lastSyncServerTime.AddSeconds(
                Time.realtimeSinceStartup - _lastSyncLocalUpTime);

            return serverTime;
        }

        public float ServerTimeToLoaclUpTime(DateTime serverTime) {
            // Example: synced at server time T when uptime was 100 s; an event due at T plus 30 s
            // maps to key 130.
            return (float)(serverTime.Subtract(_lastSyncServerTime).TotalSeconds +
                    _lastSyncLocalUpTime);
        }

        /// <summary>
        /// Registers a new server timer event.
        /// </summary>
        /// <param name="dueTime">When the event is due</param>
        /// <param name="repeatPeriod">When the event is periodic, TimeSpan.Zero for not. </param>
        /// <param name="callback">Callback to invoke when the event is fired.</param>
        /// <returns></returns>
        public Guid RegisterServerTimerEvent(DateTime dueTime, TimeSpan repeatPeriod, Action callback) {
            TimerEventInfo ev = new TimerEventInfo(this);

            ev.DueTime = dueTime;
            ev.RepeatPeriod = repeatPeriod;
            ev.EventAction = callback;

            AddEvent(ev);

            // Pass this id to CancelEvent to stop the event and any later repeats.
            return ev.Id;
        }

        /// <summary>
        /// Cancels all registered events.
        /// </summary>
        public void CancelAll() {
            // Keys are copied first because CancelEvent removes entries from the dictionary being
            // iterated.
            Guid[] ids = _eventsBySerieId.Keys.ToArray();

            foreach (var id in ids) CancelEvent(id);
        }

        /// <summary>
        /// Cancels an event with the specified series id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int CancelEvent(Guid id) {
            // Unknown or already cancelled ids return 0 and change nothing.
            if (!_eventsBySerieId.ContainsKey(id)) return 0;

            var evList = _eventsBySerieId[id];
            _eventsBySerieId.Remove(id);

            int count = 0;
            foreach (var ev in evList){
                // Relies on the key recomputing to the same bucket the event was filed under,
                // which holds because a resync re-files every event with the new mapping.
                _eventsByTime[ev.DueTimeToLocalUpTime].Remove(ev);

                if (_eventsByTime[ev.DueTimeToLocalUpTime].Count == 0){ // no more left
                    _eventsByTime.Remove(ev.DueTimeToLocalUpTime);

                    // An emptied bucket may be the marker key, so the marker is cleared and the
                    // next GetEvents scan restarts from the smallest remaining key.
                    _lastEventTimeFired = -1;
                }

                count++;
            }

            return count;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Files the event under both indexes; CancelEvent must be able to find it in each.
        /// </summary>
        private void AddEvent(TimerEventInfo ev) {
            var key = ev.DueTimeToLocalUpTime;

            if (!_eventsByTime.ContainsKey(key))
                _eventsByTime.Add(key, new List<TimerEventInfo>());
            _eventsByTime[key].Add(ev);


            if (!_eventsBySerieId.ContainsKey(ev.SerieId))
                _eventsBySerieId.Add(ev.SerieId, new List<TimerEventInfo>());

            _eventsBySerieId[ev.SerieId].Add(ev);
        }
        #endregion
    }
}
