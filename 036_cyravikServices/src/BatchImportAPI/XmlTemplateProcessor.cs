using System;
using System.Collections.Generic;
using cyravik.Data.Dal;

namespace cyravik.Services.BatchImportAPI
{
    /// <summary>
    /// Runs the XML templates (batch import sets) that objects of a type are given when they are
    /// created, changed or added to a workspace.
    /// </summary>
    public class XmlTemplateProcessor
    {
        private readonly Usersessions _activeUserSession;
        private readonly XmlTemplateProcessingInstruction _instruction;

        public XmlTemplateProcessor(Usersessions activeUserSession, XmlTemplateProcessingInstruction instruction)
        {
            _activeUserSession = activeUserSession;
            _instruction = instruction;
        }

        /// <summary>
        /// What to process: the object and the template to run for it.
        /// </summary>
        public class XmlTemplateProcessingInstruction
        {
            public int ObjectId { get; set; }

            public int ObjectTypeId { get; set; }

            /// <summary>
            /// The object was created by the request (rather than changed or added to a workspace).
            /// </summary>
            public bool BaseObjectIsNew { get; set; }
        }
    }
}
