namespace cyravik.Services.Common
{
    /// <summary>
    /// Objects.Approvalstatuscode, numbered like dvVersionStatus: nothing to approve, approval
    /// pending (1, as the approval workflow template sets it), approved version is the latest,
    /// approved version is an older one.
    /// </summary>
    public enum dvApprovalStatus
    {
        NotApplicable = 0,
        Pending = 1,
        ApprovedIsLatest = 2,
        ApprovedIsNotLatest = 3
    }
}
