namespace cyravik.Services.Common
{
    public partial class UnboundUnitOfWork
    {
        private BusinessContext _currentBusinessContext = null;

        public IBusinessContextHolder BusinessContextHolder { get; set; }

        /// <summary>
        /// Set explicitly, or taken from the holder the first time it has one.
        /// </summary>
        public BusinessContext CurrentContext
        {
            get
            {
                if (_currentBusinessContext == null && BusinessContextHolder != null && BusinessContextHolder.BusinessContext != null)
                {
                    _currentBusinessContext = BusinessContextHolder.BusinessContext;
                }
                return _currentBusinessContext;
            }
            set
            {
                _currentBusinessContext = value;
            }
        }

        /// <summary>
        /// A connector over the unbound session and the current context's user; null before Begin.
        /// </summary>
        public BusinessConnector CurrentBusinessConnector
        {
            get
            {
                if (CurrentSession == null)
                {
                    return null;
                }
                return CurrentContext != null
                    ? new BusinessConnector(CurrentSession, CurrentContext.ActiveUserSession, CurrentContext.ValidatedRequestContext, CurrentContext.Caller)
                    : new BusinessConnector(CurrentSession);
            }
        }
    }
}
