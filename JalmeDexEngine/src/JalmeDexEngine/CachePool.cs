/*
 * Keeps reusable objects in fixed-size ring buffers so callers can take and return them instead of
 * allocating. CachePool<T> stores released items between head_ and tail_, hands them back oldest
 * first, and reports every take and return to an optional ICachePool<T> parent. MultiCachePool<K,
 * T> is such a parent. It owns one SubPool per key and creates each one on first release. It uses
 * the parent callbacks only to mark its cached total size stale, then recomputes that total on the
 * next read of size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace JalmeDexEngine
{
    /// <summary>
    /// head_ and tail_ are running counters rather than indexes, and a slot is the counter modulo
    /// the array length. With capacity 4, head_ 5 and tail_ 7, size is 2 and the items sit in slots
    /// 1 and 2.
    /// </summary>
    public class CachePool<T> where T : class
    {
        private ICachePool<T> parent_ = null;
        private T[] caches_ = null;
        //尾指针，[head_, tail_)为已分配且归还，可以再被申请走的内存
        private int head_ = 0;
        private int tail_ = 0;
        public int size
        {
            get
            {
                return tail_ - head_;
            }
        }
        private int max_size
        {
            get
            {
                return caches_.Length;
            }
        }
        public CachePool(ICachePool<T> parent, int max_size)
        {
            this.parent_ = parent;
            this.caches_ = new T[max_size];
        }

        /// <summary>
        /// When the buffer is full, the value is not kept: the parent is told with ret false and
        /// false is returned. Otherwise the value is written at the tail slot. A capacity of 0
        /// makes every release fail.
        /// </summary>
        internal bool release(T _value)
        {
            if (size >= (max_size))
            {
                parent_?.on_release(_value, false);
                return false;
            }
            System.Int32 pos = (tail_ % max_size);
            tail_ = tail_ + 1;
            caches_[pos] = _value;
            parent_?.on_release(_value, true);
            return true;
        }

        /// <summary>
        /// Takes from the head, oldest first, and clears the slot so the buffer stops referencing
        /// the object. Null slots are consumed and skipped until a non-null item turns up, and null
        /// is returned once the pool is empty.
        /// </summary>
        public T get()
        {
            while (size > 0)
            {
                System.Int32 pos = head_ % max_size;
                head_ = head_ + 1;
                T ptr = caches_[pos];
                caches_[pos] = null;
                if (null != ptr)
                {
                    parent_?.on_get(ptr);
                    return ptr;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes up to num items from the head and returns them oldest first; a negative num
        /// takes all. With size 3, shrink(5) and shrink() both return 3 items and shrink(2) returns
        /// 2. Each removed item is reported to the parent as a take.
        /// </summary>
        public T[] shrink(System.Int32 num = -1)
        {
            if (num < 0)
                num = this.size;
            else
                num = this.size > num ? num : this.size;
            T[] removed = new T[num];
            for (System.Int32 i = 0; i < num; ++i)
            {
                System.Int32 pos = head_ % this.max_size;
                head_ = head_ + 1;
                removed[i] = caches_[pos];
                caches_[pos] = null;
                parent_?.on_get(removed[i]);
            }
            return removed;
        }

        public bool can_delete()
        {
            return 0 == size;
        }
        public void delete()
        {

        }
        /// <summary>
        /// Searches linearly from the head for the first slot equal to _val, using == which for a
        /// generic class parameter is reference equality. Returns false for an empty pool or when
        /// nothing matches.
        /// </summary>
        public bool remove(T _val)
        {
            System.Int32 cur_size = size;
            if (0 == cur_size)
                return false;
            System.Int32 target_pos = 0;
            System.Int32 next_pos = 0;
            System.Int32 i = 0;
            for (; i < cur_size; ++i)
            {
                target_pos = (this.head_ + i) % this.max_size;
                if (this.caches_[target_pos] == _val)
                {
                    this.caches_[target_pos] = null;
                    break;
                }
            }

            if (i >= cur_size)
                return false;
            // A hit at the front just advances head_. A hit elsewhere shifts the later items one
            // slot toward the head and drops tail_ by one, keeping the stored order without a
            // hole.
            if (i == 0)
            {
                this.head_ = this.head_ + 1;
            }
            else
            {
                while (i < cur_size)
                {
                    target_pos = (this.head_ + i) % max_size;
                    next_pos = (target_pos + 1) % max_size;
                    this.caches_[target_pos] = this.caches_[next_pos];
                    ++i;
                }
                this.tail_ = this.tail_ - 1;
            }
            parent_?.on_get(_val);
            return true;
        }
    }
    /// <summary>
    /// Groups pools by key; each SubPool has capacity sub_max_size_ and reports to this object as
    /// its parent.
    /// </summary>
    public class MultiCachePool<K, T> : ICachePool<T> where T : class
    {
        public class SubPool : CachePool<T>
        {
            public K key_ = default;
            /// <summary>
            /// Set to Time.time when get finds this sub-pool empty.
            /// </summary>
            public System.Single latest_time_ = 0.0f;
            public string uni_key_ = "";
            public SubPool(K _key, ICachePool<T> parent, System.Int32 max_size) : base(parent, max_size)
            {
                this.key_ = _key;
                // Combines the parent's full runtime type name, a colon and the key, e.g. key 5
                // gives "<type name>:5".
                this.uni_key_ = string.Format("{0}:{1}", parent.GetType(), _key);
            }
        }
        protected System.Int32 sub_max_size_;
        protected System.Int32 max_size_;
        private System.Int32 total_size_ = 0;
        /// <summary>
        /// Recomputes the sum of all sub-pool sizes only when a take or return has happened since
        /// the last read; otherwise it returns the cached total.
        /// </summary>
        public System.Int32 size
        {
            get
            {
                if (dirty_)
                {
                    this.dirty_ = false;
                    this.total_size_ = 0;
                    foreach (KeyValuePair<K, SubPool> it in this.pools_)
                    {
                        this.total_size_ += it.Value.size;
                    }
                }
                return this.total_size_;
            }
        }
        protected Dictionary<K, SubPool> pools_ = new Dictionary<K, SubPool>();
        /// <summary>
        /// Starts true so the first read of size computes the total.
        /// </summary>
        private System.Boolean dirty_ = true;

        public MultiCachePool(System.Int32 max_size, System.Int32 sub_max_size)
        {
            this.max_size_ = max_size;
            this.sub_max_size_ = sub_max_size;
        }
        /// <summary>
        /// Both callbacks only mark the total stale and return true; the ret flag of on_release is
        /// not looked at here.
        /// </summary>
        public virtual System.Boolean on_get(T o)
        {
            dirty_ = true;
            return true;
        }
        public virtual System.Boolean on_release(T o, System.Boolean ret)
        {
            dirty_ = true;
            return true;
        }

        /// <summary>
        /// Does not create a sub-pool, so an unknown key gives null. When the key's sub-pool is
        /// empty, its latest_time_ is set to the current Time.time.
        /// </summary>
        public T get(K key)
        {
            SubPool sub_pool = this.try_get_pool(key);
            if (null == sub_pool)
                return null;
            T ptr = sub_pool.get();
            //缓存为空时，更新lru时间
            if (null == ptr)
            {
                sub_pool.latest_time_ = Time.time;
            }
            return ptr;
        }

        public void mark_used(K key, T _val)
        {

        }
        /// <summary>
        /// Creates and stores an empty sub-pool for an unknown key, so reading the indexer always
        /// yields a pool.
        /// </summary>
        public SubPool this[K key]
        {
            get
            {
                SubPool pool = null;
                if (false == this.pools_.TryGetValue(key, out pool))
                {
                    pool = new SubPool(key, this, sub_max_size_);
                    pools_[key] = pool;
                }

                return pool;
            }
        }
        private SubPool try_get_pool(K key)
        {
            SubPool pool = null;
            if (false == this.pools_.TryGetValue(key, out pool))
                return null;
            return pool;
        }
        /// <summary>
        /// Null values are refused before the lookup, so no sub-pool is created for them. Otherwise
        /// the key's sub-pool is created if needed and its release result is returned, which is
        /// false when it is full.
        /// </summary>
        public System.Boolean release(K key, T _val)
        {
            if (null == _val)
                return false;
            SubPool sub_pool = this[key];
            return sub_pool.release(_val);
        }
    }
}
