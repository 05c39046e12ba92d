/*
 * Keeps per-user encrypted content and the key hierarchy behind it, scoped to the registered
 * system of the active session. A personal collection gets an RSA key pair: its public key sits on
 * the collection record, and its private key is stored in the user's key record twice, once
 * encrypted under a password and once under a pass phrase. A shared collection gets its own key
 * pair, and each member's key record holds that collection's private key encrypted with the
 * member's personal public key. SetKey must first run in runtime-key mode so that the decrypted
 * personal private key is cached. GetSecuredContent then reads that cached key to unwrap
 * collection keys and decrypt stored attribute values. The other SetKey modes unlock the personal
 * key from the request credentials and then create, rename or delete collections or change
 * membership through the NHibernate session.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;


using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.History;

using cyravik.Services.Helper;
using cyravik.Services.Helper.PasswordHelper;
using cyravik.Services.Helper.SecuredContent;

namespace cyravik.Services.Security
{
	#region class BusinessSecuredContent
	/// <summary>
	/// Bound to one request context. The constructor fixes the registered system once, and the Find
	/// helpers and GetKeys restrict their queries to it.
	/// </summary>
	internal class BusinessSecuredContent : BusinessBase
	{ 
		#region Attributes
		/// <summary>
		/// Resolved from the session's system reference. The Find helpers and GetKeys filter on it,
		/// and new collections are stamped with it, so collections of other registered systems are
		/// not matched by those lookups.
		/// </summary>
		private Registeredsystems _regSys = null;
		/// <summary>
		/// Handles the password and pass phrase layer of the personal key. Its encrypt and decrypt
		/// calls carry the salt inside the stored value, so no separate salt column is read or
		/// written.
		/// </summary>
		private AesHelper _aesHelper = null;
		#endregion
		
		#region Constructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="BusinessSecuredContent"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		internal BusinessSecuredContent(BusinessContext context)
			: base(context) 
        { 
            // Looked up once here so that every method of this instance works against the same
            // registered system entry.
            _regSys = Business.RegisteredSystemsManagement.RegisteredSystemsList[ActiveUserSession.Systemreference];
            _aesHelper = new AesHelper();
		}
		#endregion
		
		#region Methods
        #region Read-only access to secured content property
        /// <summary>
        /// Returns the decrypted text of one protected attribute, or null when the object has no
        /// matching attribute row, the row's value is empty, or the JSON envelope deserializes to
        /// null. It needs the ShowObjectDetails right and a runtime key cached by SetRuntimeKey for
        /// the current user, and it fails with a localized exception when either is missing.
        /// </summary>
        public string GetSecuredContent(int objectId, int objectTypeDefinitionId)
        {
            string plaintext = null;
            Objects obj = null;

            // Besides the rights, this call hands back the object entity through the out
            // parameter, and the attribute query below reuses it. A null object is rejected the
            // same way as a missing right.
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out obj);
            if (!rights.ShowObjectDetails || obj == null)
            {
				LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetSecuredContent", "GetSecuredContent_InsufficientAccessRightsException");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
			}

            // The cache key is derived from the user id. SetRuntimeKey uses the same helper, so
            // both methods address the same entry.
            string secKeyCacheItemKey = ConstValues.GetCacheKeyForSecuredContentPrivateKey(ActiveUserSession.User);

			// The entry is absent until SetRuntimeKey succeeds for this user, and again after the
			// cache drops it, so a null here means the caller must unlock the key first.
			System.Security.SecureString secureKey =  CacheHelper.Get<SecureString>(secKeyCacheItemKey, "CACHEREGION_SECUREDCONTENT");
            if (secureKey == null)
            {
				LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetSecuredContent", "SecuredContent_RuntimePasswordNotSet");
				throw new SecuredContentException(ActiveUserSession.Userloginname, message);
			}

            // The decryption helpers below take plain strings, so the protected key is copied into
            // a managed string from this point on.
            String key = ConvertSecureStringToString(secureKey);

            // Together with the object, the type definition identifies a single attribute row.
            // NHibernate's UniqueResult returns null for no row and throws when more than one row
            // matches.
            Objecttypedefinition otd = Business.ObjecttypeDefinition.GetObjectTypeDefinitionById(objectTypeDefinitionId);

            var crit = Session.CreateCriteria<Extendedtextattributes>()
                .Add(Restrictions.Eq("Object", obj))
                .Add(Restrictions.Eq("Objecttypedefinition", otd));

            Extendedtextattributes attr = (Extendedtextattributes)crit.UniqueResult();
            // A missing row or an empty value falls straight through to the final return, which
            // yields null without raising an error.
            if (attr != null && !string.IsNullOrEmpty(attr.Value as string))
            {
                // The stored value is a JSON envelope. The code switches on its V value, passes
                // Col to FindCollectionById, and gives C to DecryptString as the ciphertext.
                SecuredContentItem item = (attr.Value as string).FromJson<SecuredContentItem>();
                if (item != null)
                {
                    // Only envelope value 2 is handled. Any other value throws, so a new storage
                    // format needs its own case here.
                    switch (item.V)
                    {
                        case 2:
                            // FindCollectionById also filters by _regSys, so an id that belongs to
                            // another registered system is reported as not found.
                            Sccollections col = FindCollectionById(item.Col); 
                            if (col == null)
                            {
                                throw new ApplicationException(string.Format("Collection ID {0} not found", item.Col));
                            }

                            // The caller's own key record for that collection serves as proof of
                            // membership, and its content is needed for shared collections.
                            var critkey = Session.CreateCriteria<Sckeys>("k")
                                .Add(Restrictions.Eq("k.Sccollection", col))
                                .Add(Restrictions.Eq("k.Scuser", ActiveUserSession.User));

                            Sckeys scKey = (Sckeys)critkey.UniqueResult();
                            if (scKey == null)
                            {
                                throw new ApplicationException(string.Format("GetSecuredContent: Not a member of collection {0} (ID {1})", col.Name, col.Sccollectionid));
                            }

                            // The key record content is deserialized before the branch, but only
                            // the Collection branch reads its S3 value.
                            SecuredContentKeyStore ksContent = scKey.Content.FromJson<SecuredContentKeyStore>();

                            string keyToUse = null;
                            try
                            {
                                // Personal content is decrypted directly with the cached personal
                                // private key. Shared content needs one extra step: the collection
                                // private key is unwrapped from S3 with the personal key, and its
                                // K is then used as the decryption key.
                                switch (col.Coltype)
                                {
                                    case (int)dvSecuredContentCollectionType.Personal:
                                        keyToUse = key;
                                        break;
                                    case (int)dvSecuredContentCollectionType.Collection:

                                        // For example, a user in shared collection 12 holds a key
                                        // record whose S3 value was encrypted with that user's
                                        // personal public key. Decrypting it with the cached
                                        // personal private key gives the collection key JSON,
                                        // whose K then decrypts the item.
                                        SecuredContentKey k = StringEncryptorV2.DecryptString(ksContent.S3, key).FromJson<SecuredContentKey>();
                                        keyToUse = k.K;

                                        break;
                                    default:
                                        throw new ApplicationException("Unsupported SecuredContent collection type");
                                }

                                plaintext = StringEncryptorV2.DecryptString(item.C, keyToUse);

                                // The ShowSecuredContent event is written only after decryption
                                // succeeds, so failed attempts leave no such event.
                                EventLogger.LogEvent(Session, obj, 0, null, attr.Objecttypedefinition.Fieldname, ActiveUserSession, dvEvent.ShowSecuredContent);
                            }
                            catch (System.Security.Cryptography.CryptographicException ce)
                            {
                                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetSecuredContent", "SecuredContent_WrongPasswordOrPassphrase");
                                throw new SecuredContentException(ActiveUserSession.Userloginname, message);
                            }

                            break;
                        default:
                            throw new ApplicationException("Unsupported SecuredContent storage version");
                    }
                }
            }

            return plaintext;
        }
        #endregion

        #region List available collections
        /// <summary>
        /// Lists the collections for which the caller holds a key record in the current system. The
        /// projection returns the collection entities rather than the key records.
        /// </summary>
        internal IList<Sccollections> GetKeys(SecuredContent_GetKeys request)
        {
            var crit = Session.CreateCriteria<Sckeys>("k")
                .CreateAlias("k.Sccollection", "col")
                .Add(Restrictions.Eq("k.Scuser", ActiveUserSession.User))
                .Add(Restrictions.Eq("col.Systemreference", _regSys))
                .SetProjection(Projections.Property("k.Sccollection"));

            // The None value means no type filter, so personal and shared collections are both
            // returned.
            if (request.FilterByCollectionType != dvSecuredContentCollectionType.None)
            {
                crit.Add(Restrictions.Eq("col.Coltype", (int)request.FilterByCollectionType));
            }

            if (!string.IsNullOrEmpty(request.FilterByCollectionName))
            {
                // The name filter is an exact match that ignores case, so asking for "team" also
                // finds "Team".
                crit.Add(Restrictions.Eq("col.Name", request.FilterByCollectionName).IgnoreCase());
            }

            var list = crit.List<Sccollections>();

            return list;
        }
        #endregion

        #region Set keys and manage collections
        /// <summary>
        /// Dispatches on the operation mode. Runtime-key mode returns null, and personal-collection
        /// mode works from the request secrets alone. Every later mode first unlocks the caller's
        /// personal private key from the password or the pass phrase and passes it on.
        /// </summary>
        internal Sccollections SetKey(SecuredContent_SetKey request)
        {
            Sccollections result = null;

            if (request.OperationMode == dvSetKeyMode.None)
            {
                throw new ApplicationException("SetKey operation mode 'None' is not allowed");
            }
            else if (request.OperationMode == dvSetKeyMode.SetRuntimeKey)
            {
                SetRuntimeKey(request.SecuredContentPassword, request.SecuredContentPassPhrase);
            }
            else if (request.OperationMode == dvSetKeyMode.SetPersonalCollection) 
            { 
                result = SetPersonalCollection(request.SecuredContentPassword, request.SecuredContentPassPhrase, request.OldSecuredContentPassPhrase);
			}
			else
            {
                // Every mode handled in this branch needs an existing personal key record, because
                // its private key proves ownership and unwraps collection keys.
                Sckeys keys = FindPersonalKey(ActiveUserSession.User);
                if(keys == null)
                {
                    throw new ApplicationException("SetKey: Personal secured content key not found");
                }

                SecuredContentKeyStore kpContent = keys.Content.FromJson<SecuredContentKeyStore>();
                SecuredContentKey pkd = null;

                // When both secrets are sent, the password wins and the pass phrase is ignored.
                if (!string.IsNullOrEmpty(request.SecuredContentPassword))
                {
                    try
                    {
                        pkd = _aesHelper.AesDecryptIncludingSalt(kpContent.S1, request.SecuredContentPassword).FromJson<SecuredContentKey>();
                    }
                    catch (System.Security.Cryptography.CryptographicException)
                    {
                        throw new ApplicationException("SetKey: Wrong password");
                    }
                }
                else if (!string.IsNullOrEmpty(request.SecuredContentPassPhrase))
                {
                    try
                    {
                        pkd = _aesHelper.AesDecryptIncludingSalt(kpContent.S2, request.SecuredContentPassPhrase).FromJson<SecuredContentKey>();
                    }
                    catch (System.Security.Cryptography.CryptographicException)
                    {
                        throw new ApplicationException("SetKey: Wrong PassPhrase");
                    }
                }
                else
                {
                    throw new ApplicationException("SetKey: Password or PassPhrase must be specified!");
                }

                // The member type inside the encrypted payload must equal the database column. A
                // record whose column was changed without re-encrypting its payload is rejected
                // here.
                if (pkd.M != (dvSecuredContentCollectionMemberType)keys.Membertype)
                {
                    throw new ApplicationException("SetKey: Encrypted membertype does not match database record membertype");
                }

                try
                {
                    if (request.OperationMode == dvSetKeyMode.RemovePersonalCollection)
                    {
                        result = RemovePersonalCollection(keys);
                    }
                    else if (request.OperationMode == dvSetKeyMode.SetCollection)
                    {
                        result = SetCollection(request.CollectionId, request.CollectionName, keys, pkd);
                    }
                    else if (request.OperationMode == dvSetKeyMode.RemoveCollection)
                    {
                        result = RemoveCollection(request.CollectionId, keys, pkd);
                    }
                    else if (request.OperationMode == dvSetKeyMode.AddUserToCollection)
                    {
                        result = AddUserToCollection(request.CollectionId, request.CollectionUserId, request.CollectionMemberType, keys, pkd);
                    }
                    else if (request.OperationMode == dvSetKeyMode.RemoveUserFromCollection)
                    {
                        result = RemoveUserFromCollection(request.CollectionId, request.CollectionUserId, keys, pkd);
                    }
                }
                catch (System.Security.Cryptography.CryptographicException ce)
                {
                    throw new ApplicationException(string.Format("SetKey: Error processing crypto operation. Details: {0}", ce.Message));
                }
            }

            return result;
        }

        /// <summary>
        /// Unlocks the personal private key with the password or the pass phrase and caches it as a
        /// SecureString for GetSecuredContent.
        /// </summary>
        private void SetRuntimeKey(string securedContentPassword, string securedContentPassPhrase)
        {
            string secKeyCacheItemKey = ConstValues.GetCacheKeyForSecuredContentPrivateKey(ActiveUserSession.User);
            // The old entry is removed before anything else. A failed or invalid attempt therefore
            // leaves no key cached, and GetSecuredContent then reports that the runtime password
            // is not set.
            if(CacheHelper.Exists(secKeyCacheItemKey, "CACHEREGION_SECUREDCONTENT"))
            {
				CacheHelper.Remove(secKeyCacheItemKey, "CACHEREGION_SECUREDCONTENT");
			}

            Sckeys keys = FindPersonalKey(ActiveUserSession.User);
            if (keys == null)
            {
                throw new ApplicationException("SetRuntimeKey: Personal collection not configured");
            }

            // This check runs after the cache removal, so even a request without secrets clears
            // the cached key.
            if (string.IsNullOrEmpty(securedContentPassword) && string.IsNullOrEmpty(securedContentPassPhrase))
            {
                throw new ApplicationException("SetRuntimeKey: Either password or pass phrase must be specified");
            }

            SecuredContentKeyStore kpContent = keys.Content.FromJson<SecuredContentKeyStore>();
            SecuredContentKey pkd = null;

            try
            {
                // As in SetKey, the password is tried first, and the pass phrase is used only when
                // no password is given.
                if (!string.IsNullOrEmpty(securedContentPassword))
                {
					pkd = _aesHelper.AesDecryptIncludingSalt(kpContent.S1, securedContentPassword).FromJson<SecuredContentKey>();
				}
                else if (!string.IsNullOrEmpty(securedContentPassPhrase))
                {
					pkd = _aesHelper.AesDecryptIncludingSalt(kpContent.S2, securedContentPassPhrase).FromJson<SecuredContentKey>();
				}
            }
            catch (System.Security.Cryptography.CryptographicException ce)
            {
				LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetRuntimeKey", "SecuredContent_WrongPasswordOrPassphrase");
				throw new SecuredContentException(ActiveUserSession.Userloginname, message);
			}

            // The same member-type consistency check as in SetKey, applied before anything is
            // cached.
            if (pkd.M != (dvSecuredContentCollectionMemberType)keys.Membertype)
			{
				throw new ApplicationException("SetRuntimeKey: Encrypted membertype does not match database record membertype");
			}

            // Only the K value, the personal private key string, is cached, under the per-user key
            // and with the policy from ConstValues.
            CacheHelper.Set(secKeyCacheItemKey, ConvertStringToSecureString(pkd.K), ConstValues.SecuredContentCacheItemPolicy, "CACHEREGION_SECUREDCONTENT");
        }

		/// <summary>
		/// Creates the caller's personal collection, or re-encrypts its private key under new
		/// secrets. Both new secrets are required, must pass the strength checker and must differ.
		/// An update also needs the old pass phrase.
		/// </summary>
		Sccollections SetPersonalCollection(string securedContentPassword, string securedContentPassPhrase, string oldSecuredContentPassPhrase)
        {
            if (string.IsNullOrEmpty(securedContentPassword))
            {
                throw new ApplicationException("Password is missing");
            }

            if (string.IsNullOrEmpty(securedContentPassPhrase))
            {
                throw new ApplicationException("PassPhrase is missing");
            }

			if (!PasswordStrengthChecker.IsStrongPassword(securedContentPassword, 8))
			{
				throw new ApplicationException("Password is too weak");
			}

			if (!PasswordStrengthChecker.IsStrongPassword(securedContentPassPhrase, 12))
			{
				throw new ApplicationException("PassPhrase is too weak");
			}

            // The comparison ignores case, so "Secret#2024x" and "secret#2024X" count as identical
            // and are rejected.
            if (securedContentPassword.Equals(securedContentPassPhrase, StringComparison.InvariantCultureIgnoreCase))
			{
				throw new ApplicationException("Password and PassPhrase are identical");
			}

			Sckeys keys = FindPersonalKey(ActiveUserSession.User);
            Sccollections result = null;

            if (keys == null)
            {
                //generate public private key
                using (RSA rsa = RsaKeyHelper.GenerateRandomRSA())
                {
                    // The name is the user id as text; for example, user 42 gets "42".
                    // FindCollectionByName looks only at shared collections, so this name never
                    // clashes with a shared collection name.
                    result = new Sccollections()
                    {
                        Systemreference = _regSys,
                        Name = ActiveUserSession.User.ToString(), //personal collection named after user id
                        Datecreated = DateTime.Now,
                        Usercreated = ActiveUserSession.User,
                        Createdusername = ActiveUserSession.Userloginname,
                        Coltype = (int)dvSecuredContentCollectionType.Personal,
                        Colstatus = (int)dvSecuredContentCollectionStatus.Enabled,
                        Colpublickey = RsaKeyHelper.ExportPublicKey(rsa)
                    };

                    // The collection is saved first so that the key record created next can
                    // reference it.
                    Session.Save(result);

                    // S1 and S2 hold the same private key JSON with member type Owner. One copy is
                    // encrypted under the password and the other under the pass phrase, so either
                    // secret can unlock the key later.
                    keys = new Sckeys()
                    {
                        Scuser =ActiveUserSession.User,
                        Sccollection = result,
                        Membertype = (int)dvSecuredContentCollectionMemberType.Owner,
                        Content = new SecuredContentKeyStore()
                        {
                            S1 = _aesHelper.AesEncryptIncludingSalt(new SecuredContentKey()
                            {
                                K = RsaKeyHelper.ExportPrivateKey(rsa),
                                M = dvSecuredContentCollectionMemberType.Owner
                            }.ToJson(), securedContentPassword),
                            S2 = _aesHelper.AesEncryptIncludingSalt(new SecuredContentKey()
                            {
                                K = RsaKeyHelper.ExportPrivateKey(rsa),
                                M = dvSecuredContentCollectionMemberType.Owner
                            }.ToJson(), securedContentPassPhrase)
                        }.ToJson()
                    };

                    Session.Save(keys);
                }

                aku.InfoFormat("Created personal secured content collection for user {0} (ID: {1})", ActiveUserSession.Userloginname, ActiveUserSession.User);
            }
            else
            {
                // Only the old pass phrase is accepted for re-keying; the old password cannot be
                // used on this path.
                if (string.IsNullOrEmpty(oldSecuredContentPassPhrase))
                {
                    throw new ApplicationException("Old PassPhrase is not available. Cannot update keys.");
                }

                SecuredContentKeyStore kpContent = keys.Content.FromJson<SecuredContentKeyStore>();
                // The key pair itself is kept. Only its encryption changes, so shared-collection
                // keys already wrapped with this collection's public key remain readable.
                SecuredContentKey pkd = _aesHelper.AesDecryptIncludingSalt(kpContent.S2, oldSecuredContentPassPhrase).FromJson<SecuredContentKey>();
                if (pkd.M != (dvSecuredContentCollectionMemberType)keys.Membertype)
                {
                    throw new ApplicationException("SetPersonalCollection: Encrypted membertype does not match database record membertype");
                }

                keys.Content = new SecuredContentKeyStore()
                {
					S1 = _aesHelper.AesEncryptIncludingSalt(new SecuredContentKey()
					{
						K = pkd.K,
						M = dvSecuredContentCollectionMemberType.Owner
					}.ToJson(), securedContentPassword),
                    S2 = _aesHelper.AesEncryptIncludingSalt(new SecuredContentKey()
                    {
                        K = pkd.K,
                        M = dvSecuredContentCollectionMemberType.Owner
                    }.ToJson(), securedContentPassPhrase)
                }.ToJson();
                Session.Update(keys);

                // The collection record gets the edit date and editor, so the re-key shows up as
                // an edit of the personal collection.
                result = keys.Sccollection;
                result.Dateedited = DateTime.Now;
                result.Useredited = ActiveUserSession.User;
                result.Editedusername = ActiveUserSession.Userloginname;
                Session.Update(result);

                aku.InfoFormat("Updated personal secured content collection for user {0} (ID: {1})", ActiveUserSession.Userloginname, ActiveUserSession.User);
            }

            return result;
        }

        /// <summary>
        /// Deletes the caller's personal key record and then its collection, and returns null when
        /// no record is passed. Once this private key is deleted, S3 values encrypted with this
        /// collection's public key can no longer be unwrapped.
        /// </summary>
        Sccollections RemovePersonalCollection(Sckeys personalKey)
        {
            Sccollections result = null;

            if (personalKey != null)
            {
                result = personalKey.Sccollection;
                // The key record goes first because it references the collection.
                Session.Delete(personalKey);
                Session.Delete(result);

                aku.InfoFormat("Deleted personal secured content collection for user {0} (ID: {1})", ActiveUserSession.Userloginname, ActiveUserSession.User);
            }

            return result;
        }

        /// <summary>
        /// A collectionId of 0 creates a shared collection owned by the caller; a positive id
        /// renames one the caller owns. The name must be between 1 and 255 characters and, ignoring
        /// case, must not be used by another shared collection in this system.
        /// </summary>
        Sccollections SetCollection(int collectionId, string collectionName, Sckeys personalKeyRecord, SecuredContentKey personalKeyData)
        {
            if(string.IsNullOrEmpty(collectionName) || collectionName.Length > 255)
            {
                throw new ApplicationException(string.Format("SetCollection: Collection name not set or too long: {0}", collectionName));
            }

            //check if collection with this name exists
            Sccollections existingCol = FindCollectionByName(collectionName);
            // For example, renaming collection 7 to "Team" while collection 9 is named "team"
            // throws, because the lookup ignores case and finds collection 9.
            if(collectionId > 0)
            {
                //this is renaming - existing col name must be different
                if(existingCol != null)
                {
                    if (collectionId != existingCol.Sccollectionid)
                    {
                        throw new ApplicationException(string.Format("SetCollection: Cannot rename collection {0}: collection {1} exists with this name ({2})", collectionId, existingCol.Sccollectionid, collectionName));
                    }
				}
            }

            if(collectionId == 0 && existingCol != null)
            {
                throw new ApplicationException(string.Format("SetCollection: Cannot create collection: collection {0} exists with this name ({1})", existingCol.Sccollectionid, collectionName));
            }

            if(collectionId == 0)
            {
                // The new collection key pair is generated here. Its private key goes only into
                // the creator's key record, encrypted with the public key of the creator's
                // personal collection.
                using (RSA rsa = RsaKeyHelper.GenerateRandomRSA())
                {
					existingCol = new Sccollections()
					{
                        Name = collectionName,
                        Datecreated = DateTime.Now,
                        Usercreated = ActiveUserSession.User,
                        Createdusername = ActiveUserSession.Userloginname,
                        Systemreference = _regSys,
                        Coltype = (int)dvSecuredContentCollectionType.Collection,
                        Colstatus = (int)dvSecuredContentCollectionStatus.Enabled,
                        Colpublickey = RsaKeyHelper.ExportPublicKey(rsa)
                    };

                    // Saved before the key record so the record can reference it, and so the id
                    // logged below is set.
                    Session.Save(existingCol);

                    Sckeys keys = new Sckeys()
                    {
                        Scuser = ActiveUserSession.User,
                        Sccollection = existingCol,
                        Membertype = (int)dvSecuredContentCollectionMemberType.Owner,
                        Content = new SecuredContentKeyStore()
                        {
                            S3 = StringEncryptorV2.EncryptString(new SecuredContentKey()
                            {
                                K = RsaKeyHelper.ExportPrivateKey(rsa),
                                M = dvSecuredContentCollectionMemberType.Owner
                            }.ToJson(), personalKeyRecord.Sccollection.Colpublickey)
                        }.ToJson()
                    };

                    Session.Save(keys);
                }

                aku.InfoFormat("SetCollection: user {0} (ID: {1}) created collection {2} (ID: {3})", ActiveUserSession.Userloginname, ActiveUserSession.User, existingCol.Name, existingCol.Sccollectionid);
            }
            else
            {
                // A rename loads the collection by primary key and then checks that it is a shared
                // collection and that the caller is its owner.
                existingCol =  Session.Get<Sccollections>(collectionId);
                if(existingCol == null)
                {
					throw new ApplicationException(string.Format("SetCollection: Collection ID {0} not found", collectionId));
				}

                if(existingCol.Coltype != (int)dvSecuredContentCollectionType.Collection)
                {
					throw new ApplicationException(string.Format("SetCollection: Collection ID {0} is a personal collection", collectionId));
				}

				//check owner
				var crit = Session.CreateCriteria<Sckeys>("k")
					.Add(Restrictions.Eq("k.Sccollection", existingCol))
					.Add(Restrictions.Eq("k.Scuser", ActiveUserSession.User))
					.Add(Restrictions.Eq("k.Membertype", (int)dvSecuredContentCollectionMemberType.Owner));
				
                // The owner check uses the database record first. The encrypted payload is then
                // checked against it.
                Sckeys scKey = (Sckeys)crit.UniqueResult();
				if (scKey == null)
				{
					throw new ApplicationException(string.Format("SetCollection: Not an owner of collection ID {0}", collectionId));
				}

				SecuredContentKeyStore ksContent = scKey.Content.FromJson<SecuredContentKeyStore>();
				// Decrypting S3 with the personal private key shows the caller can actually unwrap
				// the collection key, and the decrypted member type must also be Owner.
				SecuredContentKey scKeyData = StringEncryptorV2.DecryptString(ksContent.S3, personalKeyData.K).FromJson<SecuredContentKey>();
				if (scKeyData == null || scKeyData.M != dvSecuredContentCollectionMemberType.Owner)
				{
					throw new ApplicationException(string.Format("SetCollection: Not an owner of collection ID {0}: difference between record and encryption", collectionId));
				}

				string oldName = existingCol.Name;
                // The comparison ignores case, so a rename that only changes case, for example
                // "team" to "Team", is rejected.
                if (oldName.Equals(collectionName, StringComparison.InvariantCultureIgnoreCase))
                {
					throw new ApplicationException(string.Format("SetCollection: Old and new collection name for collection ID {0} are identical: {1}", collectionId, collectionName));
				}

                existingCol.Name = collectionName;
                existingCol.Dateedited = DateTime.Now;
                existingCol.Useredited = ActiveUserSession.User;
                existingCol.Editedusername = ActiveUserSession.Userloginname;

                Session.Update(existingCol);

                aku.InfoFormat("SetCollection: Updated collection ID {0} from name {1} to {2}", existingCol.Sccollectionid, oldName, existingCol.Name);
            }
                            
            return existingCol;
        }

		/// <summary>
		/// Deletes a collection after the caller proves ownership both by the record and by the
		/// decrypted payload. All members' key records are removed, then the collection itself.
		/// </summary>
		Sccollections RemoveCollection(int collectionId, Sckeys personalKeyRecord, SecuredContentKey personalKeyData)
        {
			var col = Session.Get<Sccollections>(collectionId);
    		if (col == null)
			{
				throw new ApplicationException(string.Format("RemoveCollection: Cannot remove collection ID {0}: not found", collectionId));
			}

			var crit = Session.CreateCriteria<Sckeys>("k")
				.Add(Restrictions.Eq("k.Sccollection", col))
				.Add(Restrictions.Eq("k.Scuser", ActiveUserSession.User))
				.Add(Restrictions.Eq("k.Membertype", (int)dvSecuredContentCollectionMemberType.Owner));
			Sckeys scKey = (Sckeys)crit.UniqueResult();
			if (scKey == null)
			{
				throw new ApplicationException(string.Format("RemoveCollection: Not a member of collection ID {0}", collectionId));
			}

			SecuredContentKeyStore ksContent = scKey.Content.FromJson<SecuredContentKeyStore>();
			SecuredContentKey scKeyData = StringEncryptorV2.DecryptString(ksContent.S3, personalKeyData.K).FromJson<SecuredContentKey>();
			// All three conditions must hold: the payload decrypts, it says Owner, and it matches
			// the record's member type.
			if (scKeyData == null || scKeyData.M != dvSecuredContentCollectionMemberType.Owner || scKeyData.M != (dvSecuredContentCollectionMemberType)scKey.Membertype)
			{
				throw new ApplicationException(string.Format("RemoveCollection: Cannot update collection ID {0}: not an owner", collectionId ));
			}

			// These are bulk HQL deletes, which bypass the session's loaded entities. The returned
			// col keeps its loaded values. The key records are deleted first because they
			// reference the collection.
			NHibernate.IQuery q = Session.CreateQuery("DELETE FROM Sckeys WHERE Sccollection = :col")
                .SetParameter("col", col);
            q.ExecuteUpdate();


			NHibernate.IQuery q2 = Session.CreateQuery("DELETE FROM Sccollections WHERE Sccollectionid = :colId")
			                .SetParameter("colId", collectionId);
			q2.ExecuteUpdate();

			aku.InfoFormat("RemoveCollection: Removed collection ID {0} with name {1}", col.Sccollectionid, col.Name);

			return col;
        }

        /// <summary>
        /// Adds the target user to a shared collection, or changes the member type of a user
        /// already in it. Either way, the collection key is re-wrapped for that user with the
        /// public key of the user's personal collection.
        /// </summary>
        Sccollections AddUserToCollection(int collectionId, int collectionUserId, dvSecuredContentCollectionMemberType memberType, 
            Sckeys personalKeyRecord, SecuredContentKey personalKeyData)
        {
			var col = Session.Get<Sccollections>(collectionId);
			if (col == null)
			{
				throw new ApplicationException(string.Format("AddUserToCollection: Collection ID {0} not found", collectionId));
			}

			if (col.Coltype != (int)dvSecuredContentCollectionType.Collection)
			{
				throw new ApplicationException(string.Format("AddUserToCollection: Collection ID {0} is a personal collection", collectionId));
			}

			if(collectionUserId == 0)
			{
				throw new ApplicationException("AddUserToCollection: Collection user not specified");
			}

			Objects user = Session.Get<Objects>(collectionUserId);
            // The id must load an object whose type is User; an id pointing to any other object
            // kind is rejected.
            if(user == null || user.Objecttype != (int)dvObjectType.User)
            {
				throw new ApplicationException("AddUserToCollection: Collection user not found");
			}

            if(user.Objectid == ActiveUserSession.User)
            {
				throw new ApplicationException("AddUserToCollection: Cannot add yourself to existing collection");
			}

			// One query fetches both the caller's and the target's key records for this
			// collection, and the two are separated in memory below.
			int[] users = [ActiveUserSession.User, collectionUserId];
			var critCurUser = Session.CreateCriteria<Sckeys>("k")
				.Add(Restrictions.Eq("k.Sccollection", col))
				.Add(Restrictions.In("k.Scuser", users));
			
            var ksColUsers = critCurUser.List<Sckeys>();


			// The caller must hold a record with member type Owner; ordinary members cannot add or
			// update others.
			var userOwner = ksColUsers.Where(x => x.Scuser == ActiveUserSession.User).FirstOrDefault();
			if (userOwner == null || userOwner.Membertype != (int)dvSecuredContentCollectionMemberType.Owner)
			{
				throw new ApplicationException(string.Format("AddUserToCollection: Not an owner of collection ID {0}", collectionId));
			}

			SecuredContentKeyStore ksOwner = userOwner.Content.FromJson<SecuredContentKeyStore>();
			// The decrypted K is the collection private key. It is re-encrypted for the target
			// below.
			SecuredContentKey pkd = StringEncryptorV2.DecryptString(ksOwner.S3, personalKeyData.K).FromJson<SecuredContentKey>();
			if (pkd == null || pkd.M != dvSecuredContentCollectionMemberType.Owner)
			{
				throw new ApplicationException(string.Format("AddUserToCollection: Not an owner of collection ID {0}: difference between record and encryption", collectionId));
			}

            // The target must have a personal collection in this system, because its public key is
            // needed for the wrapping.
            var usPersonal = FindPersonalKey(collectionUserId);
            if(usPersonal == null)
            {
				throw new ApplicationException(string.Format("AddUserToCollection: Personal collection for user {0} not found", collectionUserId));
			}

            var colPersonal = usPersonal.Sccollection;

            var userToAdd = ksColUsers.Where(x => x.Scuser == collectionUserId).FirstOrDefault();

            // This string is used only in the log messages; any value other than Member is logged
            // as "owner".
            string memberTypeStr = memberType == dvSecuredContentCollectionMemberType.Member ? "member" : "owner";

            if (userToAdd == null)
            {
                userToAdd = new Sckeys()
                {
                    Scuser = collectionUserId,
                    Sccollection = col,
                    Membertype = (int)memberType,
                    Content = new SecuredContentKeyStore()
                        {
                            S3 = StringEncryptorV2.EncryptString(new SecuredContentKey()
                            {
                                K = pkd.K,
                                M = memberType
                            }.ToJson(), colPersonal.Colpublickey)
                        }.ToJson()
                };

                Session.Save(userToAdd);

				aku.InfoFormat("AddUserToCollection: Added user {0} (ID {1}) to collection {2} (ID: {3}) as member type: {4}", user.Name, user.Objectid, col.Name, col.Sccollectionid, memberTypeStr);
            }
            else
            {
                // An existing membership is overwritten with freshly wrapped content. This keeps
                // the encrypted member type and the Membertype column equal, which the owner
                // checks rely on.
                userToAdd.Membertype = (int)memberType;
				userToAdd.Content = new SecuredContentKeyStore()
				{
					S3 = StringEncryptorV2.EncryptString(new SecuredContentKey()
					{
						K = pkd.K,
						M = memberType
					}.ToJson(), colPersonal.Colpublickey)
				}.ToJson();

				Session.Update(userToAdd);

				aku.InfoFormat("AddUserToCollection: Updated user {0} (ID {1}) in collection {2} (ID: {3}) as member type: {4}", user.Name, user.Objectid, col.Name, col.Sccollectionid, memberTypeStr);
			}

            return col;
		}

        /// <summary>
        /// Removes another user's key record from a shared collection owned by the caller. Unlike
        /// AddUserToCollection, this only checks that the target object exists, not its object
        /// type.
        /// </summary>
        Sccollections RemoveUserFromCollection(int collectionId, int collectionUserId, Sckeys currentUserPersonalKeyRecord, SecuredContentKey personalKeyData)
        {
			var col = Session.Get<Sccollections>(collectionId);
			if (col == null)
			{
				throw new ApplicationException(string.Format("RemoveUserFromCollection: Collection ID {0} not found", collectionId));
			}

			if (col.Coltype != (int)dvSecuredContentCollectionType.Collection)
			{
				throw new ApplicationException(string.Format("RemoveUserFromCollection: Collection ID {0} is a personal collection", collectionId));
			}

			if (collectionUserId == 0)
			{
				throw new ApplicationException("RemoveUserFromCollection: Collection user not specified");
			}

			Objects user = Session.Get<Objects>(collectionUserId);
			if (user == null)
			{
				throw new ApplicationException("RemoveUserFromCollection: Collection user not found");
			}

			if (user.Objectid == ActiveUserSession.User)
			{
				throw new ApplicationException("RemoveUserFromCollection: Cannot remove yourself from a collection");
			}

			// The same single query as in AddUserToCollection collects the caller's and the
			// target's records.
			int[] users = [ActiveUserSession.User, collectionUserId];
			var critCurUser = Session.CreateCriteria<Sckeys>("k")
				.Add(Restrictions.Eq("k.Sccollection", col))
				.Add(Restrictions.In("k.Scuser", users));
			
            var ksColUsers = critCurUser.List<Sckeys>();


			var userOwner = ksColUsers.Where(x => x.Scuser == ActiveUserSession.User).FirstOrDefault();
			if (userOwner == null || userOwner.Membertype != (int)dvSecuredContentCollectionMemberType.Owner)
			{
				throw new ApplicationException(string.Format("RemoveUserFromCollection: Not an owner of collection ID {0}", collectionId));
			}

			SecuredContentKeyStore ksOwner = userOwner.Content.FromJson<SecuredContentKeyStore>();
			// As in the other owner operations, the caller's S3 value must decrypt with the
			// personal key and carry member type Owner.
			SecuredContentKey pkd = StringEncryptorV2.DecryptString(ksOwner.S3, personalKeyData.K).FromJson<SecuredContentKey>();
			if (pkd == null || pkd.M != dvSecuredContentCollectionMemberType.Owner)
			{
				throw new ApplicationException(string.Format("RemoveUserFromCollection: Not an owner of collection ID {0}: difference between record and encryption", collectionId));
			}

			var userToRemove = ksColUsers.Where(x => x.Scuser == collectionUserId).FirstOrDefault();
            if(userToRemove == null)
            {
				throw new ApplicationException(string.Format("RemoveUserFromCollection: User {0} (ID: {1}) is not a member of collection {2} (ID: {3})", user.Name, user.Objectid, col.Name, col.Sccollectionid));
			}

            int sckeyId = userToRemove.Sckeyid;

			// The record is deleted by primary key through bulk HQL, so the loaded userToRemove
			// instance stays in the session.
			NHibernate.IQuery q = Session.CreateQuery("DELETE Sckeys WHERE Sckeyid=:keyId")
				.SetParameter("keyId", sckeyId);
			int cnt = q.ExecuteUpdate();
            // Exactly one deleted row counts as success; any other count throws.
            if(cnt == 1) 
            {
				aku.InfoFormat("RemoveUserFromCollection: Removed user {0} (ID {1}) from collection {2} (ID: {3})", user.Name, user.Objectid, col.Name, col.Sccollectionid);
			}
            else
            {
				throw new ApplicationException(string.Format("Error removing user {0} (ID {1}) from collection {2} (ID: {3})", user.Name, user.Objectid, col.Name, col.Sccollectionid));
			}

			return col;
        }

		#region find
		/// <summary>
		/// Finds a user's personal key record in the current system. It returns null when there is
		/// none, and UniqueResult throws if more than one matches.
		/// </summary>
		internal Sckeys FindPersonalKey(int userId)
        {
            var crit = Session.CreateCriteria<Sckeys>("sck")
           .CreateAlias("sck.Sccollection", "scc")
           .Add(Restrictions.Eq("sck.Scuser", userId))
           .Add(Restrictions.Eq("scc.Coltype", (int)dvSecuredContentCollectionType.Personal))
           .Add(Restrictions.Eq("scc.Systemreference", _regSys));
           
            return (Sckeys)crit.UniqueResult();
        }

		/// <summary>
		/// A collection id from another registered system returns null, just like an unknown id.
		/// </summary>
		internal Sccollections FindCollectionById(int collectionId)
		{
			var crit = Session.CreateCriteria<Sccollections>("col")
				.Add(Restrictions.Eq("col.Sccollectionid", collectionId))
				.Add(Restrictions.Eq("col.Systemreference", _regSys));

			return (Sccollections)crit.UniqueResult();
		}

		/// <summary>
		/// Matches only shared collections by name, ignoring case, so personal collections named
		/// after user ids never match here.
		/// </summary>
		internal Sccollections FindCollectionByName(string collectionName)
		{
			var crit = Session.CreateCriteria<Sccollections>("col")
				.Add(Restrictions.Eq("col.Name", collectionName).IgnoreCase())
                .Add(Restrictions.Eq("col.Systemreference", _regSys))
                .Add(Restrictions.Eq("col.Coltype", (int)dvSecuredContentCollectionType.Collection));

			return (Sccollections)crit.UniqueResult();
		}
		#endregion

        /// <summary>
        /// Copies the characters one by one into a new SecureString; a null string throws in the
        /// foreach loop.
        /// </summary>
        SecureString ConvertStringToSecureString(string rawString)
        { 
            SecureString result = new SecureString();

            foreach (char c in rawString)
            {
                result.AppendChar(c);
            }

            return result;
        }

        /// <summary>
        /// Marshals the SecureString into an unmanaged Unicode buffer, copies that buffer into a
        /// managed string, and then zeroes and frees the buffer.
        /// </summary>
        private string ConvertSecureStringToString(SecureString secureString)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // Runs in finally, so the unmanaged copy is zeroed and freed whether or not the
                // string copy succeeds.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
