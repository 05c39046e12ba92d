// Stand-in for NovaPDFComponent.LayoutComponentNamespace.LayoutComponent (novaPDF SDK): the view model of
// one placed object's layout (size, rotation, anchors, unit, stretching, border, pages). Each *View setter
// keeps the value it replaces in the matching Previous* member and then raises Refresh / PropertyChanged
// with the property name, which is what the layout editor's undo recording and bindings listen to.
// The transform groups are created on first use, so the plain values can be used without WPF.
using System;
using NovaPDFUtils.NovaUtil;

namespace NovaPDFComponent.LayoutComponentNamespace
{
    public class LayoutComponent : WAFramework.Component
    {
        public LayoutComponent()
        {
            _finishedUpdate = true;
            OKToAddUndoRedoAspectRatioAction = true;
            OKToAddUndoRedoStretchingAction = true;
            AllowSizeInUnits = true;
        }

        public bool _finishedUpdate;
        public bool _modifyInWorkspace;

        public bool LoadedEnded { get; set; }
        public bool ToBeUpdated { get; set; }
        public bool ChangingFormStretching { get; set; }
        public bool UndoRedoStretching { get; set; }
        public bool OKToAddUndoRedoAspectRatioAction { get; set; }
        public bool OKToAddUndoRedoStretchingAction { get; set; }
        public bool AllowSizeInUnits { get; set; }

        public double PreviousObjectWidth { get; set; }
        public double PreviousObjectHeight { get; set; }
        public double TempInitialBoundingRectangleWidth { get; set; }
        public double TempInitialBoundingRectangleHeight { get; set; }
        public double PreviousWidth { get; set; }
        public double PreviousHeight { get; set; }
        public double PreviousAngle { get; set; }
        public double PreviousLeftAnchorValue { get; set; }
        public double PreviousRightAnchorValue { get; set; }
        public double PreviousTopAnchorValue { get; set; }
        public double PreviousBottomAnchorValue { get; set; }
        public double PreviousHorizontalAnchorValue { get; set; }
        public double PreviousVerticalAnchorValue { get; set; }
        public double PreviousInitialBoundingRectangleWidth { get; set; }
        public double PreviousInitialBoundingRectangleHeight { get; set; }
        public double PreviousXStretching { get; set; }
        public double PreviousResizeXStretching { get; set; }
        public double PreviousYStretching { get; set; }
        public double PreviousResizeYStretching { get; set; }
        public double PreviousRotationXStretching { get; set; }
        public double PreviousRotationYStretching { get; set; }
        public bool PreviousAspectRatio { get; set; }
        public ComboData PreviousUnit { get; set; }

        private double _widthView;
        public double WidthView
        {
            get { return _widthView; }
            set
            {
                PreviousWidth = _widthView;
                _widthView = value;
                OnRefresh("WidthView");
            }
        }

        private double _heightView;
        public double HeightView
        {
            get { return _heightView; }
            set
            {
                PreviousHeight = _heightView;
                _heightView = value;
                OnRefresh("HeightView");
            }
        }

        private double _rotationView;
        public double RotationView
        {
            get { return _rotationView; }
            set
            {
                PreviousAngle = _rotationView;
                _rotationView = value;
                OnRefresh("RotationView");
            }
        }

        private double _formWidthView;
        public double FormWidthView
        {
            get { return _formWidthView; }
            set
            {
                _formWidthView = value;
                OnRefresh("FormWidthView");
            }
        }

        private double _formHeightView;
        public double FormHeightView
        {
            get { return _formHeightView; }
            set
            {
                _formHeightView = value;
                OnRefresh("FormHeightView");
            }
        }

        private double _leftAnchorValueView;
        public double LeftAnchorValueView
        {
            get { return _leftAnchorValueView; }
            set
            {
                PreviousLeftAnchorValue = _leftAnchorValueView;
                _leftAnchorValueView = value;
                OnRefresh("LeftAnchorValueView");
            }
        }

        private double _rightAnchorValueView;
        public double RightAnchorValueView
        {
            get { return _rightAnchorValueView; }
            set
            {
                PreviousRightAnchorValue = _rightAnchorValueView;
                _rightAnchorValueView = value;
                OnRefresh("RightAnchorValueView");
            }
        }

