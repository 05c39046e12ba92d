using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using WAFramework;
using NovaPDFComponent;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.OverlaysComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFComponent.BordersComponentNamespace;
using NovaPDFComponent.ContentComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFUtils.NovaCustomControls;
using NovaPDFUtils.NovaUtil;
using NovaPDFUtils.PInvokeNetworking;

namespace LayoutEditor
{    
    /// <summary>
    /// Control to present Layout Editor options.
    /// </summary>
    public partial class LayoutEditorControl : UserControl, INotifyPropertyChanged
    {
        #region FIELDS

        /// <summary>
        /// Shared resources dictionary
        /// </summary>
        public static ResourceDictionary _resources;

        /// <summary>
        /// Stays false while the constructor runs and is set to true at its end;
        /// SliderZoom_ValueChanged zooms only when it is true, so slider value changes raised while
        /// the control is being built do not move the page.
        /// </summary>
        private bool shouldZoom;
        /// <summary>
        /// Records which dropdown was opened last, set by DropDownButtonClick;
        /// ComboBoxListSelectionChanged reads it to decide whether the picked index adds an
        /// overlay, signature or watermark, or changes the form or the orientation.
        /// </summary>
        private DropDownItemsType _toBeAdded;
        /// <summary>
        /// Form picked from the forms dropdown; its full dimensions and margins are passed to the
        /// workspace when the pick is applied.
        /// </summary>
        private Form _form;

        /// <summary>
        /// Current operation type
        /// </summary>
        public static OperationType Operation;

        /// <summary>
        /// A profile holds at most one signature and one overlay through this editor: these flags
        /// are set when one is loaded or added, cleared by Delete and by a reload, and while set a
        /// further pick of that kind turns into a replace prompt instead of a second object.
        /// </summary>
        private bool addedSignature;
        private bool addedOverlay;

        /// <summary>
        /// Event used to refresh presets lists
        /// </summary>
        public static RefreshListsEventDef ListsRefresher;

        /// <summary>
        /// Event used to add a layout object
        /// </summary>
        public static AddLayoutEventDef AddLayoutEv;

        /// <summary>
        /// Event used to clear the actions list
        /// </summary>
        public static ClearActionsEventDef ActionsCleaner;

        /// <summary>
        /// Event used to save transforms of all layout components
        /// </summary>
        public static SaveTransformsEventDef SaveTransformsForLayouts;

        /// <summary>
        /// Event used to check z indexes of layout components
        /// </summary>
        public static CheckZIndexesEventDef CheckZIndexesEvent;

        /// <summary>
        /// Set only while UndoButton_Click or RedoButton_Click replays an action; the add, delete,
        /// move, border and rename code checks them so a replayed change is not recorded as a new
        /// action, and MoveUp and MoveDown use them to find the object from the action instead of
        /// from the list selection.
        /// </summary>
        public bool undo;
        public bool redo;
        /// <summary>
        /// True while the code itself sets the selected index of the forms or orientation list, so
        /// ComboBoxListSelectionChanged ignores that selection instead of treating it as a user
        /// pick.
        /// </summary>
        private bool _appSelection;
        /// <summary>
        /// True for the whole of LayoutEditor_RefreshListEvent; the border selection handler does
        /// nothing while it is set, so selecting the first border during a refresh does not change
        /// any object's border or record an action.
        /// </summary>
        public bool _refresh;
        public int MaxActionCount;

        /// <summary>
        /// Layout editor page width
        /// </summary>
        public static double PageWidth;

        /// <summary>
        /// Layout editor page height
        /// </summary>
        public static double PageHeight;

        /// <summary>
        /// Second signatures component used only to render the signatures dropdown previews;
        /// DropDownButtonClick gives it the main SignaturesComponent's presets before each use, so
        /// switching its CurrentPreset while rendering leaves the main component's current preset
        /// alone.
        /// </summary>
        private SignaturesComponent _comboSignatureComponent;
        /// <summary>
        /// Scratch variable for the preview generators: each one assigns a new Grid here per preset
        /// before storing it in a cache, so after a run it holds the last preview built.
        /// </summary>
        private Grid _previewComboContainer;
        /// <summary>
        /// Restriction maps keyed by atom name and fetched from LayoutEditorData; the first governs
        /// the editor's toolbar buttons, the second the property atoms for the type of the selected
        /// object.
        /// </summary>
        private Dictionary<string, AtomBehavior> _layoutEditorBehaviors;
        private Dictionary<string, AtomBehavior> _objectBehaviors;
        /// <summary>
        /// Preview caches keyed by preset Id, one per object kind; DropDownButtonClick fills a
        /// cache only when it is empty, and RefreshPresetsLists empties all four so the next
        /// dropdown open renders them again from the reloaded presets.
        /// </summary>
        private Dictionary<Guid, Grid> _textWTMsPreviews;
        private Dictionary<Guid, Grid> _imageWTMsPreviews;
        private Dictionary<Guid, Grid> _signaturesPreviews;
        private Dictionary<Guid, Grid> _overlaysPreviews;
        /// <summary>
        /// Backing list of the objects shown in the atoms panel; loading inserts by saved z-index
        /// and appends a signature last, and the move and delete code keeps ZIndexView ascending
        /// along the list.
        /// </summary>
        private ObservableCollection<LayoutItemTemplate> _layoutEditorComponents;

        /// <summary>
        /// Number of profile objects not shown in the current edition
        /// </summary>
        public int hiddenZIndexCount;

        /// <summary>
        /// Step between z indexes of consecutive layout components
        /// </summary>
        public readonly int Z_INDEX_INCREMENT = 5;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Initializes a new instance of the LayoutEditorControl class.
        /// </summary>
        public LayoutEditorControl()
        {
            shouldZoom = false;

            // These five event holders are static fields, so constructing another control replaces
            // them and later raises reach only the newest instance's handlers.
            ActionsCleaner = new ClearActionsEventDef();
            ActionsCleaner.ClearActionsEvent += new ClearActionsEventDef.ClearActionsDelegate(LayoutEditor_ClearActionsEvent);

            SaveTransformsForLayouts = new SaveTransformsEventDef();
            SaveTransformsForLayouts.SaveTransformsEvent += new SaveTransformsEventDef.SaveTransformsDelegate(SaveTransformsForLayouts_SaveTransformsEvent);

            CheckZIndexesEvent = new CheckZIndexesEventDef();
            CheckZIndexesEvent.CheckZIndexesEvent += new CheckZIndexesEventDef.CheckZIndexesDelegate(CheckZIndexes_CheckZIndexesEvent);

            // Created before InitializeComponent so the collection is already in place when the
            // XAML-created panels are pointed at it a few lines below.
            LayoutEditorComponents = new ObservableCollection<LayoutItemTemplate>();

            InitializeComponent();

            ButtonTextWTM.SetCenterContainerStyle();
            ButtonImageWTM.SetCenterContainerStyle();
            ButtonOverlays.SetCenterContainerStyle();
            ButtonSignatures.SetCenterContainerStyle();

            // Gives the workspace a back reference to this control; the atoms panel is then given
            // the object list as data context and the list starts with no object selected.
            this.workspace._layoutEditor = this;
            LayoutAtomsPanel.DataContext = LayoutEditorComponents;
            this.selectedLayoutObjects.DataContext = this;
            selectedLayoutObjects.SelectedIndex = -1;

            // Needs InitializeComponent to have run, since it sets the undo and redo buttons from
            // the workspace's action index and list.
            CheckActionIndex();

            // ListsRefresher drives LayoutEditor_RefreshListEvent and AddLayoutEv drives
            // AddLayoutEv_AddLayoutEvent, so outside code can reload the editor or place a preset
            // through these static holders.
            ListsRefresher = new RefreshListsEventDef();
            ListsRefresher.RefreshListEvent += new RefreshListsEventDef.RefreshListsDelegate(LayoutEditor_RefreshListEvent);
            _refresh = false;

            AddLayoutEv = new AddLayoutEventDef();
            AddLayoutEv.AddLayoutEvent += new AddLayoutEventDef.AddLayoutDelegate(AddLayoutEv_AddLayoutEvent);

            // Operation is static, so this resets the shared operation state for every instance.
            Operation = OperationType.None;

            // The values panel that LayoutDropDownButtonClick fills is shown only when the static
            // ShowSDKValues flag is set before construction; Hidden keeps its layout space.
            if (ShowSDKValues)
            {
                LayoutValues.Visibility = Visibility.Visible;
            }
            else
            {
                LayoutValues.Visibility = Visibility.Hidden;         
            }

            // Holds one undo history per profile Id; RefreshPresetsLists adds entries as profiles
            // are loaded and SetProfileActions writes the current history back into them.
            this.ProfilesActions = new List<ProfileActions>();
			shouldZoom = true;

            // -1 marks form and orientation as not yet known: DropDownButtonClick then looks the
            // form up from the page size, and both dropdowns fall back to their first entry when
            // no index is known.
            OrientationIndex = -1;
            FormIndex = -1;
            _appSelection = false;
        }

        /// <summary>
        /// Routes a preset raised through AddLayoutEv to the add method for its runtime type, with
        /// no existing layout component and no image; presets of any other type are ignored. The
        /// add methods record an undo action unless a replay is in progress, but unlike a dropdown
        /// pick no move above an existing signature follows.
        /// </summary>
        private void AddLayoutEv_AddLayoutEvent(object sender, WAFramework.Preset objectPreset)
        {
            if (objectPreset is TextWatermarksPreset)
            {
                AddTextWTMLayout(objectPreset, null, null);
                return;
            }

            if (objectPreset is ImageWatermarksPreset)
            {
                AddImageWTMPreset(objectPreset, null, null);
                return;
            }

            if (objectPreset is SignaturesPreset)
            {
                AddSignatureLayout(objectPreset, null, null);
                return;
            }

            if (objectPreset is OverlaysPreset)
            {
                AddOverlayLayout(objectPreset, null, null);
            }
        }
        
        /// <summary>
        /// Return property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Inform when property has changed
        /// </summary>
        /// <param name="propertyName">property name</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Raises PropertyChanged only when a handler is attached; the LayoutEditorComponents
            // setter uses it so bindings pick up a replaced collection.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets or sets index of selected form from forms dropdown.
        /// </summary>
        /// <value>Index of selected form from forms dropdown.</value>
        public int FormIndex { get; set; }

        /// <summary>
        /// Gets or sets selected orientation.
        /// </summary>
        /// <value>Selected orientation from orientation dropdown.</value>
        public Orientation Orientation { get; set; }
        
