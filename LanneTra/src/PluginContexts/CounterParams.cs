/*
 * Serializable pair of counters, an item count and a total, both zero unless set through the
 * second constructor.
 */
using System;

namespace LanneTra.PluginContexts
{
    [Serializable]
    public class CounterParams
    {
        public int ItemsCount = 0;
        public int TotalItemsCount = 0;

        public CounterParams() { }

        public CounterParams(int itemsCount, int totalItemsCount)
        {
            ItemsCount = itemsCount;
            TotalItemsCount = totalItemsCount;
        }
    }
}
