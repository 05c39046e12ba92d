/*
 * Reads, writes and deletes stamp rows through the NHibernate session, and every operation is
 * limited to the system reference of the validated request context. GetStamps builds a criteria
 * query. SetStamp, DeleteStamp and GenerateStamp load a row by id, check that it exists and that
 * it belongs to the caller's system reference, and only then act on it. Writes call Flush right
 * after the change, so the SQL is sent inside the caller's unit of work rather than at its end.
 */
using System.Collections.Generic;
using System.IO.Compression;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Contract.Operations.Browsing;
using NHibernate.Criterion;
using cyravik.Contract.Operations.Stamp;
using cyravik.Contract.Operations;

namespace cyravik.Services.Stamp
{
    /// <summary>
	/// Class BusinessStamps
	/// </summary>
    internal class BusinessStamps : Common.BusinessBase
    {
        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessStamps"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        internal BusinessStamps(Common.BusinessContext context) : base(context)
        {

        }
        #endregion ctor

        #region business methods

        /// <summary>
        /// Filters combine as AND restrictions. The system reference always applies, the stamp id
        /// only when it is above zero, and the active flag only when it is set, compared as 1 or 0.
        /// Results are ordered by Position, ascending.
        /// </summary>
        internal IList<Stamps> GetStamps(GetStamps request)
        {
            var crit = Session.CreateCriteria<Stamps>();

            crit.Add(Restrictions.Eq(nameof(Stamps.Systemreference), ValidatedRequestContext.SystemReferenceId));

            if (request.FilterByStampId > 0)
            {
                crit.Add(Restrictions.Eq(nameof(Stamps.Stampid), request.FilterByStampId));
            }

            if (request.FilterByIsActive.HasValue)
            {
                crit.Add(Restrictions.Eq(nameof(Stamps.Isactive), (request.FilterByIsActive.Value == true)? 1:0));
            }

            crit.AddOrder(Order.Asc(nameof(Stamps.Position)));

            return crit.List<Stamps>();
        }

        /// <summary>
        /// The caller's system reference is written onto the incoming stamp first. A new stamp (id
        /// zero or less) is therefore saved under it, and an update can never move a row to another
        /// system. For an existing id, the stored row is loaded and checked, and its editable
        /// fields are copied over. The object returned is the persistent instance, not the
        /// argument.
        /// </summary>
        internal Stamps SetStamp(Stamps stamp)
        {
            stamp.Systemreference = ValidatedRequestContext.SystemReferenceId;

            Stamps stampToSave;

            if (stamp.Stampid > 0)
            {
                // load item from database
                var stampInDB = Session.Get<Stamps>(stamp.Stampid);

                // A missing row, or a row from another system reference, is reported through Throw
                // before any field is touched.
                if (stampInDB == null)
                    Throw<ObjectNotFoundException>(nameof(SetStamp), "StampNotFound");
                                
                if (stampInDB.Systemreference != ValidatedRequestContext.SystemReferenceId)
                    Throw<InsufficientAccessRightsException>(nameof(SetStamp), null);

                stampInDB.Name = stamp.Name;
                stampInDB.Template = stamp.Template;
                stampInDB.Thumbnail = stamp.Thumbnail;
                stampInDB.Systemreference = stamp.Systemreference;
                stampInDB.Isactive = stamp.Isactive;
                stampInDB.Position = stamp.Position;   

                stampToSave = stampInDB;
            }
            else
            {
                stampToSave = stamp;
            }

            Session.SaveOrUpdate(stampToSave);            
            Session.Flush();

            return stampToSave;
        }

        /// <summary>
        /// Applies the same existence and ownership checks as SetStamp, then deletes the row and
        /// flushes the delete.
        /// </summary>
        internal void DeleteStamp(int stampId)
        {
            var stampInDB = Session.Get<Stamps>(stampId);

            if (stampInDB == null)
                Throw<ObjectNotFoundException>(nameof(DeleteStamp), "StampNotFound");

            if (stampInDB.Systemreference != ValidatedRequestContext.SystemReferenceId)
                Throw<InsufficientAccessRightsException>(nameof(DeleteStamp), null);

            Session.Delete(stampInDB);
            Session.Flush();
        }

        /// <summary>
        /// Applies the same checks as DeleteStamp and returns the stored entity unchanged. Template
        /// processing happens in GenerateStampService.
        /// </summary>
        internal Stamps GenerateStamp(int stampId, int objectId)
        {
            var stampInDB = Session.Get<Stamps>(stampId);

            if (stampInDB == null)
                Throw<ObjectNotFoundException>(nameof(GenerateStamp), "StampNotFound");

            if (stampInDB.Systemreference != ValidatedRequestContext.SystemReferenceId)
                Throw<InsufficientAccessRightsException>(nameof(GenerateStamp), null);

            return stampInDB;
        }

        #endregion business methods
    }
}
