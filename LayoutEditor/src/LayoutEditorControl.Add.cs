using System;
using System.Windows.Media.Imaging;
using WAFramework;
using NovaPDFComponent.LayoutComponentNamespace;

namespace LayoutEditor
{
    public partial class LayoutEditorControl
    {
        /// <summary>
        /// Places an object of the given type in the editor. Without a layout component a new layout
        /// preset and component are made for the current form, named by GenerateName; an undone delete
        /// or a redone add passes the component it had, and its preview (image) is put back. The item
        /// is appended on top of the z-order, bound to the workspace and selected. Returns the layout
        /// preset, which the caller references from the object's preset.
        /// </summary>
        private LayoutsPreset AddNewLayoutComponent(DropDownItemsType type, Preset selectedPreset, LayoutComponent layoutComponent, object image)
        {
            LayoutsPreset layoutPreset;

            if (layoutComponent == null)
            {
                layoutPreset = new LayoutsPreset();
                layoutPreset.Metadata.Name = GenerateName(selectedPreset);
                layoutPreset.FormWidth = Workspace._formWidth;
                layoutPreset.FormHeight = Workspace._formHeight;
                layoutPreset.Orientation = OrientationIndex;

                layoutComponent = new LayoutComponent();
                layoutComponent.InitView();
                layoutComponent.CurrentPreset = layoutPreset;
                layoutComponent.Presets.Add(layoutPreset);
                layoutComponent.PresetNameView = layoutPreset.Metadata.Name;
            }
            else
            {
                layoutPreset = layoutComponent.CurrentPreset as LayoutsPreset;
            }

            // Objects hidden by the edition keep their z-order slots, so the new one goes above them.
            layoutComponent.ZIndexView = (LayoutEditorComponents.Count + hiddenZIndexCount) * Z_INDEX_INCREMENT;
            layoutPreset.ZIndex = layoutComponent.ZIndexView;

            LayoutEditorComponents.Add(new LayoutItemTemplate()
            {
                ActualPreset = selectedPreset,
                LayoutComponent = layoutComponent,
                Name = layoutPreset.Metadata.Name,
                Icon = new BitmapImage(new Uri(GetPresetImage(selectedPreset)))
            });

            WAFramework.Component component;
            switch (type)
            {
                case DropDownItemsType.Overlay:
                    component = OverlaysComponent;
                    break;
                case DropDownItemsType.Signature:
                    component = SignaturesComponent;
                    break;
                case DropDownItemsType.ImageWatermark:
                    component = ImageWTMsComponent;
                    break;
                default:
                    component = TextWTMsComponent;
                    break;
            }

            workspace.AddNewObjectPreview(layoutComponent, selectedPreset, component);
            if (image is GridContainer)
                workspace.ReplaceObject(layoutComponent, image);
            workspace.SetBinding(layoutComponent);

            layoutComponent.Refresh += new WAFramework.Component.RefreshHandler(workspace.Redraw);
            layoutComponent.PreModifyEvent += PreModifyHandler;
            layoutComponent.LoadedEnded = true;

            this.selectedLayoutObjects.ItemsSource = LayoutEditorComponents;
            workspace.SelectObject(layoutComponent);

            return layoutPreset;
        }

        /// <summary>
        /// The preview of the profile content for the current form, made again when the form changes.
        /// </summary>
        public object GetPreview(LayoutComponent layoutComponent, Preset preset)
        {
            ContentComponent.CurrentPreset = preset;
            return ContentComponent.GetPreview(Workspace._formWidth, Workspace._formHeight);
        }
    }
}
