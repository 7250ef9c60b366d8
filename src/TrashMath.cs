using System;

namespace StationSlotDustbin
{
    // The cut arithmetic, no Unity or game-object calls.
    public static class TrashMath
    {
        internal const int MaxSlots = 5;

        // How far below max a trash slot is kept while its planet is frozen.
        public const int FrozenRoom = 256;

        /// <summary>
        /// A trash slot is cut at exactly its max. A max of 0 or less gives 0, so everything in it
        /// goes.
        /// </summary>
        public static int Level(int max) => max > 0 ? max : 0;

        // One FrozenRoom below max, but never more than a quarter of max.
        public static int FrozenLevel(int max) => max > 0 ? max - Math.Min(FrozenRoom, max / 4) : 0;

        /// <summary>
        /// Cap a count at <paramref name="level"/>, scaling the item increment the same way (a removed item
        /// and its increment are one pair). Returns false when nothing is over the level.
        /// </summary>
        public static bool Trim(int count, int inc, int level, out int newCount, out int newInc)
        {
            newCount = count;
            newInc = inc;
            if (level < 0)
            {
                level = 0;
            }
            if (count <= level)
            {
                return false;
            }
            newCount = level;
            if (inc > 0)
            {
                // long keeps inc * level from overflowing. For example, count 100, inc 400 and
                // level 60 give inc 240, keeping 4 per item.
                newInc = (int)((long)inc * level / count);
            }
            return true;
        }

        /// <summary>
        /// For every slot whose need is not set and whose item is named in the trash list, sets the need
        /// to that item. Returns how many slots were opened.
        /// </summary>
        public static int OpenNeeds(int[] needs, int[] slotItems, int[] trashItems)
        {
            if (needs == null || slotItems == null || trashItems == null)
            {
                return 0;
            }
            int opened = 0;
            // Only the first MaxSlots slots are looked at.
            for (int j = 0; j < slotItems.Length && j < needs.Length && j < MaxSlots; j++)
            {
                int id = slotItems[j];
                // A need the game already set is never overwritten.
                if (id > 0 && needs[j] == 0 && Array.IndexOf(trashItems, id) >= 0)
                {
                    needs[j] = id;
                    opened++;
                }
            }
            return opened;
        }
    }
}
