using System;
using WAFramework;

namespace LayoutEditor
{
    /// <summary>
    /// Lets the host ask the editor to reload its preset lists (LayoutEditorControl.ListsRefresher).
    /// </summary>
    public class RefreshListsEventDef
    {
        public delegate void RefreshListsDelegate(object sender, EventArgs e);

        public event RefreshListsDelegate RefreshListEvent;

        public void RefreshLists(object sender)
        {
            if (RefreshListEvent != null)
                RefreshListEvent(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Lets the host place a new object preset in the editor (LayoutEditorControl.AddLayoutEv).
    /// </summary>
    public class AddLayoutEventDef
    {
        public delegate void AddLayoutDelegate(object sender, Preset objectPreset);

        public event AddLayoutDelegate AddLayoutEvent;

        public void AddLayout(object sender, Preset objectPreset)
        {
            if (AddLayoutEvent != null)
                AddLayoutEvent(sender, objectPreset);
        }
    }

    /// <summary>
    /// Lets the host clear the undo history (LayoutEditorControl.ActionsCleaner).
    /// </summary>
    public class ClearActionsEventDef
    {
        public delegate void ClearActionsDelegate(object sender, EventArgs e);

        public event ClearActionsDelegate ClearActionsEvent;

        public void ClearActions(object sender)
        {
            if (ClearActionsEvent != null)
                ClearActionsEvent(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Lets the host have the transforms of all objects written into their components before a
    /// profile is saved (LayoutEditorControl.SaveTransformsForLayouts).
    /// </summary>
    public class SaveTransformsEventDef
    {
        public delegate void SaveTransformsDelegate(object sender, EventArgs e);

        public event SaveTransformsDelegate SaveTransformsEvent;

        public void SaveTransforms(object sender)
        {
            if (SaveTransformsEvent != null)
                SaveTransformsEvent(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Lets the host have the objects' z indexes checked and renumbered
    /// (LayoutEditorControl.CheckZIndexesEvent).
    /// </summary>
    public class CheckZIndexesEventDef
    {
        public delegate void CheckZIndexesDelegate(object sender, EventArgs e);

        public event CheckZIndexesDelegate CheckZIndexesEvent;

        public void CheckZIndexes(object sender)
        {
            if (CheckZIndexesEvent != null)
                CheckZIndexesEvent(sender, EventArgs.Empty);
        }
    }
}
