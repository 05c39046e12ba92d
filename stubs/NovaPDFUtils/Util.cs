// Stand-in for NovaPDFUtils.NovaUtil.Util (novaPDF SDK utilities): helpers for preset lists.
using System.Collections.Generic;
using WAFramework;

namespace NovaPDFUtils.NovaUtil
{
    public static class Util
    {
        /// <summary>
        /// The preset of the list that has the Id of the given one (the given one if the list has none).
        /// </summary>
        public static Preset SelectPresetInList(IEnumerable<Preset> presets, Preset preset)
        {
            if (preset == null)
                return null;
            foreach (Preset item in presets)
            {
                if (item.Id == preset.Id)
                    return item;
            }
            return preset;
        }
    }
}
