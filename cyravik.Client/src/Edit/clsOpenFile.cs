/*
 * Holds the data of one opened document that EditManager keeps as JSON in a .proc file: ids, local
 * path, content hash, marker path, purpose, state, creation time and the opening process id. A
 * public setter ignores an unchanged value; a real change sets IsChanged and, while
 * IsLoggingEnabled is on, logs a snapshot of all fields that marks the property being changed.
 * Merge copies another instance's values straight into the fields, bypassing the setters, and logs
 * one summary when anything differed.
 */
using log4net;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace cyravik.Client.Edit
{
    public class clsOpenFile
    {
        #region Private Member
        /// <summary>
        /// Uses the same logger name as EditManager, so both write to one log category.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.Editmanager");

        /// <summary>
        /// Set by any setter that changes a value and never reset here; Merge does not touch it.
        /// </summary>
        private bool _isChanged;

        /// <summary>
        /// Off after construction, so values assigned while the object is filled in are not logged;
        /// EditManager.SetState turns it on before it changes the state.
        /// </summary>
        private bool _isLoggingEnabled;

        private Guid _fileGuid;

        private int _objectId;

        private int _objectTypeId;

        private String _fullPathFileName;

        private string _fileHash;

        private string _procFileName;

        private Download.DownloadPurpose _purpose;

        private FileState _state;

        private DateTime _created;

        private int _processId;
        #endregion

        #region ctor
        public clsOpenFile()
        {
            _isChanged = false;
            _isLoggingEnabled = false;
        }
        #endregion

        /// <summary>
        /// IgnoreDataMember keeps this flag and IsLoggingEnabled out of the JSON, so neither is
        /// stored in the .proc file, and both start false after every read.
        /// </summary>
        [IgnoreDataMember]
        public bool IsChanged { get { return _isChanged; } }

        [IgnoreDataMember]
        public bool IsLoggingEnabled
        {
            get { return _isLoggingEnabled; }
            set
            {
                _isLoggingEnabled = value;
            }
        }


        public Guid FileGuid
        {
            get { return _fileGuid; }
            set
            {
                // The value is logged before it is assigned, because LogPropertyChange reads the
                // fields and must still see the old value.
                if (_fileGuid != value)
                {
                    LogPropertyChange("FileGuid", _fileGuid.ToString(), value.ToString());
                    _fileGuid = value;
                    _isChanged = true;
                }
            }
        }

        public int ObjectID
        {
            get { return _objectId; }
            set
            {
                if (_objectId != value)
                {
                    LogPropertyChange("ObjectID", _objectId.ToString(), value.ToString());
                    _objectId = value;
                    _isChanged = true;
                }
            }
        }

        public int ObjectTypeID
        {
            get { return _objectTypeId; }
            set
            {
                if (_objectTypeId != value)
                {
                    LogPropertyChange("ObjectTypeID", _objectTypeId.ToString(), value.ToString());
                    _objectTypeId = value;
                    _isChanged = true;
                }
            }
        }

        public String FullPathFileName
        {
            get { return _fullPathFileName; }
            set
            {
                // Strings compare by value, so null replacing null is no change, and the old value
                // in the log line may be null.
                if (_fullPathFileName != value)
                {
                    LogPropertyChange("FullPathFileName", _fullPathFileName, value);
                    _fullPathFileName = value;
                    _isChanged = true;
                }
            }
        }

        public String FileHash
        {
            get { return _fileHash; }
            set
            {
                if (_fileHash != value)
                {
                    LogPropertyChange("FileHash", _fileHash, value);
                    _fileHash = value;
                    _isChanged = true;
                }
            }
        }

        public String ProcFileName
        {
            get { return _procFileName; }
            set
            {
                if (_procFileName != value)
                {
                    LogPropertyChange("ProcFileName", _procFileName, value);
                    _procFileName = value;
                    _isChanged = true;
                }
            }
        }

        public Download.DownloadPurpose Purpose
        {
            get { return _purpose; }
            set
            {
                if (_purpose != value)
                {
                    LogPropertyChange("Purpose", _purpose.ToString(), value.ToString());
                    _purpose = value;
                    _isChanged = true;
                }
            }
        }

        public FileState State
        {
            get { return _state; }
            set
            {
                // The State setter is the change that SetState relies on to produce its log entry.
                if (_state != value)
                {
                    LogPropertyChange("State", _state.ToString(), value.ToString());
                    _state = value;
                    _isChanged = true;
                }
            }
        }

        public DateTime Created
        {
            get { return _created; }
            set
            {
                // DateTime equality compares ticks only, so a value differing only in Kind counts
                // as unchanged.
                if (_created != value)
                {
                    LogPropertyChange("Created", _created.ToString(), value.ToString());
                    _created = value;
                    _isChanged = true;
                }
            }
        }

        public int ProcessId
        {
            get { return _processId; }
            set
            {
                // EditManager stores -1 here when opening failed, and FocusProcFileProcess acts
                // only on values above 0.
                if (_processId != value)
                {
                    LogPropertyChange("ProcessId", _processId.ToString(), value.ToString());
                    _processId = value;
                    _isChanged = true;
                }
            }
        }

        /// <summary>
        /// Builds a ten-line snapshot. The property being changed gets a '-&gt;' line with new and
        /// old value, and every other property shows its current field. Except for FileGuid, the
        /// arrow line appears only when the old field value is non-default (non-zero, non-null, not
        /// MinValue). So ObjectID going from 0 to 42 prints the plain line '   ObjectID: 0', and
        /// the new value does not appear.
        /// </summary>
        private void LogPropertyChange(string propertyName, String oldValue, String newValue)
        {
            if (_isLoggingEnabled)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Property changed:");
                sb.AppendLine(propertyName == "FileGuid" ? $"-> FileGuid: {newValue} (old: {oldValue})" : $"   FileGuid: {_fileGuid}");
                sb.AppendLine(_objectId != 0 && propertyName == "ObjectID" ? $"-> ObjectID: {newValue} (old: {oldValue})" : $"   ObjectID: {_objectId}");
                sb.AppendLine(_objectTypeId != 0 && propertyName == "ObjectTypeID" ? $"-> ObjectTypeID: {newValue} (old: {oldValue})" : $"   ObjectTypeID: {_objectTypeId}");
                sb.AppendLine(_fullPathFileName != null && propertyName == "FullPathFileName" ? $"-> FullPathFileName: {newValue} (old: {oldValue})" : $"   FullPathFileName: {_fullPathFileName}");
                sb.AppendLine(_fileHash != null && propertyName == "FileHash" ? $"-> FileHash: {newValue} (old: {oldValue})" : $"   FileHash: {_fileHash}");
                sb.AppendLine(_procFileName != null && propertyName == "ProcFileName" ? $"-> ProcFileName: {newValue} (old: {oldValue})" : $"   ProcFileName: {_procFileName}");
                // Purpose and State are compared with the enum member whose numeric value is 0.
                sb.AppendLine(_purpose != 0 && propertyName == "Purpose" ? $"-> Purpose: {newValue} (old: {oldValue})" : $"   Purpose: {_purpose}");
                sb.AppendLine(_state != 0 && propertyName == "State" ? $"-> State: {newValue} (old: {oldValue})" : $"   State: {_state}");
                sb.AppendLine(_created != DateTime.MinValue && propertyName == "Created" ? $"-> Created: {newValue} (old: {oldValue})" : $"   Created: {_created}");
                sb.AppendLine(_processId != 0 && propertyName == "ProcessId" ? $"-> ProcessId: {newValue} (old: {oldValue})" : $"   ProcessId: {_processId}");
                _log.Debug(sb.ToString());
            }
        }

        /// <summary>
        /// Formats one changed-property line for Merge, in the same shape as the arrow lines of
        /// LogPropertyChange.
        /// </summary>
        private string ChangedPropertyToString(string propertyName, String oldValue, String newValue)
        {
            return $"-> {propertyName}: {newValue} (old: {oldValue})";
        }



        /// <summary>
        /// Lists all ten persisted fields in the layout of the log snapshots, without change
        /// markers and without the two flags.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"   FileGuid: {_fileGuid}");
            sb.AppendLine($"   ObjectID: {_objectId}");
            sb.AppendLine($"   ObjectTypeID: {_objectTypeId}");
            sb.AppendLine($"   FullPathFileName: {_fullPathFileName}");
            sb.AppendLine($"   FileHash: {_fileHash}");
            sb.AppendLine($"   ProcFileName: {_procFileName}");
            sb.AppendLine($"   Purpose: {_purpose}");
            sb.AppendLine($"   State: {_state}");
            sb.AppendLine($"   Created: {_created}");
            sb.AppendLine($"   ProcessId: {_processId}");
            return sb.ToString();
        }

        /// <summary>
        /// Copies each persisted value from other through the fields, so IsChanged is not set and
        /// per-property logging is skipped even with logging on. A differing field adds an arrow
        /// line with old and new value, and an equal field adds a plain line. The summary is logged
        /// only if at least one field differed. A null other throws ArgumentNullException.
        /// </summary>
        public void Merge(clsOpenFile other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));
            var sb = new StringBuilder();
            bool isChanged = false;

            if (_fileGuid != other.FileGuid)
            {
                sb.AppendLine(ChangedPropertyToString("FileGuid", _fileGuid.ToString(), other.FileGuid.ToString()));
                _fileGuid = other.FileGuid;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   FileGuid: {_fileGuid}");
            }

            if (_objectId != other.ObjectID)
            {
                sb.AppendLine(ChangedPropertyToString("ObjectID", _objectId.ToString(), other.ObjectID.ToString()));
                _objectId = other.ObjectID;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   ObjectID: {_objectId}");
            }

            if (_objectTypeId != other.ObjectTypeID)
            {
                sb.AppendLine(ChangedPropertyToString("ObjectTypeID", _objectTypeId.ToString(), other.ObjectTypeID.ToString()));
                _objectTypeId = other.ObjectTypeID;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   ObjectTypeID: {_objectTypeId}");
            }

            if (_fullPathFileName != other.FullPathFileName)
            {
                sb.AppendLine(ChangedPropertyToString("FullPathFileName", _fullPathFileName, other.FullPathFileName));
                _fullPathFileName = other.FullPathFileName;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   FullPathFileName: {_fullPathFileName}");
            }

            // Reads other's private field directly, which holds the same value its FileHash getter
            // returns.
            if (_fileHash != other._fileHash)
            {
                sb.AppendLine(ChangedPropertyToString("FileHash", _fileHash, other.FileHash));
                _fileHash = other.FileHash;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   FileHash: {_fileHash}");
            }

            if (_procFileName != other.ProcFileName)
            {
                sb.AppendLine(ChangedPropertyToString("ProcFileName", _procFileName, other.ProcFileName));
                _procFileName = other.ProcFileName;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   ProcFileName: {_procFileName}");
            }

            if (_purpose != other.Purpose)
            {
                sb.AppendLine(ChangedPropertyToString("Purpose", _purpose.ToString(), other.Purpose.ToString()));
                _purpose = other.Purpose;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   Purpose: {_purpose}");
            }

            if (_state != other.State)
            {
                sb.AppendLine(ChangedPropertyToString("State", _state.ToString(), other.State.ToString()));
                _state = other.State;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   State: {_state}");
            }

            // Two timestamps that differ only in DateTimeKind compare equal here, so Created is
            // not copied.
            if (_created != other.Created)
            {
                sb.AppendLine(ChangedPropertyToString("Created", _created.ToString(), other.Created.ToString()));
                _created = other.Created;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   Created: {_created}");
            }

            if (_processId != other.ProcessId)
            {
                sb.AppendLine(ChangedPropertyToString("ProcessId", _processId.ToString(), other.ProcessId.ToString()));
                _processId = other.ProcessId;
                isChanged = true;
            }
            else
            {
                sb.AppendLine($"   ProcessId: {_processId}");
            }
            if (isChanged)
            {
                _log.Debug($"Merged changes:\n{sb}");
            }
        }
    }
}
