/*
 * Stores the listeners of one event and calls them, with an EventCfg of options per listener taken
 * from a shared pool of at most 10 spare configs. While trigger runs, subscribe and unsubscribe
 * leave dict alone and queue into adds and dels instead. The outermost trigger applies those
 * queues after its loop, so the dictionary is not changed during enumeration. Listeners marked
 * once are queued for removal after a qualifying return value.
 */
using System;
using System.Collections.Generic;

namespace JalmeDexEngine
{
    public class EventCfg
    {
        public Boolean isOnce = false;
        public void once()
        {
            isOnce = true;
        }

        public void reset()
        {
            isOnce = false;
        }
    }

    public class EventData
    {
        private static CachePool<EventCfg> pool_ = new CachePool<EventCfg>(null, 10);
        /// <summary>
        /// Reuses a pooled config when one is available, otherwise allocates a new one.
        /// </summary>
        internal static EventCfg alloc_args()
        {
            EventCfg cfg = pool_.get();
            if (null == cfg)
                return new EventCfg();
            return cfg;
        }
        /// <summary>
        /// A config is reset only when the pool accepts it; with 10 already pooled it is dropped
        /// unchanged.
        /// </summary>
        internal static void free_args(EventCfg cfg)
        {
            if (pool_.release(cfg)) 
                cfg.reset();
        }

        public event_invoker invoker = null;
        public Dictionary<Delegate, EventCfg> dict = new Dictionary<Delegate, EventCfg>();
        private List<Delegate> dels = new List<Delegate>();
        private Dictionary<Delegate, EventCfg> adds = new Dictionary<Delegate, EventCfg>();
        private Boolean running = false;
        private Type type_ = null;

        public Type Type
        {
            set { type_ = value; }
        }

        public void clear()
        {
            this.dict.Clear();
        }
        /// <summary>
        /// Returns the existing config for a delegate that is already registered instead of making
        /// a second one, so calling once() on it affects that registration. During a trigger the
        /// config goes to adds and takes effect after the outermost trigger ends.
        /// </summary>
        public EventCfg subscribe(Delegate call)
        {
            if (running)
            {
                if (false == adds.ContainsKey(call))
                {
                    adds[call] = alloc_args();
                }
                return adds[call];
            }
            else
            {
                if (false == dict.ContainsKey(call))
                {
                    this.dict[call] = alloc_args();
                }
                return this.dict[call];
            }
        }
        public void unsubscribe(Delegate listener)
        {
            if (running)
            {
                this.dels.Add(listener);
            }
            else
            {
                if (this.dict.ContainsKey(listener))
                {
                    free_args(this.dict[listener]);
                    this.dict.Remove(listener);
                }
            }
        }

        /// <summary>
        /// Uses the custom invoker when one is set, else DynamicInvoke, which needs args to match
        /// the delegate's parameters.
        /// </summary>
        private Object invoke(Delegate listener, params Object[] args)
        {
            if (null == listener)
            {
                JalmeDex.JalmeDexLog.err_format("T = {0}, Delegate = null, args = {1}", this.dict.Keys.GetType(), args);
                return null;
            }
            if (null != invoker)
            {
                return invoker(listener, args);
            }
            else
            {
                return listener.DynamicInvoke(args);
            }

        }

        public void trigger(params Object[] args)
        {
            // Saving and restoring the previous flag lets triggers nest. The finally block
            // restores it even when a listener throws, but the queued changes then wait for a
            // later outermost trigger.
            Boolean was_running = this.running;
            this.running = true;
            try
            {
                foreach (KeyValuePair<Delegate, EventCfg> kv in this.dict)
                {
                    Object ret = this.invoke(kv.Key, args);
                    //处理监听执行一次后，移除该监听
                    if (kv.Value.isOnce)
                    {
                        // A once listener is removed when it returns null (as void delegates do),
                        // true, or the Int32 0; returning false or 1 keeps it.
                        if (null == ret)
                            this.dels.Add(kv.Key);
                        else if (ret is Boolean && (Boolean)ret)
                            this.dels.Add(kv.Key);
                        else if (ret is Int32 && (int)ret == 0)
                            this.dels.Add(kv.Key);
                    }
                }
            }
            finally
            {
                this.running = was_running;
            }
            //嵌套触发时，由最外层的触发处理增删
            if (was_running)
                return;
            // Removals run before additions, with running already false so unsubscribe really
            // frees their configs. A delegate both removed and added during the same trigger
            // therefore ends up subscribed.
            if (this.dels.Count > 0)
            {
                for (int i = 0; i < this.dels.Count; ++i)
                {
                    this.unsubscribe(this.dels[i]);
                }
                this.dels.Clear();
            }
            if (this.adds.Count > 0)
            {
                foreach (var kv in this.adds)
                {
                    this.dict[kv.Key] = kv.Value;
                }
                this.adds.Clear();
            }
        }
    }
}
