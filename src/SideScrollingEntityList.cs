using System;
using System.Collections;

namespace Castlevania_OoS
{
    //the ArrayList behind the world's entity lists (enemies, projectiles, containers, power ups, warps)
    //gs_SideScrolling.Update changes them on the game thread while Render and KeyPressed use them on the UI thread:
    //changes are locked and every enumeration walks a copy, so a list changed during Render cannot throw there
    public class SideScrollingEntityList : ArrayList
    {
        public SideScrollingEntityList()
        {
        }

        /// <summary>
        /// Only the members overridden here take the lock; the indexer, Count and the other
        /// ArrayList methods do not.
        /// </summary>
        public override int Add(object value)
        {
            lock (SyncRoot)
            {
                return base.Add(value);
            }
        }

        public override void Insert(int index, object value)
        {
            lock (SyncRoot)
            {
                base.Insert(index, value);
            }
        }

        public override void Remove(object obj)
        {
            lock (SyncRoot)
            {
                base.Remove(obj);
            }
        }

        public override void RemoveAt(int index)
        {
            lock (SyncRoot)
            {
                base.RemoveAt(index);
            }
        }

        public override void Clear()
        {
            lock (SyncRoot)
            {
                base.Clear();
            }
        }

        public override IEnumerator GetEnumerator()
        {
            lock (SyncRoot)
            {
                // A snapshot taken under the lock: foreach sees the list as it was when the loop
                // started, and may remove from it while looping.
                return base.ToArray().GetEnumerator();
            }
        }
    }
}
