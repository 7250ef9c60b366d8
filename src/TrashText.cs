/*
 * Builds the text shown on the station window's trash button and panel, in English or Simplified
 * Chinese as chosen by the zh flag, with slot counts and the destroyed total formatted in.
 */
namespace StationSlotDustbin
{
    // Labels only; two languages, English and Simplified Chinese.
    public static class TrashText
    {
        public static string ButtonTitle(bool zh) => zh ? "垃圾格" : "Trash slots";

        public static string ButtonBody(bool zh, int onCount) => zh
            ? (onCount > 0 ? $"这座塔有 {onCount} 格在销毁多出来的物品。点一下设置。" : "点一下设置这座塔哪一格把多出来的销毁。")
            : (onCount > 0
                ? $"{onCount} slot(s) of this station destroy their surplus. Click to set."
                : "Click to choose which slots of this station destroy their surplus.");

        public static string PanelTitle(bool zh) => zh ? "垃圾格（多的销毁）" : "Trash slots (destroy surplus)";

        public static string PanelRule(bool zh) => zh
            ? "勾上的格子到上限以后，送进来的直接销毁（运输机、运输船照常，不会多拉）。"
            : "Checked slots: once full, whatever comes in is destroyed (drones and ships work as usual, nothing extra is fetched).";

        /// <summary>
        /// Says "since loading" because destroyed counts are not part of the save.
        /// </summary>
        public static string PanelDestroyed(bool zh, long destroyed) => zh
            ? $"读档以来这座塔已销毁 {destroyed}"
            : $"Destroyed by this station since loading: {destroyed}";

        /// <summary>
        /// One format for both languages: "Iron ore", 1200 and 5000 give "Iron ore  1200 / 5000",
        /// with two spaces after the name.
        /// </summary>
        public static string Row(string itemName, int count, int max) => $"{itemName}  {count} / {max}";

        public static string EmptyRow(bool zh) => zh ? "（空格）" : "(empty)";
    }
}
