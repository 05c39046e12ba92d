using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NovaPDFUtils.NovaUtil;
using WAFramework;

namespace LayoutEditor
{
    /// <summary>
    /// What the hosting application gives the layout editor: the current profile and its presets,
    /// the edition, the editing restrictions, the printer's files, and requests to create or manage
    /// objects.
    /// </summary>
    public interface ILayoutEditorData
    {
        Preset GetCurrentProfile();

        EditionType GetEdition();

        Collection<Preset> GetPresetsForComponent(Guid componentId);

        Preset LoadPresetById(Guid presetId);

        void RegisterComponentToGlobal(Component component);

        Dictionary<string, AtomBehavior> LayoutEditorRestriction(string path);

        void SendObjectRequest(Guid componentId, Preset preset, bool isNew, string path);

        string GetFilesPath();

        string GetOEMID();

        string GetPrinterName();

        LocationType GetServiceLocation();
    }
}
