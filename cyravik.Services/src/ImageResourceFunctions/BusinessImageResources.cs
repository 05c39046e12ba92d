/*
 * Manages Imageresources entities: it creates or updates entry metadata, stores uploaded bytes in
 * one of five image slots, validates icon dimensions with System.Drawing, deletes entries, lists
 * entries and copies bytes between slots. Set-content, delete and copy look an entry up with a
 * case-insensitive name criterion and UniqueResult. Listing matches the name exactly. Failures are
 * raised as InvalidImageResourceException carrying a message localized for the active user
 * session.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ImageResources;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace cyravik.Services.ImageResourceFunctions
{
    /// <summary>
    /// Works inside the caller's NHibernate session; committing the changes is left to the caller's
    /// unit of work.
    /// </summary>
    internal class BusinessImageResources
    {
        /// <summary>
        /// Every query and write in this class goes through the session supplied by the caller.
        /// </summary>
        private ISession _session;
        /// <summary>
        /// Used to localize error messages and to supply the login name on every exception, so it
        /// must be non-null whenever an error path is reached.
        /// </summary>
        private Data.Dal.Usersessions _activeUserSession = null;

        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        internal BusinessImageResources(ISession session, Data.Dal.Usersessions activeUserSession)
        {
            _session = session;
            _activeUserSession = activeUserSession;
        }

        /// <summary>
        /// Checks run in order: empty name, forbidden characters, then type. For example,
        /// "Home_Icon" is rejected before any database query. The saved entity is returned.
        /// </summary>
        internal Imageresources SetImageResourceEntry(string imageResourceName, int imageResourceType, string mimeType, string imageResourceDescription)
        {
            // Check sender
            if (String.IsNullOrEmpty(imageResourceName))
            {
                // Messages are looked up by an operation group and a key.
                LocalizedServerMessage lsmErrorNoImageResourceName = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImageResourceEntry", "SetImageResourceEntry_ResourceNameMissing");
                throw new InvalidImageResourceException(_activeUserSession.Userloginname, lsmErrorNoImageResourceName);
            }

            // Underscores and hyphens are not allowed in resource names.
            if (imageResourceName.Contains("_") || imageResourceName.Contains("-"))
            {
                LocalizedServerMessage lsmErrorNoImageResourceName = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImageResourceEntry", "SetImageResourceEntry_ResourceNameInvalid");
                throw new InvalidImageResourceException(_activeUserSession.Userloginname, lsmErrorNoImageResourceName);
            }

            // Only icon resources can be created; any other type value is rejected.
            switch (imageResourceType)
            {
                case (int)dvImageResourceType.IconResource:
                    break;

                default:
                    {
                        // The rejected type value is passed into the message as a format argument.
                        LocalizedServerMessage invalidType = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImageResourceEntry", "SetImageResourceEntry_InvalidImageResourceType", imageResourceType);
                        throw new InvalidImageResourceException(_activeUserSession.Userloginname, invalidType);
                    }
            }

            // Load image resource from DB
            Imageresources imageToSet = null;
            // The name is matched without regard to case, so an existing entry that differs only
            // in case is updated rather than duplicated. If case-insensitive duplicates already
            // exist, UniqueResult throws.
            var criteria = _session.CreateCriteria<Imageresources>().Add(Restrictions.Eq("Name", imageResourceName).IgnoreCase());
            // UniqueResult returns null when no row matches, which leads to a new entity being
            // created.
            imageToSet = criteria.UniqueResult<Imageresources>();
            if (imageToSet == null)
            {
                // A new entry takes the name exactly as sent. An existing entry keeps its stored
                // name, so a request differing only in case does not rename it.
                imageToSet = new Imageresources() { Name = imageResourceName };
            }

            // All three metadata fields are overwritten, even with null, and the image slots are
            // left untouched.
            imageToSet.Description = imageResourceDescription;
            imageToSet.Imagetype = imageResourceType;
            imageToSet.Mimetype = mimeType;
            // SaveOrUpdate inserts a new entity or updates a loaded one, and the write is
            // committed with the caller's unit of work.
            _session.SaveOrUpdate(imageToSet);

            return imageToSet;
        }

        /// <summary>
        /// The whole upload is read into memory before any validation. An unknown name is ignored
        /// without error.
        /// </summary>
        internal void SetImageResourceContent(string imageResourceName, dvImageResourceContent imageToSet, Stream uploadFileStream)
        {
            // Load image resource from DB
            Imageresources imageToUpdate = null;
            var criteria = _session.CreateCriteria<Imageresources>().Add(Restrictions.Eq("Name", imageResourceName).IgnoreCase());
            imageToUpdate = criteria.UniqueResult<Imageresources>();
            // If the name is not found, nothing happens and no error is raised, unlike delete.
            if (imageToUpdate != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Copy upload stream to buffer
                    uploadFileStream.CopyTo(ms);
                    // ToArray returns a new array sized to the bytes written, which is what gets
                    // stored.
                    byte[] buffer = ms.ToArray();

                    // Icon resources must fit within each slot's size limit: 16x16 for both small
                    // slots, 32 for medium, 50 for large and 64 for extra large. Other types are
                    // stored without checking.
                    switch(imageToSet)
                    {
                        case dvImageResourceContent.Imgsmall:
                            // The size check runs before the assignment, so a rejected icon throws
                            // and leaves the slot unchanged. For example, a 20x20 image fails here
                            // because 20 > 16, but would pass for Imgmedium because 20 <= 32.
                            if(imageToUpdate.Imagetype == (int)dvImageResourceType.IconResource) CheckIconResource(buffer, 16, 16);
                            imageToUpdate.Imgsmall = buffer;
                            break;

                        case dvImageResourceContent.Imgsmallselected:
                            if (imageToUpdate.Imagetype == (int)dvImageResourceType.IconResource) CheckIconResource(buffer, 16, 16);
                            imageToUpdate.Imgsmallselected = buffer;
                            break;

                        case dvImageResourceContent.Imgmedium:
                            if (imageToUpdate.Imagetype == (int)dvImageResourceType.IconResource) CheckIconResource(buffer, 32, 32);
                            imageToUpdate.Imgmedium = buffer;
                            break;

                        case dvImageResourceContent.Imglarge:
                            if (imageToUpdate.Imagetype == (int)dvImageResourceType.IconResource) CheckIconResource(buffer, 50, 50);
                            imageToUpdate.Imglarge = buffer;
                            break;

                        case dvImageResourceContent.Imgxlarge:
                            if (imageToUpdate.Imagetype == (int)dvImageResourceType.IconResource) CheckIconResource(buffer, 64, 64);
                            imageToUpdate.Imgxlarge = buffer;
                            break;

                        case dvImageResourceContent.NoContent:
                        default:
                            // None or an unknown slot returns before Update, so nothing is
                            // written.
                            return;
                    }
                }
                // Update is reached only after a slot has been assigned.
                _session.Update(imageToUpdate);
            }
        }

        /// <summary>
        /// Any decode failure or size overflow ends in the same localized error, so the client
        /// cannot tell which one happened.
        /// </summary>
        private void CheckIconResource(byte[] iconContent, int maxWidth, int maxHeight)
        {
            // The catch below turns every exception in this block into the same localized error.
            // That includes a FromStream failure on data that is not an image and the deliberate
            // exception for oversize images.
            try
            {
                using (MemoryStream ms = new MemoryStream(iconContent))
                {
                    System.Drawing.Image imgIconTest = System.Drawing.Image.FromStream(ms);
                    // Only upper bounds are checked, so a 16x10 image passes the 16x16 check.
                    if (imgIconTest.Width > maxWidth || imgIconTest.Height > maxHeight) throw new ApplicationException();
                    imgIconTest.Dispose();
                    ms.Close();
                }
            }
            catch
            {
                LocalizedServerMessage invalidIconContent = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImageResourceContent", "SetImageResourceContent_InvalidIconImageContent");
                throw new InvalidImageResourceException(_activeUserSession.Userloginname, invalidIconContent);
            }
        }

        /// <summary>
        /// Unlike set-content and copy, a missing entry here is an error.
        /// </summary>
        internal void DeleteImageResourceEntry(string imageResourceName)
        {
            // Check sender
            if (String.IsNullOrEmpty(imageResourceName))
            {
                LocalizedServerMessage lsmErrorNoImageResourceName = LocalizedMessageHelper.GetMessage(_activeUserSession, "DeleteImageResourceEntry", "DeleteImageResourceEntry_ResourceNameMissing");
                throw new InvalidImageResourceException(_activeUserSession.Userloginname, lsmErrorNoImageResourceName);
            }

            // Load image resource from DB
            Imageresources imageToDelete = null;
            var criteria = _session.CreateCriteria<Imageresources>().Add(Restrictions.Eq("Name", imageResourceName).IgnoreCase());
            imageToDelete = criteria.UniqueResult<Imageresources>();
            if (imageToDelete != null)
            {
                // Delete schedules the removal on the session, and it takes effect when the
                // caller's unit of work commits.
                _session.Delete(imageToDelete);
            }
            else
            {
                // The requested name is passed into the not-found message.
                LocalizedServerMessage messageResourceNotFound = LocalizedMessageHelper.GetMessage(_activeUserSession, "DeleteImageResourceEntry", "DeleteImageResourceEntry_ResourceNotFound", imageResourceName);
                throw new InvalidImageResourceException(_activeUserSession.Userloginname, messageResourceNotFound);
            }
        }

        /// <summary>
        /// The name filter is optional and matched without IgnoreCase. The image type filter is
        /// always applied, so each call returns entries of one type only.
        /// </summary>
        internal IList<Imageresources> GetImageResources(Admin_GetImageResources request)
        {
            var criteria = _session.CreateCriteria<Imageresources>();

            if (!String.IsNullOrEmpty(request.FilterByName))
                criteria.Add(Restrictions.Eq("Name", request.FilterByName));
            
            criteria.Add(Restrictions.Eq("Imagetype", request.FilterByImagetype));
            // Results are sorted by name, ascending.
            criteria.AddOrder(new Order("Name", true));

            // An empty list is returned when nothing matches.
            return criteria.List<Imageresources>();
        }

        /// <summary>
        /// An unknown source slot copies null and so clears the target; an unknown target changes
        /// nothing. If the name is not found, nothing happens.
        /// </summary>
        internal void CopyImageResourceContent(string imageResourceName, dvImageResourceContent copyFrom, dvImageResourceContent copyTo)
        {
            // Check sender
            if (String.IsNullOrEmpty(imageResourceName))
            {
                // Both the message group and the key belong to the copy operation.
                LocalizedServerMessage lsmErrorNoImageResourceName = LocalizedMessageHelper.GetMessage(_activeUserSession, "CopyImageResourceContent", "CopyImageResourceContent_ResourceNameMissing");
                throw new InvalidImageResourceException(_activeUserSession.Userloginname, lsmErrorNoImageResourceName);
            }

            // Load image resource from DB
            Imageresources imageToUpdate = null;
            // The lookup is case-insensitive, as in set-content and delete.
            var criteria = _session.CreateCriteria<Imageresources>().Add(Restrictions.Eq("Name", imageResourceName).IgnoreCase());
            imageToUpdate = criteria.UniqueResult<Imageresources>();
            if (imageToUpdate != null)
            {
                // No size check is applied when copying. For an icon, copying Imgxlarge into
                // Imgsmall stores a 64x64 image in a slot that set-content limits to 16x16.
                byte[] imageData = null;

                // Reads the source slot. A value outside the five slots leaves imageData null.
                switch (copyFrom)
                {
                    case dvImageResourceContent.Imgsmall:
                        imageData = imageToUpdate.Imgsmall;
                        break;

                    case dvImageResourceContent.Imgsmallselected:
                        imageData = imageToUpdate.Imgsmallselected;
                        break;

                    case dvImageResourceContent.Imgmedium:
                        imageData = imageToUpdate.Imgmedium;
                        break;

                    case dvImageResourceContent.Imglarge:
                        imageData = imageToUpdate.Imglarge;
                        break;

                    case dvImageResourceContent.Imgxlarge:
                        imageData = imageToUpdate.Imgxlarge;
                        break;
                }

                // Writes the target slot. Copying a slot onto itself reassigns the same bytes.
                switch (copyTo)
                {
                    case dvImageResourceContent.Imgsmall:
                        // The target gets the same array reference as the source, so both slots
                        // hold identical content.
                        imageToUpdate.Imgsmall = imageData;
                        break;

                    case dvImageResourceContent.Imgsmallselected:
                        imageToUpdate.Imgsmallselected = imageData;
                        break;

                    case dvImageResourceContent.Imgmedium:
                        imageToUpdate.Imgmedium = imageData;
                        break;

                    case dvImageResourceContent.Imglarge:
                        imageToUpdate.Imglarge = imageData;
                        break;

                    case dvImageResourceContent.Imgxlarge:
                        imageToUpdate.Imgxlarge = imageData;
                        break;
                }

                // Update runs even when the target matched no slot, so nothing changes then.
                _session.Update(imageToUpdate);
            }
        }
    }
}