        private double _topAnchorValueView;
        public double TopAnchorValueView
        {
            get { return _topAnchorValueView; }
            set
            {
                PreviousTopAnchorValue = _topAnchorValueView;
                _topAnchorValueView = value;
                OnRefresh("TopAnchorValueView");
            }
        }

        private double _bottomAnchorValueView;
        public double BottomAnchorValueView
        {
            get { return _bottomAnchorValueView; }
            set
            {
                PreviousBottomAnchorValue = _bottomAnchorValueView;
                _bottomAnchorValueView = value;
                OnRefresh("BottomAnchorValueView");
            }
        }

        private double _horizontalAnchorValueView;
        public double HorizontalAnchorValueView
        {
            get { return _horizontalAnchorValueView; }
            set
            {
                PreviousHorizontalAnchorValue = _horizontalAnchorValueView;
                _horizontalAnchorValueView = value;
                OnRefresh("HorizontalAnchorValueView");
            }
        }

        private double _verticalAnchorValueView;
        public double VerticalAnchorValueView
        {
            get { return _verticalAnchorValueView; }
            set
            {
                PreviousVerticalAnchorValue = _verticalAnchorValueView;
                _verticalAnchorValueView = value;
                OnRefresh("VerticalAnchorValueView");
            }
        }

        private double _boundingRectangleWidthView;
        public double BoundingRectangleWidthView
        {
            get { return _boundingRectangleWidthView; }
            set
            {
                _boundingRectangleWidthView = value;
                OnRefresh("BoundingRectangleWidthView");
            }
        }

        private double _boundingRectangleHeightView;
        public double BoundingRectangleHeightView
        {
            get { return _boundingRectangleHeightView; }
            set
            {
                _boundingRectangleHeightView = value;
                OnRefresh("BoundingRectangleHeightView");
            }
        }

        private double _originalWidthView;
        public double OriginalWidthView
        {
            get { return _originalWidthView; }
            set
            {
                _originalWidthView = value;
                OnRefresh("OriginalWidthView");
            }
        }

        private double _originalHeightView;
        public double OriginalHeightView
        {
            get { return _originalHeightView; }
            set
            {
                _originalHeightView = value;
                OnRefresh("OriginalHeightView");
            }
        }

        private double _pageWidthView;
        public double PageWidthView
        {
            get { return _pageWidthView; }
            set
            {
                _pageWidthView = value;
                OnRefresh("PageWidthView");
            }
        }

        private double _pageHeightView;
        public double PageHeightView
        {
            get { return _pageHeightView; }
            set
            {
                _pageHeightView = value;
                OnRefresh("PageHeightView");
            }
        }

        private double _initialFormWidthView;
        public double InitialFormWidthView
        {
            get { return _initialFormWidthView; }
            set
            {
                _initialFormWidthView = value;
                OnRefresh("InitialFormWidthView");
            }
        }

        private double _initialFormHeightView;
        public double InitialFormHeightView
        {
            get { return _initialFormHeightView; }
            set
            {
                _initialFormHeightView = value;
                OnRefresh("InitialFormHeightView");
            }
        }

        private double _xStretchingView = 1.0;
        public double XStretchingView
        {
            get { return _xStretchingView; }
            set
            {
                PreviousXStretching = _xStretchingView;
                PreviousResizeXStretching = _xStretchingView;
                _xStretchingView = value;
                OnRefresh("XStretchingView");
            }
        }

        private double _yStretchingView = 1.0;
        public double YStretchingView
        {
            get { return _yStretchingView; }
            set
            {
                PreviousYStretching = _yStretchingView;
                PreviousResizeYStretching = _yStretchingView;
                _yStretchingView = value;
                OnRefresh("YStretchingView");
            }
        }

        private double _rotationXStretchingView = 1.0;
        public double RotationXStretchingView
        {
            get { return _rotationXStretchingView; }
            set
            {
                PreviousRotationXStretching = _rotationXStretchingView;
                _rotationXStretchingView = value;
                OnRefresh("RotationXStretchingView");
            }
        }

        private double _rotationYStretchingView = 1.0;
        public double RotationYStretchingView
        {
            get { return _rotationYStretchingView; }
            set
            {
                PreviousRotationYStretching = _rotationYStretchingView;
                _rotationYStretchingView = value;
                OnRefresh("RotationYStretchingView");
            }
        }

