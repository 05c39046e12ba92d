/*
 * Serves an object type's icon as a PNG. The object type is loaded by id, and ImageHelper turns
 * one of its four stored icons into a bitmap according to the requested size. When a link icon is
 * requested, the shortcut overlay image from the web client resources is combined with it. The
 * intermediate bitmap and the overlay are disposed before the PNG stream is returned.
 */
using ServiceStack;
using System.Net;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Contract.Operations.Web;
using System.IO;

namespace cyravik.Services.Web
{
    /// <summary>
    /// The Class WebObjecttypeImageService.
    /// </summary>
    public class WebObjecttypeImageService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Gets the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>System.Object.</returns>
        public new object Get(Web_GetObjectTypeImage request)
        {
            return this.Post(request);
        }

        public new object Post(Web_GetObjectTypeImage request)
        {
            cyravik.Data.Dal.Objecttypes ot = null;

            string executingAssemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // The overlay path is built from the folder of the running assembly, so the webclient
            // resources must sit beside it. The file is opened on every request, whether or not
            // AsLink is set.
            var webclientPath = System.IO.Path.Combine(executingAssemblyPath, "webclient", "cyravik", "resources");
            var loaderImagePath = System.IO.Path.Combine(webclientPath, "images", "cyravik", "shortcut.png");

            Bitmap bmp;
            Image img = System.Drawing.Image.FromFile(loaderImagePath);

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (_session, _business) =>
                {
                    ot = _business.ObjectTypes.GetObjectType(request.Objecttypeid);
                }
                , System.Data.IsolationLevel.ReadUncommitted);

            // Size is compared case-insensitively. LARGE uses Largeicon at 48, MEDIUM uses
            // Mediumicon at 16, and SELECTED uses Iconselected at 16. Any other value, such as
            // "small", falls back to Icon at 16.
            if (request.Size.ToUpper() == "LARGE")
            {
                bmp = ImageHelper.GetIcon(ot.Largeicon, 48);
            }
            else if (request.Size.ToUpper() == "MEDIUM")
            {
                bmp = ImageHelper.GetIcon(ot.Mediumicon, 16);
            }
            else if (request.Size.ToUpper() == "SELECTED")
            {
                bmp = ImageHelper.GetIcon(ot.Iconselected, 16);
            }
            else
            {
                bmp = ImageHelper.GetIcon(ot.Icon, 16);
            }


         
            if (request.AsLink)
            {
                // The plain icon is kept so it can be disposed once the composed link icon is a
                // separate bitmap. If GetLinkIcon returns the same instance, it stays alive.
                Bitmap iconBmp = bmp;
                bmp = ImageHelper.GetLinkIcon(bmp, img);
                if (iconBmp != null && !ReferenceEquals(iconBmp, bmp))
                    iconBmp.Dispose();
            }
            img.Dispose();
            
            // A missing icon returns 404 instead of an empty image.
            if (bmp == null)
                return new HttpResult(HttpStatusCode.NotFound, "Icon not found");

            // The stream is left open for HttpResult to write out. The bitmap is disposed as soon
            // as the PNG has been encoded into it.
            MemoryStream stream = new MemoryStream();
            bmp.Save(stream, ImageFormat.Png);
            bmp.Dispose();

            return new HttpResult(stream, "image/png");
        }        
    }
}
