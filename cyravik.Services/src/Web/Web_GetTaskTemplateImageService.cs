/*
 * Serves the image of a task template in a workflow model as a PNG, over both GET and POST. The
 * bitmap is looked up in a read-uncommitted unit of work, and a 404 with a text message is
 * returned when none exists.
 */
using System.IO;
using Contract = cyravik.Contract.Operations;
using Common = cyravik.Services.Common;
using cyravik.Services.Common;
using System.Data;
using ServiceStack;
using System.Net;

namespace cyravik.Services.Web
{
    public class Web_GetTaskTemplateImageService : Common.dvBaseSessionSecuredService
    {
        public object Get(Contract.Operations.Web.Web_GetTaskTemplateImage request)
        {
            return Post(request);
        }

        public object Post(Contract.Operations.Web.Web_GetTaskTemplateImage request)
        {
            System.Drawing.Bitmap bmp=null;
            
            // bmp is assigned inside the lambda, so it can only be checked after RunBusiness
            // returns.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (NHibernate.ISession _session, Common.BusinessConnector _business) =>
            {
                bmp = _business.Workflow.GetTaskTemplateImage(request.Workflowmodelid, request.Tasktemplate, request.Size);
            }, IsolationLevel.ReadUncommitted);

            if (bmp == null)
                return new HttpResult(HttpStatusCode.NotFound, "Icon not found");

            // The PNG bytes are written into a memory stream, which is handed to HttpResult with
            // the image/png content type.
            var ms = new System.IO.MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            return new HttpResult(ms, "image/png");
        }
    }
}
