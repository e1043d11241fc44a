/*
 * Routes events by id through one static map from JalmeDexEvent.EID to the EventData holding its
 * listeners, shared by all callers. add_listener creates the entry on first use and returns the
 * listener's EventCfg so callers can chain once(). rm_listener and dispatch do nothing for an id
 * that was never subscribed to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace JalmeDexEngine
{
    [RegisterSystem(typeof(EventMgr), true)]
    public class EventMgr : TCoreSystem<EventMgr>, IUpdateable
    {
        private static readonly IDictionary<JalmeDexEvent.EID, EventData> events = new Dictionary<JalmeDexEvent.EID, EventData>();

        public void Update() { }

        public static EventCfg add_listener<T>(JalmeDexEvent.EID eid, T listener) where T : Delegate
        {
            return add_listener(eid, typeof(T), listener);
        }
        ///<summary>
        ///@param where T : delegate
        ///</summary>
        public static EventCfg add_listener(JalmeDexEvent.EID eid, Type t, Delegate listener)
        {
            // The type t is recorded only when the entry is created. Later calls with another type
            // do not change it, and removal ignores t.
            EventData data = null;
            if (false == events.TryGetValue(eid, out data))
            {
                data = new EventData(){Type = t};
                events.Add(eid, data);
            }

            return data.subscribe(listener);
        }

        public static void rm_listener<T>(JalmeDexEvent.EID eid, T listener) where T : Delegate
        {
            rm_listener(eid, typeof(T), listener);
        }

        public static void rm_listener(JalmeDexEvent.EID eid, Type t, Delegate listener)
        {
            EventData data = null;
            if (true == events.TryGetValue(eid, out data))
            {
                data.unsubscribe(listener);
            }
        }

        public static void dispatch(JalmeDexEvent.EID eid, params System.Object[] args)
        {
            EventData data = null;
            if (true == events.TryGetValue(eid, out data))
            {
                data.trigger(args);
            }
        }
    }
}
