// Stand-in for WAFramework.Preset and PresetMetadata (novaPDF SDK WAFramework): a named set of settings with
// an Id and references to other presets grouped by kind ("layout", "content", "text watermark", ...).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WAFramework
{
    public class PresetMetadata
    {
        public string Name { get; set; }

        public string Author { get; set; }
    }

    public class Preset
    {
        public Preset()
        {
            Id = Guid.NewGuid();
            Metadata = new PresetMetadata();
            References = new Dictionary<string, Collection<Preset>>();
        }

        public Guid Id { get; set; }

        public bool IsDefault { get; set; }

        public bool IsTemporary { get; set; }

        public PresetMetadata Metadata { get; set; }

        public Dictionary<string, Collection<Preset>> References { get; set; }

        public void AddReference(string kind, Preset preset)
        {
            Collection<Preset> list;
            if (!References.TryGetValue(kind, out list))
            {
                list = new Collection<Preset>();
                References[kind] = list;
            }
            list.Add(preset);
        }

        public void RemoveReference(string kind, Preset preset)
        {
            Collection<Preset> list;
            if (References.TryGetValue(kind, out list))
                list.Remove(preset);
        }
    }
}
