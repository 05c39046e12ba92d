/*
 * Shares the latest update state between an update service and other processes through a named
 * 4096-byte memory-mapped file guarded by a named mutex. The Service unit creates both objects
 * with access rules for Everyone, while other units open them and need them to exist already. Send
 * stamps a state, serializes it with BinaryFormatter and writes it at offset zero under the mutex.
 * Read copies the whole map under the mutex and deserializes it through a binder limited to the
 * state types. Handles live in static fields, so all instances in a process share them, and Send
 * and Read retry opening any that Connect could not open.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace cyravik.UpdateCommon
{
    public class IPCHandler : IDisposable
    {
       
        /// <summary>
        /// The Global\ prefix puts both objects in the machine-wide namespace, so processes in
        /// different sessions reach the same map and mutex.
        /// </summary>
        public static string _MMF_FILE = @"Global\cyravikMMFFile";
        public static string _MMF_MUTEX = @"Global\cyravikMMFMutex";
        // Everyone may wait on the mutex, so a holder that never releases it must not block Send or Read for good.
        public static int _MMF_MUTEX_TIMEOUT = 5000;

        /// <summary>
        /// Static, so a later constructor or Dispose on any instance affects every instance in the
        /// process.
        /// </summary>
        public static Mutex mFileLock;
        public static MemoryMappedFile mmfIPC;
        public static MemoryMappedFileSecurity customMMFSecurity;
        public static MutexSecurity customMSecurity;

        private UpdateUnit _updateUnit;

        /// <summary>
        /// Rebuilds the shared security descriptors on each construction; they take effect only
        /// where an object is actually created.
        /// </summary>
        public IPCHandler(UpdateUnit unit)
        {
            // Everyone may read and write; the creator (OWNER RIGHTS, S-1-3-4) keeps full control.
            customMMFSecurity = new MemoryMappedFileSecurity();
            customMMFSecurity.AddAccessRule(new AccessRule<MemoryMappedFileRights>(new SecurityIdentifier(
                WellKnownSidType.WorldSid, null), MemoryMappedFileRights.ReadWrite, AccessControlType.Allow));
            customMMFSecurity.AddAccessRule(new AccessRule<MemoryMappedFileRights>(new SecurityIdentifier("S-1-3-4"),
                MemoryMappedFileRights.FullControl, AccessControlType.Allow));
            customMSecurity = new MutexSecurity();
            customMSecurity.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.Synchronize | MutexRights.Modify, AccessControlType.Allow));
            customMSecurity.AddAccessRule(new MutexAccessRule(new SecurityIdentifier("S-1-3-4"),
                MutexRights.FullControl, AccessControlType.Allow));

            this._updateUnit = unit;
        }

        /// <summary>
        /// Exceptions are swallowed, so a client started before the service keeps null handles, and
        /// Send and Read try to open them again later.
        /// </summary>
        public void Connect()
        {
            try
            {
                OpenMutex();
                OpenMMFile();
            }
            catch (Exception) { }
        }

        private void OpenMMFile()
        {
            if (_updateUnit == UpdateUnit.Service)
            {
                // Only the service sets the size, and 4096 bytes bounds every serialized state.
                mmfIPC = MemoryMappedFile.CreateOrOpen(_MMF_FILE, 4096, MemoryMappedFileAccess.ReadWriteExecute,
                            MemoryMappedFileOptions.None, customMMFSecurity, HandleInheritability.Inheritable);
            }
            else
            {
                // Throws when the service has not created the map yet.
                mmfIPC = MemoryMappedFile.OpenExisting(_MMF_FILE);
            }
        }

        private void OpenMutex()
        {
            Boolean wasCreated;
            if (_updateUnit == UpdateUnit.Service)
            {
                mFileLock = new Mutex(false, _MMF_MUTEX, out wasCreated, customMSecurity);
            }
			else
			{
				// Throws when the service has not created the mutex, which leaves mFileLock null
				// for Send and Read to retry.
				mFileLock = Mutex.OpenExisting(_MMF_MUTEX);
                try
                {
                    // With the mutex already present, this returns another handle to the same
                    // named mutex, with wasCreated false and the rules unused; on failure the
                    // handle from OpenExisting is kept.
                    mFileLock = new Mutex(false, _MMF_MUTEX, out wasCreated, customMSecurity);
                }
                catch (Exception) { }
            }                 
        }

        public void Send(IPCUpdateState state)
        {
            int offset = 0;

            // Zero means unset: a state sent with Timestamp 0 gets the current local time in
            // ticks, while a nonzero value is kept.
            if(state.Timestamp == 0)
            {
                state.Timestamp = DateTime.Now.Ticks;
            }

            if(state.CommittedBy == UpdateUnit.None)
            {
                state.CommittedBy = _updateUnit; 
            }

            // Serialized before taking the lock, so the mutex is held only for the copy.
            byte[] data = ObjectToByteArray(state);

            if (mFileLock == null)
            {
                try
                {
                    OpenMutex();
                }catch(Exception) { }
            }

            // On timeout or a missing mutex nothing is written and the caller is not told.
            if (mFileLock != null && mFileLock.WaitOne(_MMF_MUTEX_TIMEOUT))
            {
                try
                {
                    if (mmfIPC == null)
                    {
                        OpenMMFile();
                    }

                    // The view starts at offset 0 and spans exactly the serialized bytes; a state
                    // larger than the map makes this throw, and the finally still releases the
                    // mutex.
                    using (MemoryMappedViewAccessor accessor = mmfIPC.CreateViewAccessor(offset, data.Length))
                    {
                        // Bytes past data.Length keep whatever earlier writes left there; the
                        // formatter stops at the end of one object, so Read ignores them.
                        accessor.WriteArray(0L, data, offset, data.Length);
                    }
                }
                finally
                {
                    mFileLock.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Returns null when the lock is missing or times out, or when the bytes do not deserialize
        /// to an IPCUpdateState, as with a map never written.
        /// </summary>
        public IPCUpdateState Read()
        {
            byte[] data;
            IPCUpdateState obj = null;

            if (mFileLock == null)
            {
                try
                {
                    OpenMutex();
                }
                catch (Exception) { }
            }

            if (mFileLock != null && mFileLock.WaitOne(_MMF_MUTEX_TIMEOUT))
            {
                try
                {
                    if (mmfIPC == null)
                    {
                        OpenMMFile();
                    }

                    // Copies the whole capacity, since the map stores no length.
                    using (MemoryMappedViewAccessor accessor = mmfIPC.CreateViewAccessor())
                    {
                        data = new byte[accessor.Capacity];
                        accessor.ReadArray(0L, data, 0, data.Length);
                    }
                }
                finally
                {
                    mFileLock.ReleaseMutex();
                }

                // Deserializes the private copy after the mutex is released.
                try
                {
                    obj = ByteArrayToObject(data) as IPCUpdateState;
                }
                catch (Exception)
                {
                    // MMF-File not initialized or other Error -> do nothing
                    obj = null;
                }

            }
            return obj;
        }

        private byte[] ObjectToByteArray(Object inputObject)
        {
            var binFormatter = new BinaryFormatter();
            var mStream = new MemoryStream();
            binFormatter.Serialize(mStream, inputObject);

            return mStream.ToArray();
        }

        /// <summary>
        /// The binder throws on any other type name, and Read turns that into a null result.
        /// </summary>
        private Object ByteArrayToObject(byte[] buffer)
        {
            var binFormatter = new BinaryFormatter();
            binFormatter.Binder = new UpdateStateBinder();
            var memStream = new MemoryStream(buffer);

            var obj = binFormatter.Deserialize(memStream);

            return obj;
        }
		
		/// <summary>
		/// Disposes the shared static handles that every instance in the process uses.
		/// </summary>
		public void Dispose()
        {
            if (mFileLock != null)
            {
                mFileLock.Dispose();
            }
            if(mmfIPC != null)
            {
                mmfIPC.Dispose();
            }
        }

        // Only the state types may be read back from the shared memory.
        private sealed class UpdateStateBinder : SerializationBinder
        {
            /// <summary>
            /// Matches on the full type name alone and never compares the assembly name.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(IPCUpdateState).FullName)
                {
                    return typeof(IPCUpdateState);
                }
                if (typeName == typeof(UpdateState).FullName)
                {
                    return typeof(UpdateState);
                }
                if (typeName == typeof(UpdateUnit).FullName)
                {
                    return typeof(UpdateUnit);
                }
                throw new SerializationException("Unexpected type in IPC data: " + typeName);
            }
        }
    }
}
