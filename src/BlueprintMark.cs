using System;
using System.Collections.Generic;

namespace StationSlotDustbin
{
    /// <summary>The trash mark in the tail of a station's building parameters: magic, format version,
    /// slot mask and one item per slot.</summary>
    public static class BlueprintMark
    {
        /// <summary>
        /// The span is Offset..Offset + Length - 1, the last 8 ints of a ParamsLength array. Index
        /// 0 is the magic, 1 the version, 2 the mask, and 3 to 7 the items of slots 0 to 4.
        /// </summary>
        public const int Offset = 2040, Magic = 0x53534442, FormatVersion = 1, MaxSlots = 5;
        public const int Length = 8, ParamsLength = 2048;

        /// <summary>Writes the mark if at least one slot has an item, after clearing the span in case the
        /// parameters are being reused. Returns whether a mark was written.</summary>
        public static bool Write(int[] p, int[] trashItems)
        {
            if (p == null || p.Length < ParamsLength)
            {
                return false;
            }
            // Cleared even when nothing gets marked, so reused parameters never keep an old mark.
            Clear(p);
            int mask = 0;
            for (int k = 0; k < MaxSlots && trashItems != null && k < trashItems.Length; k++)
            {
                if (trashItems[k] > 0)
                {
                    // Bit k stands for slot k. Trash in slots 0 and 2 gives mask 5.
                    mask |= 1 << k;
                    p[Offset + 3 + k] = trashItems[k];
                }
            }
            // With nothing marked the span stays zeroed, so Has is false for it.
            if (mask == 0)
            {
                return false;
            }
            p[Offset] = Magic;
            p[Offset + 1] = FormatVersion;
            p[Offset + 2] = mask;
            return true;
        }

        /// <summary>Zeroes the whole span.</summary>
        public static void Clear(int[] p)
        {
            if (p != null && p.Length >= ParamsLength)
            {
                Array.Clear(p, Offset, Length);
            }
        }

        /// <summary>
        /// Only the magic and version are checked. Any other FormatVersion reads as no mark.
        /// </summary>
        public static bool Has(int[] p) =>
            p != null && p.Length >= ParamsLength && p[Offset] == Magic && p[Offset + 1] == FormatVersion;

        /// <summary>The marked item of each of the five slots (0 where none); null if there is no mark.</summary>
        public static int[] Read(int[] p)
        {
            if (!Has(p))
            {
                return null;
            }
            int mask = p[Offset + 2];
            var items = new int[MaxSlots];
            for (int k = 0; k < MaxSlots; k++)
            {
                // A mask bit without a positive item, or an item without its bit, reads as 0.
                items[k] = (mask & (1 << k)) != 0 && p[Offset + 3 + k] > 0 ? p[Offset + 3 + k] : 0;
            }
            return items;
        }

        /// <summary>The marks to switch on: (slot, itemId) for each mark whose item is still in that same
        /// slot on the current station.</summary>
        /// <param name="itemAt">the current station's item in slot k (0 when the slot is empty).</param>
        public static List<(int slot, int itemId)> ToSwitchOn(int[] p, int slotCount, Func<int, int> itemAt)
        {
            var r = new List<(int, int)>();
            int[] items = Read(p);
            if (items == null)
            {
                return r;
            }
            // itemAt is only called for slots below both MaxSlots and slotCount.
            for (int k = 0; k < MaxSlots && k < slotCount; k++)
            {
                if (items[k] > 0 && itemAt(k) == items[k])
                {
                    r.Add((k, items[k]));
                }
            }
            return r;
        }
    }
}