        /// <summary>
        /// Gets or sets orientation value index.
        /// </summary>
        /// <value>Selected orientation index from orientation dropdown.</value>
        public int OrientationIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether rotation is available.
        /// </summary>
        /// <value>Value indicating whether rotation is available.</value>
        public bool IsRotationEnabled { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether scale is enabled.
        /// </summary>
        /// <value>Value indicating whether scale is enabled.</value>
        public bool IsScaleEnabled { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether translation is enabled.
        /// </summary>
        /// <value>Value indicating whether translation is enabled.</value>
        public bool IsTranslationEnabled { get; set; }

        /// <summary>
        /// Gets or sets current profile
        /// </summary>
        /// <value>current profile</value>
        public WAFramework.Preset CurrentProfile { get; set; }

        /// <summary>
        /// Gets or sets edition type
        /// </summary>
        /// <value>edition type</value>
        public EditionType Edition { get; set; }

        /// <summary>
        /// Gets or sets component proferences for specified component
        /// </summary>
        /// <value>component proferences for specified component</value>
        public System.Collections.ObjectModel.Collection<Preset> ComponentPresets { get; set; }

        /// <summary>
        /// Gets or sets available profile forms.
        /// </summary>
        /// <value>available profile forms</value>
        public System.Collections.ObjectModel.Collection<Form> Forms { get; set; }

        /// <summary>
        /// Gets or sets layout editor data
        /// </summary>
        /// <value>layout editor data</value>
        public ILayoutEditorData LayoutEditorData { get; set; }

        /// <summary>
        /// Gets or sets overlays component
        /// </summary>
        /// <value>overlays component</value>
        public OverlaysComponent OverlaysComponent { get; set; }

        /// <summary>
        /// Gets or sets signatures component
        /// </summary>
        /// <value>signatures component</value>
        public SignaturesComponent SignaturesComponent { get; set; }

        /// <summary>
        /// Gets or sets image watermarks component
        /// </summary>
        /// <value>image watermarks component</value>
        public ImageWatermarksComponent ImageWTMsComponent { get; set; }

        /// <summary>
        /// Gets or sets text watermarks component
        /// </summary>
        /// <value>text watermarks component</value>
        public TextWatermarksComponent TextWTMsComponent { get; set; }

        /// <summary>
        /// Gets or sets content component
        /// </summary>
        /// <value>content component</value>
        public ContentComponent ContentComponent { get; set; }

        /// <summary>
        /// Gets or sets layout component for content
        /// </summary>
        /// <value>layout component for content</value>
        private LayoutComponent ContentLayoutComponent { get; set; }

        /// <summary>
        /// Gets or sets borders component
        /// </summary>
        /// <value>borders component</value>
        public BordersComponent BorderComponent { get; set; }

        /// <summary>
        /// Gets or sets profiles actions
        /// </summary>
        /// <value>profiles actions</value>
        public List<ProfileActions> ProfilesActions { get; set; }

        /// <summary>
        /// Gets or sets component pre modification event handler
        /// </summary>
        /// <value>component pre modification event handler</value>
        public WAFramework.Component.PreModifyEventHandler PreModifyHandler { get; set; }

        /// <summary>
        /// Gets or sets items shown in the dropdown lists
        /// </summary>
        /// <value>items shown in the dropdown lists</value>
        public System.Collections.ObjectModel.Collection<DropDownItemTemplate> ListBoxPresets { get; set; }

        /// <summary>
        /// Gets or sets layout components shown in layout editor atoms panel
        /// </summary>
        /// <value>layout components shown in layout editor atoms panel</value>
        public ObservableCollection<LayoutItemTemplate> LayoutEditorComponents
        {
            get
            {
                return _layoutEditorComponents;
            }
            // Replacing the collection raises a change for bindings; RefreshLayoutPresets replaces
            // it on every reload and also points the panel's ItemsSource at the new instance
            // directly.
            set
            {
                _layoutEditorComponents = value;
                OnPropertyChanged("LayoutEditorComponents");
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Copies presets from collection in component
        /// </summary>
        /// <param name="presets">presets collection</param>
        /// <param name="component">given component</param>
        /// <param name="ignoreDefaults">true if has to ignore default presets</param>
        private void CopyPresetsInComponent(System.Collections.ObjectModel.Collection<Preset> presets, WAFramework.Component component, bool ignoreDefaults)
        {
            // Appends to the component's existing list without clearing it; RefreshPresetsLists
            // empties the lists before calling this. A null collection adds nothing.
            if (presets != null)
            {
                foreach (Preset preset in presets)
                {
                    if (ignoreDefaults)
                    {
                        // With ignoreDefaults a default preset is skipped unless the collection
                        // has at most one item: for a default, A and B only A and B are added,
                        // while a lone default is kept so the filter never leaves the list empty.
                        if (!preset.IsDefault || presets.Count <= 1)
                            component.Presets.Add(preset);
                    }
                    else
                        component.Presets.Add(preset);
                }
            }
        }

        /// <summary>
        /// Refreshes lists of preses for all components
        /// </summary>
        public void RefreshPresetsLists()
        {
            // Clears the workspace selection; RefreshLayoutPresets later selects the content
            // object of the reloaded profile.
            workspace._selectedComponent = null;

            // The text watermarks component marks first use: when it is null all six components
            // are created and their views initialised, otherwise the existing components are
            // reused and only their preset lists are emptied.
            if (TextWTMsComponent == null)
            {
                TextWTMsComponent = new TextWatermarksComponent();
                ImageWTMsComponent = new ImageWatermarksComponent();
                // Only the image watermarks and signatures components are registered with
                // LayoutEditorData here.
                LayoutEditorData.RegisterComponentToGlobal(ImageWTMsComponent);

                OverlaysComponent = new OverlaysComponent();
                SignaturesComponent = new SignaturesComponent();
                LayoutEditorData.RegisterComponentToGlobal(SignaturesComponent);

                ContentComponent = new ContentComponent();
                BorderComponent = new BordersComponent();

                TextWTMsComponent.InitView();
                ImageWTMsComponent.InitView();
                SignaturesComponent.InitView();
                OverlaysComponent.InitView();
                ContentComponent.InitView();
                BorderComponent.InitView();
            }
            else
            {
                // Exceptions while emptying the lists are swallowed, so the refresh carries on
                // with whatever the lists still hold.
                try
                {
                    TextWTMsComponent.Presets.Clear();
                    ImageWTMsComponent.Presets.Clear();
                    OverlaysComponent.Presets.Clear();
                    SignaturesComponent.Presets.Clear();
                    ContentComponent.Presets.Clear();
                    BorderComponent.Presets.Clear();
                }
                catch (Exception)
                { }
            }

            // Must run before CurrentProfile is replaced below: it stores the workspace's action
            // list and index under the outgoing profile's entry, so that profile's undo history
            // survives switching profiles. On the first call CurrentProfile is null and nothing is
            // stored.
            SetProfileActions(this.CurrentProfile);

            // Profile and edition are reloaded from LayoutEditorData; the edition decides in
            // RefreshLayoutPresets which object kinds are loaded and which are only counted in
            // hiddenZIndexCount.
            this.CurrentProfile = LayoutEditorData.GetCurrentProfile();
            this.Edition = LayoutEditorData.GetEdition();

            //get text watermark presets from application
            //component: text watermark
            //component id: fc4a8291e1c94448b8d8152445009d12
            //object: profile
            //object id: none
            ComponentPresets = LayoutEditorData.GetPresetsForComponent(Guid.Parse("fc4a8291e1c94448b8d8152445009d12"));
            // Passing true filters default presets out of the watermark, overlay and signature
            // lists by CopyPresetsInComponent's rule; the borders call below passes false so every
            // border is listed.
            CopyPresetsInComponent(ComponentPresets, this.TextWTMsComponent, true);

            //get image watermark presets from application
            //component: image watermark
            //component id: 6a75c3ba38b04ed497b18610cfe74bac
            //object: profile
            //object id: none
            ComponentPresets = LayoutEditorData.GetPresetsForComponent(Guid.Parse("6a75c3ba38b04ed497b18610cfe74bac"));
            CopyPresetsInComponent(ComponentPresets, this.ImageWTMsComponent, true);

            //get overlay presets from application
            //component: overlay
            //component id: 19065584fe214478a84b4b92f8732e4e
            //object: profile
            //object id: none
            ComponentPresets = LayoutEditorData.GetPresetsForComponent(Guid.Parse("19065584fe214478a84b4b92f8732e4e"));
            CopyPresetsInComponent(ComponentPresets, this.OverlaysComponent, true);

            //get signature presets from application
            //component: signature
            //component id: b031158d12e74a5482d595420e73a321
            //object: profile
            //object id: none
            ComponentPresets = LayoutEditorData.GetPresetsForComponent(Guid.Parse("b031158d12e74a5482d595420e73a321"));
            CopyPresetsInComponent(ComponentPresets, this.SignaturesComponent, true);

            //get borders presets from application
            //component: borders
            //component id: 11a38b979dac4220807b107f3b313ace
            //object: profile
            //object id: none
            ComponentPresets = LayoutEditorData.GetPresetsForComponent(Guid.Parse("11A38B979DAC4220807B107F3B313ACE"));
            CopyPresetsInComponent(ComponentPresets, this.BorderComponent, false);
            // The first border becomes the selection; with no border presets SelectedPreset is
            // left as it was.
            if (BorderComponent.Presets.Count > 0)
                BorderComponent.SelectedPreset = BorderComponent.Presets[0];

            // BordersSelectionsAtom_PresetSelectionChanged later reads the chosen border from
            // BorderComponent.SelectedPreset.
            BordersSelectionsAtom.DataContext = BorderComponent;

            //verify if some actions needed to take some restrictions are enabled for profile
            ApplyEditorRestrictions();

            // Finds or creates the incoming profile's undo history: a new profile starts with an
            // empty list and index -1, a known one has its saved list and index loaded into the
            // workspace, and CheckActionIndex then matches the undo and redo buttons to it.
            int profileIndex = ExistProfileActionsList(this.CurrentProfile.Id);
            if (profileIndex == -1)
            {
                this.ProfilesActions.Add(new ProfileActions()
                {
                    Profile = CurrentProfile.Id,
                    ActionsList = new List<Action>(),
                    ActionsIndex = -1
                });

                workspace.ActionList = this.ProfilesActions[ProfilesActions.Count - 1].ActionsList;
                workspace.ActionIndex = this.ProfilesActions[ProfilesActions.Count - 1].ActionsIndex;
            }
            else
            {
                workspace.ActionList = this.ProfilesActions[profileIndex].ActionsList;
                workspace.ActionIndex = this.ProfilesActions[profileIndex].ActionsIndex;
            }

            CheckActionIndex();

            // Emptying the preview caches makes the next dropdown open render previews from the
            // presets just loaded, since DropDownButtonClick regenerates a cache only when it is
            // empty.
            if (_textWTMsPreviews != null)
                _textWTMsPreviews.Clear();

            if (_imageWTMsPreviews != null)
                _imageWTMsPreviews.Clear();

            if (_signaturesPreviews != null)
                _signaturesPreviews.Clear();

            if (_overlaysPreviews != null)
                _overlaysPreviews.Clear();
        }

        /// <summary>
        /// Linear search of ProfilesActions by profile Id; returns the index of the first match, or
        /// -1 when the profile has no history entry yet.
        /// </summary>
        private int ExistProfileActionsList(Guid id)
        {
            int index = -1;

            for (int i = 0; i < ProfilesActions.Count; ++i)
            {
                if (ProfilesActions[i].Profile == id)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Writes the workspace's current action list and index back into the profile's entry; a
        /// null profile, or one without an entry, is left alone, so history is only kept for
        /// profiles registered by RefreshPresetsLists.
        /// </summary>
        private void SetProfileActions(WAFramework.Preset profile)
        {
            if (profile != null)
            {
                int profileIndex = ExistProfileActionsList(profile.Id);

                if (profileIndex > -1)
                {
                    this.ProfilesActions[profileIndex].ActionsList = this.workspace.ActionList;
                    this.ProfilesActions[profileIndex].ActionsIndex = this.workspace.ActionIndex;
                }
            }
        }

        /// <summary>
        /// Inverse of SetProfileActions: loads the profile's stored list and index into the
        /// workspace, leaving the workspace unchanged for a null or unknown profile.
        /// </summary>
        private void SetWorkspaceActions(WAFramework.Preset profile)
        {
            if (profile != null)
            {
                int profileIndex = ExistProfileActionsList(profile.Id);

                if (profileIndex > -1)
                {
                    workspace.ActionList = this.ProfilesActions[profileIndex].ActionsList;
                    workspace.ActionIndex = this.ProfilesActions[profileIndex].ActionsIndex;
                }
            }
        }

        /// <summary>
        /// Connects to a network folder with the given credentials through the networking helper;
        /// the image watermark and signature preview generators call it before reading a network
        /// image and DisconnectFromServer after the preview is built.
        /// </summary>
        public static void ConnectToServer(string file, string username, string password)
        {
            PinvokeWindowsNetworking.connectToRemote(file, username, password);
        }

        public static void DisconnectFromServer(string file)
        {
            // Takes a file path and disconnects its folder, which is everything before the last
            // backslash: for dir\sub\a.png the folder is dir\sub. A path without a backslash
            // disconnects nothing.
            int ind = file.LastIndexOf("\\");
            if (ind >= 0)
                PinvokeWindowsNetworking.disconnectRemote(file.Substring(0, ind));            
        }
        
        /// <summary>
        /// Refreshes layout editor presets
        /// </summary>
        public void RefreshLayoutPresets()
        {
            // Rebuilds the object list and the page from CurrentProfile's references. Errors while
            // clearing the old collection are ignored, since a fresh collection replaces it right
            // after; the signature and overlay flags are reset so they reflect only what this load
            // adds.
            try
            {
                LayoutEditorComponents.Clear();
                addedSignature = false;
                addedOverlay = false;
            }
            catch (Exception)
            { }

            // counter tracks the z-index slots used by loaded objects: 1 for content, 1 for an
            // overlay and one per image or text watermark reference; the signature's z-index is
            // derived from it. hiddenZIndexCount restarts at 0 and collects the references the
            // edition does not show.
            int counter = 0;
            hiddenZIndexCount = 0;
            LayoutEditorComponents = new ObservableCollection<LayoutItemTemplate>();
            // Page children and preview data are emptied so AddNewObjectPreview fills a blank
            // page.
            workspace.Page.Children.Clear();
            workspace.PreviewData.Clear();

            if (CurrentProfile != null)
            {
                //first check is added in the layout editor atoms panel the content layout component   
                //counter is 1 for content layout component 
                if (CurrentProfile.References.ContainsKey("content"))
                {
                    counter = 1;                    
                    //get profile content
                    Collection<Preset> content = CurrentProfile.References["content"];
                    if ((content != null) && (content.Count > 0))
                    {
                        Preset selectedPreset = content[0];
                        //as profile has only one content there is a layout associated with it
                        if (selectedPreset.References.ContainsKey("layout"))
                            if (selectedPreset.References["layout"].Count > 0)
                            {
                                foreach (Preset layoutPreset in selectedPreset.References["layout"])
                                {
                                    //get the position where the newly added layout component needs to be inserted depending on the ZIndex of the second component where
                                    //it needs to be inserted
                                    int insertIndex = GetInsertIndex(layoutPreset as LayoutsPreset);

                                    // Each loaded object gets its own LayoutComponent holding just
                                    // its layout preset, with ZIndexView taken from the saved
                                    // preset, so GetInsertIndex can place later objects around it.
                                    LayoutComponent content_layoutComponent = new LayoutComponent();
                                    content_layoutComponent.InitView();
                                    content_layoutComponent.CurrentPreset = layoutPreset as LayoutsPreset;
                                    content_layoutComponent.Presets.Add(layoutPreset as LayoutsPreset);
                                    content_layoutComponent.ZIndexView = (layoutPreset as LayoutsPreset).ZIndex;

                                    // An unnamed content layout falls back to the ContentName
                                    // resource string.
                                    if ((content_layoutComponent.PresetNameView == null) || (content_layoutComponent.PresetNameView == String.Empty))
                                        content_layoutComponent.PresetNameView = this.Resources["ContentName"] as String;                                    

                                    // Remembered so the content object can be selected in the
                                    // workspace once loading finishes.
                                    this.ContentLayoutComponent = content_layoutComponent;
                                    LayoutEditorComponents.Insert(insertIndex, new LayoutItemTemplate()
                                    {
                                        ActualPreset = selectedPreset,
                                        LayoutComponent = content_layoutComponent,
                                        Name = content_layoutComponent.PresetNameView,
                                        Icon = new BitmapImage(new Uri(GetPresetImage(selectedPreset)))
                                    });

                                    // The content layout carries the page size in thousandths of a
                                    // millimetre: the values are divided by 1000 before
                                    // MillimetersToDIP, so 210000 becomes 210 mm. Orientation 0
                                    // means portrait and any other value landscape, while
                                    // OrientationIndex keeps the raw value for the orientation
                                    // dropdown.
                                    Workspace._formWidth = (layoutPreset as LayoutsPreset).FormWidth;
                                    Workspace._formHeight = (layoutPreset as LayoutsPreset).FormHeight;

                                    if ((layoutPreset as LayoutsPreset).Orientation == 0)
                                        this.Orientation = Orientation.Portrait;
                                    else
                                        this.Orientation = Orientation.Landscape;
                                    
                                    OrientationIndex = (layoutPreset as LayoutsPreset).Orientation;
                                    workspace.PageHeight = Convertors.MillimetersToDIP(Workspace._formHeight / (double)1000);
                                    workspace.PageWidth = Convertors.MillimetersToDIP(Workspace._formWidth / (double)1000);
                                    // Adds the object's preview to the page from the content
                                    // component, binds the layout component to the workspace, and
                                    // wires its Refresh event to the page redraw and its
                                    // PreModifyEvent to the host's handler; the other object kinds
                                    // below follow the same four steps.
                                    workspace.AddNewObjectPreview(LayoutEditorComponents[insertIndex].LayoutComponent, selectedPreset, ContentComponent);
                                    workspace.SetBinding(content_layoutComponent);
                                    content_layoutComponent.Refresh += new WAFramework.Component.RefreshHandler(workspace.Redraw);
                                    content_layoutComponent.PreModifyEvent += PreModifyHandler;
                                    
                                    // Only the first layout of the content preset is loaded.
                                    break;
                                }
                            }
                    }
                }

                if (CurrentProfile.References.ContainsKey("overlay"))
                {
                    // Overlays are loaded only in the Professional edition; other editions add the
                    // count of overlay references to hiddenZIndexCount instead.
                    if (this.Edition == EditionType.Professional)
                    {                        
                        //there can be only one overlay in the profile
                        counter++;

                        //get profile overlay
                        Collection<Preset> overlay = CurrentProfile.References["overlay"];
                        if ((overlay != null) && (overlay.Count > 0))
                        {
                            foreach (Preset selectedPreset in overlay)
                            {
                                //overlay layouts are those which are created in layout editor
                                if (selectedPreset.References.ContainsKey("layout"))
                                    if (selectedPreset.References["layout"].Count > 0)
                                    {
                                        foreach (Preset layoutPreset in selectedPreset.References["layout"])
                                        {
                                            //get the position where the newly added layout component needs to be inserted depending on the ZIndex of the second component where
                                            //it needs to be inserted
                                            int insertIndex = GetInsertIndex(layoutPreset as LayoutsPreset);

                                            // Marks the profile as already holding an overlay, so
                                            // AddOverlayLayout offers a replace rather than adding
                                            // a second one.
                                            addedOverlay = true;
                                            LayoutComponent overlay_layoutComponent = new LayoutComponent();
                                            overlay_layoutComponent.InitView();
                                            overlay_layoutComponent.CurrentPreset = layoutPreset as LayoutsPreset;
                                            overlay_layoutComponent.Presets.Add(layoutPreset as LayoutsPreset);
                                            overlay_layoutComponent.ZIndexView = (layoutPreset as LayoutsPreset).ZIndex;
                                            LayoutEditorComponents.Insert(insertIndex, new LayoutItemTemplate()
                                            {
                                                ActualPreset = selectedPreset,
                                                LayoutComponent = overlay_layoutComponent,
                                                Name = layoutPreset.Metadata.Name,
                                                Icon = new BitmapImage(new Uri(GetPresetImage(selectedPreset)))
                                            });

                                            workspace.AddNewObjectPreview(LayoutEditorComponents[insertIndex].LayoutComponent, selectedPreset, OverlaysComponent);
                                            workspace.SetBinding(overlay_layoutComponent);
                                            overlay_layoutComponent.Refresh += new WAFramework.Component.RefreshHandler(workspace.Redraw);
                                            overlay_layoutComponent.PreModifyEvent += PreModifyHandler;                                            
                                        }
                                    }
                            }
                        }
                    }
                    else
                    {
                        // Objects the current edition cannot show are counted in hiddenZIndexCount
                        // instead of being loaded, so their ZIndex slots stay accounted for.
                        hiddenZIndexCount += CurrentProfile.References["overlay"].Count;
                    }
                }

                //bind image watermark layout components from profile
                if (CurrentProfile.References.ContainsKey("image watermark"))
                {
                    // Image watermarks load in every edition except Starter; counter grows by the
                    // number of image watermark references, including references that have no
                    // layout.
                    if (this.Edition != EditionType.Starter)
                    {
                        //get profile image watermark components
                        Collection<Preset> image_watermarks = CurrentProfile.References["image watermark"];

                        //counter is 1 for each image watermark component 
                        counter += image_watermarks.Count;

                        if ((image_watermarks != null) && (image_watermarks.Count > 0))
                        {
                            foreach (Preset selectedPreset in image_watermarks)
                            {
                                //image watermark layouts are those which are created in layout editor
                                if (selectedPreset.References.ContainsKey("layout"))
                                    if (selectedPreset.References["layout"].Count > 0)
                                    {
                                        foreach (Preset layoutPreset in selectedPreset.References["layout"])
                                        {
                                            //get the position where the newly added layout component needs to be inserted depending on the ZIndex of the second component where
                                            //it needs to be inserted
                                            int insertIndex = GetInsertIndex(layoutPreset as LayoutsPreset);

                                            LayoutComponent imageWTM_layoutComponent = new LayoutComponent();
                                            imageWTM_layoutComponent.InitView();
                                            imageWTM_layoutComponent.CurrentPreset = layoutPreset as LayoutsPreset;
                                            imageWTM_layoutComponent.Presets.Add(layoutPreset as LayoutsPreset);
                                            imageWTM_layoutComponent.ZIndexView = (layoutPreset as LayoutsPreset).ZIndex;
                                            LayoutEditorComponents.Insert(insertIndex, new LayoutItemTemplate()
                                            {
                                                ActualPreset = selectedPreset,
                                                LayoutComponent = imageWTM_layoutComponent,
                                                Name = layoutPreset.Metadata.Name,
                                                Icon = new BitmapImage(new Uri(GetPresetImage(selectedPreset)))
                                            });

                                            workspace.AddNewObjectPreview(LayoutEditorComponents[insertIndex].LayoutComponent, selectedPreset, ImageWTMsComponent);
                                            workspace.SetBinding(imageWTM_layoutComponent);
                                            imageWTM_layoutComponent.Refresh += new WAFramework.Component.RefreshHandler(workspace.Redraw);
                                            imageWTM_layoutComponent.PreModifyEvent += PreModifyHandler;                                            
                                        }
                                    }
                            }
                        }
                    }
                    else
                    {
                        hiddenZIndexCount += CurrentProfile.References["image watermark"].Count;
                    }
                }

                //bind text watermark layout components from profile
                if (CurrentProfile.References.ContainsKey("text watermark"))
                {
                    //get profile text watermark components
                    if (this.Edition != EditionType.Starter)
                    {
                        // counter grows by the number of text watermark references rather than
                        // layouts, so a watermark placed twice, which AddTextWTMLayout stores as
                        // one reference with two layouts, adds 1.
                        Collection<Preset> text_watermarks = CurrentProfile.References["text watermark"];

                        //counter is 1 for each text watermark component 
                        counter += text_watermarks.Count;

                        if ((text_watermarks != null) && (text_watermarks.Count > 0))
                        {
                            foreach (Preset selectedPreset in text_watermarks)
                            {
                                //text watermark layouts are those which are created in layout editor
                                if (selectedPreset.References.ContainsKey("layout"))
                                    if (selectedPreset.References["layout"].Count > 0)
                                    {
                                        foreach (Preset layoutPreset in selectedPreset.References["layout"])
                                        {
                                            //get the position where the newly added layout component needs to be inserted depending on the ZIndex of the second component where
                                            //it needs to be inserted
                                            int insertIndex = GetInsertIndex(layoutPreset as LayoutsPreset);

                                            LayoutComponent textWTM_layoutComponent = new LayoutComponent();
                                            textWTM_layoutComponent.InitView();
                                            textWTM_layoutComponent.CurrentPreset = layoutPreset as LayoutsPreset;
                                            textWTM_layoutComponent.Presets.Add(layoutPreset as LayoutsPreset);
                                            textWTM_layoutComponent.ZIndexView = (layoutPreset as LayoutsPreset).ZIndex;
                                            LayoutEditorComponents.Insert(insertIndex, new LayoutItemTemplate()
                                            {
                                                ActualPreset = selectedPreset,
                                                LayoutComponent = textWTM_layoutComponent,
                                                Name = layoutPreset.Metadata.Name,
                                                Icon = new BitmapImage(new Uri(GetPresetImage(selectedPreset)))
                                            });

                                            // Text watermark previews are built from the preset
                                            // cast to TextWatermarksPreset.
                                            workspace.AddNewObjectPreview(LayoutEditorComponents[insertIndex].LayoutComponent, selectedPreset as TextWatermarksPreset, TextWTMsComponent);
                                            workspace.SetBinding(textWTM_layoutComponent);
                                            textWTM_layoutComponent.Refresh += new WAFramework.Component.RefreshHandler(workspace.Redraw);
                                            textWTM_layoutComponent.PreModifyEvent += PreModifyHandler;                                            
                                        }
                                    }
                            }
                        }
                    }
                    else
                    {
                        hiddenZIndexCount += CurrentProfile.References["text watermark"].Count;
                    }
                }
                
                //bind signature layout components from profile
                if (CurrentProfile.References.ContainsKey("signature"))
                {
                    //get profile signature components
                    if (this.Edition == EditionType.Professional) // Professional Edition only for this version
                    {
                        //there can be only one signature
                        Collection<Preset> signatures = CurrentProfile.References["signature"];
                        if ((signatures != null) && (signatures.Count > 0))
                        {
                            foreach (Preset selectedPreset in signatures)
                            {
                                //signature layouts are those which are created in layout editor
                                if (selectedPreset.References.ContainsKey("layout"))
                                    if (selectedPreset.References["layout"].Count > 0)
                                    {
                                        foreach (Preset layoutPreset in selectedPreset.References["layout"])
                                        {
                                            int insertIndex = GetInsertIndex(layoutPreset as LayoutsPreset);

                                            // Flags the profile as holding a signature and makes
                                            // the loaded signature the signatures component's
                                            // current preset.
                                            addedSignature = true;
                                            SignaturesComponent.CurrentPreset = selectedPreset as SignaturesPreset;
                                            LayoutComponent signature_layoutComponent = new LayoutComponent();
                                            signature_layoutComponent.InitView();                                            
                                            signature_layoutComponent.CurrentPreset = layoutPreset as LayoutsPreset;
                                            signature_layoutComponent.Presets.Add(layoutPreset as LayoutsPreset);
                                            // The signature does not keep its saved z-index: it
                                            // gets counter times Z_INDEX_INCREMENT and is appended
                                            // last. With content, one overlay, two image and one
                                            // text watermark references, counter is 5 and
                                            // ZIndexView becomes 25.
                                            signature_layoutComponent.ZIndexView = counter * Z_INDEX_INCREMENT;
                                            LayoutEditorComponents.Add(
                                                new LayoutItemTemplate()
                                                {
                                                    ActualPreset = selectedPreset,
                                                    LayoutComponent = signature_layoutComponent,
                                                    Name = layoutPreset.Metadata.Name,
                                                    Icon = new BitmapImage(new Uri(GetPresetImage(selectedPreset)))
                                                }
                                            );

                                            workspace.AddNewObjectPreview(signature_layoutComponent, selectedPreset as SignaturesPreset, SignaturesComponent);
                                            workspace.SetBinding(signature_layoutComponent);
                                            signature_layoutComponent.Refresh += new WAFramework.Component.RefreshHandler(workspace.Redraw);
                                            signature_layoutComponent.PreModifyEvent += PreModifyHandler;                                            
                                        }
                                    }
                            }
                        }
                    }
                    else
                    {
                        // Signatures load only in the Professional edition; otherwise their
                        // reference count joins hiddenZIndexCount.
                        hiddenZIndexCount += CurrentProfile.References["signature"].Count;
                    }
                }
                
                // The panel is pointed at the new collection, the profile's stored history is
                // loaded into the workspace, the workspace's action list is refreshed against the
                // new objects, and the content object is selected.
                this.selectedLayoutObjects.ItemsSource = LayoutEditorComponents;
                this.selectedLayoutObjects.DataContext = LayoutEditorComponents;
                SetWorkspaceActions(this.CurrentProfile);
                workspace.RefreshActionList(LayoutEditorComponents);
                workspace.SelectObject(ContentLayoutComponent);                

                // Raises the Click routed event on the transform button the way a user click
                // would.
                this.buttonTransform.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }

            // PreModifyHandler is detached from every object while SetNewForm and ModifySize
            // resize the page to the loaded form, so events raised during that resize do not reach
            // it; afterwards it is attached again and LoadedEnded marks each object as loaded.
            // This part also runs with no profile, where the list is empty.
            foreach (LayoutItemTemplate layoutItem in LayoutEditorComponents)
                layoutItem.LayoutComponent.PreModifyEvent -= PreModifyHandler;

            // GetFormMargins also stores the matched form's margins on the workspace; this call
            // passes false where the form dropdown handler passes true.
            workspace.SetNewForm(Workspace._formWidth, Workspace._formHeight, this.Orientation, GetFormMargins(Workspace._formWidth, Workspace._formHeight), false);
            workspace.ModifySize(false);

            foreach (LayoutItemTemplate layoutItem in LayoutEditorComponents)
            {
                layoutItem.LayoutComponent.PreModifyEvent +=PreModifyHandler;
                layoutItem.LayoutComponent.LoadedEnded = true;                
            }
        }

        /// <summary>
        /// Returns where a layout belongs in the ascending list: past the end when its ZIndex is
        /// not below the last item's, otherwise before the first item whose ZIndex is not smaller.
        /// With ZIndexes -1, 5, 10 a new 7 lands at 2 and a new 12 at 3. The scan stops at the last
        /// item at the latest, since that item is already known to be greater. Any exception is
        /// shown in a message box and 0 is returned.
        /// </summary>
        private int GetInsertIndex(LayoutsPreset preset)
        {
            int index = 0;

            try
            {
                if ((LayoutEditorComponents != null) && LayoutEditorComponents.Count > 0)
                {
                    if (preset.ZIndex >= (LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent.CurrentPreset as LayoutsPreset).ZIndex)
                    {
                        index = LayoutEditorComponents.Count;
                    }
                    else
                    {
                        int i = 0;
                        for (; (preset.ZIndex > (LayoutEditorComponents[i].LayoutComponent.CurrentPreset as LayoutsPreset).ZIndex) &&
                                    i < LayoutEditorComponents.Count; i++) ;
                    
                        index = i;                    
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }

            return index;
        }

        /// <summary>
        /// Maps the preset's runtime type to its 16x16 icon pack URI; any other type yields an
        /// empty string.
        /// </summary>
        private string GetPresetImage(Preset preset)
        {
            if (preset is ContentPreset)
            {
                return "pack://application:,,,/LayoutEditor;component/Images/1-content-16x16.png";
            }
            if (preset is SignaturesPreset)
            {
                return "pack://application:,,,/LayoutEditor;component/Images/1-signature-16x16.png";
            }
            if (preset is OverlaysPreset)
            {
                return "pack://application:,,,/LayoutEditor;component/Images/1-overlay-16x16.png";
            }
            if (preset is TextWatermarksPreset)
            {
                return "pack://application:,,,/LayoutEditor;component/Images/1-text-watermark-16x16.png";
            }
            if (preset is ImageWatermarksPreset)
            {
                return "pack://application:,,,/LayoutEditor;component/Images/1-image-watermark-16x16.png";
            }

            return "";
        }

        /// <summary>
        /// Finds the form whose printable area, its dimension minus its margins, equals the given
        /// size in either orientation, stores its margins on the workspace and returns them; a form
        /// 216000 wide with 3000 on each side has a printable width of 210000. Without a match zero
        /// margins are returned and the workspace's FormMargin is not touched. The form list is
        /// loaded on first use.
        /// </summary>
        private Thickness GetFormMargins(double formWidth, double formHeight)
        {
            if (Forms == null) {
                Forms = Form.GetAvailableForms(LayoutEditorData);
            }

            foreach (Form f in Forms)
            {
                if ((f.Dimension.Width - f.Margins.Left - f.Margins.Right == formWidth && f.Dimension.Height - f.Margins.Top - f.Margins.Bottom == formHeight) ||
                    (f.Dimension.Width - f.Margins.Left - f.Margins.Right == formHeight && f.Dimension.Height - f.Margins.Top - f.Margins.Bottom == formWidth))
                {
                    workspace.FormMargin = f.Margins;
                    return f.Margins;
                }
            }

            return new Thickness(0);
        }

        /// <summary>
        /// Get form index from forms dropdown by dimension values
        /// </summary>
        /// <param name="formWidth">value indicating form width</param>
        /// <param name="formHeight">value indicating form height</param>
        /// <returns>form index from forms dropdown</returns>
        public int GetFormIndex(double formWidth, double formHeight)
        {
            // Unlike GetFormMargins this compares full dimensions, margins included, and only in
            // the given orientation, so a swapped size does not match; -1 means no form fits.
            if (Forms == null)
            {
                Forms = Form.GetAvailableForms(LayoutEditorData);
            }

            for (int i = 0; i < Forms.Count; i++)
            {
                if (Forms[i].Dimension.Width == formWidth && Forms[i].Dimension.Height == formHeight)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the highest numeric suffix among listed objects of this preset. A name is read
        /// only when splitting on '_' gives exactly two parts, so Stamp_03 yields 3, while
        /// My_Stamp_03 is skipped; -1 means no suffix was found.
        /// </summary>
        private int GetMaxCounter(Preset preset)
        {
            int max = -1;

            for (int i = 0; i < LayoutEditorComponents.Count; i++)
            {
                if (LayoutEditorComponents[i].ActualPreset.Id == preset.Id && i < LayoutEditorComponents.Count)
                {
                    string[] words = LayoutEditorComponents[i].LayoutComponent.CurrentPreset.Metadata.Name.Split('_');

                    if (words.Length == 2)
                    {
                        try
                        {
                            // A non-numeric suffix such as Stamp_x throws in Convert.ToInt32; the
                            // error is swallowed and max keeps its value.
                            if (max < Convert.ToInt32(words[1]))
                                max = Convert.ToInt32(words[1]);
                        }
                        catch (Exception) { }
                    }
                }
            }

            return max;
        }

        /// <summary>
        /// Reports how the preset's name is already used among listed objects sharing its Id: -1
        /// when there is no such object or none of them has the plain name or an underscore, 0 when
        /// the plain name is used, and 1 when any of them has an underscore in its name, which wins
        /// over 0 because the scan stops there.
        /// </summary>
        private int ExistName(Preset preset)
        {
            int result = -1;

            for (int i = 0; i < LayoutEditorComponents.Count; i++)
            {
                if (LayoutEditorComponents[i].ActualPreset.Id == preset.Id)
                {
                    for (int j = i; j < LayoutEditorComponents.Count; j++)
                    {
                        if (LayoutEditorComponents[j].ActualPreset.Id == preset.Id && j < LayoutEditorComponents.Count
                            && LayoutEditorComponents[j].LayoutComponent.CurrentPreset.Metadata.Name.Contains("_"))
                        {
                            result = 1;
                            break;
                        }


                        if (LayoutEditorComponents[j].ActualPreset.Id == preset.Id && j < LayoutEditorComponents.Count
                            && LayoutEditorComponents[j].LayoutComponent.CurrentPreset.Metadata.Name == preset.Metadata.Name)
                        {
                            result = 0;
                        }
                    }

                    break;
                }

                if (result == 1)
                {
                    break;
                }
            }

            return result;
        }

        private string GenerateName(Preset preset)
        {
            // -1 keeps the preset's own name, 0 starts numbering at _01, and 1 continues after the
            // highest suffix from GetMaxCounter; when no numeric suffix is found max is -1 and the
            // name ends in _00.
            int result = ExistName(preset);

            if (result == -1)
            {
                return preset.Metadata.Name;
            }

            if (result == 0)
            {
                return preset.Metadata.Name + "_01";
            }

            if (result == 1)
            {
                int max = GetMaxCounter(preset);

                // Example: with max 4 the new name ends in "_05", and with max 12 it ends in
                // "_13".
                if (max < 9)
                {
                    return preset.Metadata.Name + "_0" + (max + 1);
                }

                return preset.Metadata.Name + "_" + (max + 1);
            }

            return null;
        }

        /// <summary>
        /// Counts presets in the list sharing the given preset's name, itself included; the
        /// dropdowns append the author when the count is above 1 so equally named presets can be
        /// told apart.
        /// </summary>
        private int GetNumberOfOccurencesByName(Preset givenPreset, System.Collections.ObjectModel.Collection<Preset> presets)
        {
            int result = 0;

            foreach (Preset preset in presets)
            {
                if (preset.Metadata.Name == givenPreset.Metadata.Name)
                    result++;
            }

            return result;
        }

        /// <summary>
        /// Counts listed objects whose preset Id equals the given one, so a watermark placed twice
        /// counts 2. The add methods create a profile reference only at 0, and Delete removes it
        /// only at 1, when the last placement goes.
        /// </summary>
        private int GetNumberOfOccurencesById(Preset preset, System.Collections.ObjectModel.Collection<LayoutItemTemplate> presets)
        {
            int result = 0;

            foreach (LayoutItemTemplate item in presets)
            {
                if (item.ActualPreset.Id.Equals(preset.Id))
                {
                    result++;
                }
            }

            return result;
        }

        System.Collections.Generic.Dictionary<Guid, Grid> GeneratePreviewsForTextWTMsPresets()
        {
            // Renders each text watermark preset to a bitmap for the dropdown by switching the
            // component's CurrentPreset to it and reading its preview, leaving the component on
            // the last preset. Results go into _textWTMsPreviews, which the caller must have
            // created; Dictionary.Add throws if two presets share an Id.
            foreach (Preset preset in TextWTMsComponent.Presets)
            {
                TextWTMsComponent.CurrentPreset = preset;
                TextFormatter formatter = TextWTMsComponent.GetPreview(-1, -1) as TextFormatter;

                DrawingVisual drawingVisual = new DrawingVisual();
                DrawingContext drawingContext = drawingVisual.RenderOpen();
                // Outlined text is filled with the formatter's Fill brush, other text with its
                // Stroke brush; the geometry is always drawn with a pen of the stroke brush and
                // stroke thickness.
                drawingContext.DrawGeometry(formatter.Outline
                    ? formatter.Fill
                    : formatter.Stroke,
                    new Pen(formatter.Stroke, formatter.StrokeThickness), formatter.TextGeometry);
                drawingContext.Close();

                // The main window's device transform gives the screen scale so the bitmap DPI
                // matches it: at 150% scaling M11 is 1.5 and the bitmap uses 144 DPI.
                // PresentationSource.FromVisual returns null for a window not connected to a
                // presentation source, so this needs the main window shown.
                double scaleX = 1, scaleY = 1;
                PresentationSource source = PresentationSource.FromVisual(Application.Current.MainWindow);
                CompositionTarget target = source.CompositionTarget;
                Matrix transform = target.TransformToDevice;
                scaleX = transform.M11;
                scaleY = transform.M22;

                // Width is the larger of the text bounds and MinWidth, height is MinHeight; when
                // either minimum truncates to 0 that side becomes 1 pixel, regardless of the text
                // bounds, since RenderTargetBitmap needs positive sizes.
                int width = (int)formatter.MinWidth > 0 ? (int)Math.Max(formatter.TextGeometry.Bounds.Width, formatter.MinWidth) : 1;
                int height = (int)formatter.MinHeight > 0 ? (int)formatter.MinHeight : 1;
                RenderTargetBitmap rtb = new RenderTargetBitmap(
                    width,
                    height,
                    96 * scaleX,
                    96 * scaleY,
                    PixelFormats.Pbgra32);

                rtb.Render(drawingVisual);
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.Source = rtb;


                // Every dropdown preview is wrapped in a 100 by 50 grid.
                _previewComboContainer = new Grid();
                _previewComboContainer.Children.Add(image);
                _previewComboContainer.Width = 100;
                _previewComboContainer.Height = 50;

                _textWTMsPreviews.Add(preset.Id, _previewComboContainer);
            }

            return _textWTMsPreviews;
        }

        /// <summary>
        /// Looks up a preview by preset Id by walking the whole dictionary; a missing Id yields
        /// null, which is passed on to ItemTemplate as the image.
        /// </summary>
        private Grid GetPreviewContainer(Dictionary<Guid, System.Windows.Controls.Grid> previews, Guid id)
        {
            Grid result = null;

            foreach (KeyValuePair<Guid, System.Windows.Controls.Grid> item in previews)
            {
                if (item.Key == id)
                {
                    result = item.Value;
                }
            }

            return result;
        }

        System.Collections.Generic.Dictionary<Guid, Grid> GeneratePreviewsForImageWTMsPresets()
        {
            foreach (Preset preset in ImageWTMsComponent.Presets)
            {
                bool isDefault = false;
                string currentImage = null;
                // A preset without an image file temporarily points at the default image under the
                // files path so a preview can be drawn; its original value is put back once the
                // preview is stored.
                if (((ImageWatermarksPreset)preset).ImageFile == null || ((ImageWatermarksPreset)preset).ImageFile.Length == 0)
                {
                    currentImage = ((ImageWatermarksPreset)preset).ImageFile;
                    ((ImageWatermarksPreset)preset).ImageFile = LayoutEditorData.GetFilesPath() + "\\DefaultFiles\\default.png";
                    isDefault = true;
                }

                // For network images the folder part of the path, before the last backslash, is
                // connected with the preset's credentials first and disconnected after the preview
                // is built.
                int ind = ((ImageWatermarksPreset)preset).ImageFile.LastIndexOf("\\");
                if (((ImageWatermarksPreset)preset).Location == LocationType.Network && ind >= 0)
                    ConnectToServer(((ImageWatermarksPreset)preset).ImageFile.Substring(0, ind), ((ImageWatermarksPreset)preset).UserName, ((ImageWatermarksPreset)preset).Password);
                
                ImageWTMsComponent.CurrentPreset = preset;
                // GetPreview draws from the component's CurrentPreset, so it must be set to this
                // preset first.
                System.Windows.Controls.Image image = ImageWTMsComponent.GetPreview(-1, -1) as System.Windows.Controls.Image;

                _previewComboContainer = new Grid();
                _previewComboContainer.Children.Add(image);
                _previewComboContainer.Width = 100;
                _previewComboContainer.Height = 50;


                // Dictionary.Add throws if another preset already used this Id.
                _imageWTMsPreviews.Add(preset.Id, _previewComboContainer);

                if (isDefault)
                {
                    ((ImageWatermarksPreset)preset).ImageFile = currentImage;
                }

                // CurrentPreset is set again after the file value is restored, leaving the
                // component on the preset with its own file value.
                ImageWTMsComponent.CurrentPreset = preset;

                if (((ImageWatermarksPreset)preset).Location == LocationType.Network)
                    DisconnectFromServer(((ImageWatermarksPreset)preset).ImageFile);
            }
            return _imageWTMsPreviews;
        }

        System.Collections.Generic.Dictionary<Guid, Grid> GeneratePreviewsForOverlaysPresets()
        {
            foreach (Preset preset in OverlaysComponent.Presets)
            {
                // Overlay previews are rendered at the current form size: the preview is put in a
                // Viewbox, measured and arranged at its own width and height so layout is complete
                // before RenderTargetBitmap draws it at 96 DPI. The results are cached in
                // _overlaysPreviews, while the overlays dropdown builds its items without images.
                OverlaysComponent.CurrentPreset = preset;
                GridContainer overlay = OverlaysComponent.GetPreview(Workspace._formWidth, Workspace._formHeight) as GridContainer;
                Viewbox viewBox = new Viewbox();                
                viewBox.Child = overlay;
                viewBox.Measure(new Size(overlay.Width, overlay.Height));
                viewBox.Arrange(new Rect(0, 0, overlay.Width, overlay.Height));
                viewBox.UpdateLayout();

                RenderTargetBitmap rtb = new RenderTargetBitmap(
                    (int)overlay.Width,
                    (int)overlay.Height,
                    96, 96,
                    PixelFormats.Pbgra32);

                rtb.Render(viewBox);
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.Source = rtb;                
                _previewComboContainer = new Grid();
                _previewComboContainer.Children.Add(image);
                _previewComboContainer.Width = 100;
                _previewComboContainer.Height = 50;
                
                
                _overlaysPreviews.Add(preset.Id, _previewComboContainer);
            }

            return _overlaysPreviews;
        }

        System.Collections.Generic.Dictionary<Guid, Grid> GeneratePreviewsForSignaturesPresets()
        {
            // Works on _comboSignatureComponent so the main SignaturesComponent's CurrentPreset is
            // not changed; as with image watermarks, an empty image file name is swapped for the
            // default image during rendering and restored after, and network folders are connected
            // only around the preview.
            foreach (Preset preset in _comboSignatureComponent.Presets)
            {
                bool isDefault = false;
                string currentImage = null;
                if (((SignaturesPreset)preset).ImageFileName == null || ((SignaturesPreset)preset).ImageFileName.Length == 0)
                {
                    currentImage = ((SignaturesPreset)preset).ImageFileName;
                    ((SignaturesPreset)preset).ImageFileName = LayoutEditorData.GetFilesPath() + "\\DefaultFiles\\default.png";
                    isDefault = true;
                }

                _comboSignatureComponent.CurrentPreset = preset;
                int ind = ((SignaturesPreset)preset).ImageFileName.LastIndexOf("\\");
                if (((SignaturesPreset)preset).ImageLocation == LocationType.Network && ind >= 0)
                    ConnectToServer(((SignaturesPreset)preset).ImageFileName.Substring(0, ind),
                                    ((SignaturesPreset)preset).ImageUserName, ((SignaturesPreset)preset).ImagePassword);

                // The signature preview is laid out in a Viewbox at its own size and rendered at a
                // fixed 96 DPI, unlike text previews, which follow the screen scale.
                PreviewAtom atom = _comboSignatureComponent.GetPreview(-1, -1) as PreviewAtom;
                Viewbox viewBox = new Viewbox();
                viewBox.Child = atom;
                viewBox.Measure(new Size(atom.Width, atom.Height));
                viewBox.Arrange(new Rect(0, 0, atom.Width, atom.Height));
                viewBox.UpdateLayout();
                RenderTargetBitmap rtb = new RenderTargetBitmap(
                    (int)atom.Width,
                    (int)atom.Height,
                    96, 96,
                    PixelFormats.Pbgra32);

                rtb.Render(viewBox);
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.Source = rtb;               

                _previewComboContainer = new Grid();
                _previewComboContainer.Children.Add(image);
                _previewComboContainer.Height = 50;
                _previewComboContainer.Width = 100;
                
                _signaturesPreviews.Add(preset.Id, _previewComboContainer);

                if (isDefault)
                {
                    ((SignaturesPreset)preset).ImageFileName = currentImage;
                }

                _comboSignatureComponent.CurrentPreset = preset;

                if (((SignaturesPreset)preset).ImageLocation == LocationType.Network)
                    DisconnectFromServer(((SignaturesPreset)preset).ImageFileName);
            }

            return _signaturesPreviews;
        }

        #endregion

        #region EVENTS AND EVENTS HANDLERS

        #region DROPDOWN BUTTONS EVENTS
        /// <summary>
        /// Drop Down menu for Layout Section.
        /// </summary>
        private int count;
        /// <summary>
        /// The count field alternates each click between opening the popup, pinned with StaysOpen,
        /// and closing it: even counts open, odd counts close. Only when the popup ends up open and
        /// an object is selected is the values text rebuilt for that object.
        /// </summary>
        private void LayoutDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            if (count % 2 == 0)
            {
                LayoutValues.popup.IsOpen = true;
                LayoutValues.popup.StaysOpen = true;
            }
            else
            {
                LayoutValues.popup.IsOpen = false;
            }

            count++;

            if (LayoutValues.popup.IsOpen && selectedLayoutObjects.SelectedIndex >= 0 )
            {
                LayoutComponent layoutComponent = LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].LayoutComponent;
                string stringLayout = string.Empty;

                // Each enabled anchor is listed either as a percentage or as an absolute value
                // converted from the component's unit to millimetres and multiplied by 1000, so
                // 12.5 mm shows as 12500. Commas become periods so the numbers read the same under
                // any culture's decimal separator.
                if (layoutComponent.LeftAnchorCheckView)
                {
                    if (!layoutComponent.LeftAnchorPercentView)
                    {
                        stringLayout += "Left anchor: " + (Convertors.ConvertValueInUnit((MeasurementUnit)layoutComponent.UnitView.Index, MeasurementUnit.Millimeter, layoutComponent.LeftAnchorValueView) * 1000).ToString().Replace(',', '.') + "\n";
                    }
                    else
                    {
                        stringLayout += "Left anchor(%): " + (layoutComponent.LeftAnchorValueView).ToString().Replace(',', '.') + "\n";
                    }
                }

                if (layoutComponent.RightAnchorCheckView)
                {
                    if (!layoutComponent.RightAnchorPercentView)
                    {
                        stringLayout += "Right anchor: " + (Convertors.ConvertValueInUnit((MeasurementUnit)layoutComponent.UnitView.Index, MeasurementUnit.Millimeter, layoutComponent.RightAnchorValueView) * 1000).ToString().Replace(',', '.') + "\n";
                    }
                    else
                    {
                        stringLayout += "Right anchor(%): " + layoutComponent.RightAnchorValueView.ToString().Replace(',', '.') + "\n";
                    }
                }

                if (layoutComponent.TopAnchorCheckView)
                {
                    if (!layoutComponent.TopAnchorPercentView)
                    {
                        stringLayout += "Top anchor: " + (Convertors.ConvertValueInUnit((MeasurementUnit)layoutComponent.UnitView.Index, MeasurementUnit.Millimeter, layoutComponent.TopAnchorValueView) * 1000).ToString().Replace(',', '.') + "\n";
                    }
                    else
                    {
                        stringLayout += "Top anchor(%): " + layoutComponent.TopAnchorValueView.ToString().Replace(',', '.') + "\n";
                    }
                }

                if (layoutComponent.BottomAnchorCheckView)
                {
                    if (!layoutComponent.BottomAnchorPercentView)
                    {
                        stringLayout += "Bottom anchor: " + (Convertors.ConvertValueInUnit((MeasurementUnit)layoutComponent.UnitView.Index, MeasurementUnit.Millimeter, layoutComponent.BottomAnchorValueView) * 1000).ToString().Replace(',', '.') + "\n";
                    }
                    else
                    {
                        stringLayout += "Bottom anchor(%): " + layoutComponent.BottomAnchorValueView.ToString().Replace(',', '.') + "\n";
                    }
                }
                
                if (layoutComponent.HorizontalAnchorCheckView)
                {
                    if (!layoutComponent.HorizontalAnchorPercentView)
                    {
                        stringLayout += "Horizontal anchor: " + (Convertors.ConvertValueInUnit((MeasurementUnit)layoutComponent.UnitView.Index, MeasurementUnit.Millimeter, layoutComponent.HorizontalAnchorValueView) * 1000).ToString().Replace(',', '.') + "\n";
                    }
                    else
                    {
                        stringLayout += "Horizontal anchor(%): " + layoutComponent.HorizontalAnchorValueView.ToString().Replace(',', '.') + "\n";
                    }
                }

                if (layoutComponent.VerticalAnchorCheckView)
                {
                    if (!layoutComponent.VerticalAnchorPercentView)
                    {
                        stringLayout += "Vertical anchor: " + (Convertors.ConvertValueInUnit((MeasurementUnit)layoutComponent.UnitView.Index, MeasurementUnit.Millimeter, layoutComponent.VerticalAnchorValueView) * 1000).ToString().Replace(',', '.') + "\n";
                    }
                    else
                    {
                        stringLayout += "Vertical anchor(%): " + layoutComponent.VerticalAnchorValueView.ToString().Replace(',', '.') + "\n";
                    }
                }


                // Rotation is shown in radians from the component's degrees, so 90 becomes about
                // 1.5708. Bounding rectangle sizes are converted from device-independent pixels to
                // thousandths of a millimetre and divided by the form size, giving a fraction of
                // the form, while original sizes are multiplied by the form size.
                LayoutValues.LayoutText.Text = "Width: " + layoutComponent.WidthView.ToString().Replace(',', '.')
                + "\nHeigth: " + layoutComponent.HeightView.ToString().Replace(',', '.') + "\nX Scale: " + (layoutComponent.ObjectTransformGroupView.ResizeTransformView.ScaleX).ToString().Replace(',', '.')
                + "\nY Scale: " + layoutComponent.ObjectTransformGroupView.ResizeTransformView.ScaleY.ToString().Replace(',', '.')
                + "\nRotation(rad): " + (layoutComponent.RotationView * Math.PI / 180).ToString().Replace(',', '.')
                 + "\n" + stringLayout + "Z Index: " + layoutComponent.ZIndexView.ToString().Replace(',', '.') +"\nForm Width: "+layoutComponent.FormWidthView.ToString().Replace(',', '.')
                +"\nForm Height: "+layoutComponent.FormHeightView.ToString().Replace(',', '.') + "\nBounding Rectangle Width: "+((1000*Convertors.DIPToMillimeters(layoutComponent.BoundingRectangleWidthView))/layoutComponent.FormWidthView).ToString().Replace(',', '.')+"\nBounding Rectangle Height: "+((1000 * Convertors.DIPToMillimeters(layoutComponent.BoundingRectangleHeightView)) / layoutComponent.FormHeightView).ToString().Replace(',', '.')
                +"\nOriginal Width: "+(layoutComponent.OriginalWidthView*layoutComponent.FormWidthView).ToString().Replace(',', '.')+"\nOriginal Height: "+(layoutComponent.OriginalHeightView*layoutComponent.FormHeightView).ToString().Replace(',', '.')
                + "\nX Stretching: " + layoutComponent.XStretchingView.ToString().Replace(',', '.')
                  + "\nY Stretching: " + layoutComponent.YStretchingView.ToString().Replace(',', '.')
                  + "\nRotation X Stretching: " + layoutComponent.RotationXStretchingView.ToString().Replace(',', '.')
                  + "\nRotation Y Stretching: " + layoutComponent.RotationYStretchingView.ToString().Replace(',', '.');

                // Text watermarks also list their text correction and underline metrics, read from
                // the object's preset; other kinds add nothing.
                LayoutValues.LayoutText.Text += LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].ActualPreset is TextWatermarksPreset ? "\nText Correction: " + ((TextWatermarksPreset)LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].ActualPreset).TextCorrection.ToString().Replace(',', '.') +
                    "\nUnderline Position: " + ((TextWatermarksPreset)LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].ActualPreset).UnderlinePosition.ToString().Replace(',', '.') +
                    "\nUnderline Thickness: " + ((TextWatermarksPreset)LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].ActualPreset).UnderlineThickness.ToString().Replace(',', '.') : "";
            }
        }

        private void DropDownButtonClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a profile. Otherwise the event is handled here, the button's
            // link area is shown, and the single ListBoxPresets collection is emptied and refilled
            // for whichever button was clicked; that same collection becomes the clicked button's
            // ItemsList, and the button's Name decides _toBeAdded.
            if (CurrentProfile != null)
            {
                e.Handled = true;

                (sender as DropDownButton).SetLinkVsibility(true);

                if (ListBoxPresets == null)
                {
                    ListBoxPresets = new ObservableCollection<DropDownItemTemplate>();
                }
                else
                {
                    ListBoxPresets.Clear();
                }

                // The preview-only signatures component is created and registered on first use,
                // then given the main component's presets on every open.
                if (_comboSignatureComponent == null)
                {
                    _comboSignatureComponent = new SignaturesComponent();
                    _comboSignatureComponent.InitView();
                    LayoutEditorData.RegisterComponentToGlobal(_comboSignatureComponent);
                }

                _comboSignatureComponent.Presets = SignaturesComponent.Presets;

                string ss = ((ToggleButton)e.OriginalSource).Name;

                if (((DropDownButton)e.Source).Name == "ButtonTextWTM")
                {
                    if (TextWTMsComponent.Presets != null)
                    {

                        // Previews are rendered only when the cache is empty, so after the first
                        // open the dropdown reuses them until RefreshPresetsLists clears the
                        // cache.
                        if (_textWTMsPreviews == null)
                        {
                            _textWTMsPreviews = new Dictionary<Guid, Grid>();
                        }
                        if (_textWTMsPreviews.Count == 0)
                        {
                            _textWTMsPreviews = GeneratePreviewsForTextWTMsPresets();
                        }

                        // Items follow the component's preset order; ComboBoxListSelectionChanged
                        // depends on this, since it indexes the component's Presets with the
                        // list's selected index.
                        foreach (Preset preset in TextWTMsComponent.Presets)
                        {
                            ItemTemplate template;
                            // A name shared by several presets gets the author in parentheses.
                            if (GetNumberOfOccurencesByName(preset, TextWTMsComponent.Presets) > 1)
                            {
                                template = new ItemTemplate(GetPreviewContainer(_textWTMsPreviews, preset.Id), preset.Metadata.Name.ToString() + "(" + preset.Metadata.Author.ToString() + ")");
                            }
                            else
                            {
                                template = new ItemTemplate(GetPreviewContainer(_textWTMsPreviews, preset.Id), preset.Metadata.Name.ToString());
                            }

                            ListBoxPresets.Add(template);
                        }
                    }

                    ButtonTextWTM.ItemsList = ListBoxPresets;
                    _toBeAdded = DropDownItemsType.TextWatermark;
                }
                else if (((DropDownButton)e.Source).Name == "ButtonImageWTM")
                {
                    if (ImageWTMsComponent.Presets != null)
                    {
                        if (_imageWTMsPreviews == null)
                        {
                            _imageWTMsPreviews = new Dictionary<Guid, Grid>();
                        }
                        if (_imageWTMsPreviews.Count == 0)
                        {
                            _imageWTMsPreviews = GeneratePreviewsForImageWTMsPresets();
                        }


                        foreach (Preset preset in ImageWTMsComponent.Presets)
                        {
                            ItemTemplate template;
                            if (GetNumberOfOccurencesByName(preset, ImageWTMsComponent.Presets) > 1)
                            {
                                template = new ItemTemplate(GetPreviewContainer(_imageWTMsPreviews, preset.Id), preset.Metadata.Name.ToString() + "(" + preset.Metadata.Author.ToString() + ")");
                            }
                            else
                            {
                                template = new ItemTemplate(GetPreviewContainer(_imageWTMsPreviews, preset.Id), preset.Metadata.Name.ToString());
                            }

                            ListBoxPresets.Add(template);
                        }
                    }

                    ButtonImageWTM.ItemsList = ListBoxPresets;
                    _toBeAdded = DropDownItemsType.ImageWatermark;
                }
                else if (((DropDownButton)e.Source).Name == "ButtonOverlays")
                {
                    if (OverlaysComponent.Presets != null)
                    {
                        if (_overlaysPreviews == null)
                        {
                            _overlaysPreviews = new Dictionary<Guid, Grid>();
                        }
                        if (_overlaysPreviews.Count == 0)
                        {
                            _overlaysPreviews = GeneratePreviewsForOverlaysPresets();
                        }

                        foreach (Preset preset in OverlaysComponent.Presets)
                        {
                            ItemTemplate template;
                            if (GetNumberOfOccurencesByName(preset, OverlaysComponent.Presets) > 1)
                            {
                                // Overlay entries carry text only; the overlay previews built
                                // above stay in the cache.
                                template = new ItemTemplate(null, preset.Metadata.Name.ToString() + "(" + preset.Metadata.Author.ToString() + ")");
                            }
                            else
                            {
                                template = new ItemTemplate(null, preset.Metadata.Name.ToString());
                            }

                            ListBoxPresets.Add(template);
                        }
                    }

                    ButtonOverlays.ItemsList = ListBoxPresets;
                    _toBeAdded = DropDownItemsType.Overlay;
                }
                else if (((DropDownButton)e.Source).Name == "ButtonSignatures")
                {
                    if (_comboSignatureComponent.Presets != null)
                    {
                        if (_signaturesPreviews == null)
                        {
                            _signaturesPreviews = new Dictionary<Guid, Grid>();
                        }
                        if (_signaturesPreviews.Count == 0)
                        {
                            _signaturesPreviews = GeneratePreviewsForSignaturesPresets();
                        }

                        foreach (Preset preset in _comboSignatureComponent.Presets)
                        {
                            ItemTemplate template;
                            // Duplicate names are counted in SignaturesComponent.Presets, the list
                            // just given to the preview component.
                            if (GetNumberOfOccurencesByName(preset, SignaturesComponent.Presets) > 1)
                            {
                                template = new ItemTemplate(GetPreviewContainer(_signaturesPreviews, preset.Id), preset.Metadata.Name.ToString() + "(" + preset.Metadata.Author.ToString() + ")");
                            }
                            else
                            {
                                template = new ItemTemplate(GetPreviewContainer(_signaturesPreviews, preset.Id), preset.Metadata.Name.ToString());
                            }

                            ListBoxPresets.Add(template);
                        }
                    }

                    ButtonSignatures.ItemsList = ListBoxPresets;
                    _toBeAdded = DropDownItemsType.Signature;
                }
                else if (((DropDownButton)e.Source).Name == "ButtonForms")
                {
                    if (Forms == null) {
                        Forms = Form.GetAvailableForms(LayoutEditorData);
                    }
                    ObservableCollection<DropDownItemTemplate> templates = new ObservableCollection<DropDownItemTemplate>();

                    foreach (Form form in Forms)
                    {
                        // The icon is chosen by the form's name compared in lower case; a name not
                        // listed here gets the empty icon.
                        BitmapImage image = null;
                        if (form.Name.ToLower() == "letter")
                        {
                            image = new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/2-forms-letter-24x24.png"));
                        }
                        else if (form.Name.ToLower() == "tabloid")
                        {
                            image = new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/3-forms-tabloid-24x24.png"));
                        }
                        else if (form.Name.ToLower() == "a3")
                        {
                            image = new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/6-forms-a3-24x24.png"));
                        }
                        else if (form.Name.ToLower() == "legal")
                        {
                            image = new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/4-forms-legal-24x24.png"));
                        }
                        else if (form.Name.ToLower() == "executive")
                        {
                            image = new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/5-forms-executive-24x24.png"));
                        }
                        else if (form.Name.ToLower() == "a4")
                        {
                            image = new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/7-forms-a4-24x24.png"));
                        }
                        else if (form.Name.ToLower() == "a5")
                        {
                            image = new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/8-forms-a5-24x24.png"));
                        }
                        else
                        {
                            image = new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/6-empty-24x24.png"));
                        }

                        string formDimension = "";
                        // Dimensions are printed in the selected object's unit, which needs a
                        // selected component in the workspace. Stored values are thousandths of a
                        // millimetre, so 210000 shows as 210 mm or 21 cm, and inches go through
                        // MillimeterToInch; any other unit index leaves the text empty.
                        switch (workspace._selectedComponent.UnitView.Index)
                        {
                            case (int)MeasurementUnit.Millimeter:
                                formDimension = string.Format("{0:0.00} mm x {1:0.00} mm", form.Dimension.Width / (double)1000, form.Dimension.Height / (double)1000);
                                break;
                            case (int)MeasurementUnit.Centimeter:
                                formDimension = string.Format("{0:0.00} cm x {1:0.00} cm", form.Dimension.Width / (double)10000, form.Dimension.Height / (double)10000);
                                break;
                            case (int)MeasurementUnit.Inch:
                                formDimension = string.Format("{0:0.00} in x {1:0.00} in", Convertors.MillimeterToInch(form.Dimension.Width / (double)1000), Convertors.MillimeterToInch(form.Dimension.Height / (double)1000));
                                break;
                        }

                        templates.Add(new FormTemplate(image, form.Name, formDimension));
                    }

                    // The management area is hidden for forms. _appSelection is raised while
                    // SelectedIndex is set from FormIndex, which is looked up from the page size
                    // when still unknown, so the selection handler ignores this preselection; with
                    // no matching form the first entry is shown as selected.
                    ButtonForms.ItemsList = templates;
                    _toBeAdded = DropDownItemsType.Form;
                    (e.Source as DropDownButton).ManagementGrid.Visibility = Visibility.Collapsed;
                    this._appSelection = true;

                    if (FormIndex == -1)
                        FormIndex = GetFormIndex(Workspace._formWidth, Workspace._formHeight);

                    ButtonForms.list.SelectedIndex = FormIndex >= 0 ? FormIndex : 0;
                    this._appSelection = false;
                }
                else if (((DropDownButton)e.Source).Name == "ButtonOrientation")
                {
                    // Portrait comes first and landscape second because the selection handler
                    // casts the picked index straight to Orientation. The current OrientationIndex
                    // is preselected under _appSelection, falling back to the first entry.
                    ObservableCollection<DropDownItemTemplate> templates = new ObservableCollection<DropDownItemTemplate>();                  
                    templates.Add(new OrientationTemplate(new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/2-orientation-portrait-24x24.png")), LayoutEditor.Orientation.Portrait.ToString()));
                    templates.Add(new OrientationTemplate(new BitmapImage(new Uri("pack://application:,,,/LayoutEditor;component/Images/3-orientation-landscape-24x24.png")), LayoutEditor.Orientation.Landscape.ToString()));
                    this._appSelection = true;
                    ButtonOrientation.ItemsList = templates;
                    ButtonOrientation.list.SelectedIndex = OrientationIndex >= 0 ? OrientationIndex : 0;
                    _toBeAdded = DropDownItemsType.Orientation;
                    (e.Source as DropDownButton).ManagementGrid.Visibility = Visibility.Collapsed;
                    this._appSelection = false;
                }
                else
                {                    
                    // Any other source clears _toBeAdded, so a later list selection adds nothing.
                    _toBeAdded = DropDownItemsType.None;
                }
            }
        }
        #endregion DROPDOWN BUTTONS EVENTS

        #region ADD NEW OVERLAY - SIGNATURE - IMAGE WTM - TEXT WTM
        /// <summary>
        /// Changes border of specified layout component
        /// </summary>
        /// <param name="border">selected border preset</param>
        /// <param name="layoutComponent">given layout component</param>
        public void ChangeBorderReference(BordersPreset border, LayoutComponent layoutComponent)
        {
            // Removes any border reference from the component's layout preset and adds the given
            // border only when UseBorderView is on, so the preset ends with that one border or
            // none.
            Preset referencedPreset = layoutComponent.CurrentPreset;

            if (referencedPreset.References.ContainsKey("border"))
                referencedPreset.References["border"].Clear();

            //add reference in overlay layout component which current preset is selected preset
            if (layoutComponent.UseBorderView)
                referencedPreset.AddReference("border", border);
        }

        /// <summary>
        /// Adds profile overlay and creates an overlay layout component
        /// </summary>
        /// <param name="selectedPreset">selected overlay</param>
        /// <param name="layoutComponent">layout component</param>
        /// <param name="image">image of selected component</param>
        public void AddOverlayLayout(Preset selectedPreset, LayoutComponent layoutComponent, object image)
        {
            // The first overlay of a profile is added as a profile reference, given a new layout
            // component, and linked to that layout; once addedOverlay is set, a further pick asks
            // whether to replace the existing overlay instead.
            if (!addedOverlay)
            {
                addedOverlay = true;
                // The profile reference is added before AddNewLayoutComponent, whose returned
                // layout preset is then linked to that reference below.
                CurrentProfile.AddReference("overlay", selectedPreset);

                LayoutsPreset selectedLayout = AddNewLayoutComponent(DropDownItemsType.Overlay, selectedPreset, layoutComponent, image);

                // The new layout is linked to every overlay reference with the chosen Id.
                foreach (OverlaysPreset overlayPreset in CurrentProfile.References["overlay"])
                {
                    if (overlayPreset.Id == selectedPreset.Id)
                        overlayPreset.AddReference("layout", selectedLayout);
                }

                // Outside undo and redo an Add action is recorded for the last item of the object
                // list, taken as the one just added, with its preview grid so undo can remove it
                // and redo restore it.
                if (!undo && !redo)
                {
                    AddDeleteAction action = new AddDeleteAction()
                    {
                        LayoutComponent = LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent,
                        LayoutEditorControl = this,
                        ObjectPreset = LayoutEditorComponents[LayoutEditorComponents.Count - 1].ActualPreset,
                        ObjectPreview = workspace.GetPreviewGrid(LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent),
                        AddDeleteType = AddDeleteType.Add
                    };

                    workspace.AddAction(action);

                    CheckActionIndex();
                    undoButton.IsEnabled = true;
                }
            }
            else
            {
                // On Yes the existing overlay is replaced in place. The ReplaceAction is built
                // before ReplaceOverlay so it captures the old preset and preview, and the new
                // preview is filled in after; during undo or redo no action is built and the null
                // action is not touched.
                MessageBoxResult result = MessageBox.Show("Do you want to replace your previous selected overlay with this one?", "Object Selection", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // The first listed object whose preset is exactly an OverlaysPreset is
                    // replaced; without one nothing changes after the Yes.
                    int overlayIndex = GetPresetIndexByType(LayoutEditorComponents, typeof(OverlaysPreset));
                    if (overlayIndex > -1)
                    {
                        ReplaceAction action = null;
                        if (!undo && !redo)
                        {
                            action = new ReplaceAction()
                            {
                                LayoutComponent = LayoutEditorComponents[overlayIndex].LayoutComponent,
                                ObjectIndex = overlayIndex,
                                ObjectType = DropDownItemsType.Overlay,
                                LayoutEditorControl = this,
                                PreviousObjectPreset = LayoutEditorComponents[overlayIndex].ActualPreset,
                                PreviousObjectPreview = workspace.GetPreviewGrid(LayoutEditorComponents[overlayIndex].LayoutComponent),
                                CurrentObjectPreset = selectedPreset
                            };

                            workspace.AddAction(action);

                            CheckActionIndex();
                            undoButton.IsEnabled = true;
                        }

                        ReplaceOverlay(selectedPreset, overlayIndex, true, null);

                        if (!undo && !redo)
                        {
                            action.CurrentObjectPreview = workspace.GetPreviewGrid(LayoutEditorComponents[overlayIndex].LayoutComponent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces overlay
        /// </summary>
        /// <param name="selectedPreset">new overlay</param>
        /// <param name="overlayIndex">index of overlay</param> 
        /// <param name="isNew">if selected overlay is new</param>
        /// <param name="image">image of selected component</param>
        public void ReplaceOverlay(Preset selectedPreset, int overlayIndex, bool isNew, GridContainer image)
        {
            //remove reference to layout component
            LayoutEditorComponents[overlayIndex].ActualPreset.References["layout"].Clear();

            // Replaces the overlay at overlayIndex while keeping its layout component: the old
            // overlay's layout links and the profile's overlay list are emptied, the new preset's
            // preview at the current form size replaces the old object on the page, and the
            // profile then references only the new overlay.
            CurrentProfile.References["overlay"].Clear();

            OverlaysComponent.CurrentPreset = selectedPreset;
            GridContainer atom = OverlaysComponent.GetPreview(Workspace._formWidth, Workspace._formHeight) as GridContainer;

            workspace.ReplaceObject(LayoutEditorComponents[overlayIndex].LayoutComponent, atom);
            // Raises the component's pre-modify notification before its shown name changes to the
            // new preset's.
            LayoutEditorComponents[overlayIndex].LayoutComponent.OnPreModify();
            LayoutEditorComponents[overlayIndex].LayoutComponent.PresetNameView = selectedPreset.Metadata.Name;

            CurrentProfile.AddReference("overlay", selectedPreset);

            // The existing layout is linked to the new overlay only when that overlay has no
            // layout of its own; an overlay already carrying a layout is referenced as it is.
            if (!selectedPreset.References.ContainsKey("layout") || selectedPreset.References["layout"].Count == 0)
            {
                foreach (OverlaysPreset overlayPreset in CurrentProfile.References["overlay"])
                {
                    if (overlayPreset.Id == selectedPreset.Id)
                        overlayPreset.AddReference("layout", LayoutEditorComponents[overlayIndex].LayoutComponent.CurrentPreset);
                }
            }

            LayoutEditorComponents[overlayIndex].ActualPreset = selectedPreset;
        }

        /// <summary>
        /// Adds profile signature and creates a signature layout component
        /// </summary>
        /// <param name="selectedPreset">selected signature</param>
        /// <param name="layoutComponent">layout component</param>
        /// <param name="image">image of selected component</param>
        public void AddSignatureLayout(Preset selectedPreset, LayoutComponent layoutComponent, object image)
        {
            // Mirrors AddOverlayLayout for the single signature a profile may hold, with
            // addedSignature as the guard and ReplaceSignature on a Yes answer.
            if (!addedSignature)
            {
                addedSignature = true;
                CurrentProfile.AddReference("signature", selectedPreset);

                LayoutsPreset selectedLayout = AddNewLayoutComponent(DropDownItemsType.Signature, selectedPreset, layoutComponent, image);

                foreach (SignaturesPreset signaturePreset in CurrentProfile.References["signature"])
                {
                    if (signaturePreset.Id == selectedPreset.Id)
                        signaturePreset.AddReference("layout", selectedLayout);
                }

                if (!undo && !redo)
                {
                    AddDeleteAction action = new AddDeleteAction()
                    {
                        LayoutComponent = LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent,
                        LayoutEditorControl = this,
                        ObjectPreset = LayoutEditorComponents[LayoutEditorComponents.Count - 1].ActualPreset,
                        ObjectPreview = workspace.GetPreviewGrid(LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent),
                        AddDeleteType = AddDeleteType.Add
                    };

                    workspace.AddAction(action);

                    CheckActionIndex();
                    undoButton.IsEnabled = true;
                }
            }
            else
            {
                MessageBoxResult result = MessageBox.Show("Do you want to replace your previous selected signature with this one?", "Object Selection", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    int signatureIndex = GetPresetIndexByType(LayoutEditorComponents, typeof(SignaturesPreset));
                    if (signatureIndex > -1)
                    {
                        // Built only outside undo and redo and before the replacement, so
                        // PreviousObjectPreview holds the old signature's preview;
                        // CurrentObjectPreview is set after ReplaceSignature.
                        ReplaceAction action = null;
                        if (!undo && !redo)
                        {
                            action = new ReplaceAction()
                            {
                                LayoutComponent = LayoutEditorComponents[signatureIndex].LayoutComponent,
                                ObjectIndex = signatureIndex,
                                ObjectType = DropDownItemsType.Signature,
                                LayoutEditorControl = this,
                                PreviousObjectPreset = LayoutEditorComponents[signatureIndex].ActualPreset,
                                PreviousObjectPreview = workspace.GetPreviewGrid(LayoutEditorComponents[signatureIndex].LayoutComponent),
                                CurrentObjectPreset = selectedPreset
                            };

                            workspace.AddAction(action);

                            CheckActionIndex();
                            undoButton.IsEnabled = true;
                        }

                        ReplaceSignature(selectedPreset, signatureIndex, true, null);

                        if (!undo && !redo)
                        {
                            action.CurrentObjectPreview = workspace.GetPreviewGrid(LayoutEditorComponents[signatureIndex].LayoutComponent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces signature
        /// </summary>
        /// <param name="selectedPreset">new signature</param>
        /// <param name="signatureIndex">index of signature</param>
        /// <param name="isNew">if selected signature is new</param>
        /// <param name="image">image of selected component</param>
        public void ReplaceSignature(Preset selectedPreset, int signatureIndex, bool isNew, GridContainer image)
        {
            //remove reference to layout component
            LayoutEditorComponents[signatureIndex].ActualPreset.References["layout"].Clear();

            // Same sequence as ReplaceOverlay, except that the new preview is a PreviewAtom placed
            // inside a signature GridContainer sized to the atom before it replaces the old
            // object.
            CurrentProfile.References["signature"].Clear();

            SignaturesComponent.CurrentPreset = selectedPreset;
            GridContainer container = new GridContainer() { ObjectType = ObjectType.Signature };

            PreviewAtom atom = SignaturesComponent.GetPreview(-1, -1) as PreviewAtom;

            container.Width = atom.Width;
            container.Height = atom.Height;
            container.Children.Add(atom);

            workspace.ReplaceObject(LayoutEditorComponents[signatureIndex].LayoutComponent, container);
            LayoutEditorComponents[signatureIndex].LayoutComponent.OnPreModify();
            LayoutEditorComponents[signatureIndex].LayoutComponent.PresetNameView = selectedPreset.Metadata.Name;

            CurrentProfile.AddReference("signature", selectedPreset);
            if (!selectedPreset.References.ContainsKey("layout") || selectedPreset.References["layout"].Count == 0)
            {
                foreach (SignaturesPreset signaturePreset in CurrentProfile.References["signature"])
                {
                    if (signaturePreset.Id == selectedPreset.Id)
                        signaturePreset.AddReference("layout", LayoutEditorComponents[signatureIndex].LayoutComponent.CurrentPreset);
                }
            }

            LayoutEditorComponents[signatureIndex].ActualPreset = selectedPreset;
        }

        /// <summary>
        /// Adds profile text watermark and creates text watermark layout component
        /// </summary>
        /// <param name="selectedPreset">selected text watermark</param>
        /// <param name="layoutComponent">given layout component</param>
        /// <param name="image">image of selected component</param>
        public void AddTextWTMLayout(Preset selectedPreset, LayoutComponent layoutComponent, object image)
        {
            //add reference to profile text watermark component 
            if (GetNumberOfOccurencesById(selectedPreset, LayoutEditorComponents) == 0)
            {
                // A text watermark may be placed several times: the profile references it once, on
                // its first placement, and each placement adds another layout to that reference.
                CurrentProfile.AddReference("text watermark", selectedPreset);
            }

            //add profile text watermark layout component 
            LayoutsPreset selectedLayout = AddNewLayoutComponent(DropDownItemsType.TextWatermark, selectedPreset, layoutComponent, image);

            //add reference to new added layout atom to selected profile text watermark
            foreach (TextWatermarksPreset textWTMPreset in CurrentProfile.References["text watermark"])
            {
                // Every profile reference with the chosen Id receives the new layout.
                if (textWTMPreset.Id == selectedPreset.Id)
                    textWTMPreset.AddReference("layout", selectedLayout);
            }

            // Recorded the same way as in AddOverlayLayout, for the last item of the object list.
            if (!undo && !redo)
            {
                AddDeleteAction action = new AddDeleteAction()
                {
                    LayoutComponent = LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent,
                    LayoutEditorControl = this,
                    ObjectPreset = LayoutEditorComponents[LayoutEditorComponents.Count - 1].ActualPreset,
                    ObjectPreview = workspace.GetPreviewGrid(LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent),
                    AddDeleteType = AddDeleteType.Add
                };

                workspace.AddAction(action);

                CheckActionIndex();
                undoButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Adds profile image watermark and creates an image watermark layout component
        /// </summary>
        /// <param name="selectedPreset">selected image watermark</param>
        /// <param name="layoutComponent">given layout component</param>
        /// <param name="image">image of selected component</param>
        public void AddImageWTMPreset(Preset selectedPreset, LayoutComponent layoutComponent, object image)
        {
            //add reference to profile image watermark component 
            if (GetNumberOfOccurencesById(selectedPreset, LayoutEditorComponents) == 0)
            {
                // Same scheme as AddTextWTMLayout for image watermarks: one profile reference per
                // preset, one layout per placement.
                CurrentProfile.AddReference("image watermark", selectedPreset);
            }

            //add profile image watermark layout component 
            LayoutsPreset selectedLayout = AddNewLayoutComponent(DropDownItemsType.ImageWatermark, selectedPreset, layoutComponent, image);

            //add reference to new added layout atom to selected profile image watermark
            foreach (ImageWatermarksPreset imageWTMPreset in CurrentProfile.References["image watermark"])
            {
                if (imageWTMPreset.Id == selectedPreset.Id)
                    imageWTMPreset.AddReference("layout", selectedLayout);
            }

            if (!undo && !redo)
            {
                AddDeleteAction action = new AddDeleteAction()
                {
                    LayoutComponent = LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent,
                    LayoutEditorControl = this,
                    ObjectPreset = LayoutEditorComponents[LayoutEditorComponents.Count - 1].ActualPreset,
                    ObjectPreview = workspace.GetPreviewGrid(LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent),
                    AddDeleteType = AddDeleteType.Add
                };

                workspace.AddAction(action);

                CheckActionIndex();
                undoButton.IsEnabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Occurs when item in any of the dropdown is selected.
        /// </summary>
        private void ComboBoxListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores picks while no profile is loaded and selections made by the code under
            // _appSelection; the event is marked handled either way.
            if (CurrentProfile != null && !this._appSelection)
            {
                // The index and item come from the list box that raised the event; with no
                // selected item nothing is added or changed.
                int selectedIndex = ((System.Windows.Controls.ListBox)e.OriginalSource).SelectedIndex;

                object results = ((System.Windows.Controls.ListBox)e.OriginalSource).SelectedItem;
                if (results != null)
                {
                    if (_toBeAdded == DropDownItemsType.Overlay)
                    {
                        OverlaysPreset preset = OverlaysComponent.Presets[selectedIndex] as OverlaysPreset;
                        AddOverlayLayout(preset, null, null);

                        // After an overlay or watermark is added, when the second-to-last object
                        // is a signature, MoveUp(false) moves the list's selected object one place
                        // up; false keeps that move out of the undo history.
                        if (LayoutEditorComponents.Count >= 2 && IsSignatureOnPosition(LayoutEditorComponents.Count - 2))
                        {
                            MoveUp(false);
                        }
                    }
                    else if (_toBeAdded == DropDownItemsType.Signature)
                    {
                        SignaturesPreset preset = SignaturesComponent.Presets[selectedIndex] as SignaturesPreset;
                        AddSignatureLayout(preset, null, null);
                    }
                    else if (_toBeAdded == DropDownItemsType.TextWatermark)
                    {
                        TextWatermarksPreset preset = TextWTMsComponent.Presets[selectedIndex] as TextWatermarksPreset;
                        AddTextWTMLayout(preset, null, null);

                        if (LayoutEditorComponents.Count >= 2 && IsSignatureOnPosition(LayoutEditorComponents.Count - 2))
                        {
                            MoveUp(false);
                        }
                    }
                    else if (_toBeAdded == DropDownItemsType.ImageWatermark)
                    {
                        ImageWatermarksPreset preset = ImageWTMsComponent.Presets[selectedIndex] as ImageWatermarksPreset;
                        AddImageWTMPreset(preset, null, null);

                        if (LayoutEditorComponents.Count >= 2 && IsSignatureOnPosition(LayoutEditorComponents.Count - 2))
                        {
                            MoveUp(false);
                        }
                    }
                    else if (_toBeAdded == DropDownItemsType.Orientation)
                    {
                        //select orientation from dropdown list
                        if ((int)Orientation != selectedIndex)
                        {
                            // Only a different orientation is applied: the index is cast to
                            // Orientation, the page dimensions are swapped and the page resized,
                            // and the current workspace selection is applied again.
                            Orientation = (Orientation)selectedIndex;
                            OrientationIndex = selectedIndex;

                            workspace.SwitchDimensions(Orientation, true);
                            workspace.ModifySize(true);
                            workspace.SelectObject(workspace._selectedComponent);
                        }
                    }
                    else if (_toBeAdded == DropDownItemsType.Form)
                    {
                        //select form from dropdown list
                        _form = Forms[selectedIndex];
                        // FormIndex is kept so the next forms dropdown open preselects this form.
                        FormIndex = selectedIndex;

                        // The form is applied only when Orientation holds a value of 0 or more;
                        // its full dimensions and margins go to SetNewForm together with the
                        // current orientation.
                        if ((int)Orientation >= 0)
                        {
                            workspace.SetNewForm(_form.Dimension.Width, _form.Dimension.Height, Orientation, _form.Margins, true);
                            workspace.ModifySize(true);
                            workspace.SelectObject(workspace._selectedComponent);
                        }

                    }

                    // The panel is pointed at the object list again after every pick.
                    this.selectedLayoutObjects.ItemsSource = LayoutEditorComponents;
                    this.selectedLayoutObjects.DataContext = LayoutEditorComponents;

                    // The popup is reached by walking up from the list through ScrollViewer,
                    // StackPanel and Border, so the dropdown's template must have exactly that
                    // parent chain for the cast chain to yield the popup.
                    Popup popup1 = ((((((e.OriginalSource as System.Windows.Controls.ListBox).Parent) as ScrollViewer).Parent) as StackPanel).Parent as Border).Parent as Popup;
                    popup1.IsOpen = false;
                }
            }

            // Always marked handled, so the selection change does not bubble further.
            e.Handled = true;
        }
        
        /// <summary>
        /// Gets index of preset based on preset type
        /// </summary>
        /// <param name="presets">presets collection</param>
        /// <param name="t">type of preset</param>
        /// <returns>index of preset</returns>
        private int GetPresetIndexByType(System.Collections.ObjectModel.Collection<LayoutItemTemplate> presets, Type t)
        {
            // Compares exact runtime types through GetType, so a subclass of the given type does
            // not match; returns the first match, or -1.
            for (int i = 0; i < LayoutEditorComponents.Count; i++)
            {
                if (presets[i].ActualPreset.GetType() == t)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets current component index from layout editor atoms panel
        /// </summary>
        /// <param name="selectedComponent">selected component</param>
        /// <returns>index of selected component</returns>
        public int GetIndexOfComponent(LayoutComponent selectedComponent)
        {
            // Objects are matched by the Id of their layout preset rather than by reference; -1
            // means the component is not listed.
            for (int i = 0; i < LayoutEditorComponents.Count; i++)
            {
                if (LayoutEditorComponents[i].LayoutComponent.CurrentPreset.Id.Equals(selectedComponent.CurrentPreset.Id))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Enables up-down and delete buttons
        /// </summary>
        /// <param name="index">index of component</param>
        public void EnableSideButtons(int index)
        {
            // Starts with up, down and delete enabled and then disables what the position forbids.
            // With four objects and a signature last, index 3 disables up and down, index 2
            // disables down so nothing drops below the signature, and index 0 disables up. A
            // single object cannot move, and the content object cannot be deleted.
            upButton.IsEnabled = true;
            downButton.IsEnabled = true;
            deleteButton.IsEnabled = true;

            if (LayoutEditorComponents[LayoutEditorComponents.Count - 1].ActualPreset is SignaturesPreset)
            {
                if (LayoutEditorComponents.Count - 1 == index) //if signature component is selected
                {
                    upButton.IsEnabled = false;
                    downButton.IsEnabled = false;
                }
                else if (LayoutEditorComponents.Count >= 2 && index == LayoutEditorComponents.Count - 2) //if object component which is near signature component is selected
                {
                    downButton.IsEnabled = false;
                }
            }

            if (LayoutEditorComponents.Count == 1)
            {
                upButton.IsEnabled = false;
                downButton.IsEnabled = false;
            }
            else if (index == 0)
            {
                upButton.IsEnabled = false;
            }
            else if (index == LayoutEditorComponents.Count - 1)
            {
                downButton.IsEnabled = false;
            }

            if (LayoutEditorComponents[index].ActualPreset is ContentPreset)
            {
                deleteButton.IsEnabled = false;
            }

            // When the lock button is visible and available it is enabled only for image or text
            // watermarks whose preset is not temporary, which is the mark LockButton_Click leaves
            // on a locked object.
            if (ButtonLock.Behavior.IsVisible && ButtonLock.Behavior.IsAvailable)
            {
                if (!LayoutEditorComponents[index].ActualPreset.IsTemporary && 
                     (LayoutEditorComponents[index].ActualPreset is ImageWatermarksPreset || LayoutEditorComponents[index].ActualPreset is TextWatermarksPreset) )
                {                    
                    ButtonLock.Enable(true);
                }
                else                
                {
                    ButtonLock.Enable(false);
                }
            }
        }
        
        /// <summary>
        /// Moves up layout component
        /// </summary>
        /// <param name="userMove">true if is user move otherwise false</param>
        public void MoveUp(bool userMove)
        {
            // During undo or redo the object is found from the action at ActionIndex; otherwise
            // the list's selection is used.
            int selectedIndex = -1;

            if (undo || redo)
            {
                selectedIndex = GetIndexOfComponent(workspace.ActionList[workspace.ActionIndex].LayoutComponent);
            }
            else
            {
                selectedIndex = selectedLayoutObjects.SelectedIndex;
            }

            // The first object and a signature cannot move up, and the list must also have a
            // selected item.
            if (selectedIndex > 0 && !IsSignatureOnPosition(selectedIndex))
            {
                object result = this.selectedLayoutObjects.SelectedItem;
                if (result != null)
                {
                    LayoutComponent lc = LayoutEditorComponents[selectedIndex].LayoutComponent;
                    Grid gridPreviewLC = workspace.GetPreviewGrid(lc);
                    Grid gridPreviewUpper = workspace.GetPreviewGrid(LayoutEditorComponents[selectedIndex - 1].LayoutComponent);

                    //swap indexes
                    int swapIndex = LayoutEditorComponents[selectedIndex].LayoutComponent.ZIndexView;
                    // The two objects swap ZIndexView values and then swap places, so the list
                    // stays ascending: with A, B, C at -1, 5, 10, moving C up gives C 5 and B 10,
                    // and the list becomes A, C, B at -1, 5, 10.
                    int tempIndex = LayoutEditorComponents[selectedIndex - 1].LayoutComponent.ZIndexView;

                    LayoutEditorComponents[selectedIndex].LayoutComponent.ZIndexView = tempIndex;
                    LayoutEditorComponents[selectedIndex - 1].LayoutComponent.ZIndexView = swapIndex;

                    Preset p = LayoutEditorComponents[selectedIndex].ActualPreset;

                    // The object is reinserted as a new LayoutItemTemplate with the same preset
                    // and component, its name taken from the component's current PresetNameView.
                    LayoutEditorComponents.RemoveAt(selectedIndex);
                    LayoutEditorComponents.Insert(selectedIndex - 1, new LayoutItemTemplate()
                    {
                        ActualPreset = p,
                        LayoutComponent = lc,
                        Name = lc.PresetNameView,
                        Icon = new BitmapImage(new Uri(GetPresetImage(p)))
                    });

                    // The moved object stays selected at its new place, in the list and in the
                    // workspace.
                    selectedLayoutObjects.SelectedIndex = selectedIndex - 1;

                    workspace.SelectObject(lc);

                    // Only moves asked for by the user are recorded; MoveUp(false) after an add
                    // and moves replayed by undo or redo are not.
                    if (!undo && !redo)
                    {
                        if (userMove)
                        {
                            UpDownAction action = new UpDownAction()
                            {
                                LayoutComponent = lc,
                                LayoutEditorControl = this,
                                Direction = MovementDirection.Up
                            };

                            workspace.AddAction(action);
                          
                            CheckActionIndex();
                            undoButton.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves transforms for all layout components
        /// </summary>
        private void SaveTransformsForLayouts_SaveTransformsEvent(object sender, EventArgs e)
        {
            SaveAllTransforms();
        }

        /// <summary>
        /// Checks if any of z indexes are the same
        /// </summary>
        private void CheckZIndexes_CheckZIndexesEvent(object sender, EventArgs e)
        {
            // Looks for any neighbour pair whose ZIndexView is not strictly ascending, which marks
            // the list for renumbering.
            bool refreshZIndexes = false;

            for (int i = 0; i < LayoutEditorComponents.Count - 1; i++)
            {
                if (LayoutEditorComponents[i].LayoutComponent.ZIndexView >= LayoutEditorComponents[i + 1].LayoutComponent.ZIndexView)
                {
                    refreshZIndexes = true;
                    break;
                }
            }

            if (!refreshZIndexes && LayoutEditorComponents.Count > 1)
            {
                if (LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent.ZIndexView >= LayoutEditorComponents[LayoutEditorComponents.Count - 1].LayoutComponent.ZIndexView)
                {
                    refreshZIndexes = true;
                }
            }

            if (refreshZIndexes && LayoutEditorComponents.Count > 0)
            {
                // Renumbering gives the first object -1 and the others their position times
                // Z_INDEX_INCREMENT, so four objects become -1, 5, 10, 15.
                LayoutEditorComponents[0].LayoutComponent.ZIndexView = -1;

                for (int i = 1; i < LayoutEditorComponents.Count; i++)
                {
                    LayoutEditorComponents[i].LayoutComponent.ZIndexView = i * Z_INDEX_INCREMENT;
                }
            }
        }

        /// <summary>
        /// Handles clear actions event
        /// </summary>
        private void LayoutEditor_ClearActionsEvent(object sender, EventArgs e)
        {
            // Empties the current undo history and resets the index to -1, which disables both
            // undo and redo; nothing happens when the list is already empty.
            if (workspace != null && workspace.ActionList != null &&
                workspace.ActionList.Count > 0)
            {
                workspace.ActionList.Clear();
                workspace.ActionIndex = -1;
                CheckActionIndex();
            }
        }

        public void LayoutEditor_RefreshListEvent(object sender, EventArgs e)
        {
            // Presets must be reloaded before the layout, since RefreshLayoutPresets reads the
            // profile, edition and components that RefreshPresetsLists sets; _refresh brackets
            // both so the border handler stays idle, and the page size is then copied to the
            // static fields.
            _refresh = true;
            RefreshPresetsLists();
            RefreshLayoutPresets();
            _refresh = false;

            //sets layout editor page width and page height values
            SetLayoutPageSize();
        }

        /// <summary>
        /// Sets layout editor page with and page height
        /// </summary>
        public void SetLayoutPageSize()
        {
            // Copies the workspace page size into the static fields shared by all instances.
            PageWidth = workspace.PageWidth;
            PageHeight = workspace.PageHeight;
        }

        /// <summary>
        /// Occurs when up button is clicked.
        /// </summary>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            MoveUp(true);

            e.Handled = true;
        }

        /// <summary>
        /// Checks if at the specified position is signature
        /// </summary>
        private bool IsSignatureOnPosition(int position)
        {
            // True when the object at the position uses a signature preset; the position must lie
            // inside the list.
            if (LayoutEditorComponents[position].ActualPreset is SignaturesPreset)
            {
                return true;
            }

            return false;
        }

        private bool IsSignature(Preset preset)
        {
            if (preset is SignaturesPreset)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves down layout component
        /// </summary>
        public void MoveDown()
        {
            // Mirrors MoveUp in the other direction, except that every move made outside undo and
            // redo is recorded.
            int selectedIndex = -1; 

            if (undo || redo)
            {
                selectedIndex = GetIndexOfComponent(workspace.ActionList[workspace.ActionIndex].LayoutComponent);
            }
            else
            {
                selectedIndex = selectedLayoutObjects.SelectedIndex;
            }

            // The last object, a signature, and the object directly above a signature cannot move
            // down, so a signature stays last; the list must have at least two items and a
            // selected item.
            if (selectedIndex >= 0 && selectedIndex < selectedLayoutObjects.Items.Count - 1 && !IsSignature(LayoutEditorComponents[selectedIndex].ActualPreset))
            {
                //don't move down if the last item before signature
                if (selectedLayoutObjects.Items.Count >= 2 && !(selectedIndex == selectedLayoutObjects.Items.Count - 2 && IsSignatureOnPosition(selectedIndex + 1)))
                {
                    object result = this.selectedLayoutObjects.SelectedItem;
                    if (result != null)
                    {
                        LayoutComponent lc = LayoutEditorComponents[selectedIndex].LayoutComponent;
                        Grid gridPreviewLC = workspace.GetPreviewGrid(lc);
                        Grid gridPreviewUpper = workspace.GetPreviewGrid(LayoutEditorComponents[selectedIndex + 1].LayoutComponent);

                        //swap indexes
                        int swapIndex = LayoutEditorComponents[selectedIndex].LayoutComponent.ZIndexView;
                        // The ZIndexView swap keeps the list ascending: with A, B, C at -1, 5, 10,
                        // moving A down gives A 5 and B -1, and the order becomes B, A, C.
                        int tempIndex = LayoutEditorComponents[selectedIndex + 1].LayoutComponent.ZIndexView;

                        LayoutEditorComponents[selectedIndex].LayoutComponent.ZIndexView = tempIndex;
                        LayoutEditorComponents[selectedIndex + 1].LayoutComponent.ZIndexView = swapIndex;

                        Preset p = LayoutEditorComponents[selectedIndex].ActualPreset;
                        LayoutEditorComponents.RemoveAt(selectedIndex);
                        LayoutEditorComponents.Insert(selectedIndex + 1, new LayoutItemTemplate()
                        {
                            ActualPreset = p,
                            LayoutComponent = lc,
                            Name = lc.PresetNameView,
                            Icon = new BitmapImage(new Uri(GetPresetImage(p)))
                        });

                        selectedLayoutObjects.SelectedIndex = selectedIndex + 1;
                        workspace.SelectObject(lc);

                        if (!undo && !redo)
                        {
                            UpDownAction action = new UpDownAction()
                            {
                                LayoutComponent = lc,
                                LayoutEditorControl = this,
                                Direction = MovementDirection.Down
                            };

                            workspace.AddAction(action);
                            
                            CheckActionIndex();
                            undoButton.IsEnabled = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Occurs when down button is clicked.
        /// </summary>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            MoveDown();

            e.Handled = true;
        }

        /// <summary>
        /// Deletes a layout component
        /// </summary>
        /// <param name="layoutComponent">given layout component</param>
        public void Delete(LayoutComponent layoutComponent)
        {
            // Deletes the given component or, when it is null, the selected object; an index
            // outside the list or the content object is left alone.
            int selectedIndex = selectedLayoutObjects.SelectedIndex;

            if (layoutComponent != null)
            {
                selectedIndex = GetIndexOfComponent(layoutComponent);
            }

            if (selectedIndex >= 0 && selectedIndex <= (selectedLayoutObjects.Items.Count - 1) && !(LayoutEditorComponents[selectedIndex].ActualPreset is ContentPreset))
            {
                //remove reference to layout component
                if (LayoutEditorComponents[selectedIndex].ActualPreset is ImageWatermarksPreset)
                {
                    // For a watermark only this placement's layout is unlinked from the profile's
                    // watermark reference, after its border links are emptied; the profile
                    // reference itself goes only when this is the last placement of that preset,
                    // counted while the object is still listed.
                    foreach (ImageWatermarksPreset imagePreset in CurrentProfile.References["image watermark"])
                    {
                        if (imagePreset.Id == LayoutEditorComponents[selectedIndex].ActualPreset.Id)
                        {
                            foreach (LayoutsPreset lPreset in imagePreset.References["layout"])
                            {
                                if (lPreset.Id == LayoutEditorComponents[selectedIndex].LayoutComponent.CurrentPreset.Id)
                                {
                                    if (lPreset.References.ContainsKey("border"))
                                        lPreset.References["border"].Clear();

                                    imagePreset.RemoveReference("layout", lPreset);
                                    break;
                                }
                            }
                        }
                    }

                    if (GetNumberOfOccurencesById(LayoutEditorComponents[selectedIndex].ActualPreset, LayoutEditorComponents) == 1)
                        CurrentProfile.RemoveReference("image watermark", LayoutEditorComponents[selectedIndex].ActualPreset);
                }
                else if (LayoutEditorComponents[selectedIndex].ActualPreset is TextWatermarksPreset)
                {
                    foreach (TextWatermarksPreset textPreset in CurrentProfile.References["text watermark"])
                    {
                        if (textPreset.Id == LayoutEditorComponents[selectedIndex].ActualPreset.Id)
                        {
                            foreach (LayoutsPreset lPreset in textPreset.References["layout"])
                            {
                                if (lPreset.Id == LayoutEditorComponents[selectedIndex].LayoutComponent.CurrentPreset.Id)
                                {
                                    if (lPreset.References.ContainsKey("border"))
                                        lPreset.References["border"].Clear();

                                    textPreset.RemoveReference("layout", lPreset);
                                    break;
                                }
                            }
                        }
                    }

                    if (GetNumberOfOccurencesById(LayoutEditorComponents[selectedIndex].ActualPreset, LayoutEditorComponents) == 1)
                        CurrentProfile.RemoveReference("text watermark", LayoutEditorComponents[selectedIndex].ActualPreset);
                }
                else if (LayoutEditorComponents[selectedIndex].ActualPreset is OverlaysPreset)
                {
                    // An overlay or signature holds a single layout, the first in its list, which
                    // is unlinked together with its border; the flag is cleared so a new one can
                    // be added without the replace prompt.
                    foreach (OverlaysPreset ovPreset in CurrentProfile.References["overlay"])
                    {
                        if (ovPreset.Id == LayoutEditorComponents[selectedIndex].ActualPreset.Id)
                        {
                            if (ovPreset.References["layout"][0].References.ContainsKey("border"))
                                ovPreset.References["layout"][0].References["border"].Clear();
                            ovPreset.RemoveReference("layout", ovPreset.References["layout"][0]);
                        }
                    }

                    addedOverlay = false;
                    CurrentProfile.RemoveReference("overlay", LayoutEditorComponents[selectedIndex].ActualPreset);
                }
                else if (LayoutEditorComponents[selectedIndex].ActualPreset is SignaturesPreset)
                {
                    foreach (SignaturesPreset signaturePreset in CurrentProfile.References["signature"])
                    {
                        if (signaturePreset.Id == LayoutEditorComponents[selectedIndex].ActualPreset.Id)
                        {
                            if (signaturePreset.References["layout"][0].References.ContainsKey("border"))
                                signaturePreset.References["layout"][0].References["border"].Clear();
                            signaturePreset.RemoveReference("layout", signaturePreset.References["layout"][0]);
                        }
                    }

                    addedSignature = false;
                    CurrentProfile.RemoveReference("signature", LayoutEditorComponents[selectedIndex].ActualPreset);
                }
                
                // The pre-modify notification is raised before anything is removed, and the
                // selection moves to the object above, or below when the first object is deleted,
                // before the item leaves the list.
                LayoutComponent layoutComp = LayoutEditorComponents[selectedIndex].LayoutComponent;
                layoutComp.OnPreModify();

                if (selectedIndex - 1 >= 0)
                {
                    selectedLayoutObjects.SelectedIndex = selectedIndex - 1;
                    selectedLayoutObjects.SelectedItem = LayoutEditorComponents[selectedIndex - 1];
                }
                else if (selectedIndex + 1 <= selectedLayoutObjects.Items.Count - 1)
                {
                    selectedLayoutObjects.SelectedIndex = selectedIndex + 1;
                    selectedLayoutObjects.SelectedItem = LayoutEditorComponents[selectedIndex + 1];

                }

                Preset preset = LayoutEditorComponents[selectedIndex].ActualPreset;
                LayoutEditorComponents.RemoveAt(selectedIndex);
                // RemoveObject takes the object off the page and returns its preview, which the
                // Delete action keeps so undo can restore it.
                object image = workspace.RemoveObject(layoutComp, selectedIndex);

                // Objects after the deleted one move down one step of Z_INDEX_INCREMENT: -1, 5,
                // 10, 15 with the 5 deleted becomes -1, 5, 10.
                for (int i = selectedIndex; i < LayoutEditorComponents.Count; i++)
                {
                    LayoutEditorComponents[i].LayoutComponent.ZIndexView -= Z_INDEX_INCREMENT;
                }

                // Outside replays a Delete action keeps the component, preset and preview for
                // undo.
                if (!undo && !redo)
                {
                    AddDeleteAction action = new AddDeleteAction()
                    {
                        LayoutComponent = layoutComp,
                        LayoutEditorControl = this,
                        ObjectPreset = preset,
                        ObjectPreview = image,
                        AddDeleteType = AddDeleteType.Delete
                    };

                    workspace.AddAction(action);
                    
                    CheckActionIndex();
                    undoButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Occurs when delete button is clicked.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            Delete(null);

            e.Handled = true;
        }

        /// <summary>
        /// Occurs when selection is changed in layout editor atoms panel.
        /// </summary>
        private void SelectedLayoutObjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectedLayoutObjects.SelectedItem != null)
            {
                // LoadedEnded is switched off while the workspace selects the object and on again
                // afterwards; RefreshLayoutPresets sets the same flag once loading finishes.
                LayoutComponent selectedLayoutComponent = LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].LayoutComponent;
                selectedLayoutComponent.LoadedEnded = false;
                workspace.SelectObject(selectedLayoutComponent);
                selectedLayoutComponent.LoadedEnded = true;
            }
        }

        /// <summary>
        /// Occurs when pan button is clicked.
        /// </summary>
        private void ButtonPanMode_Click(object sender, RoutedEventArgs e)
        {
            // The three mode buttons act as a group: each handler sets the workspace's static
            // operation mode and checks only its own button.
            Workspace._operationMode = OperationMode.Pan;

            this.buttonTransform.IsChecked = false;
            this.buttonSelect.IsChecked = false;
            this.buttonPanMode.IsChecked = true;
        }

        /// <summary>
        /// Occurs when select button is clicked.
        /// </summary>
        private void buttonSelect_Click(object sender, RoutedEventArgs e)
        {
            // Select mode hides both the scale and the rotate handles.
            Workspace._operationMode = OperationMode.Select;
            workspace._rotateVisualControl.HideTransformControl();
            workspace._scaleVisualControl.HideTransformControl();

            this.buttonTransform.IsChecked = false;
            this.buttonSelect.IsChecked = true;
            this.buttonPanMode.IsChecked = false;
        }

        /// <summary>
        /// Occurs when transform button is clicked.
        /// </summary>
        private void buttonTransform_Click(object sender, RoutedEventArgs e)
        {
            // Transform mode resets the transform state and always shows the scale handles; the
            // rotate handles appear only when IsRotationEnabled, which ApplyObjectRestrictions
            // sets from the rotation atom.
            Workspace._operationMode = OperationMode.Transform;
            Workspace._state = ObjectTransformState.None;


            this.buttonTransform.IsChecked = true;
            this.buttonSelect.IsChecked = false;
            this.buttonPanMode.IsChecked = false;


            workspace._scaleVisualControl.ShowTransformControl();

            if (IsRotationEnabled)
            {
                workspace._rotateVisualControl.ShowTransformControl();
            }
        }

        /// <summary>
        /// Occurs when reset mode is clicked.
        /// </summary>
        private void ButtonResetMode_Click(object sender, RoutedEventArgs e)
        {
            // Zooms the page out and resets its pan.
            workspace.ZoomOutPage();
            workspace.ResetPagePan();   
        }

        /// <summary>
        /// Occurs when key is pressed on any of the three buttons.
        /// </summary>
        private void buttonShow_KeyDown(object sender, KeyEventArgs e)
        {
            // Space presses are marked handled so no later KeyDown handler on the route acts on
            // them.
            if (e.Key == Key.Space)
                e.Handled = true;
        }
        
        /// <summary>
        /// Occurs when undo button is clicked.
        /// </summary>
		private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            // ActionIndex points at the last applied action. Undo replays it in undo mode under
            // the undo flag, moves the index back and selects the affected object: with three
            // actions and index 2, action 2 is reverted and the index becomes 1. At -1 nothing
            // happens.
            if (workspace.ActionIndex >= 0)
            {
                undo = true;
                Action action = workspace.ActionList[workspace.ActionIndex];
                action.PerformAction(ActionType.Undo);
                workspace.ActionIndex -= 1;
                workspace.SelectObject(action.LayoutComponent);
                CheckActionIndex();
                undo = false;
            }
        }

        /// <summary>
        /// Occurs when redo button is clicked.
        /// </summary>
        private void RedoButton_Click(object sender, RoutedEventArgs e)
        {
            // Redo applies the action after ActionIndex and advances the index before
            // PerformAction runs, so from index 1 of three it replays action 2 and ends at 2; at
            // the end of the list nothing happens.
            if (workspace.ActionIndex + 1 < workspace.ActionList.Count)
            {
                redo = true;

                Action action = workspace.ActionList[workspace.ActionIndex + 1];

                workspace.ActionIndex += 1;

                action.PerformAction(ActionType.Redo);

                CheckActionIndex();
                workspace.SelectObject(action.LayoutComponent);
                redo = false;
            }
        }

        /// <summary>
        /// Checks actions index
        /// </summary>
        public void CheckActionIndex()
        {
            // Undo is enabled whenever an action has been applied, redo whenever actions exist
            // after the index. An empty history has index -1 and Count - 1 of -1, so both are
            // disabled.
            if (workspace.ActionIndex < 0)
            {
                undoButton.IsEnabled = false;
            }
            else
            {
                undoButton.IsEnabled = true;
            }

            if (workspace.ActionIndex == workspace.ActionList.Count - 1)
            {
                redoButton.IsEnabled = false;

            }
            else
            {
                redoButton.IsEnabled = true;
            }
        }

        public void SaveAllTransforms()
        {
            // Asks the workspace to store the current transforms of every listed object in its
            // component; SaveTransformsForLayouts raises this through its handler.
            foreach (LayoutItemTemplate item in LayoutEditorComponents)
                workspace.SaveTransformsInComponents(item.LayoutComponent);
        }

        public void BordersSelectionsAtom_PresetSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Acts only with a selected object and outside a refresh; the workspace's border width
            // always follows the chosen border.
            if (selectedLayoutObjects.SelectedItem != null && !this._refresh)
            {
                BordersPreset selectedBorder = BorderComponent.SelectedPreset as BordersPreset;
                LayoutComponent selectedLayoutComponent = (selectedLayoutObjects.SelectedItem as LayoutItemTemplate).LayoutComponent;

                workspace.SelectedBorderWidth = selectedBorder.BorderWidth;

                //is selected border applied to object
                if (!this._refresh && !undo && !redo && !selectedLayoutComponent._modifyInWorkspace && 
                    selectedLayoutComponent.CurrentPreset.References.ContainsKey("border") &&
                     selectedLayoutComponent.CurrentPreset.References["border"].Count > 0 &&
                     (selectedLayoutComponent.CurrentPreset.References["border"][0] as BordersPreset).Id != selectedBorder.Id)
                {
                    // A change is recorded and applied only for a user change, not a replay or a
                    // workspace edit, and only when the object already has a border different from
                    // the chosen one; objects without a border keep none. The action keeps the
                    // previous border for undo.
                    ChangeBorderAction action = new ChangeBorderAction()
                    {
                        LayoutEditor = this,
                        LayoutComponent = selectedLayoutComponent,
                        //remove border for previous selected component
                        PreviousUseBorder = true,
                        //add border for current selected component
                        UseBorder = true,
                        PreviousBorder = selectedLayoutComponent.CurrentPreset.References.ContainsKey("border") && selectedLayoutComponent.CurrentPreset.References["border"].Count > 0 ?
                            selectedLayoutComponent.CurrentPreset.References["border"][0] as BordersPreset : null,
                        Border = selectedBorder //location to manage your selected border preset
                    };

                    if (!workspace.SelectedComponentPreviousUseBorder)
                    {
                        workspace.SelectedComponentPreviousUseBorder = true;                       
                    }

                    workspace.AddAction(action);
                    CheckActionIndex();

                    // The reference is swapped first, then the workspace draws the border and the
                    // pre-modify notification is raised.
                    ChangeBorderReference(selectedBorder, selectedLayoutComponent);

                    //adds borer on layout component
                    workspace.AddBorder(selectedLayoutComponent);
                    selectedLayoutComponent.OnPreModify();
                }
            }
        }

        private void NameAtom_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Every name update raises the pre-modify notification; an undo step is added only
            // outside replays and workspace edits, and only when the last recorded action is not
            // already a rename of this object, so typing several characters gives one
            // RenameAction.
            if (selectedLayoutObjects != null && selectedLayoutObjects.Items.Count > 0 && selectedLayoutObjects.SelectedIndex >= 0)
            {
                LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].LayoutComponent.OnPreModify();

                if (!undo && !redo && !LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].LayoutComponent._modifyInWorkspace)
                {
                    if (workspace.ActionList.Count <= 0 || !(workspace.ActionList[workspace.ActionList.Count - 1] is RenameAction) ||
                        workspace.ActionList[workspace.ActionList.Count - 1].LayoutComponent != LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].LayoutComponent) //insert action
                    {
                        // PreviousName is taken from the text box at this update;
                        // NameAtom_LostFocus later sets NewName on the last RenameAction.
                        RenameAction renameAction = new RenameAction()
                        {
                            LayoutComponent = LayoutEditorComponents[selectedLayoutObjects.SelectedIndex].LayoutComponent,
                            PreviousName = (e.OriginalSource as TextBox).Text
                        };

                        workspace.AddAction(renameAction);
                        CheckActionIndex();
                    }
                }
            }
        }

        /// <summary>
        /// Bubbling routed event registered with BorderSelectionAtom as owner;
        /// BordersSelectionsAtom_NewButtonClick re-raises the atom's event under it so handlers can
        /// be attached on this control.
        /// </summary>
        public static readonly RoutedEvent BorderNewButtonClickEvent = 
            EventManager.RegisterRoutedEvent("BorderNewButtonClick", RoutingStrategy.Bubble, 
                typeof(RoutedEventHandler), typeof(NovaPDFComponent.BordersComponentNamespace.BorderSelectionAtom));

        /// <summary>
        /// Gets or sets indicating if SDK values are shown
        /// </summary>
        /// <value>if SDK values are shown</value>
        public static bool ShowSDKValues = false;

        /// <summary>
        /// Occurs when border new button is clicked
        /// </summary>
        public event RoutedEventHandler BorderNewButtonClick
        {
            // Routed-event wrapper over AddHandler and RemoveHandler for the registered event.
            add { AddHandler(BorderNewButtonClickEvent, value); }
            remove { RemoveHandler(BorderNewButtonClickEvent, value); }
        }

        private void BordersSelectionsAtom_NewButtonClick(object sender, RoutedEventArgs e)
        {
            // Switches the incoming arguments to this control's event and raises them from here.
            e.RoutedEvent = BorderNewButtonClickEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// Occurs when new button is clicked
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">routed event arguments</param>
        private void BordersSelectionsAtom_NewButtonClick_1(object sender, RoutedEventArgs e)
        {
            // Sends an object request for the borders component with the selected border; the New
            // and Manage handlers differ only in the boolean, true for New.
            this.LayoutEditorData.SendObjectRequest(this.BorderComponent.GUID, this.BorderComponent.SelectedPreset, true, "profile/content/layout/border");
        }

        private void BordersSelectionsAtom_ManageButtonClick(object sender, RoutedEventArgs e)
        {
            this.LayoutEditorData.SendObjectRequest(this.BorderComponent.GUID, this.BorderComponent.SelectedPreset, false, "profile/content/layout/border");
        }

        private void ButtonTextWTM_NewButtonClick(object sender, RoutedEventArgs e)
        {
            // The watermark, overlay and signature New and Manage handlers send the component's
            // GUID with no preset; only the boolean, true for New, and the object path differ.
            this.LayoutEditorData.SendObjectRequest(this.TextWTMsComponent.GUID, null, true, "text watermark");
        }

        private void ButtonTextWTM_ManageButtonClick(object sender, RoutedEventArgs e)
        {
            this.LayoutEditorData.SendObjectRequest(this.TextWTMsComponent.GUID, null, false, "text watermark");
        }

        private void ButtonImageWTM_NewButtonClick(object sender, RoutedEventArgs e)
        {
            this.LayoutEditorData.SendObjectRequest(this.ImageWTMsComponent.GUID, null, true, "image watermark");
        }

        private void ButtonImageWTM_ManageButtonClick(object sender, RoutedEventArgs e)
        {
            this.LayoutEditorData.SendObjectRequest(this.ImageWTMsComponent.GUID, null, false, "image watermark");
        }

        private void ButtonOverlays_NewButtonClick(object sender, RoutedEventArgs e)
        {
            this.LayoutEditorData.SendObjectRequest(this.OverlaysComponent.GUID, null, true, "overlay");
        }

        private void ButtonOverlays_ManageButtonClick(object sender, RoutedEventArgs e)
        {
            this.LayoutEditorData.SendObjectRequest(this.OverlaysComponent.GUID, null, false, "overlay");
        }

        private void ButtonSignatures_NewButtonClick(object sender, RoutedEventArgs e)
        {
            this.LayoutEditorData.SendObjectRequest(this.SignaturesComponent.GUID, null, true, "signature");
        }

        private void ButtonSignatures_ManageButtonClick(object sender, RoutedEventArgs e)
        {
            this.LayoutEditorData.SendObjectRequest(this.SignaturesComponent.GUID, null, false, "signature");
        }

        private void LockButton_Click(object sender, RoutedEventArgs e)
        {
            //check level of layout component
            if (selectedLayoutObjects.SelectedIndex > -1)
            {
                // Gives the selected watermark a preset of its own: a preset is loaded by the
                // current preset's Id, marked temporary, given a new Id and put in the old
                // preset's place for this object.
                int selectedIndex = selectedLayoutObjects.SelectedIndex;
                
                Preset p = LayoutEditorComponents[selectedIndex].ActualPreset;
                Preset savedCopy = LayoutEditorData.LoadPresetById(p.Id);

                savedCopy.IsTemporary = true;
                savedCopy.Id = Guid.NewGuid();

                LayoutEditorComponents[selectedIndex].ActualPreset = savedCopy;

                // This placement's layout is unlinked from the old profile reference, which is
                // dropped once it has no layouts left, and the new preset is added to the profile;
                // any non-image preset is handled as a text watermark, matching EnableSideButtons,
                // which enables the lock only for the two watermark kinds.
                if (p is ImageWatermarksPreset)
                {
                    for (int i = 0; i < CurrentProfile.References["image watermark"].Count; i++)
                    {
                        if (CurrentProfile.References["image watermark"][i].Id == p.Id)
                        {
                            foreach (LayoutsPreset lp in CurrentProfile.References["image watermark"][i].References["layout"])
                            {
                                if (lp.Id == LayoutEditorComponents[selectedIndex].LayoutComponent.CurrentPreset.Id)
                                {
                                    CurrentProfile.References["image watermark"][i].RemoveReference("layout", lp);

                                    if (CurrentProfile.References["image watermark"][i].References["layout"].Count == 0)
                                        CurrentProfile.RemoveReference("image watermark", CurrentProfile.References["image watermark"][i]);

                                    break;
                                }
                            }
                        }
                    }

                    CurrentProfile.References["image watermark"].Add(savedCopy);
                }
                else
                {
                    for (int i = 0; i < CurrentProfile.References["text watermark"].Count; i++)
                    {
                        if (CurrentProfile.References["text watermark"][i].Id == p.Id)
                        {
                            foreach (LayoutsPreset lp in CurrentProfile.References["text watermark"][i].References["layout"])
                            {
                                if (lp.Id == LayoutEditorComponents[selectedIndex].LayoutComponent.CurrentPreset.Id)
                                {
                                    CurrentProfile.References["text watermark"][i].RemoveReference("layout", lp);

                                    if (CurrentProfile.References["text watermark"][i].References["layout"].Count == 0)
                                        CurrentProfile.RemoveReference("text watermark", CurrentProfile.References["text watermark"][i]);

                                    break;
                                }
                            }
                        }
                    }

                    CurrentProfile.References["text watermark"].Add(savedCopy);
                }

                // The new preset takes over the same layout preset, so the object keeps its
                // placement.
                savedCopy.AddReference("layout", LayoutEditorComponents[selectedIndex].LayoutComponent.CurrentPreset);

                LayoutEditorComponents[selectedIndex].LayoutComponent.OnPreModify();

                // The lock button is disabled and a Locked change is raised on the item.
                ButtonLock.IsEnabled = false;

                LayoutEditorComponents[selectedIndex].NotifyPropertyChanged("Locked");
            }
        }

        #region EDITOR RESTRICTION
        /// <summary>
        /// Applies layout editor restrictions
        /// </summary>
        private void ApplyEditorRestrictions()
        {
            // Fetches the restrictions for the editor itself and applies them to the seven toolbar
            // atoms, each decided by ApplyAtomRestriction.
            if (_layoutEditorBehaviors == null)
            {
                _layoutEditorBehaviors = new Dictionary<string, AtomBehavior>();
            }
            else
            {
                _layoutEditorBehaviors.Clear();
            }
            // The fetched map replaces the one just created or cleared.
            _layoutEditorBehaviors = LayoutEditorData.LayoutEditorRestriction("layout editor");

            ApplyAtomRestriction(_layoutEditorBehaviors, ButtonForms);
            ApplyAtomRestriction(_layoutEditorBehaviors, ButtonOrientation);
            ApplyAtomRestriction(_layoutEditorBehaviors, ButtonTextWTM);
            ApplyAtomRestriction(_layoutEditorBehaviors, ButtonImageWTM);
            ApplyAtomRestriction(_layoutEditorBehaviors, ButtonOverlays);
            ApplyAtomRestriction(_layoutEditorBehaviors, ButtonSignatures);
            ApplyAtomRestriction(_layoutEditorBehaviors, ButtonLock);
        }

        /// <summary>
        /// Applies restrictions for object
        /// </summary>
        /// <param name="type">dropdown item type</param>
        public void ApplyObjectRestrictions(DropDownItemsType type)
        {
            // Fetches the restriction map for the given object type's layout path; for any other
            // type the map stays empty after the clear, so every atom gets the default behaviour.
            if (_objectBehaviors == null)
            {
                _objectBehaviors = new Dictionary<string, AtomBehavior>();
            }
            else
            {
                _objectBehaviors.Clear();
            }
            
            if (type == DropDownItemsType.ImageWatermark)
            {
                _objectBehaviors = LayoutEditorData.LayoutEditorRestriction("profile/image watermark/layout");
            }
            else if (type == DropDownItemsType.TextWatermark)
            {
                _objectBehaviors = LayoutEditorData.LayoutEditorRestriction("profile/text watermark/layout");
            }
            else if (type == DropDownItemsType.Overlay)
            {
                _objectBehaviors = LayoutEditorData.LayoutEditorRestriction("profile/overlay/layout");
            }
            else if (type == DropDownItemsType.Signature)
            {
                _objectBehaviors = LayoutEditorData.LayoutEditorRestriction("profile/signature/layout");
            }

            ApplyAtomRestriction(_objectBehaviors, NameAtom);
            ApplyAtomRestriction(_objectBehaviors, AnchorsAtom);
            ApplyAtomRestriction(_objectBehaviors, AspectRatioAtom);
            ApplyAtomRestriction(_objectBehaviors, StretchingAtom);
            ApplyAtomRestriction(_objectBehaviors, SizeAtom);
            ApplyAtomRestriction(_objectBehaviors, RotationAtom);
            ApplyAtomRestriction(_objectBehaviors, UseBordersAtom);

            ApplyAtomRestriction(_objectBehaviors, MeasurementUnitAtom);
            ApplyAtomRestriction(_objectBehaviors, PagesAtom);
            ApplyAtomRestriction(_objectBehaviors, FirstPageAtom);
            ApplyAtomRestriction(_objectBehaviors, LastPageAtom);
            ApplyAtomRestriction(_objectBehaviors, AllPagesAtom);
            ApplyAtomRestriction(_objectBehaviors, OddPagesAtom);
            ApplyAtomRestriction(_objectBehaviors, EvenPagesAtom);

            // The rotation flag and handles follow the rotation atom: unavailable hides the rotate
            // handles, while an available atom in transform mode sets the flag and shows both
            // handle sets; in other modes the flag keeps its value. Scaling needs both anchors and
            // size, translation needs anchors.
            if (!RotationAtom.Behavior.IsAvailable)
            {
                IsRotationEnabled = false;
                workspace._rotateVisualControl.HideTransformControl();
            }
            else if (Workspace._operationMode == OperationMode.Transform)
            {
                IsRotationEnabled = true;
                workspace._scaleVisualControl.ShowTransformControl();
                workspace._rotateVisualControl.ShowTransformControl();
            }

            if (!AnchorsAtom.Behavior.IsAvailable || !SizeAtom.Behavior.IsAvailable)
            {
                IsScaleEnabled = false;
            }
            else
            {
                IsScaleEnabled = true;
            }

            if (!AnchorsAtom.Behavior.IsAvailable)
            {
                IsTranslationEnabled = false;
            }
            else
            {
                IsTranslationEnabled = true;
            }
        }

        /// <summary>
        /// Applies atom restrictions
        /// </summary>
        /// <param name="behaviors">atom behaviors</param>
        /// <param name="atom">atom to apply restrictions for</param>
        private void ApplyAtomRestriction(Dictionary<string, AtomBehavior> behaviors, Atom atom)
        {
            // An empty map gives every atom the default: available, visible and not collapsible.
            // Otherwise the atom's entry is looked up by its Name, and an atom without an entry is
            // left exactly as it was.
            if (behaviors.Count == 0)
            {
                //Default behavior
                atom.Behavior = new AtomBehavior()
                {
                    IsAvailable = true,
                    IsCollapsable = false,
                    IsVisible = true
                };
            }
            else
            {
                bool found = false;

                foreach (KeyValuePair<string, AtomBehavior> item in behaviors)
                {
                    if (item.Key == atom.Name)
                    {
                        atom.Behavior = item.Value;
                        found = true;
                        break;
                    }
                }

                if (!found)
                    return;
            }

            // Unavailable atoms are disabled, and invisible ones are Hidden, keeping their layout
            // space, rather than Collapsed.
            atom.Enable(atom.Behavior.IsAvailable);
            atom.Visibility = atom.Behavior.IsVisible ? Visibility.Visible : Visibility.Hidden;
            atom.Collapse(atom.Behavior.IsCollapsable);
        }
        #endregion

        private void NameAtom_LostFocus(object sender, RoutedEventArgs e)
        {
            // Completes the rename started in NameAtom_SourceUpdated by storing the box's text as
            // NewName on the last action, when that action is a rename.
            if (workspace.ActionList.Count > 0 && workspace.ActionList[workspace.ActionList.Count - 1] is RenameAction)
                (workspace.ActionList[workspace.ActionList.Count - 1] as RenameAction).NewName = (e.OriginalSource as TextBox).Text;
        }

        private void SliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The zooming flag blocks nested zooms while PageZoom runs, a change from 0 is
            // skipped, and shouldZoom blocks changes during construction. The factor is the change
            // in percent over 100: 100 to 150 gives 0.5 and 150 to 100 gives -0.5, applied around
            // the page centre.
            if (!(workspace.zooming) && e.OldValue != 0 && shouldZoom)
			{
                workspace.zooming = true;

                double fact = (e.NewValue - e.OldValue) / 100;                            
                workspace.PageZoom(fact, new Point(workspace.PageWidth / 2, workspace.PageHeight / 2), true);
                workspace.zooming = false;
            }
        }

        public void SetLinkButtonVisibility(bool isVisible)
        {
            // Searches the borders atom's StackPanel content for the buttons named NewButton and
            // ManageButton and hides both.
            StackPanel panel = this.BordersSelectionsAtom.Content as StackPanel;

            Button btn1 = FindVisualChildByName<Button>(panel, "NewButton");
            btn1.Visibility = System.Windows.Visibility.Hidden;

            Button btn2 = FindVisualChildByName<Button>(panel, "ManageButton");
            btn2.Visibility = System.Windows.Visibility.Hidden;
        }

        public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            // Depth-first search below parent for the first element with the given Name: children
            // are checked in order and each child's subtree is searched before the next sibling.
            // An element with the name but of another type ends the search with null, as does no
            // match at all.
            int childCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                string controlName = child.GetValue(FrameworkElement.NameProperty) as string;

                if (controlName == name)
                    return child as T;

                T result = FindVisualChildByName<T>(child, name);

                if (result != null)
                    return result;
            }

            return null;
        }

        public void ScaleZoomLevel(double percent)
        {
            // Multiplies the slider value, so 100 with 1.2 becomes 120, and
            // SliderZoom_ValueChanged then zooms by 0.2.
            this.sliderZoom.Value *= percent;
        }        

        #endregion        
    }
}
