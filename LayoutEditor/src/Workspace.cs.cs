/*
 * Shows the editable page as a WPF control: each layout object's preview grid sits on a page that
 * zooms and pans, and the user selects objects and moves, rotates or scales them with mouse
 * handles. PreviewData ties each grid to its LayoutComponent and border rectangle. Form size and
 * orientation changes can rescale relative object sizes so that their absolute size is kept.
 * Redraw receives component property changes and turns them into undo entries through AddAction,
 * except while undo or redo replays or _modifyInWorkspace marks the change. A handle or object
 * drag opens an entry on mouse-down, applies deltas on each move, and completes or discards the
 * entry on mouse-up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using NovaPDFComponent.BordersComponentNamespace;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFUtils.NovaUtil;
using System.Windows.Shapes;
using System.Windows.Input;
using NovaPDFComponent.ContentComponentNamespace;
using NovaPDFComponent.OverlaysComponentNamespace;
using NovaPDFComponent.ImageWatermarksComponentNamespace;
using NovaPDFComponent.TextWatermarksComponentNamespace;
using NovaPDFComponent.SignaturesComponentNamespace;
using NovaPDFUtils.NovaCustomControls;
using System.Windows.Threading;
using WAFramework;

namespace LayoutEditor
{
	public partial class Workspace : UserControl, INotifyPropertyChanged
	{
		// Object Transformation relatives
		public static ObjectTransformState _state = ObjectTransformState.None;
		/// <summary>
		/// Static, so it is shared by every Workspace instance. In Pan mode a left-button drag pans
		/// the page. In Transform mode the object handlers select and transform objects, and
		/// holding Space turns a drag into a pan instead. The mouse handlers read it on each event,
		/// so a change made during a drag takes effect on the next move.
		/// </summary>
		public static OperationMode _operationMode = OperationMode.Transform;
		/// <summary>
		/// Preview grid of the current selection, or null when nothing is selected. The drag
		/// handlers capture the mouse on it, and BoundingRectangleTimer_Tick stops the outline
		/// animation once it is null. SelectObject, the object mouse-down handler,
		/// AddNewObjectPreview and ReplaceObject all assign it, so rebuilding a preview can change
		/// it as a side effect.
		/// </summary>
		private GridContainer _selectedObject;
		/// <summary>
		/// The owning editor, which provides the zoom slider, the component list, the undo and redo
		/// flags and the editing rights. The constructor does not set it, so it must be assigned
		/// before any mouse, zoom or form method runs. Of the methods in this class,
		/// SetFormWithOrientation alone checks it for null.
		/// </summary>
		public LayoutEditorControl _layoutEditor;
		/// <summary>
		/// Component of the current selection, paired with _selectedObject. It stays null until the
		/// first selection. The aspect-ratio tick, DrawRectangle, AddVisualControls and the outline
		/// refresh at the end of Redraw dereference it, so those paths assume an object has already
		/// been selected.
		/// </summary>
		public LayoutComponent _selectedComponent;
		/// <summary>
		/// Black dashed selection outline. Because it is static, all Workspace instances share one
		/// rectangle. DrawRectangle creates it on first use, registers it by name and adds it to
		/// the page. Later calls resize and move it, and put it back on the page if it has been
		/// removed.
		/// </summary>
		public static Rectangle _boundingRectangle;
		/// <summary>
		/// White counterpart of _boundingRectangle. It is drawn at the same size and position with
		/// a complementary dash pattern, but unlike the black one it belongs to a single instance.
		/// </summary>
		private Rectangle _boundingWhiteRectangle;
		/// <summary>
		/// Scale handle ellipse that started the current scale drag. Its Name is passed to
		/// Utils.Scale and stored as ScaleAction.SenderName, and its Cursor becomes the override
		/// cursor for the rest of the drag.
		/// </summary>
		public Ellipse _scaleEllipse;
		/// <summary>
		/// The three handle controls are created once in the constructor and reused for every
		/// selection. AddVisualControls adds them to the page the first time, and it rebinds the
		/// scale control to each new selection that is not stretchable.
		/// </summary>
		public ScaleVisualControl _scaleVisualControl;
		public RotateVisualControl _rotateVisualControl;
		public TranslateVisualControl _translateVisualControl;
		/// <summary>
		/// Double.MinValue marks "no drag in progress". Mouse-up on a selected object resets both
		/// coordinates to it.
		/// </summary>
		public double _mouseOldPositionX = Double.MinValue;
		public double _mouseOldPositionY = Double.MinValue;
		/// <summary>
		/// Latest pointer position in Page coordinates. SelectedObjectMouseMove sets it at the
		/// start of each move and copies it into the old position at the end, so the next move
		/// works from this point.
		/// </summary>
		public double _mouseNewPositionX;
		public double _mouseNewPositionY;
		/// <summary>
		/// Parameters of the running aspect-ratio snap. Redraw creates a new instance each time
		/// locking the aspect ratio requires a size change, and AspectRatioAnimationTimer_Tick
		/// advances its CallIndex on every tick.
		/// </summary>
		private AnimationData _animation;
		/// <summary>
		/// Drives the aspect-ratio snap. The constructor leaves its interval unset. Redraw sets the
		/// interval from AnimationData.Period (25 ms) before each Start, and the tick handler stops
		/// the timer once the animated value reaches ToValue.
		/// </summary>
		private DispatcherTimer _timer;
		/// <summary>
		/// Static form height, stored in thousandths of a millimetre: every conversion to DIP
		/// divides by 1000 first, so 297000 becomes 297 mm. It is shared by all Workspace
		/// instances.
		/// </summary>
		public static double _formHeight = 297000;
		/// <summary>
		/// Static form width in the same thousandths-of-a-millimetre unit, so 210000 is 210 mm.
		/// Relative sizes such as WidthView are fractions of this value.
		/// </summary>
		public static double _formWidth = 210000;

		/// <summary>
		/// Index 0..3 into the four-step marching-ants cycle driven by BoundingRectangleTimer_Tick.
		/// </summary>
		private int _boundingRectangleAnimationFlag;
		/// <summary>
		/// The four patterns are created once in the constructor and reused on every outline tick
		/// instead of being rebuilt each time.
		/// </summary>
		private DoubleCollection _boundingRectangleFirstDashArray;
		private DoubleCollection _boundingRectangleSecondDashArray;
		private DoubleCollection _boundingRectangleThirdDashArray;
		private DoubleCollection _boundingRectangleFourthDashArray;
        /// <summary>
        /// A single collection, shared by every dashed border rectangle that AddBorder builds.
        /// </summary>
        private DoubleCollection _borderDashArray;
		/// <summary>
		/// The first DrawRectangle call that creates the black rectangle also creates this timer,
		/// gives it a 350 ms interval and starts it. It is null until then, which is why
		/// SelectObject checks it before restarting it.
		/// </summary>
		private DispatcherTimer _rectTimer;

		// Workspace zoom and pan relatives
		private ScaleTransform _pageZoom;
		/// <summary>
		/// The field holds the pan transform that the constructor puts into the group. The pan and
		/// zoom handlers look the TranslateTransform up in PageWithMargins' group each time and do
		/// not read this field.
		/// </summary>
		private TranslateTransform _pagePan;
		/// <summary>
		/// WPF applies a TransformGroup's children in order. The page is therefore scaled first,
		/// and the scaled result is then shifted by the pan offset.
		/// </summary>
		private TransformGroup _pageTransforms;
		private Point zoomOldPosition;
		private Point zoomNewPosition;
		public bool zooming;
		/// <summary>
		/// Pan translation at the moment the drag began. PageMouseMove adds the pointer's
		/// displacement to it.
		/// </summary>
		private Point _pageOriginPoint;
		/// <summary>
		/// Pointer position relative to the Workspace at the moment the pan drag began.
		/// </summary>
		private Point _pageStartingPoint;

		//Selected Component Previous Values
		public bool SelectedComponentPreviousUseBorder;
		/// <summary>
		/// Border position when the object was selected. Redraw records it as the old value of a
		/// ChangeBorderPositionAction and then replaces it with the new one, so consecutive
		/// position changes chain.
		/// </summary>
		private ComboData _selectedComponentPreviousBorderPosition;
		/// <summary>
		/// Page distribution choice when the object was selected, refreshed by
		/// SetPreviousPageSelection. Redraw's PagesDistribution branch uses it first as the old
		/// value and then, after the refresh, as the new one.
		/// </summary>
		private Pages _selectedComponentPreviousPageSelection;
		/// <summary>
		/// Range text that belongs to Pages.Ranges. Redraw reads it only when the stored selection
		/// is Ranges, and otherwise records null.
		/// </summary>
		private string _selectedComponentPreviousPagesRanges;

        //Converter relative data
        private ConvertorParameter _saveTransformInComponentParameter;

		/// <summary>
		/// Click radius in DIP around a scale handle. CheckMouseClickLocation compares it
		/// inclusively with the straight-line distance from the handle's centre. The rotate radius
		/// below is larger, but it is tested only after no scale handle matched.
		/// </summary>
		public readonly double MAX_DISTANCE_TO_SCALE_CONTROL = 20.0;
		public readonly double MAX_DISTANCE_TO_ROTATE_CONTROL = 50.0;
		/// <summary>
		/// Handle sizes before zoom compensation. PageZoom passes them to SetVisualControlSize
		/// together with the inverse page scale.
		/// </summary>
		public readonly double SCALE_VISUAL_CONTROL_SIZE = 10;
		public readonly double ROTATE_VISUAL_CONTROL_SIZE = 25;

		/// <summary>
		/// -1 means no aspect-ratio animation is pending. Otherwise it holds an
		/// AspectRatioAnimation value cast to int, and Redraw sets it back to -1 once the animation
		/// is started.
		/// </summary>
		private int _propertyToModify = -1;

        /// <summary>
        /// Backing fields for the anchor types. Both are bound into each transform MultiBinding
        /// built by CreateBinding and passed to Utils.GetObjectPosition, so a change notification
        /// on either re-runs the transform converter for each bound element.
        /// </summary>
        private HorizontalAnchorType _horizontalAnchorTypeView;
        private VerticalAnchorType _verticalAnchorTypeView;

        /// <summary>
        /// Margins of the current form, in the same thousandths of a millimetre as the form size.
        /// SetFormWithOrientation and SetNewForm set it, and it raises no change notification.
        /// </summary>
        public Thickness FormMargin { get; set; }

        /// <summary>
        /// Width of the border that AddBorder built most recently, in preset units that AddBorder
        /// divides by 1000 before converting from millimetres to DIP. The whole Workspace has one
        /// value. It feeds the size and transform bindings of borders and handles, so it reflects
        /// whichever border was built last.
        /// </summary>
        public double SelectedBorderWidth { get; set; }

        /// <summary>
        /// Undo/redo history, oldest first. ActionIndex points at the last applied entry and is -1
        /// when nothing is applied.
        /// </summary>
        public List<Action> ActionList { get; set; }

        /// <summary>
        /// Index into ActionList of the last applied entry. AddAction moves it to the newest entry,
        /// and the object mouse-up handler decrements it when it discards an empty drag entry.
        /// </summary>
        public int ActionIndex { get; set; }

        /// <summary>
        /// One entry per object on the page, pairing its preview grid, component and border.
        /// AddNewObjectPreview appends entries and RemoveObject removes them. The lookup helpers at
        /// the end of the class scan this list linearly with Equals and return the first match.
        /// </summary>
        public List<PreviewData> PreviewData { get; set; }

        /// <summary>
        /// Width of the printable page in DIP. The setter notifies bindings. Code in this class
        /// that writes Page.Width directly, such as SetNewForm, raises no PageWidth notification.
        /// </summary>
        public double PageWidth
        {
            get
            {
                return Page.Width;
            }
            set
            {
                Page.Width = value;
                OnPropertyChanged("PageWidth");
            }
        }

        /// <summary>
        /// Height counterpart of PageWidth. Direct writes to Page.Height likewise raise no
        /// notification.
        /// </summary>
        public double PageHeight
        {
            get
            {
                return Page.Height;
            }
            set
            {
                Page.Height = value;
                OnPropertyChanged("PageHeight");
            }
        }

        /// <summary>
        /// Instance wrapper over the static _formWidth, in thousandths of a millimetre. Setting it
        /// changes the value for every Workspace, but only this instance raises FormWidth. Direct
        /// writes to _formWidth elsewhere in the class raise nothing.
        /// </summary>
        public double FormWidth
        {
            get
            {
                return _formWidth;
            }
            set
            {
                _formWidth = value;
                OnPropertyChanged("FormWidth");
            }
        }

        /// <summary>
        /// Height counterpart of FormWidth, backed by the static _formHeight.
        /// </summary>
        public double FormHeight
        {
            get
            {
                return _formHeight;
            }
            set
            {
                _formHeight = value;
                OnPropertyChanged("FormHeight");
            }
        }

        /// <summary>
        /// Setting this notifies the horizontal anchor type binding in each MultiBinding from
        /// CreateBinding. TransformConvertor then runs again for every object, border and handle
        /// bound that way.
        /// </summary>
        public HorizontalAnchorType HorizontalAnchorTypeView
        {
            get
            {
                return _horizontalAnchorTypeView;
            }
            set
            {
                _horizontalAnchorTypeView = value;
                OnPropertyChanged("HorizontalAnchorTypeView");
            }
        }

        public VerticalAnchorType VerticalAnchorTypeView
        {
            get
            {
                return _verticalAnchorTypeView;
            }
            set
            {
                _verticalAnchorTypeView = value;
                OnPropertyChanged("VerticalAnchorTypeView");
            }
        }

        /// <summary>
        /// Builds the zoom and pan transform group, attaches the Workspace mouse handlers, creates
        /// the three handle controls and the aspect-ratio timer, and starts an empty undo history.
        /// The owning editor is not known at this point; _layoutEditor is assigned from outside.
        /// </summary>
        public Workspace()
        {
            // PageWithMargins, Page and the other named elements are declared in XAML and exist
            // only after InitializeComponent, so it must run before anything below uses them.
            InitializeComponent();
            
            // Starts empty. AddNewObjectPreview adds one entry per object.
            this.PreviewData = new List<PreviewData>();

            // Workspace zoom and pan
            _pageTransforms = new TransformGroup();
            // The ScaleTransform is added first and the TranslateTransform second.
            // PageZoom(double) reads Children[0] as the scale, so this order must not change.
            _pageZoom = new ScaleTransform();
            _pageTransforms.Children.Add(_pageZoom);
            _pagePan = new TranslateTransform();
            _pageTransforms.Children.Add(_pagePan);
            // The page and its margins zoom and pan together, so the margin frame stays aligned
            // with the page.
            PageWithMargins.RenderTransform = _pageTransforms; //Adding transformations to Page
            // These handlers are on the Workspace itself. Bubbling mouse events from the page and
            // from the object grids therefore reach them too, after the grids' own handlers have
            // run.
            MouseWheel += new MouseWheelEventHandler(PageMouseWheel);
            MouseLeftButtonDown += new MouseButtonEventHandler(PageMouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(PageMouseLeftButtonUp);
            MouseMove += new MouseEventHandler(PageMouseMove);

            // Object transform controls - Scale and Rotate
            _scaleVisualControl = new ScaleVisualControl();
            _rotateVisualControl = new RotateVisualControl();
            _translateVisualControl = new TranslateVisualControl();

            //ScaleVisualControl controls
            foreach (Ellipse e in _scaleVisualControl.ScaleControlLayer.Children)
            {
                e.MouseLeftButtonDown += new MouseButtonEventHandler(OnScaleControlsMouseLeftButtonDown);
            }

            //RotateVisualControl controls
            _rotateVisualControl.MouseLeftButtonDown +=
                new MouseButtonEventHandler(OnRotateControlsMouseLeftButtonDown);

            // Only the TranslateControls element of the translate handle starts a translate drag.
            _translateVisualControl.TranslateControls.MouseLeftButtonDown +=
                new MouseButtonEventHandler(OnTranslateControlsMouseLeftButtonDown);

            // _selectedComponent is still null here. The real data context is set when an object
            // is selected.
            _rotateVisualControl.DataContext = _selectedComponent;
            _scaleVisualControl.DataContext = _selectedComponent;

            //object selection rectangle animation
            _timer = new DispatcherTimer();
            // No interval is set here. Redraw sets it from the animation period just before
            // starting the timer.
            _timer.Tick += new EventHandler(AspectRatioAnimationTimer_Tick);

            // All four dash patterns repeat every 16 units, and each step shifts the pattern by 4.
            // Cycling through them makes the dashes appear to crawl along the rectangle.
            _boundingRectangleFirstDashArray = new DoubleCollection() { 8, 8 };
            _boundingRectangleSecondDashArray = new DoubleCollection() { 0, 4, 8, 4 };
            _boundingRectangleThirdDashArray = new DoubleCollection() { 0, 8, 8, 0 };
            _boundingRectangleFourthDashArray = new DoubleCollection() { 4, 8, 4, 0 };
            // Short dashes with longer gaps, used for borders whose style is Dashed.
            _borderDashArray = new DoubleCollection() { 2, 4 };

            // Undo history, oldest entry first.
            ActionList = new List<Action>();
            // -1 means no action has been applied yet, which matches an empty ActionList.
            ActionIndex = -1;
            zooming = false;
        }

        /// <summary>
        /// One animation step for the aspect-ratio snap. The width or height is shrunk toward
        /// ToValue, and the bounding rectangle and anchors are recomputed after each step.
        /// </summary>
        private void AspectRatioAnimationTimer_Tick(object sender, EventArgs e)
        {
            // While _modifyInWorkspace is true, Redraw records no undo entries for the property
            // changes made below. It must be cleared again at the end of the method.
            _selectedComponent._modifyInWorkspace = true;

            // The bounding size before this step is captured first. It is needed to work out how
            // much the box shrank, so the anchors can be moved by half of that.
            double boundingRectangleWidth = _selectedComponent.BoundingRectangleWidthView;
            double boundingRectangleHeight = _selectedComponent.BoundingRectangleHeightView;

            // CallIndex is raised before the value is read, so the first tick reads step 1 rather
            // than step 0.
            _animation.CallIndex += 1;
            double nextValue = _animation.GetNextValue();

            // A negative value is treated as "no step" and leaves the component untouched for this
            // tick.
            if (nextValue >= 0)
            {
                if (_animation.PropertyToModify == (int)AspectRatioAnimation.RelativeWidth)
                {
                    _selectedComponent.WidthView = _animation.GetNextValue();
                    // The animation only ever shrinks the value, because Redraw always targets the
                    // smaller side. Reaching or passing ToValue ends it, and any overshoot is
                    // clamped back to exactly ToValue.
                    if (_selectedComponent.WidthView <= _animation.ToValue)
                    {
                        // Stopping the timer does not end this tick. The bounding box, outline and
                        // anchors below are still updated for the final, clamped value.
                        _timer.Stop();
                        if (_selectedComponent.WidthView < _animation.ToValue)
                        {
                            _selectedComponent.WidthView = _animation.ToValue;
                        }
                    }
                }
                else
                {
                    _selectedComponent.HeightView = _animation.GetNextValue();
                    if (_selectedComponent.HeightView <= _animation.ToValue)
                    {
                        _timer.Stop();
                        if (_selectedComponent.HeightView < _animation.ToValue)
                        {
                            _selectedComponent.HeightView = _animation.ToValue;
                        }
                    }
                }

                // The bounding box of the rotated object in DIP. Relative sizes are multiplied by
                // the page size first, e.g. 0.5 × 600 DIP = 300 DIP.
                _selectedComponent.BoundingRectangleWidthView =
                    Utils.GetBoundingRectangleWidth(
                        _selectedComponent.WidthView * this.Page.Width,
                        _selectedComponent.HeightView * this.Page.Height,
                        _selectedComponent.RotationView);
                _selectedComponent.BoundingRectangleHeightView =
                    Utils.GetBoundingRectangleHeight(
                        _selectedComponent.WidthView * this.Page.Width,
                        _selectedComponent.HeightView * this.Page.Height,
                        _selectedComponent.RotationView);

                // The tick works on _selectedComponent, not on the component Redraw was notified
                // about, so the snap relies on the changed component being the selection.
                // DrawRectangle also multiplies in that component's stretch factors.
                this.DrawRectangle(
                    _selectedComponent.BoundingRectangleWidthView,
                    _selectedComponent.BoundingRectangleHeightView);

                // Each anchor moves inward by half of the shrinkage, which keeps the object
                // centred. Example: a bounding width going from 300 to 280 moves the left and
                // right anchors by 10 each.
                Utils.UpdateAnchorsValuesByPairs(
                    _selectedComponent,
                    (boundingRectangleWidth - _selectedComponent.BoundingRectangleWidthView) / 2,
                    (boundingRectangleHeight - _selectedComponent.BoundingRectangleHeightView) / 2,
                    this.FormWidth,
                    this.FormHeight);
            }

            // The open aspect-ratio undo entry receives the anchors reached after every tick, so
            // undo and redo restore the final position rather than an intermediate one.
            if (ActionList.Count > 0 && ActionList[ActionList.Count - 1] is ChangeAspectRatioAction &&
                (ActionList[ActionList.Count - 1] as ChangeAspectRatioAction).PreviousAnchorsValues != null)
            {
                (ActionList[ActionList.Count - 1] as ChangeAspectRatioAction).AnchorsValues =
                    new double[] { _selectedComponent.LeftAnchorValueView, 
                        _selectedComponent.RightAnchorValueView,
                        _selectedComponent.TopAnchorValueView,
                        _selectedComponent.BottomAnchorValueView };
            }

            _selectedComponent._modifyInWorkspace = false;
        }
        
        /// <summary>
        /// Steps the selection outline through its dash patterns. The black and white rectangles
        /// use offset patterns so the outline stays visible on both light and dark content.
        /// </summary>
        private void BoundingRectangleTimer_Tick(object sender, EventArgs e)
        {
            if (_selectedObject != null)
            {
                // The white rectangle uses the pattern two steps ahead of the black one, a shift
                // of 8 of the 16 units, so the white dashes fill the black gaps. Example: at step
                // 0 the black dashes cover 0–8, and the white pattern {0, 8, 8, 0} draws its dash
                // on 8–16.
                switch (_boundingRectangleAnimationFlag)
                {
                    case 0:
                        {
                            _boundingRectangle.StrokeDashArray = _boundingRectangleFirstDashArray;
                            _boundingWhiteRectangle.StrokeDashArray = _boundingRectangleThirdDashArray;
                            _boundingRectangleAnimationFlag = 1;
                            break;
                        }
                    case 1:
                        {
                            _boundingRectangle.StrokeDashArray = _boundingRectangleSecondDashArray;
                            _boundingWhiteRectangle.StrokeDashArray = _boundingRectangleFourthDashArray;
                            _boundingRectangleAnimationFlag = 2;
                            break;
                        }
                    case 2:
                        {
                            _boundingRectangle.StrokeDashArray = _boundingRectangleThirdDashArray;
                            _boundingWhiteRectangle.StrokeDashArray = _boundingRectangleFirstDashArray;
                            _boundingRectangleAnimationFlag = 3;
                            break;
                        }
                    case 3:
                        {
                            _boundingRectangle.StrokeDashArray = _boundingRectangleFourthDashArray;
                            _boundingWhiteRectangle.StrokeDashArray = _boundingRectangleSecondDashArray;
                            _boundingRectangleAnimationFlag = 0;
                            break;
                        }
                }
            }
            else
            {
                // With no selection the animation halts. SelectObject restarts the timer on the
                // next selection.
                this._rectTimer.Stop();
            }
        }

        public void ResetPagePan()
        {
            _pagePan = Transform.Identity as TranslateTransform;

            // The TranslateTransform stored inside the page's transform group is reset, because
            // that is the transform actually applied to PageWithMargins.
            if (this.PageWithMargins.RenderTransform != null)
            {
                // The group built in the constructor holds one TranslateTransform, so First finds
                // it. Zeroing it removes the pan, and the ScaleTransform keeps the current zoom.
                TranslateTransform tt = (TranslateTransform)(this.PageWithMargins.RenderTransform as TransformGroup).Children.
                    Where(tr => tr is TranslateTransform).First();
                tt.X = 0;
                tt.Y = 0;
            }
        }

        /// <summary>
        /// Panning starts in Pan mode, or in Transform mode while Space is held down. The press
        /// position and the current translation are both recorded so the drag can be applied as an
        /// offset from them.
        /// </summary>
        private void PageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Keyboard.IsKeyDown reads the key state at the moment of the click, so Space must
            // already be held when the button goes down.
            if (_operationMode == OperationMode.Pan ||
                (_operationMode == OperationMode.Transform && Keyboard.IsKeyDown(Key.Space) == true)) //if PanMode or HandMode
            {
                // The translation is read from the transform group each time rather than from the
                // _pagePan field.
                TranslateTransform _pageTranslation = (this.PageWithMargins.RenderTransform as TransformGroup).Children.
                    Where(tr => tr is TranslateTransform).First() as TranslateTransform;

                // Both points are relative to the Workspace, which lies outside the page's render
                // transform. Pointer movement is therefore in unzoomed screen DIP and maps
                // one-to-one onto the translation at any zoom level.
                _pageStartingPoint = e.GetPosition(this);
                _pageOriginPoint = new Point(_pageTranslation.X, _pageTranslation.Y);

                // Capturing the mouse lets PageMouseMove keep receiving moves after the pointer
                // leaves the page.
                this.CaptureMouse();
            }
        }

        private void PageMouseMove(object sender, MouseEventArgs e)
        {
            // Only a drag started in PageMouseLeftButtonDown captures the mouse, so plain moves
            // over the workspace are ignored here.
            if (!this.IsMouseCaptured)
            {
                return;
            }

            // The mode and the Space key are checked again on every move. Releasing Space mid-drag
            // stops the panning, while the capture lasts until the button is released.
            if (_operationMode == OperationMode.Pan ||
                (_operationMode == OperationMode.Transform && Keyboard.IsKeyDown(Key.Space) == true))
            {
                TranslateTransform _pageTranslation = (this.PageWithMargins.RenderTransform as TransformGroup).Children.
                    Where(tr => tr is TranslateTransform).First() as TranslateTransform;

                // The offset is always taken from the drag start rather than from the previous
                // move, so small rounding errors do not pile up. Example: origin (10,0) with a 30
                // DIP drag to the right gives X = 40.
                Vector vec = _pageStartingPoint - e.GetPosition(this);
                // vec is the start minus the current position, so subtracting it adds the
                // pointer's displacement to the starting translation.
                _pageTranslation.X = _pageOriginPoint.X - vec.X;
                _pageTranslation.Y = _pageOriginPoint.Y - vec.Y;
            }
        }

        /// <summary>
        /// Runs for every left-button release that reaches the Workspace, including those that end
        /// object drags. ReleaseMouseCapture does nothing when the Workspace holds no capture.
        /// </summary>
        private void PageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ReleaseMouseCapture();
        }

		/// <summary>
		/// pageMouseWheelZoomer
		/// </summary>
		private void PageMouseWheel(object sender, MouseWheelEventArgs e)
		{
            // One wheel notch changes the zoom by 5 on the slider, whose value is a percentage
            // (ZoomOutPage writes zoom × 100). The result is clamped to 10..500.
            double zoom = e.Delta > 0 ? _layoutEditor.sliderZoom.Value + 5 : _layoutEditor.sliderZoom.Value - 5;

			// Only the sign of Delta counts, so an event carrying a larger delta still moves one
			// step. Example: at 498 a wheel-up gives 503, clamped to 500; at 12 a wheel-down gives
			// 7, clamped to 10.
			if (zoom > 500)
			{
				zoom = 500;
			}
			else if (zoom < 10)
			{
				zoom = 10;
			}

            // The wheel sets the slider value rather than calling PageZoom itself, so the slider
            // reflects the wheel zoom.
            _layoutEditor.sliderZoom.Value = zoom;
		}

		/// <summary>
		/// Adds zoom to the current scale, where zoom is a delta rather than an absolute value.
		/// When sliderZoom is true, position is first scaled by the same delta.
		/// </summary>
		public void PageZoom(double zoom, Point position, bool sliderZoom)
		{
            // get page scale and pan
			ScaleTransform ss = (ScaleTransform)(this.PageWithMargins.RenderTransform as TransformGroup).Children.
                Where(sc => sc is ScaleTransform).First();

			// Both transforms are looked up by type, so this overload does not depend on their
			// order in the group, unlike PageZoom(double).
			TranslateTransform tt = (TranslateTransform)(this.PageWithMargins.RenderTransform as TransformGroup).Children.
                Where(tr => tr is TranslateTransform).First(); 

			// A step that would make the scale zero or negative is ignored entirely, so the page
			// can never flip or vanish.
			if (ss.ScaleX + zoom > 0 && ss.ScaleY + zoom > 0)
			{
				//magic -> we change scale
				ss.ScaleX += zoom;
				// Example: a scale of 1.2 with zoom −0.1 becomes 1.1. With zoom −1.3 the guard
				// above skips the whole step and nothing changes.
				ss.ScaleY += zoom;

                Point screenPosition = position;
				if (sliderZoom)
				{
					screenPosition.X += screenPosition.X * zoom;
					screenPosition.Y += screenPosition.Y * zoom;
				}

				// get new translate X and Y position
				double newTranslateX = screenPosition.X * ss.ScaleX + tt.X;
				double newTranslateY = screenPosition.Y * ss.ScaleY + tt.Y;

				// now set translate X and Y
                tt.X = (newTranslateX - screenPosition.X * ss.ScaleX);
                tt.Y = (newTranslateY - screenPosition.Y * ss.ScaleY);

				// keep control sizes invariant
				if (_rotateVisualControl != null)
				{
					// The handles are drawn inside the zoomed page, so they receive the inverse
					// scale to keep a constant size on screen. Example: scale 2 gives 0.5, and a
					// 25 DIP rotate handle stays 25 DIP on screen.
					zoom = 1 / ss.ScaleX;
					_rotateVisualControl.SetVisualControlSize(zoom, ROTATE_VISUAL_CONTROL_SIZE);
				}

				if (_scaleVisualControl != null)
				{
					zoom = 1 / ss.ScaleX;
					_scaleVisualControl.SetVisualControlSize(zoom, SCALE_VISUAL_CONTROL_SIZE);
				}
			}
		}

		/// <summary>
		/// Sets the scale to zoom directly; 1 means 100 %. Unlike the other overload, it does not
		/// touch the pan.
		/// </summary>
		public void PageZoom(double zoom)
		{
            // RenderTransform must still be the group set in the constructor, because the cast and
            // the index below assume it.
            TransformGroup tg = ((this.PageWithMargins.RenderTransform as TransformGroup));
            // Children[0] is the ScaleTransform because the constructor adds it to the group
            // first.
            ScaleTransform ss = (ScaleTransform)tg.Children[0];

            // A scale at or below zero is reset to 1 before the new value is applied.
            if (ss.ScaleX <= 0)
            {
                ss.ScaleX = 1;
                ss.ScaleY = 1;
            }

			// we magically change scale -> do it our way
			ss.ScaleX = zoom;
			ss.ScaleY = zoom;

			// zoom is reused to hold the inverse scale for the handles. The page scale has already
			// been applied, so overwriting the parameter affects nothing else. Example: zoom 0.5
			// sizes the handles by 2.
			if (_scaleVisualControl != null)
			{
				zoom = 1 / ss.ScaleX;
				_scaleVisualControl.SetVisualControlSize(zoom, SCALE_VISUAL_CONTROL_SIZE);
			}

			if (_rotateVisualControl != null)
			{
				zoom = 1 / ss.ScaleX;
				_rotateVisualControl.SetVisualControlSize(zoom, ROTATE_VISUAL_CONTROL_SIZE);
			}
		}

		/// <summary>
		/// Fits the whole page, margins included, into the visible area. It does this through the
		/// zoom slider, which takes a percentage.
		/// </summary>
		public void ZoomOutPage()
		{
            // Skipped before layout, when RenderSize is still about zero or the page size is NaN.
            // This prevents division by zero and NaN zoom values.
            if (this.RenderSize.Height > 0.01 && !Double.IsNaN(this.PageWithMargins.Height) &&
                    this.RenderSize.Width > 0.19 && !Double.IsNaN(this.PageWithMargins.Width))
            {
                // Example: an 800 × 600 view has a ratio of 1.33 and a 1000 × 1400 page a ratio of
                // 0.71. The page is relatively taller, so the height branch below applies.
                double aspectRatio = (this.RenderSize.Width / this.RenderSize.Height);
                double pageAspectRatio = this.PageWithMargins.Width / this.PageWithMargins.Height;
                double zoom = 0;

                // A page that is relatively wider than the view is fitted by width, and otherwise
                // by height.
                if (pageAspectRatio > aspectRatio)
                {
                    // The small subtraction leaves a gap around the page. Example: view 800 DIP
                    // and page 1000 DIP gives 0.8 − 0.019 = 0.781, so the slider is set to 78.1.
                    zoom = (this.RenderSize.Width / this.PageWithMargins.Width) - 0.019;
                }
                else
                {
                    // Continuing the example: 600 / 1400 − 0.01 ≈ 0.419, so the slider is set to
                    // about 41.9.
                    zoom = (this.RenderSize.Height / this.PageWithMargins.Height) - 0.01;
                }

                // The slider works in percent, so the fitted scale is multiplied by 100.
                _layoutEditor.sliderZoom.Value = (zoom * 100);
            }
		}

        /// <summary>
        /// Derives OriginalWidthView and OriginalHeightView, the natural preview size as a fraction
        /// of the form. An initial WidthView and HeightView are also set, but only while both are
        /// still zero.
        /// </summary>
        private void SetObjectNewSize(LayoutComponent component)
        {
            // set relative width and height
            double imageHeightInUM = 0;
            double imageWidthInUM = 0;

            // The component must already have a PreviewData entry. For an unregistered component
            // GetPreviewGrid returns null and reading its size below fails. AddNewObjectPreview
            // registers the entry before it sizes the object.
            GridContainer g = this.GetPreviewGrid(component);

            // DIP are converted to millimetres and then to thousandths of a millimetre, the unit
            // of _formWidth and _formHeight. Example: a 21 mm wide preview gives 21000 / 210000 =
            // 0.1.
            imageHeightInUM = 1000 * Convertors.DIPToMillimeters(g.Height);
            // The grid's Width and Height are the sizes set when the preview was built, such as
            // the image source size or the text bounds.
            imageWidthInUM = 1000 * Convertors.DIPToMillimeters(g.Width);

            // These ratios exceed 1 when the preview is larger than the form, which is what the
            // clamping branches below test.
            component.OriginalHeightView = imageHeightInUM / _formHeight;
            component.OriginalWidthView = imageWidthInUM / _formWidth;

            // Only a component with no size yet is sized here. An existing size is never
            // overwritten by this method.
            if (component.WidthView == 0 && component.HeightView == 0)
            {
                if (!component.AspectRatioView)
                {
                    if (!(component.WidthView > 0))
                    {
                        // Without aspect-ratio locking, each side is clamped independently to at
                        // most 1, i.e. to the full form.
                        component.WidthView = (component.OriginalWidthView > 1) ? 1 : component.OriginalWidthView;
                    }

                    if (!(component.HeightView > 0))
                    {
                        component.HeightView = (component.OriginalHeightView > 1) ? 1 : component.OriginalHeightView;
                    }
                }
                else
                {
                    // With aspect ratio locked, the side that exceeds the form is set to 1 and the
                    // other follows the image ratio. Example: original 1.5 × 0.5 gives a ratio of
                    // 3, so the size becomes 1 × 0.333.
                    double imageAspectRatio = component.OriginalWidthView / component.OriginalHeightView;

                    if (component.OriginalWidthView > 1 && component.OriginalHeightView <= 1)
                    {
                        component.WidthView = 1;
                        component.HeightView = component.WidthView / imageAspectRatio;
                    }
                    else if (component.OriginalWidthView <= 1 && component.OriginalHeightView > 1)
                    {
                        // Example: originals of 0.5 × 1.5 give a ratio of 0.333, so height becomes
                        // 1 and width 0.333.
                        component.HeightView = 1;
                        component.WidthView = component.HeightView * imageAspectRatio;
                    }
                    else if (component.OriginalHeightView > 1 && component.OriginalWidthView > 1 &&
                                component.OriginalHeightView < component.OriginalWidthView)
                    {
                        // When both sides exceed the form, the larger one is set to 1. Example:
                        // originals of 2 × 1.5 give a ratio of 1.333, so width is 1 and height
                        // 0.75.
                        component.WidthView = 1;
                        component.HeightView = component.WidthView / imageAspectRatio;
                    }
                    else if (component.OriginalHeightView > 1 && component.OriginalWidthView > 1 &&
                                component.OriginalHeightView > component.OriginalWidthView)
                    {
                        component.HeightView = 1;
                        component.WidthView = component.HeightView * imageAspectRatio;
                    }
                    else if (component.HeightView == 0 && component.WidthView == 0)
                    {
                        // When both originals fit within the form, the natural size is used
                        // unchanged.
                        component.HeightView = component.OriginalHeightView;
                        component.WidthView = component.OriginalWidthView;
                    }
                }
            }
        }

        /// <summary>
        /// Refits anchored objects after the page or form changes. Content objects are skipped.
        /// Stretchable objects only rescale their stretch factors. The others are resized to fill
        /// the space between their checked opposite anchors.
        /// </summary>
        public void ModifySize(bool updateAnchors)
        {
            // Runs over every registered object, not only the selection.
            foreach (PreviewData data in this.PreviewData)
            {
                // The index is used without a -1 check, so every component in PreviewData must
                // also be in the editor's component list.
                int selectedIndex = _layoutEditor.GetIndexOfComponent(data.PreviewComponent);
                if (!(_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is ContentPreset))
                {
                    if (data.PreviewComponent.AllowStretchingView)
                    {
                        // The factors multiply the current stretch. Example: an X stretch of 1.2
                        // and an xScale of 0.9 give 1.08.
                        double xScale = Utils.CalculateHorizontalSkew(data.PreviewComponent);
                        double yScale = Utils.CalculateVerticalSkew(data.PreviewComponent);

                        // ChangingFormStretching marks these stretch changes as caused by the form
                        // change rather than by the user.
                        data.PreviewComponent.ChangingFormStretching = true;
                        // A non-positive skew factor resets stretching to zero instead of
                        // multiplying by it.
                        if (xScale > 0.0 && yScale > 0.0)
                        {
                            data.PreviewComponent.XStretchingView *= xScale;
                            data.PreviewComponent.YStretchingView *= yScale;
                        }
                        else
                        {
                            data.PreviewComponent.XStretchingView = 0.0;
                            data.PreviewComponent.YStretchingView = 0.0;
                        }
                        data.PreviewComponent.ChangingFormStretching = false;

                        // Stretchable objects skip the anchor-based resize below entirely.
                        continue;
                    }

                    // Suppresses undo recording for every property set below, and ToBeUpdated
                    // stays false unless a valid size is produced. _modifyInWorkspace must be
                    // reset at the end of the loop body.
                    data.PreviewComponent._modifyInWorkspace = true;
                    data.PreviewComponent.ToBeUpdated = false;

                    // Current bounding size in DIP. It is compared below with the DIP size the
                    // anchors allow, to pick the axis that changes less.
                    double width = data.PreviewComponent.BoundingRectangleWidthView;
                    double height = data.PreviewComponent.BoundingRectangleHeightView;

                    if (data.PreviewComponent.LeftAnchorCheckView == true &&
                        data.PreviewComponent.RightAnchorCheckView == true &&
                        data.PreviewComponent.TopAnchorCheckView == true &&
                        data.PreviewComponent.BottomAnchorCheckView == true)
                    {
                        // Each anchor is returned as a fraction of the form dimension. The space
                        // left between two opposite anchors is therefore 1 minus both fractions,
                        // e.g. 1 − 0.1 − 0.1 = 0.8.
                        double leftAnchorWidthPercentage = Convertors.GetAnchorValue(
                                data.PreviewComponent.LeftAnchorPercentView,
                                data.PreviewComponent.LeftAnchorValueView,
                                FormWidth,
                                (MeasurementUnit)data.PreviewComponent.UnitView.Index);

                        double rightAnchorWidthPercentage = Convertors.GetAnchorValue(
                                data.PreviewComponent.RightAnchorPercentView,
                                data.PreviewComponent.RightAnchorValueView,
                                FormWidth,
                                (MeasurementUnit)data.PreviewComponent.UnitView.Index);

                        double topAnchorWidthPercentage = Convertors.GetAnchorValue(
                                data.PreviewComponent.TopAnchorPercentView,
                                data.PreviewComponent.TopAnchorValueView,
                                FormHeight,
                                (MeasurementUnit)data.PreviewComponent.UnitView.Index);

                        double bottomAnchorWidthPercentage = Convertors.GetAnchorValue(
                                data.PreviewComponent.BottomAnchorPercentView,
                                data.PreviewComponent.BottomAnchorValueView,
                                FormHeight,
                                (MeasurementUnit)data.PreviewComponent.UnitView.Index);

                        // Free space in DIP. Example: anchors of 0.1 and 0.1 on a 600 DIP wide
                        // page leave 0.8 × 600 = 480.
                        double newWidth = (1 - leftAnchorWidthPercentage - rightAnchorWidthPercentage) * this.PageWidth;
                        double newHeight = (1 - topAnchorWidthPercentage - bottomAnchorWidthPercentage) * this.PageHeight;

                        if (data.PreviewComponent.AspectRatioView)
                        {
                            // With all four anchors checked and aspect ratio locked, the axis
                            // whose size would change less decides the size. The other axis
                            // follows the image ratio.
                            if (Math.Abs(newWidth - width) <= Math.Abs(newHeight - height))
                            {
                                // The image size in form units fixes the ratio; for example, 0.1
                                // of a 210000 form is 21000. With a 21000 × 42000 image at 90°,
                                // cos is 0 and sin is 1. A free fraction of 0.8 then gives
                                // WidthView = 0.8 / (0 + 2) = 0.4.
                                double prevImageWidth = data.PreviewComponent.OriginalWidthView * data.PreviewComponent.FormWidthView;
                                double prevImageHeight = data.PreviewComponent.OriginalHeightView * data.PreviewComponent.FormHeightView;

                                // The bounding width of the rotated object is w·|cos θ| + h·|sin
                                // θ|. Solving this for w with h = w·(image h/w) makes the bounding
                                // box fill the free fraction exactly. At 0° this is simply 1 −
                                // left − right.
                                data.PreviewComponent.WidthView =
                                    (1 - leftAnchorWidthPercentage - rightAnchorWidthPercentage) /
                                    (Math.Abs(Math.Cos(data.PreviewComponent.RotationView * Math.PI / 180)) +
                                        Math.Abs(Math.Sin(data.PreviewComponent.RotationView * Math.PI / 180)) *
                                        prevImageHeight / prevImageWidth);

                                bool sizeOk = true;
                                // Anchors that add up to more than the form produce a negative
                                // size. It is clamped to 0, and the object is then not marked for
                                // update.
                                if (data.PreviewComponent.WidthView < 0)
                                {
                                    data.PreviewComponent.WidthView = 0;
                                    sizeOk = false;
                                }
                                else
                                {
                                    // The height follows the image ratio, corrected for the page
                                    // aspect, because WidthView and HeightView are fractions of
                                    // different page dimensions.
                                    data.PreviewComponent.HeightView =
                                    data.PreviewComponent.WidthView * prevImageHeight * data.PreviewComponent.PageWidthView /
                                    (prevImageWidth * data.PreviewComponent.PageHeightView);
                                }

                                // Continuing the example on a 600 × 800 DIP page, HeightView is
                                // 0.4 × 42000 × 600 / (21000 × 800) = 0.6. The bounding box is
                                // then rebuilt in DIP from both relative sizes.
                                data.PreviewComponent.BoundingRectangleWidthView =
                                    Utils.GetBoundingRectangleWidth(
                                    data.PreviewComponent.WidthView * Page.Width,
                                    data.PreviewComponent.HeightView * Page.Height,
                                    data.PreviewComponent.RotationView);                                

                                data.PreviewComponent.BoundingRectangleHeightView =
                                    Utils.GetBoundingRectangleHeight(
                                    data.PreviewComponent.WidthView * Page.Width,
                                    data.PreviewComponent.HeightView * Page.Height,
                                    data.PreviewComponent.RotationView);
                                                              
                                if (sizeOk)
                                {
                                    if (updateAnchors)
                                    {
                                        // The vertical anchors are recomputed as equal halves of
                                        // the leftover height, which centres the object
                                        // vertically.
                                        double differenceHeight = PageHeight - data.PreviewComponent.BoundingRectangleHeightView;
                                        // Example: an 800 DIP page and a 500 DIP bounding height
                                        // leave 300, so top and bottom each receive 150 DIP. This
                                        // is then converted to the component's unit or percentage.
                                        data.PreviewComponent.TopAnchorValueView =
                                            Convertors.GetConvertedAnchorValue(
                                                differenceHeight / 2, 
                                                data.PreviewComponent.TopAnchorPercentView,
                                                (MeasurementUnit)data.PreviewComponent.UnitView.Index,
                                                data.PreviewComponent.FormHeightView);
                                        data.PreviewComponent.BottomAnchorValueView =
                                            Convertors.GetConvertedAnchorValue(
                                                differenceHeight / 2,
                                                data.PreviewComponent.BottomAnchorPercentView,
                                                (MeasurementUnit)data.PreviewComponent.UnitView.Index,
                                                data.PreviewComponent.FormHeightView);
                                    }

                                    // Marked for update only when the size is valid. A clamped
                                    // negative size leaves ToBeUpdated at the false value set at
                                    // the top of the loop.
                                    data.PreviewComponent.ToBeUpdated = true;
                                }

                                // The "Right" tag makes Redraw reassign RightAnchorValueView,
                                // which re-raises its change notification so bindings refresh.
                                this.Redraw(data.PreviewComponent, "Right");
                            }
                            else
                            {
                                // Mirror of the branch above: height fills the free vertical
                                // fraction, and width follows the ratio. At 0° sin is 0 and cos is
                                // 1, so HeightView is simply 1 − top − bottom, e.g. 0.7.
                                double prevImageWidth = data.PreviewComponent.OriginalWidthView * data.PreviewComponent.FormWidthView;
                                double prevImageHeight = data.PreviewComponent.OriginalHeightView * data.PreviewComponent.FormHeightView;

                                data.PreviewComponent.HeightView =
                                    (1 - topAnchorWidthPercentage - bottomAnchorWidthPercentage) /
                                    (Math.Abs(Math.Sin(data.PreviewComponent.RotationView * Math.PI / 180)) *
                                    prevImageWidth / prevImageHeight +
                                    Math.Abs(Math.Cos(data.PreviewComponent.RotationView * Math.PI / 180)));

                                bool sizeOk = true;
                                if (data.PreviewComponent.HeightView < 0)
                                {
                                    data.PreviewComponent.HeightView = 0;
                                    sizeOk = false;
                                }
                                else
                                {
                                    // Width follows from height, with the page ratio inverted
                                    // compared with the width-first branch.
                                    data.PreviewComponent.WidthView =
                                        data.PreviewComponent.HeightView * prevImageWidth * data.PreviewComponent.PageHeightView /
                                        (prevImageHeight * data.PreviewComponent.PageWidthView);
                                }

                                data.PreviewComponent.BoundingRectangleWidthView = 
                                    Utils.GetBoundingRectangleWidth(
                                        data.PreviewComponent.WidthView * Page.Width,
                                        data.PreviewComponent.HeightView * Page.Height,
                                        data.PreviewComponent.RotationView);
                                data.PreviewComponent.BoundingRectangleHeightView = 
                                    Utils.GetBoundingRectangleHeight(
                                        data.PreviewComponent.WidthView * Page.Width,
                                        data.PreviewComponent.HeightView * Page.Height,
                                        data.PreviewComponent.RotationView);

                                if (sizeOk)
                                {
                                    if (updateAnchors)
                                    {
                                        // Example: a 600 DIP page and a 400 DIP bounding width
                                        // leave 200, so left and right each receive 100 DIP.
                                        double differenceWidth = PageWidth - data.PreviewComponent.BoundingRectangleWidthView;
                                        data.PreviewComponent.LeftAnchorValueView =
                                            Convertors.GetConvertedAnchorValue(
                                                differenceWidth / 2,
                                                data.PreviewComponent.LeftAnchorPercentView,
                                                (MeasurementUnit)data.PreviewComponent.UnitView.Index,
                                                data.PreviewComponent.FormWidthView);
                                        data.PreviewComponent.RightAnchorValueView =
                                            Convertors.GetConvertedAnchorValue(
                                                differenceWidth / 2,
                                                data.PreviewComponent.RightAnchorPercentView,
                                                (MeasurementUnit)data.PreviewComponent.UnitView.Index,
                                                data.PreviewComponent.FormWidthView);
                                    }

                                    data.PreviewComponent.ToBeUpdated = true;
                                }

                                // The Bottom tag makes Redraw reassign BottomAnchorValueView,
                                // matching the Right tag used when width is derived first.
                                this.Redraw(data.PreviewComponent, "Bottom");
                            }
                        }
                        else
                        {
                            // oldPageWidth and oldPageHeight are filled by
                            // SwitchPageFormDimensions. When they are still zero, the component's
                            // current page size serves as the reference.
                            if (oldPageWidth == 0 && oldPageHeight == 0)
                            {
                                // oldPageWidth and oldPageHeight are Workspace fields. Once the
                                // first object fills them here, they stay the reference for the
                                // remaining objects and for later calls, until
                                // SwitchPageFormDimensions refills them or SetNewForm clears them.
                                oldPageHeight = data.PreviewComponent.PageHeightView;
                                oldPageWidth = data.PreviewComponent.PageWidthView;
                            }

                            // The first size seen is remembered, so that later refits scale from
                            // it rather than from an already refitted size.
                            if (data.PreviewComponent.PreviousObjectWidth == 0 && data.PreviewComponent.PreviousObjectHeight == 0)
                            {
                                // Once stored, the previous size is kept across refits.
                                // SwitchPageFormDimensions overwrites it, and so does SetNewForm
                                // when it applies new dimensions.
                                data.PreviewComponent.PreviousObjectWidth = data.PreviewComponent.WidthView;
                                data.PreviewComponent.PreviousObjectHeight = data.PreviewComponent.HeightView;
                            }

                            // Reference size in DIP. Example: a previous width of 0.5 on a 600 DIP
                            // page gives 300.
                            double prevImageWidth = data.PreviewComponent.PreviousObjectWidth * oldPageWidth;
                            double prevImageHeight = data.PreviewComponent.PreviousObjectHeight * oldPageHeight;
                            // The reference bounding box uses the current rotation, so it is
                            // comparable with the anchor-allowed size.
                            double prevImageBoundingRectangleWidth = Utils.GetBoundingRectangleWidth(prevImageWidth, prevImageHeight, data.PreviewComponent.RotationView);
                            double prevImageBoundingRectangleHeight = Utils.GetBoundingRectangleHeight(prevImageWidth, prevImageHeight, data.PreviewComponent.RotationView);
                            // Without aspect-ratio locking, the axis is chosen by comparing the
                            // new width against the previous bounding width with the new height
                            // against the previous bounding height.
                            if (Math.Abs(newWidth / prevImageBoundingRectangleWidth) <= Math.Abs(newHeight / prevImageBoundingRectangleHeight))
                            {
                                prevImageWidth = data.PreviewComponent.PreviousObjectWidth * oldPageWidth;
                                prevImageHeight = data.PreviewComponent.PreviousObjectHeight * oldPageHeight;

                                data.PreviewComponent.WidthView =
                                    (1 - leftAnchorWidthPercentage - rightAnchorWidthPercentage) /
                                    (Math.Abs(Math.Cos(data.PreviewComponent.RotationView * Math.PI / 180)) +
                                        Math.Abs(Math.Sin(data.PreviewComponent.RotationView * Math.PI / 180)) *
                                        prevImageHeight / prevImageWidth);

                                bool sizeOk = true;
                                if (data.PreviewComponent.WidthView < 0)
                                {
                                    data.PreviewComponent.WidthView = 0;
                                    sizeOk = false;
                                }
                                else
                                {
                                    data.PreviewComponent.HeightView =
                                        data.PreviewComponent.WidthView * prevImageHeight * data.PreviewComponent.PageWidthView /
                                        (prevImageWidth * data.PreviewComponent.PageHeightView);
                                }

                                data.PreviewComponent.BoundingRectangleWidthView =
                                    Utils.GetBoundingRectangleWidth(
                                        data.PreviewComponent.WidthView * Page.Width,
                                        data.PreviewComponent.HeightView * Page.Height,
                                        data.PreviewComponent.RotationView);
                                data.PreviewComponent.BoundingRectangleHeightView =
                                    Utils.GetBoundingRectangleHeight(
                                        data.PreviewComponent.WidthView * Page.Width,
                                        data.PreviewComponent.HeightView * Page.Height,
                                        data.PreviewComponent.RotationView);

                                // Unlike the aspect-locked branches, no anchors are recentred
                                // here, whatever updateAnchors says.
                                if (sizeOk)
                                {
                                    data.PreviewComponent.ToBeUpdated = true;
                                }

                                this.Redraw(data.PreviewComponent, "Right");
                            }
                            else
                            {
                                prevImageWidth = data.PreviewComponent.PreviousObjectWidth * oldPageWidth;
                                prevImageHeight = data.PreviewComponent.PreviousObjectHeight * oldPageHeight;

                                data.PreviewComponent.HeightView =
                                    (1 - topAnchorWidthPercentage - bottomAnchorWidthPercentage) /
                                    (Math.Abs(Math.Sin(data.PreviewComponent.RotationView * Math.PI / 180)) *
                                    prevImageWidth / prevImageHeight +
                                    Math.Abs(Math.Cos(data.PreviewComponent.RotationView * Math.PI / 180)));

                                bool sizeOk = true;
                                if (data.PreviewComponent.HeightView < 0)
                                {
                                    data.PreviewComponent.HeightView = 0;
                                    sizeOk = false;
                                }
                                else
                                {
                                    data.PreviewComponent.WidthView =
                                        data.PreviewComponent.HeightView * prevImageWidth * data.PreviewComponent.PageHeightView /
                                        (prevImageHeight * data.PreviewComponent.PageWidthView);
                                }

                                data.PreviewComponent.BoundingRectangleWidthView = 
                                    Utils.GetBoundingRectangleWidth(
                                        data.PreviewComponent.WidthView * Page.Width,
                                        data.PreviewComponent.HeightView * Page.Height,
                                        data.PreviewComponent.RotationView);
                                data.PreviewComponent.BoundingRectangleHeightView = 
                                    Utils.GetBoundingRectangleHeight(
                                        data.PreviewComponent.WidthView * Page.Width,
                                        data.PreviewComponent.HeightView * Page.Height,
                                        data.PreviewComponent.RotationView);

                                if (sizeOk)
                                {
                                    data.PreviewComponent.ToBeUpdated = true;
                                }

                                this.Redraw(data.PreviewComponent, "Bottom");
                            }
                        }
                    }
                    else if (data.PreviewComponent.LeftAnchorCheckView == true &&
                        data.PreviewComponent.RightAnchorCheckView == true)
                    {
                        // With only left and right checked, the vertical anchors are left alone
                        // and only the size changes.
                        double leftAnchorWidthPercentage = Convertors.GetAnchorValue(
                                data.PreviewComponent.LeftAnchorPercentView,
                                data.PreviewComponent.LeftAnchorValueView,
                                FormWidth,
                                (MeasurementUnit)data.PreviewComponent.UnitView.Index);

                        double rightAnchorWidthPercentage = Convertors.GetAnchorValue(
                                data.PreviewComponent.RightAnchorPercentView,
                                data.PreviewComponent.RightAnchorValueView,
                                FormWidth,
                                (MeasurementUnit)data.PreviewComponent.UnitView.Index);

                        // Only the left and right anchors are checked here. Width fills the gap
                        // between them and height follows the reference ratio.
                        double prevImageWidth = 0;
                        double prevImageHeight = 0;

                        // A locked aspect ratio uses the image's own proportions, and otherwise
                        // the object's previous size on the page.
                        if (data.PreviewComponent.AspectRatioView)
                        {
                            // Locked ratio: the image's own proportions in form units decide the
                            // height.
                            prevImageWidth = data.PreviewComponent.OriginalWidthView * data.PreviewComponent.FormWidthView;
                            prevImageHeight = data.PreviewComponent.OriginalHeightView * data.PreviewComponent.FormHeightView;
                        }
                        else
                        {
                            // Unlocked ratio: the object's previous on-page size in DIP decides
                            // the height.
                            prevImageWidth = data.PreviewComponent.PreviousObjectWidth * data.PreviewComponent.PageWidthView;
                            prevImageHeight = data.PreviewComponent.PreviousObjectHeight * data.PreviewComponent.PageHeightView;
                        }

                        // Same solve as in the four-anchor case, with the free fraction coming
                        // from left and right alone. Example at 0°: anchors of 0.2 and 0.1 give 1
                        // − 0.2 − 0.1 = 0.7.
                        data.PreviewComponent.WidthView =
                            (1 - leftAnchorWidthPercentage - rightAnchorWidthPercentage) /
                            (Math.Abs(Math.Cos(data.PreviewComponent.RotationView * Math.PI / 180)) +
                                Math.Abs(Math.Sin(data.PreviewComponent.RotationView * Math.PI / 180)) *
                                prevImageHeight / prevImageWidth);

                        bool sizeOk = true;
                        if (data.PreviewComponent.WidthView < 0)
                        {
                            data.PreviewComponent.WidthView = 0;
                            sizeOk = false;
                        }
                        else
                        {
                            // Example: width 0.7, a 300 × 150 DIP reference and a 600 × 800 page
                            // give 0.7 × 150 × 600 / (300 × 800) = 0.2625.
                            data.PreviewComponent.HeightView =
                                data.PreviewComponent.WidthView * prevImageHeight * data.PreviewComponent.PageWidthView /
                                (prevImageWidth * data.PreviewComponent.PageHeightView);
                        }

                        data.PreviewComponent.BoundingRectangleWidthView = 
                            Utils.GetBoundingRectangleWidth(
                                data.PreviewComponent.WidthView * Page.Width,
                                data.PreviewComponent.HeightView * Page.Height,
                                data.PreviewComponent.RotationView);
                        data.PreviewComponent.BoundingRectangleHeightView = 
                            Utils.GetBoundingRectangleHeight(
                                data.PreviewComponent.WidthView * Page.Width,
                                data.PreviewComponent.HeightView * Page.Height,
                                data.PreviewComponent.RotationView);

                        if (sizeOk)
                        {
                            data.PreviewComponent.ToBeUpdated = true;
                        }

                        // Redraw with Right reassigns the right anchor value and then refreshes
                        // the outline of the selection.
                        this.Redraw(data.PreviewComponent, "Right");
                    }
                    else if (data.PreviewComponent.TopAnchorCheckView == true &&
                        data.PreviewComponent.BottomAnchorCheckView == true)
                    {
                        // Only the top and bottom anchors are checked here. Height fills the gap
                        // between them and width follows the reference ratio.
                        double topAnchorHeightPercentage = Convertors.GetAnchorValue(
                                data.PreviewComponent.TopAnchorPercentView,
                                data.PreviewComponent.TopAnchorValueView,
                                FormHeight,
                                (MeasurementUnit)data.PreviewComponent.UnitView.Index);

                        double bottomAnchorHeightPercentage = Convertors.GetAnchorValue(
                                data.PreviewComponent.BottomAnchorPercentView,
                                data.PreviewComponent.BottomAnchorValueView,
                                FormHeight,
                                (MeasurementUnit)data.PreviewComponent.UnitView.Index);

                        double prevImageWidth = 0;
                        double prevImageHeight = 0;

                        // Same choice of reference ratio as in the left–right case.
                        if (data.PreviewComponent.AspectRatioView)
                        {
                            prevImageWidth = data.PreviewComponent.OriginalWidthView * data.PreviewComponent.FormWidthView;
                            prevImageHeight = data.PreviewComponent.OriginalHeightView * data.PreviewComponent.FormHeightView;
                        }
                        else
                        {
                            prevImageWidth = data.PreviewComponent.PreviousObjectWidth * data.PreviewComponent.PageWidthView;
                            prevImageHeight = data.PreviewComponent.PreviousObjectHeight * data.PreviewComponent.PageHeightView;
                        }

                        // Example at 90°: sin 1, cos 0 and a 300 × 150 reference give 0.6 / (1 × 2
                        // + 0) = 0.3 for a free fraction of 0.6.
                        data.PreviewComponent.HeightView =
                            (1 - topAnchorHeightPercentage - bottomAnchorHeightPercentage) /
                            (Math.Abs(Math.Sin(data.PreviewComponent.RotationView * Math.PI / 180)) *
                            prevImageWidth / prevImageHeight +
                            Math.Abs(Math.Cos(data.PreviewComponent.RotationView * Math.PI / 180)));

                        bool sizeOk = true;
                        if (data.PreviewComponent.HeightView < 0)
                        {
                            data.PreviewComponent.HeightView = 0;
                            sizeOk = false;
                        }
                        else
                        {
                            data.PreviewComponent.WidthView =
                                data.PreviewComponent.HeightView * prevImageWidth * data.PreviewComponent.PageHeightView /
                                (prevImageHeight * data.PreviewComponent.PageWidthView);
                        }

                        data.PreviewComponent.BoundingRectangleWidthView = 
                            Utils.GetBoundingRectangleWidth(
                                data.PreviewComponent.WidthView * Page.Width,
                                data.PreviewComponent.HeightView * Page.Height,
                                data.PreviewComponent.RotationView);
                        data.PreviewComponent.BoundingRectangleHeightView = 
                            Utils.GetBoundingRectangleHeight(
                                data.PreviewComponent.WidthView * Page.Width,
                                data.PreviewComponent.HeightView * Page.Height,
                                data.PreviewComponent.RotationView);

                        if (sizeOk)
                        {
                            data.PreviewComponent.ToBeUpdated = true;
                        }

                        this.Redraw(data.PreviewComponent, "Bottom");
                    }

                    // Turns undo recording back on for this object. The stretchable branch leaves
                    // through continue without having set the flag.
                    data.PreviewComponent._modifyInWorkspace = false;
                }
            }
        }

        /// <summary>
        /// Page size in DIP before the last orientation switch, read by ModifySize. SetNewForm
        /// resets it to 0 when it is not setting new dimensions.
        /// </summary>
        double oldPageWidth = 0;
        double oldPageHeight = 0;

		/// <summary>
		/// Swaps page, margin and form dimensions for an orientation change. It then re-derives
		/// every object's size so its physical size is preserved.
		/// </summary>
		private void SwitchPageFormDimensions(bool setDimensions)
		{
            // The old sizes must be captured before the swap, because the rescale below needs both
            // the old and the new values.
            oldPageWidth = this.Page.Width;
            oldPageHeight = this.Page.Height;

            double oldFormWidth = _formWidth;
            double oldFormHeight = _formHeight;

			double oldPageWithMarginsWidth = this.PageWithMargins.Width;
			double oldPageWithMarginsHeight = this.PageWithMargins.Height;

			// Each pair is swapped through a temporary: the page, then the page with margins, then
			// the static form size shared by all Workspaces.
			double swapValue = this.Page.Height;
			this.Page.Height = this.Page.Width;
			this.Page.Width = swapValue;

			swapValue = this.PageWithMargins.Height;
			this.PageWithMargins.Height = this.PageWithMargins.Width;
			this.PageWithMargins.Width = swapValue;

			swapValue = _formHeight;
			_formHeight = _formWidth;
			_formWidth = swapValue;

            int selectedIndex = 0;
			foreach (PreviewData data in this.PreviewData)
			{
                // Suppresses undo recording for the cascade of property sets below.
                data.PreviewComponent._modifyInWorkspace = true;

                // These view values feed the size and transform bindings, so assigning them lays
                // the object out again for the swapped page.
                data.PreviewComponent.FormWidthView = _formWidth;
                data.PreviewComponent.FormHeightView = _formHeight;
                
                data.PreviewComponent.PageHeightView = this.Page.Height;
                data.PreviewComponent.PageWidthView = this.Page.Width;
                data.PreviewComponent.Orientation = _layoutEditor.OrientationIndex;

                selectedIndex = _layoutEditor.GetIndexOfComponent((LayoutComponent)(data.PreviewComponent));

                // Content previews depend on the form shape, so they are rebuilt for the new
                // dimensions.
                if (_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is ContentPreset)
                {
                    // Every content object is rebuilt from the editor's
                    // ContentComponent.CurrentPreset. ReplaceObject also assigns the rebuilt grid
                    // to _selectedObject.
                    Object preview = _layoutEditor.GetPreview(data.PreviewComponent, _layoutEditor.ContentComponent.CurrentPreset);
                    this.ReplaceObject(data.PreviewComponent, preview);
                }

                // The original ratios are recomputed against the swapped form. The size itself is
                // filled in only if it is still 0 × 0.
                SetObjectNewSize(data.PreviewComponent);

                // The pre-switch relative size is stored for ModifySize's non-aspect refit.
                data.PreviewComponent.PreviousObjectWidth = data.PreviewComponent.WidthView;
                data.PreviewComponent.PreviousObjectHeight = data.PreviewComponent.HeightView;
                
                if (!(_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is ContentPreset))
                {
                    // Relative sizes are fractions of the form, so they are rescaled to keep the
                    // same absolute size. Example: 0.5 of 210000 = 105000; after the swap 0.5 ×
                    // 210000 / 297000 ≈ 0.354 of 297000, which is still about 105000.
                    data.PreviewComponent.WidthView = data.PreviewComponent.WidthView * oldFormWidth / _formWidth;
                    data.PreviewComponent.HeightView = data.PreviewComponent.HeightView * oldFormHeight / _formHeight;
                }

                // The bounding box is recomputed with the swapped page, so the outline and the hit
                // tests use the new dimensions.
                data.PreviewComponent.BoundingRectangleWidthView = Utils.GetBoundingRectangleWidth(
                    data.PreviewComponent.WidthView * this.Page.Width,
                    data.PreviewComponent.HeightView * this.Page.Height,
                    data.PreviewComponent.RotationView);
                data.PreviewComponent.BoundingRectangleHeightView = Utils.GetBoundingRectangleHeight(
                    data.PreviewComponent.WidthView * this.Page.Width,
                    data.PreviewComponent.HeightView * this.Page.Height,
                    data.PreviewComponent.RotationView);

                // The pre-switch form is recorded as the initial form only when the caller asks
                // for it.
                if (setDimensions)
                {
                    data.PreviewComponent.InitialFormWidthView = oldFormWidth;
                    data.PreviewComponent.InitialFormHeightView = oldFormHeight;
                }

                data.PreviewComponent._modifyInWorkspace = false;
			}
		}

		/// <summary>
		/// The orientation argument is not read; the swap always toggles. Zoom is refitted after
		/// the swap, because the page's aspect ratio has changed.
		/// </summary>
		public void SwitchDimensions(Orientation orientation, bool setDimensions)
		{
			// The order matters. The page must be swapped before ZoomOutPage reads its new aspect
			// ratio, and the editor's page size is updated last.
			SwitchPageFormDimensions(setDimensions);
			this.ZoomOutPage();
			_layoutEditor.SetLayoutPageSize();
		}

		/// <summary>
		/// formWidth and formHeight exclude margins. The page keeps the raw size, and the outer
		/// canvas adds the margins around it.
		/// </summary>
		public void SetFormWithOrientation(double formWidth, double formHeight, Thickness margin)
		{
            // The static form keeps the size without margins. The margins are added only to the
            // local copies used for PageWithMargins.
            _formHeight = formHeight;
            _formWidth = formWidth;
			// Example: a 210000 form with left and right margins of 10000 each gives 230000, i.e.
			// 230 mm for the outer canvas.
			formHeight += margin.Top + margin.Bottom;
			formWidth += margin.Left + margin.Right;

			if (_layoutEditor != null)
			{
				// Toggles the editor's orientation flag. This method does not swap any dimensions.
				if (_layoutEditor.Orientation == Orientation.Landscape)
				{
					_layoutEditor.Orientation = Orientation.Portrait;
				}
				else
				{
					_layoutEditor.Orientation = Orientation.Landscape;
				}
			}

			// Sizes are in thousandths of a millimetre, so each is divided by 1000 before
			// conversion to DIP.
			this.PageWithMargins.Height = Convertors.MillimetersToDIP(formHeight / 1000);
			this.PageWithMargins.Width = Convertors.MillimetersToDIP(formWidth / 1000);
			this.Page.Height = Convertors.MillimetersToDIP(_formHeight / 1000);
			this.Page.Width = Convertors.MillimetersToDIP(_formWidth / 1000);

			this.FormMargin = margin;

			double marginTop = Convertors.MillimetersToDIP(margin.Top / 1000);
			double marginRight = Convertors.MillimetersToDIP(margin.Right / 1000);
			double marginLeft = Convertors.MillimetersToDIP(margin.Left / 1000);
			double marginBottom = Convertors.MillimetersToDIP(margin.Bottom / 1000);

			// The margins position the page inside PageWithMargins, so page coordinates start at
			// the printable area.
			Canvas.SetTop(this.Page, marginTop);
			Canvas.SetLeft(this.Page, marginLeft);
			// A Canvas gives Left precedence over Right and Top over Bottom, so the page is placed
			// by its top and left margins.
			Canvas.SetRight(this.Page, marginRight);
			Canvas.SetBottom(this.Page, marginBottom);

			// Each matching grid must have a PreviewData entry, because SetObjectInitialDimensions
			// looks up its component.
			for (int i = 0; i < this.Page.Children.Count; i++)
			{
				// Only elements whose direct base type is GridContainer match. An element of
				// exactly type GridContainer does not.
				if (this.Page.Children[i].GetType().BaseType == typeof(GridContainer))
				{
					SetObjectInitialDimensions(this.Page.Children[i] as GridContainer);
				}
			}

			if (_layoutEditor != null)
			{
				this.ZoomOutPage();
				_layoutEditor.SetLayoutPageSize();
			}
		}

        /// <summary>
        /// Applies a new form size and margins. When setNewDimensions is true, landscape swaps
        /// width and height and objects are resized to keep their absolute size.
        /// </summary>
        public void SetNewForm(double formWidth, double formHeight, Orientation orientation, Thickness margin, bool setNewDimensions)
        {
            // The previous form is kept so that it can be stored as each object's initial form
            // when new dimensions are applied.
            double oldFormWidth = _formWidth;
            double oldFormHeight = _formHeight;
            _formHeight = formHeight;
            _formWidth = formWidth;

            formHeight += margin.Top + margin.Bottom;
			formWidth += margin.Left + margin.Right;

            // The form index is looked up using the size including margins, before any landscape
            // swap.
            _layoutEditor.FormIndex = _layoutEditor.GetFormIndex(formWidth, formHeight);

			// With setNewDimensions false, landscape swaps nothing and the form is used as given.
			if (orientation == Orientation.Landscape)
			{
                if (setNewDimensions)
                {
                    double tempVariable = formHeight;
                    formHeight = formWidth;
                    formWidth = tempVariable;

                    tempVariable = _formHeight;
                    _formHeight = _formWidth;
                    _formWidth = tempVariable;
                }
			}

			// Page size in DIP before the change, used to rescale relative object sizes after it.
			double previousPageWidth = this.Page.Width;
			double previousPageHeight = this.Page.Height;

			this.PageWithMargins.Height = Convertors.MillimetersToDIP(formHeight / 1000);
			this.PageWithMargins.Width = Convertors.MillimetersToDIP(formWidth / 1000);
			this.Page.Height = Convertors.MillimetersToDIP(_formHeight / 1000);
			this.Page.Width = Convertors.MillimetersToDIP(_formWidth / 1000);

			double marginTop = Convertors.MillimetersToDIP(margin.Top / 1000);
			double marginRight = Convertors.MillimetersToDIP(margin.Right / 1000);
			double marginLeft = Convertors.MillimetersToDIP(margin.Left / 1000);
			double marginBottom = Convertors.MillimetersToDIP(margin.Bottom / 1000);

			// Same top-left placement as in SetFormWithOrientation.
			Canvas.SetTop(this.Page, marginTop);
			Canvas.SetLeft(this.Page, marginLeft);
			Canvas.SetRight(this.Page, marginRight);
			Canvas.SetBottom(this.Page, marginBottom);

			this.FormMargin = margin;

			foreach (PreviewData data in this.PreviewData)
			{
				//change anchors values and scale accordingly
                data.PreviewComponent._modifyInWorkspace = true;

                // These view values drive each object's bindings, so setting them lays the object
                // out again.
                data.PreviewComponent.FormWidthView = _formWidth;
                data.PreviewComponent.FormHeightView = _formHeight;
                data.PreviewComponent.PageHeightView = this.Page.Height;
                data.PreviewComponent.PageWidthView = this.Page.Width;

                // The preset's form size is updated too, so the stored preset matches the
                // workspace.
                int selectedIndex = _layoutEditor.GetIndexOfComponent((LayoutComponent)(data.PreviewComponent));
                ((LayoutsPreset)_layoutEditor.LayoutEditorComponents[selectedIndex].LayoutComponent.CurrentPreset).FormWidth = _formWidth;
                ((LayoutsPreset)_layoutEditor.LayoutEditorComponents[selectedIndex].LayoutComponent.CurrentPreset).FormHeight = _formHeight;
                

                // Content previews are rebuilt for the new form through ReplaceObject, which also
                // makes the rebuilt grid _selectedObject.
                if (_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is ContentPreset)
                {
                    Object preview = _layoutEditor.GetPreview(data.PreviewComponent, _layoutEditor.ContentComponent.CurrentPreset);
                    this.ReplaceObject(data.PreviewComponent, preview);
                }

                if (setNewDimensions)
                {
                    // Derives the original ratios against the new form, plus an initial size for
                    // objects still at 0 × 0.
                    this.SetObjectNewSize(data.PreviewComponent);

                    data.PreviewComponent.PreviousObjectWidth = data.PreviewComponent.WidthView;
                    data.PreviewComponent.PreviousObjectHeight = data.PreviewComponent.HeightView;

                    if (!(_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is ContentPreset))
                    {
                        // Relative sizes are rescaled by the page ratio so each object keeps its
                        // DIP size. Example: 0.5 on a 600 DIP page becomes 0.375 on an 800 DIP
                        // page, 300 DIP in both cases.
                        data.PreviewComponent.WidthView = data.PreviewComponent.WidthView * previousPageWidth / this.Page.Width;
                        data.PreviewComponent.HeightView = data.PreviewComponent.HeightView * previousPageHeight / this.Page.Height;
                    }
                }

				// Bounding boxes are refreshed for every object, whether or not its relative size
				// was rescaled above.
				data.PreviewComponent.BoundingRectangleWidthView = Utils.GetBoundingRectangleWidth(
				    data.PreviewComponent.WidthView * this.Page.Width,
				    data.PreviewComponent.HeightView * this.Page.Height,
				    data.PreviewComponent.RotationView);
				data.PreviewComponent.BoundingRectangleHeightView = Utils.GetBoundingRectangleHeight(
				    data.PreviewComponent.WidthView * this.Page.Width,
				    data.PreviewComponent.HeightView * this.Page.Height,
				    data.PreviewComponent.RotationView);

                if (setNewDimensions)
                {
                    data.PreviewComponent.InitialFormWidthView = oldFormWidth;
                    data.PreviewComponent.InitialFormHeightView = oldFormHeight;
                }

				data.PreviewComponent._modifyInWorkspace = false;
			}

            // oldPageWidth and oldPageHeight are cleared so ModifySize uses each component's own
            // page size as the reference instead.
            if (!setNewDimensions)
            {
                oldPageWidth = 0;
                oldPageHeight = 0;
            }

			// The zoom is fitted to the new page first, and the editor's page size is updated
			// afterwards.
			this.ZoomOutPage();
			_layoutEditor.SetLayoutPageSize();
		}

        /// <summary>
        /// Rebuilds the border rectangle for the component. Any previous one is removed first so
        /// borders never stack. Returns null when the component has no border.
        /// </summary>
        public Rectangle AddBorder(LayoutComponent component)
        {
            // With a LayoutComponent argument this resolves to the public overload, which searches
            // PreviewData by component. For a component that is not registered yet it returns
            // null, and nothing is removed.
            Rectangle borderRectangle = GetPreviewBorder(component);

            if (borderRectangle != null)
            {
                this.Page.Children.Remove(borderRectangle);
            }

            if (component.UseBorderView)
            {
                // The preset must be a LayoutsPreset that holds a border reference whenever
                // UseBorderView is true.
                LayoutsPreset componentPreset = ((NovaPDFComponent.LayoutComponentNamespace.LayoutComponent)component).CurrentPreset as LayoutsPreset;
                // The border preset is taken from the first entry under the "border" reference,
                // which must exist whenever UseBorderView is true.
                BordersPreset borderPreset = componentPreset.References["border"][0] as BordersPreset;

                // The Workspace-wide border width follows the border built last.
                SelectedBorderWidth = borderPreset.BorderWidth;

                Brush borderBrushColor;
                if (borderPreset.BorderColor != null)
                {
                    // The colour string goes through WPF's ColorConverter, which accepts forms
                    // such as named colours and #RRGGBB.
                    borderBrushColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(borderPreset.BorderColor));
                }
                else
                {
                    // A border preset without a colour is drawn in blue.
                    borderBrushColor = Brushes.Blue;
                }

                // Example: a BorderWidth of 500 is 0.5 mm before conversion to DIP.
                borderRectangle = new Rectangle()
                {
                    Stroke = borderBrushColor,
                    StrokeThickness = Convertors.MillimetersToDIP(borderPreset.BorderWidth / 1000)
                };

                if (borderPreset.BorderStyle == BorderStyle.Dashed)
                {
                    borderRectangle.StrokeDashArray = _borderDashArray;
                    borderRectangle.StrokeDashCap = PenLineCap.Flat;
                }

                // The Border target tells TransformConvertor which kind of element it serves, and
                // the component's BorderTransformGroupView is passed as the group data.
                MultiBinding renderTransformBinding = CreateBinding(component, this);
                ConvertorParameter converterParameter = new ConvertorParameter();
                converterParameter.Target = UserControlType.Border;
                converterParameter.TransformGroupData = component.BorderTransformGroupView;
                renderTransformBinding.ConverterParameter = converterParameter;
                borderRectangle.SetBinding(Rectangle.RenderTransformProperty, renderTransformBinding);

                // CreateWidthBinding adds eight values, so BorderPositionView arrives at index 8
                // of the converter's array. The handle bindings have no such ninth value.
                MultiBinding widthBinding = CreateWidthBinding(component, UserControlType.Border);
                Binding borderPositionBinding = new Binding();
                borderPositionBinding.Source = component;
                borderPositionBinding.Path = new PropertyPath("BorderPositionView");
                borderPositionBinding.Mode = BindingMode.TwoWay;
                // Border width and height also depend on BorderPositionView, so changing the
                // position resizes the border.
                widthBinding.Bindings.Add(borderPositionBinding);
                borderRectangle.SetBinding(Rectangle.WidthProperty, widthBinding);

                MultiBinding heightBinding = CreateHeightBinding(component, UserControlType.Border);
                heightBinding.Bindings.Add(borderPositionBinding);
                borderRectangle.SetBinding(Rectangle.HeightProperty, heightBinding);

                Binding zIndexBinding = new Binding();
                zIndexBinding.Source = component;
                zIndexBinding.Path = new PropertyPath("ZIndexView");
                // The border follows the object's z-order.
                borderRectangle.SetBinding(Panel.ZIndexProperty, zIndexBinding);

                // The rectangle goes on the same page canvas as the objects. SetPreviewBorder
                // stores it only if the component is already registered. AddNewObjectPreview
                // instead passes the returned rectangle into the new entry.
                this.Page.Children.Add(borderRectangle);
                SetPreviewBorder(component, borderRectangle);

                return borderRectangle;
            }

            return null;
        }

        /// <summary>
        /// Adds the scale, rotate and translate handles once, then re-layers them and rebinds the
        /// scale handle for the current selection.
        /// </summary>
        private void AddVisualControls()
		{
			// Only the scale control is checked, because the three controls are added together.
			if (!this.Page.Children.Contains(_scaleVisualControl))
			{
				this.Page.Children.Add(_scaleVisualControl);
				this.Page.Children.Add(_rotateVisualControl);
				this.Page.Children.Add(_translateVisualControl);
			}

			// The selection's own z-index, read from its LayoutsPreset.
			int ZIndex = (((NovaPDFComponent.LayoutComponentNamespace.LayoutComponent)_selectedComponent).CurrentPreset as LayoutsPreset).ZIndex;
			// The translate handle sits just above the selected object. Scale and rotate sit above
			// every component, whose z-indices grow in Z_INDEX_INCREMENT steps.
			Panel.SetZIndex(_translateVisualControl, ZIndex + 1);
			// Example: 5 components and an increment of 10 give 52, one above the outline
			// rectangles at 51.
			Panel.SetZIndex(_rotateVisualControl, (_layoutEditor.LayoutEditorComponents.Count * _layoutEditor.Z_INDEX_INCREMENT) + 2);
			Panel.SetZIndex(_scaleVisualControl, (_layoutEditor.LayoutEditorComponents.Count * _layoutEditor.Z_INDEX_INCREMENT) + 2);

			// These bindings are built on every call but applied only in the non-stretching branch
			// below.
			MultiBinding renderTransformBinding = CreateBinding(_selectedComponent, this);
			ConvertorParameter converterParameter = new ConvertorParameter();
			converterParameter.Target = UserControlType.Control;
			converterParameter.TransformGroupData = _selectedComponent.VisualTransformGroupView;
			renderTransformBinding.ConverterParameter = converterParameter;
			MultiBinding widthBinding = this.CreateWidthBinding(_selectedComponent, UserControlType.Control);
			MultiBinding heightBinding = this.CreateHeightBinding(_selectedComponent, UserControlType.Control);

			_rotateVisualControl.RotateControlLayer.Visibility = Visibility.Visible;
			_scaleVisualControl.ScaleControlLayer.Visibility = Visibility.Visible;

			// For stretchable objects, DrawRectangle sizes the scale handle directly instead. Only
			// non-stretchable objects get the bound size and transform here.
			if (!_selectedComponent.AllowStretchingView)
			{
				try
				{
					BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.WidthProperty);
					BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.HeightProperty);
					BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.RenderTransformProperty);
				}
				catch (Exception)
				{
				}

				// Size and transform now follow the selection's values through SizeConverter and
				// TransformConvertor.
				_scaleVisualControl.SetBinding(FrameworkElement.WidthProperty, widthBinding);
				_scaleVisualControl.SetBinding(FrameworkElement.HeightProperty, heightBinding);
				_scaleVisualControl.SetBinding(FrameworkElement.RenderTransformProperty, renderTransformBinding);
			}
		}

        /// <summary>
        /// The position of each binding is the index the SizeConverter receives in its values
        /// array, so the order must stay in step with the converter.
        /// </summary>
        private MultiBinding CreateWidthBinding(LayoutComponent layoutComponent, UserControlType type)
        {
            // Resulting value order for SizeConverter: WidthView, PageWidthView,
            // SelectedBorderWidth, FormWidthView, AllowStretchingView, XStretchingView,
            // RotationXStretchingView and InitialBoundingRectangleWidth, at indices 0 to 7.
            // AddBorder appends BorderPositionView at 8.
            MultiBinding widthBinding = new MultiBinding();
            widthBinding.Converter = new SizeConverter();
            // The parameter here is the plain UserControlType, not a ConvertorParameter as in
            // CreateBinding.
            widthBinding.ConverterParameter = type;

            Binding relativeWidthBinding = new Binding();
            relativeWidthBinding.Source = layoutComponent;
            relativeWidthBinding.Path = new PropertyPath("WidthView");
            widthBinding.Bindings.Add(relativeWidthBinding);

            Binding pageWidthBinding = new Binding();
            pageWidthBinding.Source = layoutComponent;
            pageWidthBinding.Path = new PropertyPath("PageWidthView");
            widthBinding.Bindings.Add(pageWidthBinding);

            Binding borderWidthBinding = new Binding();
            borderWidthBinding.Source = this;
            // The border width is included so that a change to it refreshes the size.
            borderWidthBinding.Path = new PropertyPath("SelectedBorderWidth");
            widthBinding.Bindings.Add(borderWidthBinding);

            Binding formWidthBinding = new Binding();
            formWidthBinding.Source = layoutComponent;
            formWidthBinding.Path = new PropertyPath("FormWidthView");
            widthBinding.Bindings.Add(formWidthBinding);

            Binding allowStretchingBinding = new Binding();
            allowStretchingBinding.Source = layoutComponent;
            allowStretchingBinding.Path = new PropertyPath("AllowStretchingView");
            allowStretchingBinding.Mode = BindingMode.OneWay;
            widthBinding.Bindings.Add(allowStretchingBinding);

            Binding xStretchingBinding = new Binding();
            xStretchingBinding.Source = layoutComponent;
            xStretchingBinding.Path = new PropertyPath("XStretchingView");
            widthBinding.Bindings.Add(xStretchingBinding);

            Binding rotationXStretchingBinding = new Binding();
            rotationXStretchingBinding.Source = layoutComponent;
            rotationXStretchingBinding.Path = new PropertyPath("RotationXStretchingView");
            widthBinding.Bindings.Add(rotationXStretchingBinding);

            Binding initialBoundingRectangleWidthView = new Binding();
            initialBoundingRectangleWidthView.Source = layoutComponent;
            initialBoundingRectangleWidthView.Path = new PropertyPath("InitialBoundingRectangleWidth");
            widthBinding.Bindings.Add(initialBoundingRectangleWidthView);

            return widthBinding;
        }

        /// <summary>
        /// Same value order as CreateWidthBinding, using the vertical counterparts.
        /// </summary>
        private MultiBinding CreateHeightBinding(LayoutComponent layoutComponent, UserControlType type)
        {
            // Order: HeightView, PageHeightView, SelectedBorderWidth, FormHeightView,
            // AllowStretchingView, YStretchingView, RotationYStretchingView and
            // InitialBoundingRectangleHeight, at indices 0 to 7.
            MultiBinding heightBinding = new MultiBinding();
            heightBinding.Converter = new SizeConverter();
            heightBinding.ConverterParameter = type;

            Binding relativeHeightBinding = new Binding();
            relativeHeightBinding.Source = layoutComponent;
            relativeHeightBinding.Path = new PropertyPath("HeightView");
            heightBinding.Bindings.Add(relativeHeightBinding);

            Binding pageHeightBinding = new Binding();
            pageHeightBinding.Source = layoutComponent;
            pageHeightBinding.Path = new PropertyPath("PageHeightView");
            heightBinding.Bindings.Add(pageHeightBinding);

            Binding borderWidthBinding = new Binding();
            borderWidthBinding.Source = this;
            borderWidthBinding.Path = new PropertyPath("SelectedBorderWidth");
            heightBinding.Bindings.Add(borderWidthBinding);

            Binding formHeightBinding = new Binding();
            formHeightBinding.Source = layoutComponent;
            formHeightBinding.Path = new PropertyPath("FormHeightView");
            heightBinding.Bindings.Add(formHeightBinding);

            Binding allowStretchingBinding = new Binding();
            allowStretchingBinding.Source = layoutComponent;
            allowStretchingBinding.Path = new PropertyPath("AllowStretchingView");
            allowStretchingBinding.Mode = BindingMode.OneWay;
            heightBinding.Bindings.Add(allowStretchingBinding);

            Binding yStretchingBinding = new Binding();
            yStretchingBinding.Source = layoutComponent;
            yStretchingBinding.Path = new PropertyPath("YStretchingView");
            heightBinding.Bindings.Add(yStretchingBinding);

            Binding rotationYStretchingBinding = new Binding();
            rotationYStretchingBinding.Source = layoutComponent;
            rotationYStretchingBinding.Path = new PropertyPath("RotationYStretchingView");
            heightBinding.Bindings.Add(rotationYStretchingBinding);

            Binding initialBoundingRectangleHeightView = new Binding();
            initialBoundingRectangleHeightView.Source = layoutComponent;
            initialBoundingRectangleHeightView.Path = new PropertyPath("InitialBoundingRectangleHeight");
            heightBinding.Bindings.Add(initialBoundingRectangleHeightView);

            return heightBinding;
        }

		/// <summary>
		/// Restores the bound size and transform on the scale handle after stretching is switched
		/// off.
		/// </summary>
		private void SetNonStretchingBinding()
		{
			// Redraw calls this after clearing the old bindings. Unlike AddVisualControls, it also
			// makes the selection the scale control's DataContext.
			_scaleVisualControl.DataContext = _selectedComponent;
			MultiBinding renderTransformBinding = CreateBinding(_selectedComponent, this);
			ConvertorParameter converterParameter = new ConvertorParameter();
			converterParameter.Target = UserControlType.Control;
			converterParameter.TransformGroupData = _selectedComponent.VisualTransformGroupView;
			renderTransformBinding.ConverterParameter = converterParameter;
			_scaleVisualControl.SetBinding(FrameworkElement.RenderTransformProperty, renderTransformBinding);
			_scaleVisualControl.SetBinding(FrameworkElement.WidthProperty, CreateWidthBinding(_selectedComponent, UserControlType.Control));
			_scaleVisualControl.SetBinding(FrameworkElement.HeightProperty, CreateHeightBinding(_selectedComponent, UserControlType.Control));
		}

        /// <summary>
        /// Builds the preview grid for a new object according to the preset type, attaches the
        /// mouse handlers and registers it in PreviewData. It then derives its initial size and
        /// bounding box.
        /// </summary>
        public void AddNewObjectPreview(LayoutComponent layoutComponent, Preset preset, WAFramework.Component component)
        {
            // The preset is made current before GetPreview, so the preview is built from it.
            component.CurrentPreset = preset;
            GridContainer grid = new GridContainer();
            if (preset is TextWatermarksPreset)
            {
                grid.ObjectType = ObjectType.TextWatermark;
                TextFormatter tf = component.GetPreview(-1, -1) as TextFormatter;
                grid.Height = tf.MinHeight;
                // The text preview is at least its minimum width, but grows to fit the rendered
                // text.
                grid.Width = Math.Max(tf.TextGeometry.Bounds.Width, tf.MinWidth);
                grid.Children.Add(tf);
            }
            else if (preset is ImageWatermarksPreset)
            {
                grid.ObjectType = ObjectType.ImageWatermark;
                bool changeDefaultPath = false;
                string currentDefaultFileName = null;
                // With no image chosen, a default image is set only for building the preview and
                // restored right afterwards, so the component's own value is left unchanged.
                if (((ImageWatermarksPreset)(component.CurrentPreset)).ImageFile == null ||
                    ((ImageWatermarksPreset)(component.CurrentPreset)).ImageFile.Length == 0)
                {
                    currentDefaultFileName = ((ImageWatermarksComponent)component).ImageFileView;
                    ((ImageWatermarksComponent)component).ImageFileView = this._layoutEditor.LayoutEditorData.GetFilesPath() + "\\DefaultFiles\\default.png";
                    changeDefaultPath = true;
                }

                // The preview is built while the default path is in place. The saved value,
                // possibly null, is put back right after.
                Image image = component.GetPreview(-1, -1) as Image;

                if (changeDefaultPath)
                {
                    ((ImageWatermarksComponent)component).ImageFileView = currentDefaultFileName;
                }

                // ImageSource sizes are in DIP, so the image keeps its natural on-screen size.
                image.Height = image.Source.Height;
                image.Width = image.Source.Width;

                // A WPF element can have only one parent, so the image is detached from its
                // previous grid before being added here.
                if (image.Parent != null)
                {
                    (image.Parent as GridContainer).Children.Clear();
                }

                grid.Height = image.Height;
                grid.Width = image.Width;

                grid.Children.Add(image);
            }
            else if (preset is SignaturesPreset)
            {
                grid.ObjectType = ObjectType.Signature;
                bool changeDefaultPath = false;
                string currentDefaultFileName = null;
                if (((SignaturesPreset)(component.CurrentPreset)).ImageFileName == null ||
                    ((SignaturesPreset)(component.CurrentPreset)).ImageFileName.Length == 0)
                {
                    currentDefaultFileName = ((SignaturesComponent)component).ImageFileNameView;
                    ((SignaturesComponent)component).ImageFileNameView = this._layoutEditor.LayoutEditorData.GetFilesPath() + "\\DefaultFiles\\default.png";
                    changeDefaultPath = true;
                }

                PreviewAtom pa = component.GetPreview(-1, -1) as PreviewAtom;

                if (changeDefaultPath)
                {
                    ((SignaturesComponent)component).ImageFileNameView = currentDefaultFileName;
                }

                // The signature preview's own size becomes the grid size.
                grid.Height = pa.Height;
                grid.Width = pa.Width;

                grid.Children.Add(pa);
            }
            else if (preset is OverlaysPreset)
            {
                grid.ObjectType = ObjectType.Overlay;
                // Overlay and content components build their own container sized to the form,
                // which replaces the grid created above.
                grid = component.GetPreview(_formWidth, _formHeight) as GridContainer;
            }
            else if (preset is ContentPreset)
            {
                grid.ObjectType = ObjectType.Content;
                grid = component.GetPreview(_formWidth, _formHeight) as GridContainer;
            }

            this.Page.Children.Add(grid);
            // The same three handlers are attached again in ReplaceObject when a preview is
            // rebuilt.
            grid.MouseLeftButtonDown += new MouseButtonEventHandler(SelectedObjectMouseLeftButtonDown);
            grid.MouseMove += new MouseEventHandler(SelectedObjectMouseMove);
            grid.MouseLeftButtonUp += new MouseButtonEventHandler(SelectedObjectMouseLeftButtonUp);

            // A white border that is almost fully transparent covers the whole grid, so clicks
            // anywhere on the object hit it rather than only its drawn pixels.
            Border childBorder = new Border();
            childBorder.Background = Brushes.White;
            childBorder.Opacity = 0.01;

            grid.Children.Add(childBorder);
            // The new grid becomes _selectedObject, while _selectedComponent stays as it was.
            _selectedObject = grid;

            // The border must exist before the PreviewData entry is created, because that entry
            // stores it.
            Rectangle borderRectangle = this.AddBorder(layoutComponent);
            // The entry is created here, after the preview exists and before
            // SetObjectInitialDimensions, which looks the component up through it.
            this.PreviewData.Add(new PreviewData() { PreviewGrid = grid, PreviewComponent = (LayoutComponent)layoutComponent, PreviewBorder = borderRectangle });

            this.SetObjectInitialDimensions(grid);
            layoutComponent.BoundingRectangleWidthView = Utils.GetBoundingRectangleWidth(
                        layoutComponent.WidthView * this.Page.Width,
                        layoutComponent.HeightView * this.Page.Height,
                        layoutComponent.RotationView);
            layoutComponent.BoundingRectangleHeightView = Utils.GetBoundingRectangleHeight(
                        layoutComponent.WidthView * this.Page.Width,
                        layoutComponent.HeightView * this.Page.Height,
                        layoutComponent.RotationView);
        }


		/// <summary>
		/// Returns true and starts a scale or rotate drag when the click is within 20 DIP of a
		/// scale handle's centre or 50 DIP of the rotate handle's centre. Scale handles are checked
		/// first.
		/// </summary>
		private bool CheckMouseClickLocation(double mouseX, double mouseY)
		{
			bool mouseOnVisualControl = false;

			if (_selectedObject != null)
			{
				try
				{
					//ScaleList controls
					foreach (Ellipse e in _scaleVisualControl.ScaleControlLayer.Children)
					{
						// The handle's top-left corner in PageWithMargins coordinates.
						// TransformToAncestor leaves out the ancestor's own RenderTransform, so
						// the page zoom and pan are not part of it.
						Point position = e.TransformToAncestor(this.PageWithMargins).Transform(new Point(0, 0));

						// Example: a 10 × 10 ellipse at (95, 35) has its centre at (100, 40). A
						// click at (112, 45) is 13 away and starts a scale drag.
						double distance = Math.Sqrt(Math.Pow(mouseX - (position.X + e.Width / 2), 2) +
													Math.Pow(mouseY - (position.Y + e.Height / 2), 2));
						if (distance <= MAX_DISTANCE_TO_SCALE_CONTROL)
						{
							_mouseOldPositionX = mouseX;
							_mouseOldPositionY = mouseY;

							// Capturing on the selected grid sends every following move and the
							// release to its handlers, even when the pointer leaves the object.
							_selectedObject.CaptureMouse();
							_state = ObjectTransformState.Scale;
							_scaleEllipse = e;

							_scaleVisualControl.HideTransformControl();
							if (_operationMode == OperationMode.Transform)
							{
								_scaleVisualControl.ShowTransformControl();
							}

							mouseOnVisualControl = true;
							// Only the first scale handle within range is taken.
							break;
						}
					}

					if (!mouseOnVisualControl)
					{
						// Checked only when no scale handle was hit, so a click near both kinds of
						// handle starts a scale drag.
						Point position = this._rotateVisualControl.TransformToAncestor(this.PageWithMargins).Transform(new Point(0, 0));
						double distance =
							Math.Sqrt(
							Math.Pow(mouseX - (position.X + this._rotateVisualControl.Width / 2), 2) +
							Math.Pow(mouseY - (position.Y + this._rotateVisualControl.Height / 2), 2));
						if (distance <= MAX_DISTANCE_TO_ROTATE_CONTROL)
						{
							_rotateVisualControl.HideTransformControl();
							if (_layoutEditor.IsRotationEnabled && _operationMode == OperationMode.Transform)
							{
								_rotateVisualControl.ShowTransformControl();
							}

							_mouseOldPositionX = mouseX;
							_mouseOldPositionY = mouseY;

							_selectedObject.CaptureMouse();
							_state = ObjectTransformState.Rotate;

							mouseOnVisualControl = true;
						}
					}
				}
				catch (Exception)
				{
				}
			}

			return mouseOnVisualControl;
		}

		/// <summary>
		/// Derives the relative size, page/form dimensions and bounding box for the grid's
		/// component. The initial bounding size is recorded only the first time, while it is still
		/// 0 × 0.
		/// </summary>
		public void SetObjectInitialDimensions(GridContainer selectedGrid)
		{
			// The grid must be registered in PreviewData. An unregistered grid yields null, and
			// the next line fails.
			LayoutComponent selected = this.GetPreviewComponent(selectedGrid as System.Windows.Controls.Grid);
            // Suppresses undo recording while the size, page, form and bounding values are set.
            selected._modifyInWorkspace = true;

            SetObjectNewSize(selected);

            selected.PageHeightView = this.Page.Height;
            selected.PageWidthView = this.Page.Width;

            selected.FormWidthView = FormWidth;
            selected.FormHeightView = FormHeight;

            selected.BoundingRectangleHeightView = 
                Utils.GetBoundingRectangleHeight(
                    selected.WidthView * this.Page.Width,
                    selected.HeightView * this.Page.Height,
                    selected.RotationView);
            selected.BoundingRectangleWidthView = 
                Utils.GetBoundingRectangleWidth(
                    selected.WidthView * this.Page.Width,
                    selected.HeightView * this.Page.Height,
                    selected.RotationView);

            // The initial bounding size is kept from the first sizing. The Temp copies hold the
            // same starting values.
            if (selected.InitialBoundingRectangleWidth == 0 && selected.InitialBoundingRectangleHeight == 0)
            {
                selected.InitialBoundingRectangleWidth = selected.BoundingRectangleWidthView;
                selected.InitialBoundingRectangleHeight = selected.BoundingRectangleHeightView;
                selected.TempInitialBoundingRectangleWidth = selected.BoundingRectangleWidthView;
                selected.TempInitialBoundingRectangleHeight = selected.BoundingRectangleHeightView;
            }

            selected._modifyInWorkspace = false;
		}

		/// <summary>
		/// Draws the black and white selection outlines around the selected object. Zero or
		/// negative sizes draw nothing. The rectangles and their timer are created lazily on first
		/// use.
		/// </summary>
		internal void DrawRectangle(double width, double height)
		{
			// Create the control rectangle if is null
			if (width > 0 && height > 0)
			{
                // Stretch factors enlarge the outline to match the stretched object. The absolute
                // value is used so a negative stretch cannot produce a negative width.
                width *= Math.Abs(_selectedComponent.XStretchingView);
                height *= Math.Abs(_selectedComponent.YStretchingView);
                // Example: a 100 DIP width with an X stretch of −1.5 and a rotation stretch of 1.2
                // becomes 100 × 1.5 × 1.2 = 180.
                width *= _selectedComponent.RotationXStretchingView;
                height *= _selectedComponent.RotationYStretchingView;

				// Both outlines are created on first use. Later calls resize, move or re-add them.
				if (_boundingRectangle == null)
				{
					_boundingRectangle = new Rectangle()
					{
						Height = height,
						Width = width,
						StrokeDashArray = this._boundingRectangleFirstDashArray,
						Stroke = Brushes.Black,
						StrokeThickness = 1,
						Name = "_boundingRectangle"
					};

					// The rectangle is registered by name so it can be found by name within this
					// control.
					this.RegisterName(_boundingRectangle.Name, _boundingRectangle);

					// Count × increment + 1 places the outline above every component z-index, and
					// the rotate handle sits at + 2.
					this.Page.Children.Add(_boundingRectangle);
					Panel.SetZIndex(_boundingRectangle, (_layoutEditor.LayoutEditorComponents.Count * 
                                                            _layoutEditor.Z_INDEX_INCREMENT) + 1);

					// The timer is created in the same branch as the black rectangle, so the
					// creating call starts the animation. Later selections rely on SelectObject to
					// restart it.
					this._rectTimer = new DispatcherTimer();
					this._rectTimer.Tick += new EventHandler(BoundingRectangleTimer_Tick);
					// The dash pattern advances every 350 ms.
					this._rectTimer.Interval = new TimeSpan(0, 0, 0, 0, 350);
					this._rectTimer.Start();
				}
				else
				{
					_boundingRectangle.Height = height;
					_boundingRectangle.Width = width;

					// The rectangle may have been taken off the page, so it is added back with its
					// z-index when missing.
					if (!this.Page.Children.Contains(_boundingRectangle))
					{
						this.Page.Children.Add(_boundingRectangle);
						Panel.SetZIndex(_boundingRectangle,
                            (_layoutEditor.LayoutEditorComponents.Count * _layoutEditor.Z_INDEX_INCREMENT) + 1);
					}
				}

				if (_boundingWhiteRectangle == null)
				{
					_boundingWhiteRectangle = new Rectangle()
					{
						Height = height,
						Width = width,
						StrokeDashArray = this._boundingRectangleThirdDashArray,
						Stroke = Brushes.White,
						StrokeThickness = 1,
						Name = "_boundingWhiteRectangle"
					};

					this.RegisterName(_boundingWhiteRectangle.Name, _boundingWhiteRectangle);

					this.Page.Children.Add(_boundingWhiteRectangle);
					Panel.SetZIndex(_boundingWhiteRectangle, (_layoutEditor.LayoutEditorComponents.Count *
                                                                _layoutEditor.Z_INDEX_INCREMENT) + 1);
				}
				else
				{
					_boundingWhiteRectangle.Height = height;
					_boundingWhiteRectangle.Width = width;

					if (!this.Page.Children.Contains(_boundingWhiteRectangle))
					{
						this.Page.Children.Add(_boundingWhiteRectangle);
						Panel.SetZIndex(_boundingWhiteRectangle,
                            (_layoutEditor.LayoutEditorComponents.Count * _layoutEditor.Z_INDEX_INCREMENT) + 1);
					}
				}

                // Object positions are measured from the bottom-left of the page, while WPF
                // measures from the top-left. Hence Page.Height − Y.
                var position = Utils.GetObjectPosition(_selectedComponent,
                                                        this.PageWidth,
                                                        this.PageHeight,
                                                        HorizontalAnchorTypeView,
                                                        VerticalAnchorTypeView);

				// The rectangle is centred on the object position. Example: centre (200, 100) on a
				// 500 DIP page with a 40 × 20 box gives an offset of (180, 390).
				TranslateTransform tt =
					new TranslateTransform(position.X - width / 2, this.Page.Height - position.Y - height / 2);

				// Both outlines share one TranslateTransform and therefore sit at the same place.
				_boundingRectangle.RenderTransform = tt;
				_boundingWhiteRectangle.RenderTransform = tt;

				// For stretchable objects the scale control takes its size and position directly
				// from the outline, not through bindings.
				if (_selectedComponent.AllowStretchingView)
				{
					try
					{
						BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.WidthProperty);
						BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.HeightProperty);
						BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.RenderTransformProperty);
					}
					catch (Exception)
					{
					}

					_scaleVisualControl.RenderTransform = tt;
					_scaleVisualControl.Height = height;
					_scaleVisualControl.Width = width;
					_scaleVisualControl.BorderThickness = new Thickness(0);
					// The scale handle goes to + 1, level with the outline, and the rotate handle
					// to + 2 above it.
					Panel.SetZIndex(_scaleVisualControl,
                        (_layoutEditor.LayoutEditorComponents.Count * _layoutEditor.Z_INDEX_INCREMENT) + 1);
					Panel.SetZIndex(_rotateVisualControl,
                        (_layoutEditor.LayoutEditorComponents.Count * _layoutEditor.Z_INDEX_INCREMENT) + 2);
				}

				// The 30 DIP offset places the rotate handle centred on the object position.
				TranslateTransform ttRotate = new TranslateTransform(position.X - 30, this.Page.Height - position.Y - 30);
				_rotateVisualControl.RenderTransform = ttRotate;
			}
		}

        /// <summary>
        /// In Transform mode, a click on a handle of the current selection starts that transform.
        /// Any other click selects the clicked object. A click inside the bounding box then starts
        /// a move and records a MoveAction.
        /// </summary>
        private void SelectedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_operationMode == OperationMode.Transform)
            {
                // The || short-circuits. With no selection the handle check is skipped and the
                // clicked object is selected directly.
                if (_selectedComponent == null ||
                    !CheckMouseClickLocation(e.GetPosition(this.Page).X, e.GetPosition(this.Page).Y))
                {
                    // The sender is the grid whose handler fired, that is, the clicked object.
                    _selectedObject = sender as GridContainer;
                    _selectedComponent = this.GetPreviewComponent(_selectedObject as System.Windows.Controls.Grid);
                    SelectObject(_selectedComponent);
                }
            }

            if (_operationMode == OperationMode.Transform)
            {
                if (_selectedObject != null)
                {
                    Point position = Utils.GetObjectPosition(
                                            _selectedComponent,
                                            this.PageWidth,
                                            this.PageHeight,
                                            HorizontalAnchorTypeView,
                                            VerticalAnchorTypeView);
                    // Example for the hit test below: a centre of (200, 100), a page height of 500
                    // and a 40 × 20 box accept x from 180 to 220 and y from 390 to 410.
                    double mouseX = e.GetPosition(Page).X;
                    double mouseY = e.GetPosition(Page).Y;

                    // Hit test against the rotated object's bounding box in page coordinates, with
                    // Y flipped from bottom-up to top-down.
                    if (mouseX >= (position.X -
                        Utils.GetBoundingRectangleWidth(_selectedComponent.WidthView * this.Page.Width,
                                                _selectedComponent.HeightView * this.Page.Height,
                                                _selectedComponent.RotationView) / 2) &&
                        mouseX <= (position.X +
                        Utils.GetBoundingRectangleWidth(_selectedComponent.WidthView * this.Page.Width,
                                                _selectedComponent.HeightView * this.Page.Height,
                                                _selectedComponent.RotationView) / 2) &&
                        mouseY >= (PageHeight - position.Y -
                        Utils.GetBoundingRectangleHeight(_selectedComponent.WidthView * this.Page.Width,
                                                _selectedComponent.HeightView * this.Page.Height,
                                                _selectedComponent.RotationView) / 2) &&
                        mouseY <= (PageHeight - position.Y +
                        Utils.GetBoundingRectangleHeight(_selectedComponent.WidthView * this.Page.Width,
                                                _selectedComponent.HeightView * this.Page.Height,
                                                _selectedComponent.RotationView) / 2))
                    {
                        _mouseOldPositionX = e.GetPosition(Page).X;
                        _mouseOldPositionY = e.GetPosition(Page).Y;
                        // With the capture, the grid receives every move and the release until the
                        // button goes up.
                        _selectedObject.CaptureMouse();

                        // A new move is recorded only when no other transform is already under
                        // way.
                        if (_state == ObjectTransformState.None && _layoutEditor.IsTranslationEnabled)
                        {
                            _state = ObjectTransformState.Translate;

                            // The entry records the start point now. The mouse-up handler fills in
                            // EndPoint or removes the entry again.
                            MoveAction translateAction = new MoveAction();
                            translateAction.LayoutComponent = _selectedComponent;
                            translateAction.StartPoint = new Point(_mouseOldPositionX, _mouseOldPositionY);
                            AddAction(translateAction);

                            Mouse.OverrideCursor = Cursors.SizeAll;
                        }
                        else if (_state == ObjectTransformState.Translate && _layoutEditor.IsTranslationEnabled)
                        {
                            Mouse.OverrideCursor = Cursors.SizeAll;
                        }

                        // The block above has just turned None into Translate when translation is
                        // enabled. This check is therefore reached by Rotate, or by a None left
                        // when translation is disabled.
                        if (_state == ObjectTransformState.Rotate || _state == ObjectTransformState.None)
                        {
                            if (_layoutEditor.IsRotationEnabled)
                            {
                                Mouse.OverrideCursor = Cursors.UpArrow;
                            }
                        }
                        else if (_state == ObjectTransformState.Scale && _layoutEditor.IsScaleEnabled)
                        {
                            // The cursor comes from the ellipse picked in CheckMouseClickLocation.
                            Mouse.OverrideCursor = _scaleEllipse.Cursor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the active drag incrementally. The old position is advanced after each step, so
        /// every move handles only the delta since the previous event.
        /// </summary>
        private void SelectedObjectMouseMove(object sender, MouseEventArgs e)
        {
            // Without an active transform state, moves over an object do nothing.
            if (_selectedObject != null && _operationMode == OperationMode.Transform &&
                    _state != ObjectTransformState.None)
            {
                // Marks the changes made during the drag as coming from the workspace, so Redraw
                // records no extra entries for them.
                _selectedComponent._modifyInWorkspace = true;
                _mouseNewPositionX = e.GetPosition(Page).X;
                _mouseNewPositionY = e.GetPosition(Page).Y;

                //Object translation
                if (_state == ObjectTransformState.Translate && _layoutEditor.IsTranslationEnabled)
                {
                    // The old position is passed by reference, so Utils.Translate can update it.
                    // It is reassigned at the end of this method as well.
                    Utils.Translate(_selectedComponent, ref _mouseOldPositionX, ref _mouseOldPositionY, _mouseNewPositionX, _mouseNewPositionY);
                }
                else if (_state == ObjectTransformState.Rotate && _layoutEditor.IsRotationEnabled)
                {
                    Utils.Rotate(_selectedComponent, _mouseNewPositionX, _mouseNewPositionY, _mouseOldPositionX, _mouseOldPositionY, this.PageWidth, this.PageHeight, HorizontalAnchorTypeView, VerticalAnchorTypeView);
                }
                else if (_state == ObjectTransformState.Scale && _layoutEditor.IsScaleEnabled)
                {
                    // Example: old (100, 200) and new (110, 190) give deltax 10 and deltay 10, a
                    // move to the right and up.
                    double deltax = _mouseNewPositionX - _mouseOldPositionX;
                    // Y is negated because page Y grows downward while object coordinates grow
                    // upward.
                    double deltay = -(_mouseNewPositionY - _mouseOldPositionY);

                    string senderName = this._scaleEllipse.Name;

                    Utils.Scale(_selectedComponent, senderName, deltax, deltay, this.Page.Width, this.Page.Height, this);

                    // Only the scale branch redraws the outline here.
                    this.DrawRectangle(_selectedComponent.BoundingRectangleWidthView,
                                         _selectedComponent.BoundingRectangleHeightView);
                    
                }

                _mouseOldPositionX = _mouseNewPositionX;
                _mouseOldPositionY = _mouseNewPositionY;

                _selectedComponent._modifyInWorkspace = false;
            }
        }

        /// <summary>
        /// Completes or discards the undo entry opened when the drag began, then ends the drag. A
        /// zero-length move or scale, or a rotation of 0.1° or less, removes the entry again.
        /// </summary>
        private void SelectedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_selectedObject != null)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                // Only the newest history entry is inspected, and only an entry of the matching
                // type is finished.
                if (ActionList.Count > 0 && ActionList[ActionList.Count - 1] is MoveAction &&
                    _operationMode == OperationMode.Transform && _layoutEditor.IsTranslationEnabled)
                {
                    Point endPoint = new Point(e.GetPosition(Page).X, e.GetPosition(Page).Y);

                    // Any non-zero distance counts. Example: start (100, 100) and end (100, 100)
                    // give 0, so the entry is dropped.
                    if (Math.Sqrt(Math.Pow(endPoint.X - (ActionList[ActionList.Count - 1] as MoveAction).StartPoint.X, 2) +
                        Math.Pow(endPoint.Y - (ActionList[ActionList.Count - 1] as MoveAction).StartPoint.Y, 2)) > 0)
                    {
                        (ActionList[ActionList.Count - 1] as MoveAction).EndPoint = endPoint;
                    }
                    else
                    {
                        // ActionIndex is decremented together with the removal, so it keeps
                        // pointing at the last applied entry.
                        ActionList.RemoveAt(ActionList.Count - 1);
                        ActionIndex--;
                    }
                }
                else if (ActionList.Count > 0 && ActionList[ActionList.Count - 1] is RotateAction &&
                    _operationMode == OperationMode.Transform && _layoutEditor.IsRotationEnabled)
                {
                    Point objectPosition = Utils.GetObjectPosition(_selectedComponent,
                                                                    this.PageWidth,
                                                                    this.PageHeight,
                                                                    HorizontalAnchorTypeView,
                                                                    VerticalAnchorTypeView);
                    // The centre is converted from bottom-up to top-down Y so that it matches the
                    // mouse positions.
                    Point newPositon = new Point(objectPosition.X, this.Page.Height - objectPosition.Y);
                    Point mousePos = new Point(e.GetPosition(Page).X, e.GetPosition(Page).Y);

                    // Both angles are measured around the object centre in page coordinates. Their
                    // difference in degrees is the rotation stored for undo.
                    double finalAngle = (Math.Atan2(mousePos.Y - newPositon.Y, mousePos.X - newPositon.X));
                    double initialAngle = (Math.Atan2((ActionList[ActionList.Count - 1] as RotateAction).StartPoint.Y - newPositon.Y,
                        (ActionList[ActionList.Count - 1] as RotateAction).StartPoint.X - newPositon.X));
                    // Example: a start point straight to the right of the centre gives 0°, and an
                    // end point straight above it, at a smaller screen Y, gives −90°. deltaAngle
                    // is therefore 90.
                    double deltaAngle = (initialAngle * (180 / Math.PI)) - (finalAngle * (180 / Math.PI));

                    if (Math.Abs(deltaAngle) > 0.1)
                    {
                        (ActionList[ActionList.Count - 1] as RotateAction).Rotation = deltaAngle;
                    }
                    else
                    {
                        ActionList.RemoveAt(ActionList.Count - 1);
                        ActionIndex--;
                    }
                }
                else if (ActionList.Count > 0 && ActionList[ActionList.Count - 1] is ScaleAction &&
                    _operationMode == OperationMode.Transform && _layoutEditor.IsScaleEnabled)
                {
                    Point endPoint = new Point(e.GetPosition(Page).X, e.GetPosition(Page).Y);

                    // On a real scale, PreviousAspectRatio ends up true only when it was true at
                    // press time and AspectRatioView is now false. Every other combination stores
                    // false.
                    if (Math.Sqrt(Math.Pow(endPoint.X - (ActionList[ActionList.Count - 1] as ScaleAction).StartPoint.X, 2) +
                        Math.Pow(endPoint.Y - (ActionList[ActionList.Count - 1] as ScaleAction).StartPoint.Y, 2)) > 0)
                    {
                        (ActionList[ActionList.Count - 1] as ScaleAction).EndPoint = endPoint;
                        (ActionList[ActionList.Count - 1] as ScaleAction).PreviousAspectRatio =
                            (ActionList[ActionList.Count - 1] as ScaleAction).PreviousAspectRatio == false || _selectedComponent.AspectRatioView == true ?
                            false : true;
                    }
                    else
                    {
                        ActionList.RemoveAt(ActionList.Count - 1);
                        ActionIndex--;
                    }
                }

                // Runs whether an entry was finished, dropped or left alone.
                _layoutEditor.CheckActionIndex();

                // Resetting the sentinels and the state ensures the next press starts a fresh
                // drag.
                _selectedObject.ReleaseMouseCapture();
                _mouseOldPositionX = Double.MinValue;
                _mouseOldPositionY = Double.MinValue;
                _state = ObjectTransformState.None;
                // Mouse.Capture(null) clears any remaining capture, not only the grid's.
                Mouse.Capture(null);
            }
        }

        private void OnRotateControlsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_selectedObject != null)
            {
                // Start point for the RotateAction. The mouse-up handler measures the angle from
                // it around the object centre.
                _mouseOldPositionX = e.GetPosition(Page).X;
                _mouseOldPositionY = e.GetPosition(Page).Y;
                _selectedObject.CaptureMouse();
                _state = ObjectTransformState.Rotate;
                // The cursor is set even when rotation is disabled. The action below is recorded
                // only when rotation is enabled.
                Mouse.OverrideCursor = Cursors.UpArrow;

                if (_operationMode == OperationMode.Transform && _layoutEditor.IsRotationEnabled)
                {
                    RotateAction rotateAction = new RotateAction();
                    rotateAction.LayoutComponent = _selectedComponent;
                    rotateAction.StartPoint = new Point(_mouseOldPositionX, _mouseOldPositionY);
                    AddAction(rotateAction);
                }
            }
        }

        private void OnTranslateControlsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_selectedObject != null)
            {
                _mouseOldPositionX = e.GetPosition(Page).X;
                _mouseOldPositionY = e.GetPosition(Page).Y;
                _selectedObject.CaptureMouse();

                // No MoveAction is opened here.
                _state = ObjectTransformState.Translate;
            }
        }
        private void OnScaleControlsMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_selectedObject != null)
            {
                _mouseOldPositionX = e.GetPosition(Page).X;
                _mouseOldPositionY = e.GetPosition(Page).Y;
                _selectedObject.CaptureMouse();
                _state = ObjectTransformState.Scale;

                _scaleEllipse = sender as Ellipse;
                Mouse.OverrideCursor = _scaleEllipse.Cursor;

                _rotateVisualControl.HideTransformControl();
                _scaleVisualControl.HideTransformControl();

                // The rotate handle is shown only while rotation is allowed in Transform mode.
                if (_layoutEditor.IsRotationEnabled && _operationMode == OperationMode.Transform)
                {
                    _rotateVisualControl.ShowTransformControl();
                }
                else if (!_layoutEditor.IsRotationEnabled && _operationMode == OperationMode.Transform)
                {
                    _scaleVisualControl.ShowTransformControl();
                }

                _scaleVisualControl.ShowTransformControl();

                // The action keeps the sender name and the page size so the scale can be replayed.
                // PreviousAspectRatio is revised at mouse-up.
                if (_operationMode == OperationMode.Transform && _layoutEditor.IsScaleEnabled)
                {
                    ScaleAction scaleAction = new ScaleAction();
                    scaleAction.Workspace = this;
                    scaleAction.LayoutComponent = _selectedComponent;
                    scaleAction.StartPoint = new Point(_mouseOldPositionX, _mouseOldPositionY);
                    scaleAction.SenderName = _scaleEllipse.Name;
                    scaleAction.PageWidth = this.Page.Width;
                    scaleAction.PageHeight = this.Page.Height;
                    scaleAction.PreviousAspectRatio = _selectedComponent.AspectRatioView;
                    AddAction(scaleAction);
                }
            }
        }

        /// <summary>
        /// Makes the component current. The editor's list, panels and handles are synchronised to
        /// it, and its values at this moment are remembered for undo comparisons. Nothing happens
        /// if it has no preview grid.
        /// </summary>
        public void SelectObject(LayoutComponent selected)
        {
            _selectedObject = this.GetPreviewGrid(selected);
            if (_selectedObject != null)
            {
                // _selectedComponent must be set before AddVisualControls, which reads its preset
                // and transform groups.
                _selectedComponent = selected;
                int selectedIndex = _layoutEditor.GetIndexOfComponent(selected);

                // The list selection is set first, because EnablePagesDistributionAtom reads
                // selectedLayoutObjects.SelectedIndex.
                _layoutEditor.selectedLayoutObjects.SelectedIndex = selectedIndex;
                _layoutEditor.selectedLayoutObjects.SelectedItem = _layoutEditor.LayoutEditorComponents[selectedIndex];
                
                _layoutEditor.LayoutAtomsPanel.DataContext = _selectedComponent;

                AddVisualControls();

                DrawRectangle(_selectedComponent.BoundingRectangleWidthView, _selectedComponent.BoundingRectangleHeightView);
                // The timer is still null if no outline has been drawn yet, for instance when the
                // bounding box is zero.
                if (_rectTimer != null)
                {
                    _rectTimer.Start();
                }

                if (_selectedComponent.UseBorderView)
                {
                    // The component's border preset is selected in the editor's border list.
                    BordersPreset borderPreset = _selectedComponent.CurrentPreset.References["border"][0] as BordersPreset;

                    _layoutEditor.BorderComponent.SelectedPreset =
                        Util.SelectPresetInList(_layoutEditor.BorderComponent.Presets, borderPreset);
                }

                _layoutEditor.BorderContainer.DataContext = _selectedComponent;
   
                _layoutEditor.EnableSideButtons(selectedIndex);

                // The first matching preset type decides the restrictions. Content and any other
                // type fall through to None.
                if (_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is ImageWatermarksPreset)
                {
                    _layoutEditor.ApplyObjectRestrictions(DropDownItemsType.ImageWatermark);
                }
                else if (_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is TextWatermarksPreset)
                {
                    _layoutEditor.ApplyObjectRestrictions(DropDownItemsType.TextWatermark);
                }
                else if (_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is OverlaysPreset)
                {
                    _layoutEditor.ApplyObjectRestrictions(DropDownItemsType.Overlay);
                }
                else if (_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is SignaturesPreset)
                {
                    _layoutEditor.ApplyObjectRestrictions(DropDownItemsType.Signature);
                }
                else
                {
                    _layoutEditor.ApplyObjectRestrictions(DropDownItemsType.None);
                }

                // Content objects are always sized in percent, never in units.
                if (_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is ContentPreset)
                {
                    _selectedComponent.WidthPercentageCheckView = true;
                    _selectedComponent.HeightPercentageCheckView = true;
                    _selectedComponent.AllowSizeInUnits = false;
                }

                this.EnablePagesDistributionAtom();

                // Must run last, because the undo records built in Redraw compare against these
                // remembered values.
                SetComponentPreviousValues();
            }
        }

        /// <summary>
        /// Copies the selection's border switch, border position and page selection into the
        /// baseline fields. Redraw's ChangeBorderAction, ChangeBorderPositionAction and
        /// ChangePagesAction records compare against them.
        /// </summary>
        private void SetComponentPreviousValues()
        {
            SelectedComponentPreviousUseBorder = _selectedComponent.UseBorderView;
            _selectedComponentPreviousBorderPosition = _selectedComponent.BorderPositionView;
            SetPreviousPageSelection(_selectedComponent);
        }

        /// <summary>
        /// The first matching flag wins, in the order First, Last, Odd, Even, All, Ranges. If none
        /// is set, the previous values are kept.
        /// </summary>
        private void SetPreviousPageSelection(LayoutComponent selectedComponent)
        {
            if (selectedComponent.FirstPageView)
            {
                _selectedComponentPreviousPageSelection = Pages.First;
            }
            else if (selectedComponent.LastPageView)
            {
                _selectedComponentPreviousPageSelection = Pages.Last;
            }
            else if (selectedComponent.OddPagesView)
            {
                _selectedComponentPreviousPageSelection = Pages.Odd;
            }
            else if (selectedComponent.EvenPagesView)
            {
                _selectedComponentPreviousPageSelection = Pages.Even;
            }
            else if (selectedComponent.AllPagesView)
            {
                _selectedComponentPreviousPageSelection = Pages.All;
            }
            else if (selectedComponent.PagesView)
            {
                _selectedComponentPreviousPageSelection = Pages.Ranges;
                _selectedComponentPreviousPagesRanges = selectedComponent.RangePagesView;
            }
        }

        /// <summary>
        /// After the components are recreated, history entries are pointed at the new component and
        /// preset instances. Entries whose component is no longer present keep the old reference.
        /// </summary>
        public void RefreshActionList(System.Collections.ObjectModel.Collection<LayoutItemTemplate> LayoutEditorComponents)
        {
            if (ActionList != null && ActionList.Count > 0)
            {
                foreach (Action action in ActionList)
                {
                    // An index of -1 leaves that entry's component reference unchanged.
                    int index = _layoutEditor.GetIndexOfComponent(action.LayoutComponent);
                    if (index > -1)
                    {
                        // The index is looked up a second time with the same argument, which gives
                        // the same position.
                        action.LayoutComponent = _layoutEditor.LayoutEditorComponents[_layoutEditor.GetIndexOfComponent(action.LayoutComponent)].LayoutComponent;
                    }
                }
                // A second pass matches AddDeleteAction presets by Id. If several components share
                // an Id, the last match wins.
                foreach (Action action in ActionList)
                {
                    if (action is AddDeleteAction)
                    {
                        foreach (LayoutItemTemplate obj in LayoutEditorComponents)
                        {
                            if ((action as AddDeleteAction).ObjectPreset.Id == obj.ActualPreset.Id)
                            {
                                (action as AddDeleteAction).ObjectPreset = obj.ActualPreset;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overlays and content are never page-limited. Signatures accept only page numbers without
        /// ranges. Other objects accept every page option.
        /// </summary>
        private void EnablePagesDistributionAtom()
        {
            // Depends on selectedLayoutObjects.SelectedIndex, which SelectObject sets before
            // calling this method.
            Preset currentPreset = _layoutEditor.LayoutEditorComponents[_layoutEditor.selectedLayoutObjects.SelectedIndex].ActualPreset;
            if (currentPreset is OverlaysPreset || currentPreset is ContentPreset)
            {
                _layoutEditor.PagesAtom.Enable(false);
                _layoutEditor.OddPagesAtom.Enable(false);
                _layoutEditor.EvenPagesAtom.Enable(false);
                _layoutEditor.AllPagesAtom.Enable(false);
                _layoutEditor.FirstPageAtom.Enable(false);
                _layoutEditor.LastPageAtom.Enable(false);
            }
            else if (currentPreset is SignaturesPreset)
            {
                _layoutEditor.PagesAtom.Enable(true);
                _layoutEditor.AllPagesAtom.Enable(false);

                // A single page number such as "3"; lists and ranges are rejected.
                PagesValidationRule.Pattern = "^[0-9]+$";

                _layoutEditor.OddPagesAtom.Enable(false);
                _layoutEditor.EvenPagesAtom.Enable(false);
                _layoutEditor.FirstPageAtom.Enable(true);
                _layoutEditor.LastPageAtom.Enable(true);
            }
            else
            {
                _layoutEditor.PagesAtom.Enable(true);

                // A comma-separated list of pages or ranges, such as "1,3-5,8".
                PagesValidationRule.Pattern = "^([0-9]+|[0-9]+-[0-9]+)(,([0-9]+|[0-9]+-[0-9]+))*$";

                _layoutEditor.OddPagesAtom.Enable(true);
                _layoutEditor.EvenPagesAtom.Enable(true);
                _layoutEditor.AllPagesAtom.Enable(true);
                _layoutEditor.FirstPageAtom.Enable(true);
                _layoutEditor.LastPageAtom.Enable(true);
            }
        }

        /// <summary>
        /// Adds an entry after ActionIndex. The redo tail is dropped unless the new entry equals
        /// the next one. When MaxActionCount is reached, the oldest entry is removed.
        /// </summary>
        public void AddAction(Action action)
        {
            // Example: with 5 entries, ActionIndex 2 and a new action that differs from entry 3,
            // entries 3 and 4 are removed, a count of 5 − 2 − 1 = 2. An action equal to entry 3
            // keeps the tail.
            if (ActionIndex >= -1 && (ActionIndex + 1) < ActionList.Count && !action.IsEqualTo(ActionList[ActionIndex + 1]))
            {
                ActionList.RemoveRange(ActionIndex + 1, ActionList.Count - ActionIndex - 1);
            }

            // Removing at index 0 keeps ActionIndex valid, because it is reset to the last entry
            // right after the add.
            if (ActionList.Count >= 1 && ActionList.Count >= _layoutEditor.MaxActionCount)
            {
                // Example: with MaxActionCount 50 and 50 entries, entry 0 is dropped, so the list
                // is back at 50 after the add.
                ActionList.RemoveAt(0);
            }

            ActionList.Add(action);
            ActionIndex = ActionList.Count - 1;
        }

        /// <summary>
        /// Handles a property-change notification from a component and records the matching undo
        /// entry. Entries are recorded only when no undo/redo is replaying, the change did not come
        /// from the workspace itself, and the relevant editing rights allow it. Afterwards the
        /// selection outline is redrawn.
        /// </summary>
        public void Redraw(Object sender, String info)
        {
            // The branches are tested in order, and at most one runs per call. The outline refresh
            // at the end runs in every case.
            if (info.Equals("RotationView"))
            {
                // Rotation entries are recorded only outside drags, because _state must be None.
                if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                     (sender as LayoutComponent)._modifyInWorkspace == false &&
                     _state == ObjectTransformState.None && _layoutEditor.IsRotationEnabled)
                {
                    RotateAction rotateAction = new RotateAction();
                    rotateAction.LayoutComponent = (sender as LayoutComponent);
                    // Only the difference from the previous angle is stored, so undo subtracts it.
                    rotateAction.Rotation = (sender as LayoutComponent).RotationView -
                        (sender as LayoutComponent).PreviousAngle;
                    AddAction(rotateAction);
                }

                // The editor re-evaluates the history index even when no entry was added.
                _layoutEditor.CheckActionIndex();
            }
            else
            {
                // Width changes are recorded only when the component reports _finishedUpdate and
                // no drag is active.
                if (info.Equals("WidthView") && (sender as LayoutComponent)._finishedUpdate &&
                        _state == ObjectTransformState.None && _layoutEditor.IsScaleEnabled)  //if width changed and object not in a transformation
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        // A stretchable object records all four stretch factors before and after,
                        // rather than a width delta.
                        if (!(sender as LayoutComponent).AllowStretchingView)
                        {
                            ResizeAction resizeAction = new ResizeAction();
                            resizeAction.LayoutComponent = (sender as LayoutComponent);
                            resizeAction.ResizeProperty = ResizeProperty.Width;
                            // Example: a PreviousWidth of 0.4 and a WidthView of 0.5 store a
                            // ResizeValue of 0.1.
                            resizeAction.ResizeValue = (sender as LayoutComponent).WidthView -
                                (sender as LayoutComponent).PreviousWidth;
                            AddAction(resizeAction);
                        }
                        else
                        {
                            ResizeAction resizeAction = new ResizeAction()
                            {
                                LayoutComponent = (sender as LayoutComponent),
                                UndoStretchingValues = new Double[]{(sender as LayoutComponent).PreviousRotationXStretching, 
                                    (sender as LayoutComponent).PreviousRotationYStretching,
                                    (sender as LayoutComponent).PreviousResizeXStretching,
                                    (sender as LayoutComponent).PreviousResizeYStretching},
                                RedoStretchingValues = new Double[]{(sender as LayoutComponent).RotationXStretchingView, 
                                    (sender as LayoutComponent).RotationYStretchingView,
                                    (sender as LayoutComponent).XStretchingView,
                                    (sender as LayoutComponent).YStretchingView},
                                ResizeProperty = ResizeProperty.Stretching
                            };

                            AddAction(resizeAction);
                        }
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("HeightView") && (sender as LayoutComponent)._finishedUpdate &&
                            _state == ObjectTransformState.None && _layoutEditor.IsScaleEnabled &&
                            !(sender as LayoutComponent).AllowStretchingView) //if height changed and object not in a transformation
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        ResizeAction resizeAction = new ResizeAction();
                        resizeAction.LayoutComponent = (sender as LayoutComponent);
                        resizeAction.ResizeProperty = ResizeProperty.Height;
                        resizeAction.ResizeValue = (sender as LayoutComponent).HeightView -
                            (sender as LayoutComponent).PreviousHeight;
                        AddAction(resizeAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("UnitView") && (sender as LayoutComponent).PreviousUnit !=
                            (sender as LayoutComponent).UnitView) //if unit measurement changed
                {
                    // An unchanged unit matches none of the later branches either, so it records
                    // nothing.
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        ChangeUnitAction changeUnitAction = new ChangeUnitAction();
                        changeUnitAction.LayoutComponent = (sender as LayoutComponent);
                        // The previous unit is stored so that undo restores it.
                        changeUnitAction.NewUnit = (sender as LayoutComponent).PreviousUnit;
                        AddAction(changeUnitAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("LeftAnchorCheckView") && (sender as LayoutComponent)._finishedUpdate &&
                            _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)  //if left anchor checked/unchecked
                {
                    // Here both rights are part of the outer condition. With either right off,
                    // this branch is skipped and CheckActionIndex does not run.
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Left;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckAnchorUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("LeftAnchorValueView") && (sender as LayoutComponent)._finishedUpdate &&
                        _state == ObjectTransformState.None && _layoutEditor.IsScaleEnabled &&
                        _layoutEditor.IsTranslationEnabled) //if left anchor value changed and object not in a translation
                {
                    // Only the difference from the stored previous value is recorded. Example: a
                    // value of 12 after 10 stores 2.
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Left;
                        changeAnchorAction.ChangeType = ChangeType.ChangeAnchorValue;
                        changeAnchorAction.AnchorValue = (sender as LayoutComponent).LeftAnchorValueView -
                            (sender as LayoutComponent).PreviousLeftAnchorValue;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("LeftAnchorPercentView")) //if left anchor percentage checked / unchecked
                {
                    // Here the rights are tested in the inner condition, so CheckActionIndex runs
                    // even when recording is blocked.
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Left;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckPercentageUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("RightAnchorCheckView") && (sender as LayoutComponent)._finishedUpdate &&
                            _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)  //if right anchor checked/unchecked
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false && 
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Right;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckAnchorUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("RightAnchorValueView") && (sender as LayoutComponent)._finishedUpdate &&
                        _state == ObjectTransformState.None && _layoutEditor.IsScaleEnabled &&
                        _layoutEditor.IsTranslationEnabled)  //if right anchor value changed and object not in a translation
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Right;
                        changeAnchorAction.ChangeType = ChangeType.ChangeAnchorValue;
                        changeAnchorAction.AnchorValue = (sender as LayoutComponent).RightAnchorValueView - 
                            (sender as LayoutComponent).PreviousRightAnchorValue;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("RightAnchorPercentView")) //if right anchor percentage checked / unchecked
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Right;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckPercentageUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("TopAnchorCheckView") && (sender as LayoutComponent)._finishedUpdate)  //if top anchor checked/unchecked
                {
                    // For the top anchor the rights move into the inner condition, unlike for the
                    // left and right anchors.
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false && _layoutEditor.IsScaleEnabled &&
                        _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Top;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckAnchorUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("TopAnchorValueView") && (sender as LayoutComponent)._finishedUpdate &&
                        _state == ObjectTransformState.None)  //if top anchor value changed and object not in a translation
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false && _layoutEditor.IsScaleEnabled &&
                        _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Top;
                        changeAnchorAction.ChangeType = ChangeType.ChangeAnchorValue;
                        changeAnchorAction.AnchorValue = (sender as LayoutComponent).TopAnchorValueView -
                            (sender as LayoutComponent).PreviousTopAnchorValue;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("TopAnchorPercentView")) //if top anchor percentage checked / unchecked
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Top;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckPercentageUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("BottomAnchorCheckView") && (sender as LayoutComponent)._finishedUpdate)  //if bottom anchor checked/unchecked
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Bottom;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckAnchorUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("BottomAnchorValueView") && (sender as LayoutComponent)._finishedUpdate &&
                        _state == ObjectTransformState.None)   //if bottom anchor value changed and object not in a translation
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Bottom;
                        changeAnchorAction.ChangeType = ChangeType.ChangeAnchorValue;
                        changeAnchorAction.AnchorValue = (sender as LayoutComponent).BottomAnchorValueView -
                            (sender as LayoutComponent).PreviousBottomAnchorValue;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("BottomAnchorPercentView")) //if bottom anchor percentage checked / unchecked
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Bottom;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckPercentageUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("VerticalAnchorValueView") && (sender as LayoutComponent)._finishedUpdate &&
                        _state == ObjectTransformState.None)
                {
                    // Vertical and horizontal anchor values follow the same delta scheme as the
                    // edge anchors.
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Vertical;
                        changeAnchorAction.ChangeType = ChangeType.ChangeAnchorValue;
                        changeAnchorAction.AnchorValue = (sender as LayoutComponent).VerticalAnchorValueView - 
                            (sender as LayoutComponent).PreviousVerticalAnchorValue;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("VerticalAnchorPercentView")) //if vertical anchor percentage checked / unchecked
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Vertical;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckPercentageUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("HorizontalAnchorValueView") && (sender as LayoutComponent)._finishedUpdate &&
                        _state == ObjectTransformState.None)
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Horizontal;
                        changeAnchorAction.ChangeType = ChangeType.ChangeAnchorValue;
                        changeAnchorAction.AnchorValue = (sender as LayoutComponent).HorizontalAnchorValueView - 
                            (sender as LayoutComponent).PreviousHorizontalAnchorValue;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("HorizontalAnchorPercentView")) //if horizontal anchor percentage checked / unchecked
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false &&
                        _layoutEditor.IsScaleEnabled && _layoutEditor.IsTranslationEnabled)
                    {
                        ChangeAnchorAction changeAnchorAction = new ChangeAnchorAction();
                        changeAnchorAction.LayoutComponent = (sender as LayoutComponent);
                        changeAnchorAction.Anchor = AnchorType.Horizontal;
                        changeAnchorAction.ChangeType = ChangeType.CheckUncheckPercentageUsage;
                        AddAction(changeAnchorAction);
                    }

                    _layoutEditor.CheckActionIndex();

                }
                else if (info.Equals("UseBorderView") && (sender as LayoutComponent)._finishedUpdate) //if UseBorder changed
                {
                    // This branch also rebuilds the border, both when it records an entry and when
                    // it does not.
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        // When the border is switched on, the new border is the editor's selected
                        // preset. When it is switched off, the old border is the component's
                        // current border reference.
                        ChangeBorderAction changeBorderAction = new ChangeBorderAction()
                        {
                            LayoutEditor = _layoutEditor,
                            LayoutComponent = (sender as LayoutComponent),
                            PreviousUseBorder = SelectedComponentPreviousUseBorder,
                            UseBorder = (sender as LayoutComponent).UseBorderView,
                            PreviousBorder = (sender as LayoutComponent).UseBorderView == true ? null : (((NovaPDFComponent.LayoutComponentNamespace.LayoutComponent)(sender as LayoutComponent)).CurrentPreset.References["border"][0] as BordersPreset),
                            Border = (sender as LayoutComponent).UseBorderView == true ? _layoutEditor.BorderComponent.SelectedPreset as BordersPreset : null
                        };

                        if (SelectedComponentPreviousUseBorder == false)
                        {
                            SelectedComponentPreviousUseBorder = true;
                        }

                        AddAction(changeBorderAction);
                        _layoutEditor.CheckActionIndex();

                        // The border is re-referenced and rebuilt even during undo or redo, so the
                        // drawing always matches UseBorderView.
                        _layoutEditor.ChangeBorderReference(changeBorderAction.Border, sender as LayoutComponent);
                        AddBorder(sender as LayoutComponent);
                    }
                    else
                    {
                        // During undo, redo or workspace-made changes, no entry is recorded, but
                        // the border reference and drawing are still refreshed.
                        _layoutEditor.ChangeBorderReference(_layoutEditor.BorderComponent.SelectedPreset as BordersPreset, sender as LayoutComponent);
                        AddBorder(sender as LayoutComponent);
                    }
                }
                else if (info.Equals("BorderPositionView") && (sender as LayoutComponent)._finishedUpdate) //if BorderPosition changed
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                        (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        ChangeBorderPositionAction changeBorderPositionAction = new ChangeBorderPositionAction()
                        {
                            LayoutComponent = (sender as LayoutComponent),
                            PreviousBorderPosition = _selectedComponentPreviousBorderPosition,
                            BorderPosition = (sender as LayoutComponent).BorderPositionView
                        };

                        // The new position becomes the baseline for the next position change.
                        _selectedComponentPreviousBorderPosition = (sender as LayoutComponent).BorderPositionView;

                        AddAction(changeBorderPositionAction);
                        _layoutEditor.CheckActionIndex();
                    }
                }
                else if (info.Equals("AspectRatioView") && (sender as LayoutComponent)._finishedUpdate)  //if AspectRatio changed
                {
                    // Locking the aspect ratio snaps the object back to its image proportions,
                    // shrinking the longer side. For content, the form proportions are used.
                    if ((sender as LayoutComponent).AspectRatioView)
                    {
                        // The snap runs only when no undo or redo is replaying. Replays go
                        // straight to the CheckActionIndex call at the end of this branch.
                        if (_layoutEditor.undo == false && _layoutEditor.redo == false)
                        {
                            int selectedIndex = _layoutEditor.GetIndexOfComponent((sender as LayoutComponent));

                            double imageAspectRatio;
                            double objectAspectRatio;
                            if (!(_layoutEditor.LayoutEditorComponents[selectedIndex].ActualPreset is ContentPreset))
                            {
                                // Both ratios are width over height in relative units.
                                imageAspectRatio = (sender as LayoutComponent).OriginalWidthView / (sender as LayoutComponent).OriginalHeightView;
                                objectAspectRatio = (sender as LayoutComponent).WidthView / (sender as LayoutComponent).HeightView;
                            }
                            else
                            {
                                imageAspectRatio = _formWidth / _formHeight;
                                
                                // Content at exactly 1 × 1 fills the form and is treated as
                                // already having the form's ratio, so no snap happens.
                                if ((sender as LayoutComponent).WidthView == 1 &&
                                    (sender as LayoutComponent).HeightView == 1)
                                {
                                    objectAspectRatio = _formWidth / _formHeight;
                                }
                                else
                                {
                                    objectAspectRatio = (sender as LayoutComponent).WidthView / (sender as LayoutComponent).HeightView;
                                }
                            }

                            double boundingRectangleWidth = (sender as LayoutComponent).BoundingRectangleWidthView;
                            double boundingRectangleHeight = (sender as LayoutComponent).BoundingRectangleHeightView;

                            double oldWidth = (sender as LayoutComponent).WidthView;
                            double newWidth = (sender as LayoutComponent).WidthView;
                            double oldHeight = (sender as LayoutComponent).HeightView;
                            double newHeight = (sender as LayoutComponent).HeightView;

                            // make image proportional
                            if (imageAspectRatio < objectAspectRatio)
                            {
                                // Example: an image ratio of 1.0 and an object of 0.6 × 0.4, ratio
                                // 1.5, give newWidth 0.4, so width animates from 0.6 down to 0.4.
                                newWidth = (sender as LayoutComponent).HeightView * imageAspectRatio;
                                _propertyToModify = (int)AspectRatioAnimation.RelativeWidth;
                            }
                            else if (imageAspectRatio > objectAspectRatio)
                            {
                                // Example: an image ratio of 2.0 and an object of 0.5 × 0.5, ratio
                                // 1.0, give newHeight 0.25.
                                newHeight = (sender as LayoutComponent).WidthView / imageAspectRatio;
                                _propertyToModify = (int)AspectRatioAnimation.RelativeHeight;
                            }

                            // Equal ratios leave _propertyToModify at -1, and the no-change branch
                            // runs instead.
                            if (_propertyToModify >= 0)
                            {
                                int animationPeriod = 25;
                                double fromValue = _propertyToModify == (int)AspectRatioAnimation.RelativeWidth ? oldWidth : oldHeight;
                                double toValue = _propertyToModify == (int)AspectRatioAnimation.RelativeWidth ? newWidth : newHeight;

                                // Duration is the change in DIP along the animated axis. Example:
                                // 0.6 to 0.4 on a 600 DIP page gives 120.
                                _animation = new AnimationData()
                                {
                                    FromValue = fromValue,
                                    ToValue = toValue,
                                    Period = animationPeriod,
                                    Duration = _propertyToModify == (int)AspectRatioAnimation.RelativeWidth ?
                                                    Convert.ToInt32(Math.Abs(fromValue - toValue) * this.Page.Width) :
                                                    Convert.ToInt32(Math.Abs(fromValue - toValue) * this.Page.Height),
                                    CallIndex = 0,
                                    PropertyToModify = _propertyToModify
                                };

                                // Anchor values are saved only when a pair of opposite anchors is
                                // checked, because only then does the snap move them.
                                double[] previousAnchorsValues = null;
                                if (((sender as LayoutComponent).LeftAnchorCheckView && (sender as LayoutComponent).RightAnchorCheckView) ||
                                    ((sender as LayoutComponent).TopAnchorCheckView && (sender as LayoutComponent).BottomAnchorCheckView))
                                {
                                    previousAnchorsValues = new double[]{(sender as LayoutComponent).LeftAnchorValueView,
                                        (sender as LayoutComponent).RightAnchorValueView,
                                        (sender as LayoutComponent).TopAnchorValueView,
                                        (sender as LayoutComponent).BottomAnchorValueView};
                                }

                                // Each tick fires after Period milliseconds.
                                _timer.Interval = new TimeSpan(0, 0, 0, 0, _animation.Period);
                                _timer.Start();

                                info = String.Empty;

                                // OKToAddUndoRedoAspectRatioAction lets the component block this
                                // entry even when everything else allows it.
                                if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                                    (sender as LayoutComponent)._modifyInWorkspace == false &&
                                    (sender as LayoutComponent).OKToAddUndoRedoAspectRatioAction == true)
                                {
                                    ChangeAspectRatioAction changeAspectRatioAction = new ChangeAspectRatioAction()
                                    {
                                        LayoutComponent = (sender as LayoutComponent),
                                        PreviousUseAspectRatio = false,
                                        ResizeProperty = _propertyToModify == (int)AspectRatioAnimation.RelativeWidth ?
                                                            ResizeProperty.Width : ResizeProperty.Height,
                                        ResizeValue = Math.Abs(toValue - fromValue),
                                        PreviousAnchorsValues = previousAnchorsValues
                                    };

                                    // The animation ticks later fill in its AnchorsValues.
                                    AddAction(changeAspectRatioAction);
                                }

                                _layoutEditor.CheckActionIndex();

                                // Reset to -1 so that the next aspect-ratio change starts with no
                                // pending property.
                                _propertyToModify = -1;
                            }
                            else //no changes
                            {
                                // _propertyToModify is -1 here, so ResizeProperty is recorded as
                                // Height, with a ResizeValue of 0 and the current anchors.
                                if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                                (sender as LayoutComponent)._modifyInWorkspace == false &&
                                    (sender as LayoutComponent).OKToAddUndoRedoAspectRatioAction == true)
                                {
                                    ChangeAspectRatioAction changeAspectRatioAction = new ChangeAspectRatioAction()
                                    {
                                        LayoutComponent = (sender as LayoutComponent),
                                        PreviousUseAspectRatio = false,
                                        ResizeProperty = _propertyToModify == (int)AspectRatioAnimation.RelativeWidth ?
                                                            ResizeProperty.Width : ResizeProperty.Height,
                                        ResizeValue = 0,
                                        PreviousAnchorsValues = new double[]{(sender as LayoutComponent).LeftAnchorValueView,
                                            (sender as LayoutComponent).RightAnchorValueView,
                                            (sender as LayoutComponent).TopAnchorValueView,
                                            (sender as LayoutComponent).BottomAnchorValueView}
                                    };

                                    AddAction(changeAspectRatioAction);
                                }

                                _layoutEditor.CheckActionIndex();
                            }
                        }
                    }
                    else if ((sender as LayoutComponent).AspectRatioView == false)
                    {
                        // Unlocking changes no size, so only the switch itself is recorded.
                        if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                            (sender as LayoutComponent)._modifyInWorkspace == false &&
                                    (sender as LayoutComponent).OKToAddUndoRedoAspectRatioAction == true)
                        {
                            ChangeAspectRatioAction changeAspectRatioAction = new ChangeAspectRatioAction()
                            {
                                LayoutComponent = (sender as LayoutComponent),
                                PreviousUseAspectRatio = true
                            };
                            AddAction(changeAspectRatioAction);
                        }
                    }

                    _layoutEditor.CheckActionIndex();
                }

                else if (info.Equals("AllowStretchingView") && (sender as LayoutComponent)._finishedUpdate)
                {
                    // The scale control's bindings are cleared on every stretching switch. The off
                    // case restores them below, and the on case leaves sizing to DrawRectangle.
                    try
                    {
                        BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.WidthProperty);
                        BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.HeightProperty);
                        BindingOperations.ClearBinding(_scaleVisualControl, FrameworkElement.RenderTransformProperty);
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.ToString());
                    }

                    if (!(sender as LayoutComponent).AllowStretchingView)
                    {
                        SetNonStretchingBinding();

                        if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                            (sender as LayoutComponent)._modifyInWorkspace == false &&
                            (sender as LayoutComponent).OKToAddUndoRedoStretchingAction == true)
                        {
                            // The entry stores the stretch factors and the initial bounding size
                            // from before the switch, so that undo can restore them.
                            ChangeStretchingAction changeStretchingAction = new ChangeStretchingAction()
                            {
                                LayoutComponent = (sender as LayoutComponent),
                                PreviousStretchingMode = true,
                                PreviousAspectRatio = (sender as LayoutComponent).PreviousAspectRatio,
                                StretchingValues = new Double[] {
                                    (sender as LayoutComponent).PreviousRotationXStretching, 
                                    (sender as LayoutComponent).PreviousRotationYStretching,
                                    (sender as LayoutComponent).PreviousXStretching, 
                                    (sender as LayoutComponent).PreviousYStretching},
                                InitialBoundingRectangleWidth = (sender as LayoutComponent).PreviousInitialBoundingRectangleWidth,
                                InitialBoundingRectangleHeight = (sender as LayoutComponent).PreviousInitialBoundingRectangleHeight
                            };

                            AddAction(changeStretchingAction);
                        }
                    }
                    else
                    {
                        if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                            (sender as LayoutComponent)._modifyInWorkspace == false &&
                            (sender as LayoutComponent).OKToAddUndoRedoStretchingAction == true)
                        {
                            ChangeStretchingAction changeStretchingAction = new ChangeStretchingAction()
                            {
                                LayoutComponent = (sender as LayoutComponent),
                                PreviousStretchingMode = false,
                                PreviousAspectRatio = (sender as LayoutComponent).PreviousAspectRatio,
                                StretchingValues = new Double[] {
                                    (sender as LayoutComponent).PreviousRotationXStretching, 
                                    (sender as LayoutComponent).PreviousRotationYStretching,
                                    (sender as LayoutComponent).PreviousXStretching, 
                                    (sender as LayoutComponent).PreviousYStretching},
                                InitialBoundingRectangleWidth = (sender as LayoutComponent).PreviousInitialBoundingRectangleWidth,
                                InitialBoundingRectangleHeight = (sender as LayoutComponent).PreviousInitialBoundingRectangleHeight
                            };

                            AddAction(changeStretchingAction);
                        }
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("AddResizeAction") && (sender as LayoutComponent)._finishedUpdate &&
                         _state == ObjectTransformState.None && _layoutEditor.IsScaleEnabled)
                {
                    // AddResizeAction stores previous-minus-current stretch differences, and only
                    // in UndoStretchingValues.
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                    (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        ResizeAction resizeAction = new ResizeAction()
                        {
                            LayoutComponent = (sender as LayoutComponent),
                            UndoStretchingValues = new Double[] {
                                (sender as LayoutComponent).PreviousRotationXStretching - (sender as LayoutComponent).RotationXStretchingView,
                                (sender as LayoutComponent).PreviousRotationYStretching - (sender as LayoutComponent).RotationYStretchingView,
                                (sender as LayoutComponent).PreviousXStretching - (sender as LayoutComponent).XStretchingView, 
                                (sender as LayoutComponent).PreviousYStretching - (sender as LayoutComponent).YStretchingView}
                        };

                        AddAction(resizeAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("PagesDistribution") && (sender as LayoutComponent)._finishedUpdate)
                {
                    if (_layoutEditor.undo == false && _layoutEditor.redo == false &&
                    (sender as LayoutComponent)._modifyInWorkspace == false)
                    {
                        // The old page selection is captured before SetPreviousPageSelection
                        // replaces it with the current one.
                        ChangePagesAction changePagesAction = new ChangePagesAction()
                        {
                            LayoutComponent = (sender as LayoutComponent),
                            PreviousPageSelection = _selectedComponentPreviousPageSelection,
                            PreviousPagesRanges = _selectedComponentPreviousPageSelection == Pages.Ranges ? _selectedComponentPreviousPagesRanges : null
                        };

                        // After this call the baseline fields hold the new selection. It is copied
                        // into the entry and also becomes the baseline for the next change.
                        this.SetPreviousPageSelection(sender as LayoutComponent);

                        changePagesAction.PageSelection = _selectedComponentPreviousPageSelection;
                        changePagesAction.PagesRanges = _selectedComponentPreviousPageSelection == Pages.Ranges ? _selectedComponentPreviousPagesRanges : null;

                        AddAction(changePagesAction);
                    }

                    _layoutEditor.CheckActionIndex();
                }
                else if (info.Equals("Top") && (sender as LayoutComponent)._finishedUpdate)
                {
                    (sender as LayoutComponent).TopAnchorValueView = (sender as LayoutComponent).TopAnchorValueView;
                }
                else if (info.Equals("Left") && (sender as LayoutComponent)._finishedUpdate)
                {
                    (sender as LayoutComponent).LeftAnchorValueView = (sender as LayoutComponent).LeftAnchorValueView;
                }
                else if (info.Equals("Right") && (sender as LayoutComponent)._finishedUpdate)
                {
                    (sender as LayoutComponent).RightAnchorValueView = (sender as LayoutComponent).RightAnchorValueView;
                }
                else if (info.Equals("Bottom") && (sender as LayoutComponent)._finishedUpdate)
                {
                    (sender as LayoutComponent).BottomAnchorValueView = (sender as LayoutComponent).BottomAnchorValueView;
                }
                else if (info.Equals("") && (sender as LayoutComponent)._finishedUpdate)
                {
                    (sender as LayoutComponent).TopAnchorValueView = (sender as LayoutComponent).TopAnchorValueView;
                }
            }

            // After any change, the bounding box and outline of the selected object are
            // recomputed.
            if (_layoutEditor.selectedLayoutObjects.SelectedItem != null)
            {
                // The outline refresh uses _selectedComponent, whichever component sent the
                // change.
                _selectedComponent.BoundingRectangleWidthView = Utils.GetBoundingRectangleWidth(
                    _selectedComponent.WidthView * this.Page.Width,
                    _selectedComponent.HeightView * this.Page.Height,
                    _selectedComponent.RotationView);
                _selectedComponent.BoundingRectangleHeightView = Utils.GetBoundingRectangleHeight(
                    _selectedComponent.WidthView * this.Page.Width,
                    _selectedComponent.HeightView * this.Page.Height,
                    _selectedComponent.RotationView);
                DrawRectangle(_selectedComponent.BoundingRectangleWidthView,
                                    _selectedComponent.BoundingRectangleHeightView);
            }
		}

        /// <summary>
        /// Rebuilds the object's transform group from its current values. The parameter order
        /// matches the bindings in CreateBinding, which is the order TransformGroupComponents
        /// receives.
        /// </summary>
        public void SaveTransformsInComponents(LayoutComponent _selectedComponent)
        {
            // 43 values, in exactly the order of CreateBinding's 43 bindings, from RotationView at
            // index 0 to RotationYStretchingView at 42. The parameter shadows the
            // _selectedComponent field, so this method works on the component passed in.
            object[] parameters = { _selectedComponent.RotationView, _selectedComponent.WidthView, 
                    _selectedComponent.HeightView, _selectedComponent.OriginalWidthView, 
                    _selectedComponent.OriginalHeightView, _selectedComponent.PageWidthView, 
                    _selectedComponent.PageHeightView, _selectedComponent.FormWidthView, 
                    _selectedComponent.FormHeightView, _selectedComponent.UnitView,
                    _selectedComponent.LeftAnchorCheckView, _selectedComponent.LeftAnchorPercentView,
                    _selectedComponent.LeftAnchorValueView, _selectedComponent.RightAnchorCheckView,
                    _selectedComponent.RightAnchorPercentView, _selectedComponent.RightAnchorValueView, 
                    _selectedComponent.TopAnchorCheckView, _selectedComponent.TopAnchorPercentView,
                    _selectedComponent.TopAnchorValueView, _selectedComponent.BottomAnchorCheckView, 
                    _selectedComponent.BottomAnchorPercentView, _selectedComponent.BottomAnchorValueView, 
                    _selectedComponent.VerticalAnchorCheckView, _selectedComponent.VerticalAnchorPercentView,
                    _selectedComponent.VerticalAnchorValueView, _selectedComponent.HorizontalAnchorCheckView, 
                    _selectedComponent.HorizontalAnchorPercentView, _selectedComponent.HorizontalAnchorValueView,
                    _selectedComponent.AspectRatioView, _selectedComponent.BoundingRectangleWidthView,
                    _selectedComponent.BoundingRectangleHeightView, this.HorizontalAnchorTypeView,
                    this.VerticalAnchorTypeView,
                    _selectedComponent.UseBorderView, _selectedComponent.BorderPositionView, this.SelectedBorderWidth,
                    _selectedComponent.InitialFormWidthView, _selectedComponent.InitialFormHeightView,
                    _selectedComponent.AllowStretchingView, _selectedComponent.XStretchingView,
                    _selectedComponent.YStretchingView, _selectedComponent.RotationXStretchingView,
                    _selectedComponent.RotationYStretchingView};

            // One parameter object is reused across calls. Its target and data are refreshed each
            // time.
            if (_saveTransformInComponentParameter == null)
            {
                _saveTransformInComponentParameter = new ConvertorParameter();
                _saveTransformInComponentParameter.Target = UserControlType.Object;
                _saveTransformInComponentParameter.TransformGroupData = _selectedComponent.ObjectTransformGroupView;
            }
            else
            {
                _saveTransformInComponentParameter.Target = UserControlType.Object;
                _saveTransformInComponentParameter.TransformGroupData = _selectedComponent.ObjectTransformGroupView;
            }

            // GenerateTransform returns a ConvertorParameter, and its TransformGroupData becomes
            // the component's object transform group.
            Object obj = TransformGroupComponents.GenerateTransform(parameters, _saveTransformInComponentParameter);
            _selectedComponent.ObjectTransformGroupView = ((ConvertorParameter)obj).TransformGroupData;
        }

        /// <summary>
        /// Private overload keyed by grid. It matches PreviewGrid with Equals and returns the first
        /// hit, or null.
        /// </summary>
        private Rectangle GetPreviewBorder(System.Windows.Controls.Grid grid)
		{
			foreach (PreviewData data in this.PreviewData)
			{
				if (data.PreviewGrid.Equals(grid))
				{
					return data.PreviewBorder;
				}
			}
			return null;
		}

        /// <summary>
        /// Only the first entry for the component is updated, and an unregistered component is
        /// ignored.
        /// </summary>
        private void SetPreviewBorder(LayoutComponent component, Rectangle border)
        {
            foreach (PreviewData data in this.PreviewData)
            {
                if (data.PreviewComponent.Equals(component))
                {
                    data.PreviewBorder = border;
                    break;
                }
            }
        }

        /// <summary>
        /// Reverse lookup from a preview grid to its component. Returns null when the grid is not
        /// registered.
        /// </summary>
        private LayoutComponent GetPreviewComponent(System.Windows.Controls.Grid grid)
        {
            foreach (PreviewData data in this.PreviewData)
            {
                if (data.PreviewGrid.Equals(grid))
                {
                    return data.PreviewComponent;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first registered grid for the component, or null, which SelectObject treats
        /// as nothing to select.
        /// </summary>
        public GridContainer GetPreviewGrid(LayoutComponent component)
        {
            foreach (PreviewData data in this.PreviewData)
            {
                if (data.PreviewComponent.Equals(component))
                {
                    return data.PreviewGrid;
                }
            }
            return null;
        }

        public Rectangle GetPreviewBorder(LayoutComponent component)
        {
            foreach (PreviewData data in this.PreviewData)
            {
                if (data.PreviewComponent.Equals(component))
                {
                    return data.PreviewBorder;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the whole entry. ReplaceObject and RemoveObject use the result without a null
        /// check, so they need a registered component.
        /// </summary>
        public PreviewData GetPreviewData(LayoutComponent component)
        {
            foreach (PreviewData data in this.PreviewData)
            {
                if (data.PreviewComponent.Equals(component))
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the multi-binding for a render transform. Its value order is the one the
        /// TransformConvertor receives, so adding or moving a binding shifts every later index.
        /// </summary>
        private MultiBinding CreateBinding(LayoutComponent layoutComponent, Workspace workspace)
		{
			// Built anew on each call, so every bound element gets its own MultiBinding and
			// converter instance.
			MultiBinding renderTransformBinding = new MultiBinding();
			renderTransformBinding.Converter = new TransformConvertor();
			renderTransformBinding.Mode = BindingMode.TwoWay;

			// Angle
			Binding angleBinding = new Binding();
			// Index 0. The first ten values are RotationView, WidthView, HeightView,
			// OriginalWidthView, OriginalHeightView, PageWidthView, PageHeightView, FormWidthView,
			// FormHeightView and UnitView.
			angleBinding.Source = layoutComponent;
			angleBinding.Path = new PropertyPath("RotationView");
			angleBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(angleBinding);

			// Width
			Binding widthBinding = new Binding();
			widthBinding.Source = layoutComponent;
			widthBinding.Path = new PropertyPath("WidthView");
			widthBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(widthBinding);

			// Height
			Binding heightBinding = new Binding();
			heightBinding.Source = layoutComponent;
			heightBinding.Path = new PropertyPath("HeightView");
			heightBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(heightBinding);

			// OriginalWidth
			Binding originalWidthBinding = new Binding();
			originalWidthBinding.Source = layoutComponent;
			originalWidthBinding.Path = new PropertyPath("OriginalWidthView");
			originalWidthBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(originalWidthBinding);

			// OriginalHeight
			Binding originalHeightBinding = new Binding();
			originalHeightBinding.Source = layoutComponent;
			originalHeightBinding.Path = new PropertyPath("OriginalHeightView");
			originalHeightBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(originalHeightBinding);

			// PageWidth
			Binding pageWidthBinding = new Binding();
			pageWidthBinding.Source = layoutComponent;
			pageWidthBinding.Path = new PropertyPath("PageWidthView");
			pageWidthBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(pageWidthBinding);

			// PageHeight
			Binding pageHeightBinding = new Binding();
			pageHeightBinding.Source = layoutComponent;
			pageHeightBinding.Path = new PropertyPath("PageHeightView");
			pageHeightBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(pageHeightBinding);

			// FormWidth
			Binding FormWidthBinding = new Binding();
			FormWidthBinding.Source = layoutComponent;
			FormWidthBinding.Path = new PropertyPath("FormWidthView");
			FormWidthBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(FormWidthBinding);

			// FormHeight
			Binding FormHeightBinding = new Binding();
			FormHeightBinding.Source = layoutComponent;
			FormHeightBinding.Path = new PropertyPath("FormHeightView");
			FormHeightBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(FormHeightBinding);

			// Unit
			Binding unitBinding = new Binding();
			unitBinding.Source = layoutComponent;
			unitBinding.Path = new PropertyPath("UnitView");
			unitBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(unitBinding);

			// LeftAnchorCheckView
			Binding leftAnchorBinding = new Binding();
			// Index 10. Each anchor contributes check, percent and value in that order: left
			// 10–12, right 13–15, top 16–18, bottom 19–21, vertical 22–24, horizontal 25–27.
			leftAnchorBinding.Source = layoutComponent;
			leftAnchorBinding.Path = new PropertyPath("LeftAnchorCheckView");
			leftAnchorBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(leftAnchorBinding);

			// LeftAnchorPercentView
			Binding leftAnchorPercentBinding = new Binding();
			leftAnchorPercentBinding.Source = layoutComponent;
			leftAnchorPercentBinding.Path = new PropertyPath("LeftAnchorPercentView");
			leftAnchorPercentBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(leftAnchorPercentBinding);

			// LeftAnchorValueView
			Binding leftAnchorValueBinding = new Binding();
			leftAnchorValueBinding.Source = layoutComponent;
			leftAnchorValueBinding.Path = new PropertyPath("LeftAnchorValueView");
			leftAnchorValueBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(leftAnchorValueBinding);

			// RightAnchorCheckView
			Binding rightAnchorBinding = new Binding();
			rightAnchorBinding.Source = layoutComponent;
			rightAnchorBinding.Path = new PropertyPath("RightAnchorCheckView");
			rightAnchorBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(rightAnchorBinding);

			// RightAnchorPercentView
			Binding rightAnchorPercentBinding = new Binding();
			rightAnchorPercentBinding.Source = layoutComponent;
			rightAnchorPercentBinding.Path = new PropertyPath("RightAnchorPercentView");
			rightAnchorPercentBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(rightAnchorPercentBinding);

			// RightAnchorValueView
			Binding rightAnchorValueBinding = new Binding();
			rightAnchorValueBinding.Source = layoutComponent;
			rightAnchorValueBinding.Path = new PropertyPath("RightAnchorValueView");
			rightAnchorValueBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(rightAnchorValueBinding);

			// TopAnchorCheckView
			Binding topAnchorBinding = new Binding();
			topAnchorBinding.Source = layoutComponent;
			topAnchorBinding.Path = new PropertyPath("TopAnchorCheckView");
			topAnchorBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(topAnchorBinding);

			// TopAnchorPercentView
			Binding topAnchorPercentBinding = new Binding();
			topAnchorPercentBinding.Source = layoutComponent;
			topAnchorPercentBinding.Path = new PropertyPath("TopAnchorPercentView");
			topAnchorPercentBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(topAnchorPercentBinding);

			// TopAnchorValueView
			Binding topAnchorValueBinding = new Binding();
			topAnchorValueBinding.Source = layoutComponent;
			topAnchorValueBinding.Path = new PropertyPath("TopAnchorValueView");
			topAnchorValueBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(topAnchorValueBinding);

			// BottomAnchorCheckView
			Binding bottomAnchorBinding = new Binding();
			bottomAnchorBinding.Source = layoutComponent;
			bottomAnchorBinding.Path = new PropertyPath("BottomAnchorCheckView");
			bottomAnchorBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(bottomAnchorBinding);

			// BottomAnchorPercentView
			Binding bottomAnchorPercentBinding = new Binding();
			bottomAnchorPercentBinding.Source = layoutComponent;
			bottomAnchorPercentBinding.Path = new PropertyPath("BottomAnchorPercentView");
			bottomAnchorPercentBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(bottomAnchorPercentBinding);

			// BottomAnchorValueView
			Binding bottomAnchorValueBinding = new Binding();
			bottomAnchorValueBinding.Source = layoutComponent;
			bottomAnchorValueBinding.Path = new PropertyPath("BottomAnchorValueView");
			bottomAnchorValueBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(bottomAnchorValueBinding);

			// VerticalAnchorCheckView
			Binding verticalAnchorBinding = new Binding();
			verticalAnchorBinding.Source = layoutComponent;
			verticalAnchorBinding.Path = new PropertyPath("VerticalAnchorCheckView");
			verticalAnchorBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(verticalAnchorBinding);

			// VerticalAnchorPercentView
			Binding verticalAnchorPercentBinding = new Binding();
			verticalAnchorPercentBinding.Source = layoutComponent;
			verticalAnchorPercentBinding.Path = new PropertyPath("VerticalAnchorPercentView");
			verticalAnchorPercentBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(verticalAnchorPercentBinding);

			// VerticalAnchorValueView
			Binding verticalAnchorValueBinding = new Binding();
			verticalAnchorValueBinding.Source = layoutComponent;
			verticalAnchorValueBinding.Path = new PropertyPath("VerticalAnchorValueView");
			verticalAnchorValueBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(verticalAnchorValueBinding);

			// HorizontalAnchorCheckView
			Binding horizontalAnchorBinding = new Binding();
			horizontalAnchorBinding.Source = layoutComponent;
			horizontalAnchorBinding.Path = new PropertyPath("HorizontalAnchorCheckView");
			horizontalAnchorBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(horizontalAnchorBinding);

			// HorizontalAnchorPercentView
			Binding horizontalAnchorPercentBinding = new Binding();
			horizontalAnchorPercentBinding.Source = layoutComponent;
			horizontalAnchorPercentBinding.Path = new PropertyPath("HorizontalAnchorPercentView");
			horizontalAnchorPercentBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(horizontalAnchorPercentBinding);

			// HorizontalAnchorValueView
			Binding horizontalAnchorValueBinding = new Binding();
			horizontalAnchorValueBinding.Source = layoutComponent;
			horizontalAnchorValueBinding.Path = new PropertyPath("HorizontalAnchorValueView");
			horizontalAnchorValueBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(horizontalAnchorValueBinding);

			// AspectRatioView
			Binding aspectRatioBinding = new Binding();
			// Index 28, followed by the bounding width and height at 29 and 30.
			aspectRatioBinding.Source = layoutComponent;
			aspectRatioBinding.Path = new PropertyPath("AspectRatioView");
			aspectRatioBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(aspectRatioBinding);

			// BoundingRectangleWidthView
			Binding boundingRectangleWidthBinding = new Binding();
			boundingRectangleWidthBinding.Source = layoutComponent;
			boundingRectangleWidthBinding.Path = new PropertyPath("BoundingRectangleWidthView");
			boundingRectangleWidthBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(boundingRectangleWidthBinding);

			// BoundingRectangleHeightView
			Binding boundingRectangleHeightBinding = new Binding();
			boundingRectangleHeightBinding.Source = layoutComponent;
			boundingRectangleHeightBinding.Path = new PropertyPath("BoundingRectangleHeightView");
			boundingRectangleHeightBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(boundingRectangleHeightBinding);

			// Horizontal Anchor Type
			Binding horizontalAnchorTypeBinding = new Binding();
			// Index 31. This value and index 32 come from the Workspace, not from the component.
			horizontalAnchorTypeBinding.Source = workspace;
			horizontalAnchorTypeBinding.Path = new PropertyPath("HorizontalAnchorTypeView");
			horizontalAnchorTypeBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(horizontalAnchorTypeBinding);

			// Vertical Anchor Type
			Binding verticalAnchorTypeBinding = new Binding();
			verticalAnchorTypeBinding.Source = workspace;
			verticalAnchorTypeBinding.Path = new PropertyPath("VerticalAnchorTypeView");
			verticalAnchorTypeBinding.Mode = BindingMode.TwoWay;
			renderTransformBinding.Bindings.Add(verticalAnchorTypeBinding);

            // Use border bool
            Binding useBorderBinding = new Binding();
            // Index 33, with the border position at 34 and the Workspace's SelectedBorderWidth at
            // 35.
            useBorderBinding.Source = layoutComponent;
            useBorderBinding.Path = new PropertyPath("UseBorderView");
            useBorderBinding.Mode = BindingMode.TwoWay;
            renderTransformBinding.Bindings.Add(useBorderBinding);

            // Border position
            Binding borderPositionBinding = new Binding();
            borderPositionBinding.Source = layoutComponent;
            borderPositionBinding.Path = new PropertyPath("BorderPositionView");
            borderPositionBinding.Mode = BindingMode.TwoWay;
            renderTransformBinding.Bindings.Add(borderPositionBinding);

            // Border selected width
            Binding borderSelectedWidthBinding = new Binding();
            borderSelectedWidthBinding.Source = workspace;
            borderSelectedWidthBinding.Path = new PropertyPath("SelectedBorderWidth");
            renderTransformBinding.Bindings.Add(borderSelectedWidthBinding);

            // Initial Form Width
            Binding initialFormWidthBinding = new Binding();
            // Indices 36 and 37 hold the initial form. These and the later bindings set no Mode,
            // unlike the earlier ones.
            initialFormWidthBinding.Source = layoutComponent;
            initialFormWidthBinding.Path = new PropertyPath("InitialFormWidthView");
            renderTransformBinding.Bindings.Add(initialFormWidthBinding);

            // Initial Form Height
            Binding initialFormHeightBinding = new Binding();
            initialFormHeightBinding.Source = layoutComponent;
            initialFormHeightBinding.Path = new PropertyPath("InitialFormHeightView");
            renderTransformBinding.Bindings.Add(initialFormHeightBinding);

            // Allow Stretching
            Binding allowStretchingBinding = new Binding();
            // Index 38, followed by X and Y stretching at 39 and 40 and the rotation stretch
            // factors at 41 and 42.
            allowStretchingBinding.Source = layoutComponent;
            allowStretchingBinding.Path = new PropertyPath("AllowStretchingView");
            renderTransformBinding.Bindings.Add(allowStretchingBinding);

            // XStretching
            Binding xStretchingBinding = new Binding();
            xStretchingBinding.Source = layoutComponent;
            xStretchingBinding.Path = new PropertyPath("XStretchingView");
            renderTransformBinding.Bindings.Add(xStretchingBinding);

            // YStretching
            Binding yStretchingBinding = new Binding();
            yStretchingBinding.Source = layoutComponent;
            yStretchingBinding.Path = new PropertyPath("YStretchingView");
            renderTransformBinding.Bindings.Add(yStretchingBinding);

            // Rotation X Stretching
            Binding rotationXStretchingBinding = new Binding();
            rotationXStretchingBinding.Source = layoutComponent;
            rotationXStretchingBinding.Path = new PropertyPath("RotationXStretchingView");
            renderTransformBinding.Bindings.Add(rotationXStretchingBinding);

            // Rotation Y Stretching
            Binding rotationYStretchingBinding = new Binding();
            rotationYStretchingBinding.Source = layoutComponent;
            rotationYStretchingBinding.Path = new PropertyPath("RotationYStretchingView");
            renderTransformBinding.Bindings.Add(rotationYStretchingBinding);

			return renderTransformBinding;
		}

        /// <summary>
        /// Binds the currently held preview grid (_selectedObject), not the grid looked up for the
        /// component, so _selectedObject must already be the component's grid.
        /// </summary>
        public void SetBinding(LayoutComponent component)
        {
            // Object target with the component's ObjectTransformGroupView as group data, the same
            // parameter that SaveTransformsInComponents builds.
            MultiBinding renderTransformBinding = CreateBinding(component, this);
            ConvertorParameter converterParameter = new ConvertorParameter();
            converterParameter.Target = UserControlType.Object;
            converterParameter.TransformGroupData = component.ObjectTransformGroupView;
            renderTransformBinding.ConverterParameter = converterParameter;
            renderTransformBinding.Mode = BindingMode.TwoWay;
            _selectedObject.SetBinding(FrameworkElement.RenderTransformProperty, renderTransformBinding);

            // The object's z-order follows the component's ZIndexView, as its border's does.
            Binding zIndexBinding = new Binding();
            zIndexBinding.Source = component;
            zIndexBinding.Path = new PropertyPath("ZIndexView");
            _selectedObject.SetBinding(Panel.ZIndexProperty, zIndexBinding);
        }

        /// <summary>
        /// Swaps in a rebuilt preview at the same child index, so its place in Page.Children is
        /// kept. Handlers, the PreviewData entry, dimensions and bindings are moved to it.
        /// </summary>
        public void ReplaceObject(LayoutComponent component, Object preview)
        {
            GridContainer currentObj = this.GetPreviewGrid(component);
            // The component must have a registered grid on the page. Otherwise IndexOf gives -1
            // and RemoveAt fails.
            int index = this.Page.Children.IndexOf(currentObj);
            GridContainer newObj = preview as GridContainer;

            this.Page.Children.RemoveAt(index);

            // A WPF element can have only one parent, so the new preview is detached from any
            // previous canvas first.
            if (newObj.Parent != null)
            {
                (newObj.Parent as Canvas).Children.Remove(newObj);
            }

            // Reinserting at the same index keeps the drawing order among children with an equal
            // z-index.
            this.Page.Children.Insert(index, newObj);

            newObj.MouseLeftButtonDown += new MouseButtonEventHandler(SelectedObjectMouseLeftButtonDown);
            newObj.MouseMove += new MouseEventHandler(SelectedObjectMouseMove);
            newObj.MouseLeftButtonUp += new MouseButtonEventHandler(SelectedObjectMouseLeftButtonUp);

            // SetBinding below binds _selectedObject, so it must hold the new grid first.
            _selectedObject = newObj;
            PreviewData pData = this.GetPreviewData(component);
            pData.PreviewGrid = newObj;

            // Sizing from the new grid re-derives the component's original ratios.
            this.SetObjectInitialDimensions(newObj);
            this.SetBinding(component);
        }

        /// <summary>
        /// Removes the grid, its border and its PreviewData entry. The grid is returned so the
        /// caller can re-add it later.
        /// </summary>
        public Object RemoveObject(LayoutComponent selectedComponent, int selectedIndex)
        {
            // The component must be registered, because GetPreviewData returns null otherwise.
            PreviewData pData = this.GetPreviewData(selectedComponent);
            Object ob = pData.PreviewGrid;

            this.Page.Children.Remove(pData.PreviewGrid);
            this.Page.Children.Remove(pData.PreviewBorder);

            this.PreviewData.Remove(pData);

            // The removed grid keeps its handlers and children, so it can be put back on the page.
            return ob;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Fits the page once the control has a real render size. ZoomOutPage does nothing before
        /// layout.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.ZoomOutPage();
        }
    }
}