        private bool _leftAnchorCheckView;
        public bool LeftAnchorCheckView
        {
            get { return _leftAnchorCheckView; }
            set
            {
                _leftAnchorCheckView = value;
                OnRefresh("LeftAnchorCheckView");
            }
        }

        private bool _leftAnchorPercentView;
        public bool LeftAnchorPercentView
        {
            get { return _leftAnchorPercentView; }
            set
            {
                _leftAnchorPercentView = value;
                OnRefresh("LeftAnchorPercentView");
            }
        }

        private bool _rightAnchorCheckView;
        public bool RightAnchorCheckView
        {
            get { return _rightAnchorCheckView; }
            set
            {
                _rightAnchorCheckView = value;
                OnRefresh("RightAnchorCheckView");
            }
        }

        private bool _rightAnchorPercentView;
        public bool RightAnchorPercentView
        {
            get { return _rightAnchorPercentView; }
            set
            {
                _rightAnchorPercentView = value;
                OnRefresh("RightAnchorPercentView");
            }
        }

        private bool _topAnchorCheckView;
        public bool TopAnchorCheckView
        {
            get { return _topAnchorCheckView; }
            set
            {
                _topAnchorCheckView = value;
                OnRefresh("TopAnchorCheckView");
            }
        }

        private bool _topAnchorPercentView;
        public bool TopAnchorPercentView
        {
            get { return _topAnchorPercentView; }
            set
            {
                _topAnchorPercentView = value;
                OnRefresh("TopAnchorPercentView");
            }
        }

        private bool _bottomAnchorCheckView;
        public bool BottomAnchorCheckView
        {
            get { return _bottomAnchorCheckView; }
            set
            {
                _bottomAnchorCheckView = value;
                OnRefresh("BottomAnchorCheckView");
            }
        }

        private bool _bottomAnchorPercentView;
        public bool BottomAnchorPercentView
        {
            get { return _bottomAnchorPercentView; }
            set
            {
                _bottomAnchorPercentView = value;
                OnRefresh("BottomAnchorPercentView");
            }
        }

        private bool _horizontalAnchorCheckView;
        public bool HorizontalAnchorCheckView
        {
            get { return _horizontalAnchorCheckView; }
            set
            {
                _horizontalAnchorCheckView = value;
                OnRefresh("HorizontalAnchorCheckView");
            }
        }

        private bool _horizontalAnchorPercentView;
        public bool HorizontalAnchorPercentView
        {
            get { return _horizontalAnchorPercentView; }
            set
            {
                _horizontalAnchorPercentView = value;
                OnRefresh("HorizontalAnchorPercentView");
            }
        }

        private bool _verticalAnchorCheckView;
        public bool VerticalAnchorCheckView
        {
            get { return _verticalAnchorCheckView; }
            set
            {
                _verticalAnchorCheckView = value;
                OnRefresh("VerticalAnchorCheckView");
            }
        }

        private bool _verticalAnchorPercentView;
        public bool VerticalAnchorPercentView
        {
            get { return _verticalAnchorPercentView; }
            set
            {
                _verticalAnchorPercentView = value;
                OnRefresh("VerticalAnchorPercentView");
            }
        }

        private bool _useBorderView;
        public bool UseBorderView
        {
            get { return _useBorderView; }
            set
            {
                _useBorderView = value;
                OnRefresh("UseBorderView");
            }
        }

        private bool _allowStretchingView;
        public bool AllowStretchingView
        {
            get { return _allowStretchingView; }
            set
            {
                _allowStretchingView = value;
                OnRefresh("AllowStretchingView");
            }
        }

        private bool _aspectRatioView;
        public bool AspectRatioView
        {
            get { return _aspectRatioView; }
            set
            {
                PreviousAspectRatio = _aspectRatioView;
                _aspectRatioView = value;
                OnRefresh("AspectRatioView");
            }
        }

        private bool _widthPercentageCheckView;
        public bool WidthPercentageCheckView
        {
            get { return _widthPercentageCheckView; }
            set
            {
                _widthPercentageCheckView = value;
                OnRefresh("WidthPercentageCheckView");
            }
        }

