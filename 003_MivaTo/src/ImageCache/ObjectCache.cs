using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;

using BelreTo.Interface;
using Localization;

namespace ImageCache
{
    /// <summary>
    /// This exposes a dictionary of objects.
    /// </summary>
    class ObjectCache : IImageStorage
    {
        /// <summary>
        /// Internal dictionary of objects.
        /// </summary>
        Dictionary<string, CacheEntry> entries;

        /// <summary>
        /// Single lock shared by every method, so one thread at a time reads or changes entries and
        /// reference counts.
        /// </summary>
        object syncRoot;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectCache()
        {
            entries = new Dictionary<string, CacheEntry>();
            syncRoot = new object();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsKey(string key)
        {
            object lock_object;
            Monitor.Enter( lock_object = syncRoot);  // syncRoot serves as lock object
            bool ret;
            try
            {
                ret = entries.ContainsKey(key);
            }
            finally
            {
                Monitor.Exit(lock_object);
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteAll()
        {
            object lock_object;
            Monitor.Enter(lock_object = syncRoot);
            try
            {
                // Clears every entry regardless of its reference count.
                entries.Clear();

                // force GC.
                //
                //  NOTE:
                //
                //  Bitmap objects use unmanaged resources, and really need to be disposed!
                //
                //  We rely on the GC to free memory of those objects in entries, but this can take too long.
                //  If the source code is modified to dispose all the images in entries before clearing it,
                //  it means that any other code relying on those images will throw an exception when they attempt
                //  to use the image after it has been disposed.
                //

                System.GC.Collect();
            }
            finally
            {
                Monitor.Exit(lock_object);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteObject(string key)
        {
            object lock_object;
            Monitor.Enter(lock_object = syncRoot);
            try
            {
                // ContainsKey takes the same lock again; Monitor is re-entrant, so this nested
                // call does not deadlock.
                if (ContainsKey(key))
                {
                    CacheEntry entry = entries[key];

                    // Each SetObject or AddObjectRef call adds one reference; the entry is removed
                    // only when the last reference is released.
                    if (entry.GetRefCount() > 1)
                    {
                        entry.SetRefCount(entry.GetRefCount() - 1);
                        // CacheEntry is a class, so this write-back stores the same instance
                        // already held under the key.
                        entries[key] = entry;
                    }
                    else
                    {
                        entries.Remove(key);
                        // Removing the entry only drops the reference to the bitmap, so a
                        // collection is forced to reclaim its unmanaged memory sooner.
                        System.GC.Collect();
                    }
                }
            }
            finally
            {
                Monitor.Exit(lock_object);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetObject(string key)
        {
            object lock_object;
            Monitor.Enter(lock_object = syncRoot);
            try
            {
                if (ContainsKey(key))
                {
                    object ret;
                    // A stored null value and a missing key both return null, so callers cannot
                    // tell the two apart.
                    if (entries[key].GetValue() != null)
                    {
                        ret = entries[key].GetValue();
                    }
                    else
                    {
                        ret = null;
                    }

                    return ret;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                Monitor.Exit(lock_object);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetObject(string key, object value)
        {
            object lock_object;
            Monitor.Enter(lock_object = syncRoot);
            try
            {
                // A repeated key keeps the value first stored and only adds a reference; the new
                // value is ignored.
                if (entries.ContainsKey(key))
                {
                    // Client sometimes throws "Object reference not set to an 
                    // instance of an object" error for the element StorageItem
					AddObjectRef(key);
                }
                else
                {
                    CacheEntry tety = new CacheEntry();
                    tety.SetValue(value);

                    // Client sometimes throws "Object reference not set to an 
                    // instance of an object" error for the element StorageItem
                    tety.SetRefCount(1);
                    entries.Add(key, tety);
                }
            }
            finally
            {
                Monitor.Exit(lock_object);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddObjectRef(string key)
        {
            object lock_object;
			Monitor.Enter(lock_object = syncRoot);
			try
			{
                // When this check fails, the call does nothing and the count stays as it was.
                if (StringTable.dnp(328))
                {

                    // An unknown key is ignored; no entry is created here.
                    if (ContainsKey(key))
                    {
                        CacheEntry tty = entries[key];
                        tty.SetRefCount(tty.GetRefCount() + 1);
                        entries[key] = tty;
                        System.Console.WriteLine(StringTable.dnq(33846) + key + StringTable.dnq(33882) + entries[key].GetRefCount());
                    }
                }
            }
            finally
            {
                Monitor.Exit(lock_object);
			}
        }

        /// <summary>
        /// Object associated with a key. It also reference counted.
        /// </summary>
        class CacheEntry
        {
            /// <summary>
            /// Stored dictionary object.
            /// </summary>
            object value;

            /// <summary>
            /// Reference counter of object.
            /// </summary>
            int refCount;

            [MethodImpl(MethodImplOptions.NoInlining)]

            public object GetValue()
            {
                return value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            
            internal void SetValue(object newValue)
            {
                value = newValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            
            public int GetRefCount()
            {
                return refCount;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            
            internal void SetRefCount(int newRefCount)
            {
                refCount = newRefCount;
            }
        }
    }
}
