using System;
using ServiceStack;
using cyravik.Data.Dal;
using ServiceStack.Web;

namespace cyravik.Services.RequestFilters
{
    internal class RestrictionCheckAttribute : Attribute, IHasRequestFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        #region IHasRequestFilter
        IRequestFilterBase IRequestFilterBase.Copy()
        {
            return (IHasRequestFilter)this.MemberwiseClone();
        }

        public int Priority
        {
            get
            {
                return 1;
            }
        }

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
        }
        #endregion
    }

    /// <summary>
    /// Rejects the request unless the session stored by CanHaveAdminRightsAttribute has
    /// IsConstraintsAdmin set.
    /// </summary>
    internal class NeedsConstraintsAdminRightsAttribute : Attribute, IHasRequestFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        #region IHasRequestFilter
        IRequestFilterBase IRequestFilterBase.Copy()
        {
            return (IHasRequestFilter)this.MemberwiseClone();
        }

        public int Priority
        {
            get
            {
                // This must stay above CanHaveAdminRightsAttribute's priority 1, so that
                // ITEM_USERSESSION is stored before it is read here.
                return 2;
            }
        }

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            // A missing item and an item of another type are both treated as no session.
            Usersessions usersession = req.Items.TryGetValue("ITEM_USERSESSION", out var sessionItem) ? sessionItem as Usersessions : null;

            if (usersession != null)
            {
                // Only exactly 0 rejects. Any other value, including a negative one, passes.
                if (usersession.IsConstraintsAdmin == 0)
                {
                    res.StatusCode = 401;
                    res.StatusDescription = "You do not have the required rights administration rights to process this operation.";
                    // End() stops the pipeline so the service never runs. The warning is logged
                    // after the response is already closed.
                    res.End();
                    _log.WarnFormat("Tried to access rights administrative operation {0} as non-administrative user {1}", req.OperationName, usersession.Userloginname);
                }
            }
            else
            {
                // Both failures return 401. Only the status description tells a missing session
                // apart from missing rights.
                res.StatusCode = 401;
                res.StatusDescription = "No valid session GUID passed to process this request.";
                res.End();
                _log.Warn("Tried to access a protected operation without session.");
            }
        }

        #endregion
    }

    /// <summary>
    /// This works the same as NeedsConstraintsAdminRightsAttribute, but the flag checked is
    /// IsWorkflowRolesAdmin.
    /// </summary>
    internal class NeedsWorkflowRolesAdminRightsAttribute : Attribute, IHasRequestFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        #region IHasRequestFilter
        IRequestFilterBase IRequestFilterBase.Copy()
        {
            return (IHasRequestFilter)this.MemberwiseClone();
        }

        public int Priority
        {
            get
            {
                return 2;
            }
        }

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            Usersessions usersession = req.Items.TryGetValue("ITEM_USERSESSION", out var sessionItem) ? sessionItem as Usersessions : null;

            if (usersession != null)
            {
                if (usersession.IsWorkflowRolesAdmin == 0)
                {
                    res.StatusCode = 401;
                    // The description is shared with the other rights filters, so it does not name
                    // which flag was missing.
                    res.StatusDescription = "You do not have the required rights administration rights to process this operation.";
                    res.End();
                    _log.WarnFormat("Tried to access rights administrative operation {0} as non-administrative user {1}", req.OperationName, usersession.Userloginname);
                }
            }
            else
            {
                res.StatusCode = 401;
                res.StatusDescription = "No valid session GUID passed to process this request.";
                res.End();
                _log.Warn("Tried to access a protected operation without session.");
            }
        }

        #endregion
    }

    /// <summary>
    /// This works the same as NeedsConstraintsAdminRightsAttribute, but the flag checked is
    /// IsRightsAdmin.
    /// </summary>
    internal class NeedsRightsAdminRightsAttribute : Attribute, IHasRequestFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        #region IHasRequestFilter
        IRequestFilterBase IRequestFilterBase.Copy()
        {
            return (IHasRequestFilter)this.MemberwiseClone();
        }

        public int Priority
        {
            get
            {
                return 2;
            }
        }

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            Usersessions usersession = req.Items.TryGetValue("ITEM_USERSESSION", out var sessionItem) ? sessionItem as Usersessions : null;

            if (usersession != null)
            {
                if (usersession.IsRightsAdmin == 0)
                {
                    res.StatusCode = 401;
                    res.StatusDescription = "You do not have the required rights administration rights to process this operation.";
                    res.End();
                    _log.WarnFormat("Tried to access rights administrative operation {0} as non-administrative user {1}", req.OperationName, usersession.Userloginname);
                }
            }
            else
            {
                res.StatusCode = 401;
                res.StatusDescription = "No valid session GUID passed to process this request.";
                res.End();
                _log.Warn("Tried to access a protected operation without session.");
            }
        }

        #endregion
    }
}
