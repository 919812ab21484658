/*
 * Holds download entries that are ordered and looked up by their Length. Insert skips nulls and
 * any entry whose Length is already present, so the first one inserted wins. Sort orders entries
 * from shortest to longest, and the two indexers read by clamped position or by exact length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DownloadService
{
    public class PlayList
    {
        List<UDataClass> list;
        public PlayList()
        {
            list = new List<UDataClass>();
        }
        internal void Insert(UDataClass data)
        {
            if (data == null) return;
            if (list.Find(p => p.Length == data.Length) != null) return;
            list.Add(data);
        }
        internal void Clear()
        {
            list.Clear();
        }
        internal void Sort()
        {
            list.Sort((i, o) => i.Length.CompareTo(o.Length));
        }
        public int Count
        {
            get
            {
                return list.Count;
            }
        }
        public UDataClass this[int index]
        {
            get
            {
                // Out-of-range indices clamp to the ends: with three entries, -1 gives the first
                // and 5 gives the third. An empty list still throws.
                if (index < 0) return list[0];
                if (index >= this.Count) return list[this.Count - 1];
                return list[index];
            }
        }
        public UDataClass this[long length]
        {
            get
            {
                // Returns null when no entry has this exact length.
                return list.Find(p => p.Length == length);
            }
        }
    }
}
