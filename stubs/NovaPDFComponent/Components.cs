// Stand-in for the object components of the novaPDF SDK (NovaPDFComponent.*ComponentNamespace): text and
// image watermarks, overlays, signatures, the profile content and borders, with their presets. Previews are
// drawn by the SDK; these return an empty control of the kind and size the layout editor expects.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NovaPDFComponent.LayoutComponentNamespace;
using NovaPDFUtils.NovaUtil;
using WAFramework;

namespace NovaPDFComponent
{
    internal static class Previews
    {
        public static GridContainer FormSized(double formWidth, double formHeight, ObjectType type)
        {
            return new GridContainer()
            {
                ObjectType = type,
                Width = Convertors.MillimetersToDIP(formWidth / 1000.0),
                Height = Convertors.MillimetersToDIP(formHeight / 1000.0)
            };
        }

        public static Image BlankImage(int width, int height)
        {
            int stride = width * 4;
            BitmapSource source = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, new byte[stride * height], stride);
            return new Image() { Source = source };
        }
    }
}

namespace NovaPDFComponent.TextWatermarksComponentNamespace
{
    public class TextWatermarksPreset : Preset
    {
        public double TextCorrection { get; set; }

        public double UnderlinePosition { get; set; }

        public double UnderlineThickness { get; set; }
    }

    public class TextWatermarksComponent : Component
    {
        public TextWatermarksComponent()
        {
            GUID = new Guid("fc4a8291e1c94448b8d8152445009d12");
        }

        public override object GetPreview(double formWidth, double formHeight)
        {
            return new NovaPDFUtils.NovaCustomControls.TextFormatter() { MinWidth = 100, MinHeight = 20 };
        }
    }
}

namespace NovaPDFComponent.ImageWatermarksComponentNamespace
{
    public class ImageWatermarksPreset : Preset
    {
        public string ImageFile { get; set; }

        public LocationType Location { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    public class ImageWatermarksComponent : Component
    {
        public ImageWatermarksComponent()
        {
            GUID = new Guid("6a75c3ba38b04ed497b18610cfe74bac");
        }

        public string ImageFileView
        {
            get { return CurrentPreset is ImageWatermarksPreset ? ((ImageWatermarksPreset)CurrentPreset).ImageFile : null; }
            set
            {
                if (CurrentPreset is ImageWatermarksPreset)
                    ((ImageWatermarksPreset)CurrentPreset).ImageFile = value;
                OnRefresh("ImageFileView");
            }
        }

        public override object GetPreview(double formWidth, double formHeight)
        {
            return Previews.BlankImage(100, 50);
        }
    }
}

namespace NovaPDFComponent.OverlaysComponentNamespace
{
    public class OverlaysPreset : Preset
    {
    }

    public class OverlaysComponent : Component
    {
        public OverlaysComponent()
        {
            GUID = new Guid("19065584fe214478a84b4b92f8732e4e");
        }

        public override object GetPreview(double formWidth, double formHeight)
        {
            return Previews.FormSized(formWidth, formHeight, ObjectType.Overlay);
        }
    }
}

namespace NovaPDFComponent.SignaturesComponentNamespace
{
    public class SignaturesPreset : Preset
    {
        public string ImageFileName { get; set; }

        public LocationType ImageLocation { get; set; }

        public string ImageUserName { get; set; }

        public string ImagePassword { get; set; }
    }

    public class SignaturesComponent : Component
    {
        public SignaturesComponent()
        {
            GUID = new Guid("b031158d12e74a5482d595420e73a321");
        }

        public string ImageFileNameView
        {
            get { return CurrentPreset is SignaturesPreset ? ((SignaturesPreset)CurrentPreset).ImageFileName : null; }
            set
            {
                if (CurrentPreset is SignaturesPreset)
                    ((SignaturesPreset)CurrentPreset).ImageFileName = value;
                OnRefresh("ImageFileNameView");
            }
        }

        public override object GetPreview(double formWidth, double formHeight)
        {
            return new PreviewAtom() { Width = 150, Height = 60 };
        }
    }
}

namespace NovaPDFComponent.ContentComponentNamespace
{
    public class ContentPreset : Preset
    {
    }

    public class ContentComponent : Component
    {
        public override object GetPreview(double formWidth, double formHeight)
        {
            return Previews.FormSized(formWidth, formHeight, ObjectType.Content);
        }
    }
}
