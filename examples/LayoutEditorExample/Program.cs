using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using LayoutEditor;
using NovaPDFComponent.ContentComponentNamespace;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFUtils.NovaUtil;
using WAFramework;

namespace LayoutEditorExample
{
    /// <summary>
    /// Shows the layout editor (042) as its host does: hands it a profile (an A4 page content and a text
    /// watermark), loads it through ListsRefresher and, on Save, has the editor write its transforms back
    /// (SaveTransformsForLayouts) before listing the objects it would store.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new Application();
            var editor = new LayoutEditorControl() { LayoutEditorData = new ExampleData() };
            var save = new Button() { Content = "Save", Width = 80, Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right };
            save.Click += (s, e) =>
            {
                LayoutEditorControl.SaveTransformsForLayouts.SaveTransforms(save);
                foreach (LayoutItemTemplate item in editor.LayoutEditorComponents)
                    Console.WriteLine(item.Name + ": " + item.LayoutComponent.WidthView + " x " + item.LayoutComponent.HeightView + ", rotated " + item.LayoutComponent.RotationView);
            };
            var panel = new DockPanel();
            DockPanel.SetDock(save, Dock.Bottom);
            panel.Children.Add(save);
            panel.Children.Add(editor);
            var window = new Window() { Title = "Layout editor example", Width = 1100, Height = 750, Content = panel };
            window.Loaded += (s, e) => LayoutEditorControl.ListsRefresher.RefreshLists(window);
            app.Run(window);
        }
    }

    /// <summary>
    /// The host's side: one profile with its content layout and a "Draft" text watermark, no restrictions.
    /// </summary>
    public class ExampleData : ILayoutEditorData
    {
        private readonly Preset profile = new Preset();
        private readonly TextWatermarksPreset watermark = new TextWatermarksPreset();

        public ExampleData()
        {
            profile.Metadata.Name = "Example profile";
            var content = new ContentPreset();
            content.AddReference("layout", new LayoutsPreset() { FormWidth = 210000, FormHeight = 297000, ZIndex = -1 });
            profile.AddReference("content", content);
            watermark.Metadata.Name = "Draft";
            watermark.AddReference("layout", new LayoutsPreset() { FormWidth = 210000, FormHeight = 297000, ZIndex = 5, Metadata = { Name = "Draft" } });
            profile.AddReference("text watermark", watermark);
        }

        public Preset GetCurrentProfile() { return profile; }

        public EditionType GetEdition() { return EditionType.Professional; }

        public Collection<Preset> GetPresetsForComponent(Guid componentId)
        {
            var presets = new Collection<Preset>();
            // The text watermark component's id, as the editor asks for it.
            if (componentId == Guid.Parse("fc4a8291e1c94448b8d8152445009d12"))
                presets.Add(watermark);
            return presets;
        }

        // A fresh copy, as if read again from the host's store.
        public Preset LoadPresetById(Guid presetId)
        {
            return presetId != watermark.Id ? null : new TextWatermarksPreset()
            {
                Id = watermark.Id,
                Metadata = watermark.Metadata,
                References = new Dictionary<string, Collection<Preset>>(watermark.References)
            };
        }

        public void RegisterComponentToGlobal(Component component) { }

        public Dictionary<string, AtomBehavior> LayoutEditorRestriction(string path) { return new Dictionary<string, AtomBehavior>(); }

        public void SendObjectRequest(Guid componentId, Preset preset, bool isNew, string path)
        {
            Console.WriteLine((isNew ? "New " : "Manage ") + path);
        }

        public string GetFilesPath() { return AppDomain.CurrentDomain.BaseDirectory; }

        public string GetOEMID() { return string.Empty; }

        public string GetPrinterName() { return "Example printer"; }

        public LocationType GetServiceLocation() { return LocationType.Local; }
    }
}
