/*
 * These are bit flags: values combine with OR, so ShowDocumentPreview | ShowProperties gives 10.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using System;
using System.Dynamic;

namespace cyravik.Contract.WorkflowModel
{
    [Flags]
    public enum TaskDisplayOptions { None = 0, DisplayParentOfWorkflowObject = 1, ShowDocumentPreview = 2, ShowWorkflowTab = 4, ShowProperties = 8, DisplayParentOfObject = 16, Clickprofile = 32, EmbeddedContent = 64, QmsPathCreationProcess = 128 }
}
