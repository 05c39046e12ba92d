/*
 * Stores one-time-password secrets per user in a password-protected LiteDB file, one file for each
 * system guid. The constructor opens the database once and keeps that instance. The record methods
 * all work on its "otpentry" collection, and CloseDatabase disposes it. Each record carries an id
 * built from its system reference and user id, plus the user id, system reference and secret as
 * separate fields.
 */
using LiteDB;
using ServiceStack;
using System;
using System.Linq;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin.OTP
{
   internal class DBConnector
   {
      /// <summary>
      /// Guards opening and disposal of the shared database instance.
      /// </summary>
      private object _liteDbLockObject = new object();
      private LiteDatabase _otpDb = null;
      /// <summary>
      /// Read once per process from the OtpDbPassword app setting and used for every database file
      /// this class opens.
      /// </summary>
      private static readonly string DB_PASSWORD = System.Configuration.ConfigurationManager.AppSettings["OtpDbPassword"];

      public DBConnector(string path, string systemGuid)
      {
         lock (_liteDbLockObject)
         {
            _otpDb = GetDatabase(path, systemGuid);
         }
      }

      /// <summary>
      /// Returns the already-open database when there is one, so the path and guid only matter on
      /// the first call. Otherwise it creates the directory if needed and opens OTP_{guid}.db there
      /// with journaling turned off.
      /// </summary>
      private LiteDatabase GetDatabase(string path = null, string systemGuid = null)
      {
         lock (_liteDbLockObject)
         {
            if (_otpDb == null)
            {
               if (path == null)
               {
                  // With no path given, the file goes under the LocalAppData of the account
                  // running the server, e.g. ...\cyravik\otp\OTP_{guid}.db.
                  path = System.IO.Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "cyravik", "otp");
               }

               if (!System.IO.Directory.Exists(path))
               {
                  System.IO.Directory.CreateDirectory(path);
               }

               var connectionString = $"Filename={System.IO.Path.Combine(path, $"OTP_{systemGuid}.db")};journal=false;Password={DB_PASSWORD}";
               _otpDb = new LiteDatabase(connectionString);
            }
            
            return _otpDb;
         }
      }

      internal void CloseDatabase()
      {
         lock (_liteDbLockObject)
         {
            if (_otpDb != null)
            {
               _otpDb.Dispose();
            }
         }
      }

      internal OTPEntry GetOtpRecord(string otpUserKey)
      {
         var col = _otpDb.GetCollection<OTPEntry>("otpentry");

         // Match is case-insensitive (LiteDB's default collation ignores case); keys are written
         // as "{systemreference}-{userId}", e.g. "3-42".
         var result = col.FindOne(x => x.Otpid == otpUserKey);

         return result;
      }  

      internal void WriteOtpRecord(int userId, int systemreference, string secret)
      {
         var col = _otpDb.GetCollection<OTPEntry>("otpentry");

         // The index on Otpid is not unique, so inserting the same system and user again adds a
         // second record rather than failing.
         col.EnsureIndex("Otpid", false);

         var otpEntry = new OTPEntry() { Otpid = $"{systemreference}-{userId}", Userid = userId, Systemreference = systemreference, Secret = secret };

         col.Insert(otpEntry);
      }

      internal void RemoveAllOtpRecords()
      {
         var col = _otpDb.GetCollection<OTPEntry>("otpentry");

         col.EnsureIndex("Otpid", false);

         // Deletes every record whose Userid is above zero, so records with a zero or negative
         // Userid are kept.
         col.DeleteMany(q => q.Userid > 0);
      }

      internal void RemoveOtpRecords(int[] users)
      {
         var col = _otpDb.GetCollection<OTPEntry>("otpentry");

         col.EnsureIndex("Otpid", false);

         // Matches on user id alone, so a listed user's records are removed whatever their system
         // reference.
         col.DeleteMany(q => users.Contains(q.Userid));
      }

      internal int[] GetAllUserIds()
      {
         var col = _otpDb.GetCollection<OTPEntry>("otpentry");

         col.EnsureIndex("Otpid", false);

         // Returns null, not an empty array, when the collection holds no records, so callers must
         // check for null.
         if(col.Count() > 0)
         {
            return col.FindAll().Select(r => r.Userid).ToArray();
         }

         return null;
      }
   }

   public class OTPEntry
   {
      public int Id { get; set; }
      public string Otpid { get; set; }
      public int Userid { get; set; }
      public int Systemreference { get; set; }
      public string Secret { get; set; }
   }
}
