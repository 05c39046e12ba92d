/*
 * Produces a stamp whose template text lines have had default-value placeholders resolved for the
 * current user session. The source is either a stamp sent in the request or a stored stamp loaded
 * by id and mapped to dtoStamps. Its JSON template is parsed into the private StampTemplate and
 * StampLine shapes, and each line's text is passed through clsDefaultValueProcessor. The template
 * is then serialized back. Nothing is written to the database; the response carries the modified
 * dto or null.
 */
using ServiceStack;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Services.Common;
using System;
using System.Collections.Generic;
using cyravik.Services.Helper;
using cyravik.Contract.Operations.Browsing;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Stamp;

namespace cyravik.Services.Stamp
{
    /// <summary>
    /// Service: GenerateStampService
    /// </summary>
    public class GenerateStampService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Mirrors the template JSON: an object with a "lines" array whose entries carry text,
        /// color, font, size and style. Only text is changed here; the other members just
        /// round-trip.
        /// </summary>
        [DataContract]
        private class StampTemplate
        {
            [DataMember(Name = "lines")]
            public List<StampLine> Lines { get; set; }
        }

        [DataContract]
        private class StampLine
        {
            [DataMember(Name = "text")]
            public string Text { get; set; }
            [DataMember(Name = "color")]
            public string Color { get; set; }
            [DataMember(Name = "font")]
            public string Font { get; set; }
            [DataMember(Name = "size")]
            public int Size { get; set; }
            [DataMember(Name = "style")]
            public string Style { get; set; }
        }
                
        /// <summary>
        /// Generates a stamp with processed default values.
        /// </summary>
        /// <param name="request">The incoming payload.</param>
        /// <returns>dvResponse.</returns>
        public new object Post(GenerateStamp request)
        {
            var response = new GenerateStampResponse();

            // Stays null when no source stamp is found or when its template is empty.
            response.ResultStamp = null;

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (_session, _business) =>
                {
                    dtoStamps inputStamp = null;

                    // A stamp in the request takes precedence over StampId. With neither, nothing
                    // is produced.
                    if (request.InputStamp != null)
                    {
                        // use template of the delivered stamp
                        inputStamp = request.InputStamp;
                    }
                    else if (request.StampId > 0)
                    {
                        // get saved stamp with id
                        var sdbo = _business.Stamps.GenerateStamp(request.StampId, request.ObjectId);

                        if (sdbo != null)
                        {
                            inputStamp = StaticObjects.AutoMapperInstance.Map<cyravik.Data.Dal.Stamps, dtoStamps>(sdbo);
                        }
                    }

                    if (inputStamp != null)
                    {
                        // replace default values in template                                       
                        var defaultValueProcessor = new clsDefaultValueProcessor(this.ActiveUserSession);

                        if (!String.IsNullOrEmpty(inputStamp.Template))
                        {
                            StampTemplate template;

                            try
                            {
                                // Invalid JSON is not an error. A parse failure, a null result or
                                // a missing lines array all become an empty template, so a
                                // template of "abc" comes back serialized with no lines.
                                template = inputStamp.Template.FromJson<StampTemplate>();
                            }
                            catch
                            {
                                template = new StampTemplate(){ Lines = new List<StampLine>() };
                            }

                            if (template == null || template.Lines == null)
                            {
                                template = new StampTemplate(){ Lines = new List<StampLine>() };
                            }
                                                        
                            foreach (var line in template.Lines)
                            {
                                if (!String.IsNullOrEmpty(line.Text))
                                {
                                    // Empty texts are skipped. When the processor returns null,
                                    // the original text is kept; any other result replaces it
                                    // through ToString.
                                    var processedLineText = defaultValueProcessor.ProcessDefaultValue(line.Text);

                                    if (processedLineText != null)
                                    {
                                        line.Text = processedLineText.ToString();
                                    }
                                }
                            }

                            // The rewritten JSON replaces the template on the same dto. When the
                            // source was request.InputStamp, the request object itself is changed.
                            inputStamp.Template = template.ToJson();

                            response.ResultStamp = inputStamp;
                        }
                    }
                }
                , System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