        private bool _heightPercentageCheckView;
        public bool HeightPercentageCheckView
        {
            get { return _heightPercentageCheckView; }
            set
            {
                _heightPercentageCheckView = value;
                OnRefresh("HeightPercentageCheckView");
            }
        }

        private ComboData _unitView = new ComboData((int)MeasurementUnit.Millimeter, "mm");
        public ComboData UnitView
        {
            get { return _unitView; }
            set
            {
                PreviousUnit = _unitView;
                _unitView = value;
                OnRefresh("UnitView");
            }
        }

        private ComboData _borderPositionView = new ComboData(0, "Inside");
        public ComboData BorderPositionView
        {
            get { return _borderPositionView; }
            set
            {
                _borderPositionView = value;
                OnRefresh("BorderPositionView");
            }
        }

        private string _rangePagesView;
        public string RangePagesView
        {
            get { return _rangePagesView; }
            set
            {
                _rangePagesView = value;
                OnRefresh("RangePagesView");
            }
        }

        private int _zIndexView;
        public int ZIndexView
        {
            get { return _zIndexView; }
            set
            {
                _zIndexView = value;
                OnRefresh("ZIndexView");
            }
        }

        private double _initialBoundingRectangleWidth;
        public double InitialBoundingRectangleWidth
        {
            get { return _initialBoundingRectangleWidth; }
            set
            {
                PreviousInitialBoundingRectangleWidth = _initialBoundingRectangleWidth;
                _initialBoundingRectangleWidth = value;
                OnRefresh("InitialBoundingRectangleWidth");
            }
        }

        private double _initialBoundingRectangleHeight;
        public double InitialBoundingRectangleHeight
        {
            get { return _initialBoundingRectangleHeight; }
            set
            {
                PreviousInitialBoundingRectangleHeight = _initialBoundingRectangleHeight;
                _initialBoundingRectangleHeight = value;
                OnRefresh("InitialBoundingRectangleHeight");
            }
        }

        /// <summary>
        /// Orientation of the form the object is laid out on (0 portrait, 1 landscape).
        /// </summary>
        public int Orientation { get; set; }

        private bool _allPagesView = true, _firstPageView, _lastPageView, _oddPagesView, _evenPagesView, _pagesView;

        // The page flags form one choice: setting one of them true clears the others.
        private void SetPages(ref bool field, bool value, string name)
        {
            if (value)
            {
                _allPagesView = _firstPageView = _lastPageView = _oddPagesView = _evenPagesView = _pagesView = false;
            }
            field = value;
            OnRefresh(name);
        }

        public bool AllPagesView { get { return _allPagesView; } set { SetPages(ref _allPagesView, value, "AllPagesView"); } }
        public bool FirstPageView { get { return _firstPageView; } set { SetPages(ref _firstPageView, value, "FirstPageView"); } }
        public bool LastPageView { get { return _lastPageView; } set { SetPages(ref _lastPageView, value, "LastPageView"); } }
        public bool OddPagesView { get { return _oddPagesView; } set { SetPages(ref _oddPagesView, value, "OddPagesView"); } }
        public bool EvenPagesView { get { return _evenPagesView; } set { SetPages(ref _evenPagesView, value, "EvenPagesView"); } }
        public bool PagesView { get { return _pagesView; } set { SetPages(ref _pagesView, value, "PagesView"); } }

        private TransformGroupData _objectTransformGroupView, _visualTransformGroupView, _borderTransformGroupView;

        public TransformGroupData ObjectTransformGroupView
        {
            get { return _objectTransformGroupView ?? (_objectTransformGroupView = new TransformGroupData()); }
            set { _objectTransformGroupView = value; OnRefresh("ObjectTransformGroupView"); }
        }

        public TransformGroupData VisualTransformGroupView
        {
            get { return _visualTransformGroupView ?? (_visualTransformGroupView = new TransformGroupData()); }
            set { _visualTransformGroupView = value; OnRefresh("VisualTransformGroupView"); }
        }

        public TransformGroupData BorderTransformGroupView
        {
            get { return _borderTransformGroupView ?? (_borderTransformGroupView = new TransformGroupData()); }
            set { _borderTransformGroupView = value; OnRefresh("BorderTransformGroupView"); }
        }
    }
}
