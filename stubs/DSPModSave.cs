// Stand-in for DSPModSave, the save-data mod: the interface through which it hands a mod its part of
// the save file.
using System.IO;

namespace crecheng.DSPModSave
{
    public interface IModCanSave
    {
        void Export(BinaryWriter w);

        void Import(BinaryReader r);

        // Called instead of Import when a save without this mod's data is loaded.
        void IntoOtherSave();
    }
}
