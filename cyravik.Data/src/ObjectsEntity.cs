using System;
using System.Collections.Generic;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// An object of the tree (folder, document, user, group ...), one row of dwadmin.objects. The
    /// members follow cyravik.Contract.Dto.dtoObjects, which AutoMapper maps both ways. The
    /// custom field values hang on the object in six typed maps keyed by their definition;
    /// IsLink, AccessRight and Fulltext are filled by the server per request and are not stored.
    /// </summary>
    [Serializable()]
    public class Objects
	{
		private bool _isChanged;
		private bool _isDeleted;
		private  int _objectid;
		private  int _parentobject;
		private  int _objecttype;
		private  string _name;
		private  string _description;
		private  DateTime _datecreated;
		private  DateTime? _dateedited;
		private  DateTime? _documentdate;
		private  int _usercreated;
		private  int? _useredited;
		private  int? _deleteflag;
		private  int _status;
		private  int? _checkoutuser;
		private  string _checkoutlocation;
		private  string _abspath;
		private  string _otpath;
		private  string _fileextension;
		private  int? _versioncount;
		private  string _createdusername;
		private  string _editedusername;
		private  int? _notecount;
		private  int _systemreference;
		private  string _barcode;
		private  string _documenttype;
		private  DateTime? _voucherdate;
		private  string _vouchertype;
		private  string _vouchernumber;
		private  string _externalvouchernumber;
		private  string _transactionkey;
		private  string _transactiontype;
		private  DateTime? _validfrom;
		private  DateTime? _validuntil;
		private  int? _deleteflagsetby;
		private  DateTime? _deleteflagsetdate;
		private  DateTime? _hiddenflagsetdate;
		private  int? _deletereason;
		private  int _approvalstatuscode;
		private  int? _approvedby;
		private  int? _approvedversion;
		private  int? _latestversion;
		private  int _filesize;
		private  string _filehash;
		private  string _extmetadata;
		private  string _mailfrom;
		private  string _mailto;
		private  string _mailcc;
		private  string _mailbcc;
		private  string _mailsubject;
		private  string _mailmessageid;
		private  DateTime? _mailsenddate;
		private  int? _mailparentmailid;
		private  int _activeworkflowcount;
		private  int? _relatedobjectscount;
		private  string _deletereasontext;
		private  int _updateabspath;
		private  int _lvl;
		private  IDictionary<Objecttypedefinition, Extendedboolattributes> _exba;
		private  IDictionary<Objecttypedefinition, Extendedcurrencyattributes> _exca;
		private  IDictionary<Objecttypedefinition, Extendeddatetimeattributes> _exda;
		private  IDictionary<Objecttypedefinition, Extendednumericattributes> _exna;
		private  IDictionary<Objecttypedefinition, Extendedstringattributes> _exsa;
		private  IDictionary<Objecttypedefinition, Extendedtextattributes> _exta;
		private  IList<Versions> _versions;
		private  IList<Objectrelations> _relatedobjects;
		private  IList<Aclsecurity> _aclsecurity;

		public Objects()
		{
			_isChanged = false;
			_isDeleted = false;
			_objectid = 0;
			_parentobject = 0;
			_objecttype = 0;
			_name = null;
			_description = null;
			_datecreated = DateTime.MinValue;
			_dateedited = null;
			_documentdate = null;
			_usercreated = 0;
			_useredited = null;
			_deleteflag = null;
			_status = 0;
			_checkoutuser = null;
			_checkoutlocation = null;
			_abspath = null;
			_otpath = null;
			_fileextension = null;
			_versioncount = null;
			_createdusername = null;
			_editedusername = null;
			_notecount = null;
			_systemreference = 0;
			_barcode = null;
			_documenttype = null;
			_voucherdate = null;
			_vouchertype = null;
			_vouchernumber = null;
			_externalvouchernumber = null;
			_transactionkey = null;
			_transactiontype = null;
			_validfrom = null;
			_validuntil = null;
			_deleteflagsetby = null;
			_deleteflagsetdate = null;
			_hiddenflagsetdate = null;
			_deletereason = null;
			_approvalstatuscode = 0;
			_approvedby = null;
			_approvedversion = null;
			_latestversion = null;
			_filesize = 0;
			_filehash = null;
			_extmetadata = null;
			_mailfrom = null;
			_mailto = null;
			_mailcc = null;
			_mailbcc = null;
			_mailsubject = null;
			_mailmessageid = null;
			_mailsenddate = null;
			_mailparentmailid = null;
			_activeworkflowcount = 0;
			_relatedobjectscount = null;
			_deletereasontext = null;
			_updateabspath = 0;
			_lvl = 0;
			_exba = new Dictionary<Objecttypedefinition, Extendedboolattributes>();
			_exca = new Dictionary<Objecttypedefinition, Extendedcurrencyattributes>();
			_exda = new Dictionary<Objecttypedefinition, Extendeddatetimeattributes>();
			_exna = new Dictionary<Objecttypedefinition, Extendednumericattributes>();
			_exsa = new Dictionary<Objecttypedefinition, Extendedstringattributes>();
			_exta = new Dictionary<Objecttypedefinition, Extendedtextattributes>();
			_versions = new List<Versions>();
			_relatedobjects = new List<Objectrelations>();
			_aclsecurity = new List<Aclsecurity>();
		}

		public virtual int Objectid
		{
			get { return _objectid; }
			set 
			{
				_isChanged = _isChanged || _objectid != value;
                		_objectid=value;
			}
		}
		public virtual int Parentobject
		{
			get { return _parentobject; }
			set 
			{
				_isChanged = _isChanged || _parentobject != value;
                		_parentobject=value;
			}
		}
		public virtual int Objecttype
		{
			get { return _objecttype; }
			set 
			{
				_isChanged = _isChanged || _objecttype != value;
                		_objecttype=value;
			}
		}
		public virtual string Name
		{
			get { return _name; }
			set 
			{
				_isChanged = _isChanged || _name != value;
                		_name=value;
			}
		}
		public virtual string Description
		{
			get { return _description; }
			set 
			{
				_isChanged = _isChanged || _description != value;
                		_description=value;
			}
		}
		public virtual DateTime Datecreated
		{
			get { return _datecreated; }
			set 
			{
				_isChanged = _isChanged || _datecreated != value;
                		_datecreated=value;
			}
		}
		public virtual DateTime? Dateedited
		{
			get { return _dateedited; }
			set 
			{
				_isChanged = _isChanged || _dateedited != value;
                		_dateedited=value;
			}
		}
		public virtual DateTime? Documentdate
		{
			get { return _documentdate; }
			set 
			{
				_isChanged = _isChanged || _documentdate != value;
                		_documentdate=value;
			}
		}
		public virtual int Usercreated
		{
			get { return _usercreated; }
			set 
			{
				_isChanged = _isChanged || _usercreated != value;
                		_usercreated=value;
			}
		}
		public virtual int? Useredited
		{
			get { return _useredited; }
			set 
			{
				_isChanged = _isChanged || _useredited != value;
                		_useredited=value;
			}
		}
		public virtual int? Deleteflag
		{
			get { return _deleteflag; }
			set 
			{
				_isChanged = _isChanged || _deleteflag != value;
                		_deleteflag=value;
			}
		}
		public virtual int Status
		{
			get { return _status; }
			set 
			{
				_isChanged = _isChanged || _status != value;
                		_status=value;
			}
		}
		public virtual int? Checkoutuser
		{
			get { return _checkoutuser; }
			set 
			{
				_isChanged = _isChanged || _checkoutuser != value;
                		_checkoutuser=value;
			}
		}
		public virtual string Checkoutlocation
		{
			get { return _checkoutlocation; }
			set 
			{
				_isChanged = _isChanged || _checkoutlocation != value;
                		_checkoutlocation=value;
			}
		}
		public virtual string Abspath
		{
			get { return _abspath; }
			set 
			{
				_isChanged = _isChanged || _abspath != value;
                		_abspath=value;
			}
		}
		public virtual string Otpath
		{
			get { return _otpath; }
			set 
			{
				_isChanged = _isChanged || _otpath != value;
                		_otpath=value;
			}
		}
		public virtual string Fileextension
		{
			get { return _fileextension; }
			set 
			{
				_isChanged = _isChanged || _fileextension != value;
                		_fileextension=value;
			}
		}
		public virtual int? Versioncount
		{
			get { return _versioncount; }
			set 
			{
				_isChanged = _isChanged || _versioncount != value;
                		_versioncount=value;
			}
		}
		public virtual string Createdusername
		{
			get { return _createdusername; }
			set 
			{
				_isChanged = _isChanged || _createdusername != value;
                		_createdusername=value;
			}
		}
		public virtual string Editedusername
		{
			get { return _editedusername; }
			set 
			{
				_isChanged = _isChanged || _editedusername != value;
                		_editedusername=value;
			}
		}
		public virtual int? Notecount
		{
			get { return _notecount; }
			set 
			{
				_isChanged = _isChanged || _notecount != value;
                		_notecount=value;
			}
		}
		public virtual int Systemreference
		{
			get { return _systemreference; }
			set 
			{
				_isChanged = _isChanged || _systemreference != value;
                		_systemreference=value;
			}
		}
		public virtual string Barcode
		{
			get { return _barcode; }
			set 
			{
				_isChanged = _isChanged || _barcode != value;
                		_barcode=value;
			}
		}
		public virtual string Documenttype
		{
			get { return _documenttype; }
			set 
			{
				_isChanged = _isChanged || _documenttype != value;
                		_documenttype=value;
			}
		}
		public virtual DateTime? Voucherdate
		{
			get { return _voucherdate; }
			set 
			{
				_isChanged = _isChanged || _voucherdate != value;
                		_voucherdate=value;
			}
		}
		public virtual string Vouchertype
		{
			get { return _vouchertype; }
			set 
			{
				_isChanged = _isChanged || _vouchertype != value;
                		_vouchertype=value;
			}
		}
		public virtual string Vouchernumber
		{
			get { return _vouchernumber; }
			set 
			{
				_isChanged = _isChanged || _vouchernumber != value;
                		_vouchernumber=value;
			}
		}
		public virtual string Externalvouchernumber
		{
			get { return _externalvouchernumber; }
			set 
			{
				_isChanged = _isChanged || _externalvouchernumber != value;
                		_externalvouchernumber=value;
			}
		}
		public virtual string Transactionkey
		{
			get { return _transactionkey; }
			set 
			{
				_isChanged = _isChanged || _transactionkey != value;
                		_transactionkey=value;
			}
		}
		public virtual string Transactiontype
		{
			get { return _transactiontype; }
			set 
			{
				_isChanged = _isChanged || _transactiontype != value;
                		_transactiontype=value;
			}
		}
		public virtual DateTime? Validfrom
		{
			get { return _validfrom; }
			set 
			{
				_isChanged = _isChanged || _validfrom != value;
                		_validfrom=value;
			}
		}
		public virtual DateTime? Validuntil
		{
			get { return _validuntil; }
			set 
			{
				_isChanged = _isChanged || _validuntil != value;
                		_validuntil=value;
			}
		}
		public virtual int? Deleteflagsetby
		{
			get { return _deleteflagsetby; }
			set 
			{
				_isChanged = _isChanged || _deleteflagsetby != value;
                		_deleteflagsetby=value;
			}
		}
		public virtual DateTime? Deleteflagsetdate
		{
			get { return _deleteflagsetdate; }
			set 
			{
				_isChanged = _isChanged || _deleteflagsetdate != value;
                		_deleteflagsetdate=value;
			}
		}
		public virtual DateTime? Hiddenflagsetdate
		{
			get { return _hiddenflagsetdate; }
			set 
			{
				_isChanged = _isChanged || _hiddenflagsetdate != value;
                		_hiddenflagsetdate=value;
			}
		}
		public virtual int? Deletereason
		{
			get { return _deletereason; }
			set 
			{
				_isChanged = _isChanged || _deletereason != value;
                		_deletereason=value;
			}
		}
		public virtual int Approvalstatuscode
		{
			get { return _approvalstatuscode; }
			set 
			{
				_isChanged = _isChanged || _approvalstatuscode != value;
                		_approvalstatuscode=value;
			}
		}
		public virtual int? Approvedby
		{
			get { return _approvedby; }
			set 
			{
				_isChanged = _isChanged || _approvedby != value;
                		_approvedby=value;
			}
		}
		public virtual int? Approvedversion
		{
			get { return _approvedversion; }
			set 
			{
				_isChanged = _isChanged || _approvedversion != value;
                		_approvedversion=value;
			}
		}
		public virtual int? Latestversion
		{
			get { return _latestversion; }
			set 
			{
				_isChanged = _isChanged || _latestversion != value;
                		_latestversion=value;
			}
		}
		public virtual int Filesize
		{
			get { return _filesize; }
			set 
			{
				_isChanged = _isChanged || _filesize != value;
                		_filesize=value;
			}
		}
		public virtual string Filehash
		{
			get { return _filehash; }
			set 
			{
				_isChanged = _isChanged || _filehash != value;
                		_filehash=value;
			}
		}
		public virtual string Extmetadata
		{
			get { return _extmetadata; }
			set 
			{
				_isChanged = _isChanged || _extmetadata != value;
                		_extmetadata=value;
			}
		}
		public virtual string Mailfrom
		{
			get { return _mailfrom; }
			set 
			{
				_isChanged = _isChanged || _mailfrom != value;
                		_mailfrom=value;
			}
		}
		public virtual string Mailto
		{
			get { return _mailto; }
			set 
			{
				_isChanged = _isChanged || _mailto != value;
                		_mailto=value;
			}
		}
		public virtual string Mailcc
		{
			get { return _mailcc; }
			set 
			{
				_isChanged = _isChanged || _mailcc != value;
                		_mailcc=value;
			}
		}
		public virtual string Mailbcc
		{
			get { return _mailbcc; }
			set 
			{
				_isChanged = _isChanged || _mailbcc != value;
                		_mailbcc=value;
			}
		}
		public virtual string Mailsubject
		{
			get { return _mailsubject; }
			set 
			{
				_isChanged = _isChanged || _mailsubject != value;
                		_mailsubject=value;
			}
		}
		public virtual string Mailmessageid
		{
			get { return _mailmessageid; }
			set 
			{
				_isChanged = _isChanged || _mailmessageid != value;
                		_mailmessageid=value;
			}
		}
		public virtual DateTime? Mailsenddate
		{
			get { return _mailsenddate; }
			set 
			{
				_isChanged = _isChanged || _mailsenddate != value;
                		_mailsenddate=value;
			}
		}
		public virtual int? Mailparentmailid
		{
			get { return _mailparentmailid; }
			set 
			{
				_isChanged = _isChanged || _mailparentmailid != value;
                		_mailparentmailid=value;
			}
		}
		public virtual int Activeworkflowcount
		{
			get { return _activeworkflowcount; }
			set 
			{
				_isChanged = _isChanged || _activeworkflowcount != value;
                		_activeworkflowcount=value;
			}
		}
		public virtual int? Relatedobjectscount
		{
			get { return _relatedobjectscount; }
			set 
			{
				_isChanged = _isChanged || _relatedobjectscount != value;
                		_relatedobjectscount=value;
			}
		}
		public virtual string Deletereasontext
		{
			get { return _deletereasontext; }
			set 
			{
				_isChanged = _isChanged || _deletereasontext != value;
                		_deletereasontext=value;
			}
		}
		public virtual int Updateabspath
		{
			get { return _updateabspath; }
			set 
			{
				_isChanged = _isChanged || _updateabspath != value;
                		_updateabspath=value;
			}
		}
		public virtual int Lvl
		{
			get { return _lvl; }
			set 
			{
				_isChanged = _isChanged || _lvl != value;
                		_lvl=value;
			}
		}

		public virtual IDictionary<Objecttypedefinition, Extendedboolattributes> ExBA
		{
			get { return _exba; }
			set { _exba = value; }
		}
		public virtual IDictionary<Objecttypedefinition, Extendedcurrencyattributes> ExCA
		{
			get { return _exca; }
			set { _exca = value; }
		}
		public virtual IDictionary<Objecttypedefinition, Extendeddatetimeattributes> ExDA
		{
			get { return _exda; }
			set { _exda = value; }
		}
		public virtual IDictionary<Objecttypedefinition, Extendednumericattributes> ExNA
		{
			get { return _exna; }
			set { _exna = value; }
		}
		public virtual IDictionary<Objecttypedefinition, Extendedstringattributes> ExSA
		{
			get { return _exsa; }
			set { _exsa = value; }
		}
		public virtual IDictionary<Objecttypedefinition, Extendedtextattributes> ExTA
		{
			get { return _exta; }
			set { _exta = value; }
		}
		/// <summary>
		/// All custom field values of the six typed maps, keyed by Objecttypedefinitionid. Built
		/// anew on every read, so adding to or removing from the result changes nothing; the values
		/// are the stored attribute instances, so setting a Value through it does.
		/// </summary>
		public virtual IDictionary<int, Extendedattributes> ExA
		{
			get
			{
				Dictionary<int, Extendedattributes> r = new Dictionary<int, Extendedattributes>();
				if (_exba != null) foreach (var d in _exba) r[d.Key.Objecttypedefinitionid] = d.Value;
				if (_exca != null) foreach (var d in _exca) r[d.Key.Objecttypedefinitionid] = d.Value;
				if (_exda != null) foreach (var d in _exda) r[d.Key.Objecttypedefinitionid] = d.Value;
				if (_exna != null) foreach (var d in _exna) r[d.Key.Objecttypedefinitionid] = d.Value;
				if (_exsa != null) foreach (var d in _exsa) r[d.Key.Objecttypedefinitionid] = d.Value;
				if (_exta != null) foreach (var d in _exta) r[d.Key.Objecttypedefinitionid] = d.Value;
				return r;
			}
		}
		public virtual IList<Versions> Versions
		{
			get { return _versions; }
			set { _versions = value; }
		}
		public virtual IList<Objectrelations> RelatedObjects
		{
			get { return _relatedobjects; }
			set { _relatedobjects = value; }
		}
		public virtual IList<Aclsecurity> Aclsecurity
		{
			get { return _aclsecurity; }
			set { _aclsecurity = value; }
		}

		/// <summary>Set by browsing for rows that are linked into a folder, not children of it.</summary>
		public virtual bool IsLink { get; set; }
		/// <summary>Effective rights of the requesting user, filled by the security checks.</summary>
		public virtual int AccessRight { get; set; }
		public virtual string Fulltext { get; set; }

		public virtual bool IsChanged
		{
			get { return _isChanged; }
		}
		public virtual bool IsDeleted
		{
			get { return _isDeleted; }
		}

		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			_isChanged = true;
		}
		/// <summary>
		/// Identity is Objectid only. The is check accepts NHibernate proxies of the class.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (this == obj) return true;
			if ((obj == null) || !(obj is Objects)) return false;

            Objects cmp = (Objects)obj;
            return cmp != null &&
                _objectid == cmp.Objectid; 
		}

		public override int GetHashCode()
		{
            return HashCodeHelper.Combine(_objectid);
		}
	}
 }
