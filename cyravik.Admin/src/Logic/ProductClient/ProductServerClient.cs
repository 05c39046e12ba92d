/*
 * Maintains an administrative link to one installed server product. A maintenance login over HTTP
 * yields a session GUID that every later request carries, and a ServiceStack server-sent events
 * stream on the maintenance channel delivers status messages. Incoming sendInformation events
 * adjust the product's state and are relayed to the admin event manager. Connection flags are
 * shared between the stream callbacks, a three-second timer and the request methods: the timer
 * calls Connect while the client is neither connected nor connecting, and it stops once OnConnect
 * or a heartbeat succeeds. Requests sent before a successful login fail because _session is still
 * null.
 */
using AdminInformationEventMessageType = cyravik.Contract.Common.GlobalInformationEventMessageType;
using AdminInformationEventOperationType = cyravik.Contract.Common.GlobalInformationEventOperationType;
using cyravik.Admin.Data;
using cyravik.Admin.Events;
using ServiceStack;
using System;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Contract.Dto;
using cyravik.Contract.Common;
using Timer = System.Timers.Timer;
using cyravik.Admin.Exceptions;
using log4net;
using cyravik.AdminContract.Common;
using cyravik.Admin.Helpers;

namespace cyravik.Admin.Logic.ProductClient
{
    public class ProductServerClient
    {
        #region "event handling and feedback"
        /// <summary>
        /// Raised for each sendInformation event after the product state has been adjusted.
        /// </summary>
        public event IncomingServerEventsHandler IncomingServerEvent;
        /// <summary>
        /// Maps DATABASE_MANAGER_OPERATION_STATE status messages onto the product state before
        /// notifying subscribers. Ready and Transferring both set Running, Updating sets DbUpdate,
        /// and any other message leaves the state unchanged. The state is written to the _product
        /// field.
        /// </summary>
        protected virtual void RaiseIncomingServerEvent(GlobalInformationEventArgs e, InstalledProduct product)
        {
            // The delegate is copied to a local so that a subscriber removed on another thread
            // between the null check and the call cannot cause a null invocation.
            IncomingServerEventsHandler handler = IncomingServerEvent;
            if (e.OperationType == GlobalInformationEventOperationType.STATUS)
            {
                // Messages are compared to the enum names, so a STATUS event with message
                // "Updating" sets DbUpdate, which OnException later resets to Running if the
                // stream drops.
                if (e.MessageType == GlobalInformationEventMessageType.DATABASE_MANAGER_OPERATION_STATE && e.Message == DatabaseManagerOperationState.Ready.ToString())
                {
                    _product.State = dvProductState.Running;
                }
                else if (e.MessageType == GlobalInformationEventMessageType.DATABASE_MANAGER_OPERATION_STATE && e.Message == DatabaseManagerOperationState.Updating.ToString())
                {
                    _product.State = dvProductState.DbUpdate;
                }
                else if(e.MessageType == GlobalInformationEventMessageType.DATABASE_MANAGER_OPERATION_STATE && e.Message == DatabaseManagerOperationState.Transferring.ToString())
                {
                    _product.State = dvProductState.Running;
                }
            }
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
        #region "Fields"
        /// <summary>
        /// The installed product whose configuration supplies the maintenance password and whose
        /// State this client rewrites from events.
        /// </summary>
        private InstalledProduct _product;
        /// <summary>
        /// Becomes true only through OnConnect or a heartbeat, never directly through Connect.
        /// </summary>
        private bool _connected;
        /// <summary>
        /// True from the start of a login until the stream connects or the login fails, so timer
        /// ticks during that span do nothing.
        /// </summary>
        private bool _connecting;
        /// <summary>
        /// Set the first time the stream is started; only Disconnect clears it.
        /// </summary>
        private bool _sseStarted;
        /// <summary>
        /// Together with _lastNoConnectionLogMessage, throttles logging: a not-connected message is
        /// written again only if a connection was seen since the previous one. For example, with
        /// the last message at t=10 and the last connection at t=5, the next failure is silent, and
        /// after a heartbeat at t=12 it logs again.
        /// </summary>
        private DateTime? _lastConnected;
        private DateTime? _lastNoConnectionLogMessage;
        /// <summary>
        /// Carries both the event stream and, through ServiceClient, the HTTP client used for every
        /// request.
        /// </summary>
        protected ServerEventsClient _serverEventClient;
        /// <summary>
        /// Null until a maintenance login succeeds; cleared by Disconnect and by a 401 from
        /// GetDatabaseInformation.
        /// </summary>
        private cyravik.Contract.Dto.dtoMaintenanceusersession _session = null;
        protected ILog _log = LogManager.GetLogger("cyravik.Admin.ProductClient");
        /// <summary>
        /// Reconnect timer, started on stream errors, failed logins and 401 responses, and stopped
        /// on connect and heartbeat.
        /// </summary>
        private Timer _connectionChecker;
#endregion
        #region "Ctor"
        /// <summary>
        /// Builds the event client without starting it and leaves the timer stopped, so nothing
        /// connects until Connect is called.
        /// </summary>
        public ProductServerClient(string serviceAddress, string controller, InstalledProduct product)
        {
            _product = product;
            _connected = false; 
            _connecting = false;
            _sseStarted = false;

            // Three seconds gives a 3000 ms interval, and System.Timers.Timer repeats by default
            // until stopped.
            _connectionChecker = new Timer(new TimeSpan(0, 0, 3).TotalMilliseconds);
            _connectionChecker.Elapsed += _connectionChecker_Elapsed;
            

            _serverEventClient = new ServerEventsClient(serviceAddress, new[] { "maintenance" })
            {
                 // Announces CONNECTED to admin listeners and stops the reconnect timer.
                 OnConnect = evtArgs => { 
                    SendConnectionState("CONNECTED");
                    _connected = true;
                    _lastConnected = DateTime.Now;
                    _connecting = false;
                     _connectionChecker.Stop();
                 }
                ,
                OnMessage = msg => { },
                OnException = (ex) => { 
                    _connected = false;
                    _connecting = false;
                    _connectionChecker.Start();
                    SendConnectionState("DISCONNECTED");

                    // A DbUpdate state cannot be confirmed once the stream drops, so it is logged
                    // as an error and reset to Running.
                    if(_product.State == dvProductState.DbUpdate)
                    {
                        _log.Error("Database Update was started, but server went offline. Maybe something bad happened please restart all services and review the database update.");
                        _product.State = dvProductState.Running;
                    }
                },
                OnHeartbeat = () => {
                    // Lets a heartbeat restore the connected state when a session exists, even if
                    // OnConnect did not follow an error. Every heartbeat also refreshes
                    // _lastConnected, which re-enables the throttled log messages.
                    if (!_connected && _session != null)
                    {
                        _connected = true;
                        _connecting = false;
                        _connectionChecker.Stop();
                        SendConnectionState("CONNECTED");
                    }
                    _lastConnected = DateTime.Now;
                },
                OnCommand = cmd => { }

            };

            // send eventargs direct as serversentevents!
            _serverEventClient.Handlers["sendInformation"] = (client, msg) => {
                // Each message body is JSON for GlobalInformationEventArgs. A malformed message or
                // a throwing subscriber is logged as a warning and dropped without stopping the
                // stream, and in that case nothing is relayed.
                try
                {
                    var ea = msg.Json.FromJson<GlobalInformationEventArgs>();
                    RaiseIncomingServerEvent(ea, _product);
                    SendMessage(ea);
                }
                catch(Exception ex)
                {
                    _log.Warn("Could not transport information.", ex);
                }
            };
        }
        /// <summary>
        /// Ticks only start a login when the client is idle; while a login is pending, or after it
        /// has succeeded but before OnConnect, _connecting is true.
        /// </summary>
        private void _connectionChecker_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!_connected && !_connecting)
            {
                Connect();
            }
        }
        #endregion
        #region "Helper"
        /// <summary>
        /// Sends a typed request synchronously, and errors propagate to the calling method, which
        /// handles them in its own way.
        /// </summary>
        private TResponse Execute<TResponse>(object request)
        {
            return _serverEventClient.ServiceClient.Send<TResponse>(request);
        }
        /// <summary>
        /// Logs in as Administrator with the product's configured maintenance password, stores the
        /// returned session, and starts the event stream once. Returns true when the login
        /// succeeded and false otherwise.
        /// </summary>
        public bool Connect()
        {
            bool connected = false;
            ProductConfiguration configuration = null;
            
            // A login is attempted only when the product service is reported running, or always on
            // Linux; otherwise only a throttled info message is logged.
            if(_product.ServiceRunning || PlatformHelper.IsLinux)
            {
                if (!_lastNoConnectionLogMessage.HasValue || (_lastConnected.HasValue && _lastNoConnectionLogMessage.Value <= _lastConnected.Value))
                {
                    _log.Debug("REQUEST: MaintenanceLogin");
                }
                try
                {
                    _connecting = true;

                    var result = Execute<MaintenanceLoginResponse>(new MaintenanceLogin() { Username = "Administrator", Password = _product.CurrentConfiguration.MaintenancePassword });
                    _session = result.MaintenanceSession;
                    // Only the local result is set here; the _connected field waits for the
                    // stream's OnConnect or a heartbeat.
                    connected = true;
                    _log.DebugFormat("RESPONSE: MaintenanceLogin successful.");
                    // The copy takes the server's maintenance-mode flag and is written only when
                    // it no longer equals the current configuration, so an unchanged flag causes
                    // no write.
                    configuration = _product.CurrentConfiguration.Clone();
                    configuration.StartInMaintenanceMode = result.ServerIsInMaintenanceMode;
                    if (!configuration.Equals(_product.CurrentConfiguration))
                    {
                        ProductConfiguration.WriteProductConfiguration(_product,
                            configuration);
                    }
                    _log.Debug("ProductServerClient->Starting Event Client");
                    // Start is called once until Disconnect stops the stream; later logins reuse
                    // the running event stream.
                    if(!_sseStarted)
                    { 
                            _serverEventClient.Start();
                            _sseStarted = true;
                    }
                }
                catch (Exception ex)
                {
                    // Because _connecting was set before the login, a failure restarts the timer.
                    // The timestamp is updated only when a message is actually written.
                    _connected = false;
                    if(_connecting)_connectionChecker.Start();
                    _connecting = false;
                    if (!_lastNoConnectionLogMessage.HasValue || (_lastConnected.HasValue && _lastNoConnectionLogMessage.Value <= _lastConnected.Value))
                    {
                        _lastNoConnectionLogMessage = DateTime.Now;
                        _log.Info(string.Format("No Maintenancelogin possible for {0}", _product.FolderName));
                    }
                }
            }
            else
            {
                if (!_lastNoConnectionLogMessage.HasValue || (_lastConnected.HasValue && _lastNoConnectionLogMessage.Value <= _lastConnected.Value))
                {
                    _lastNoConnectionLogMessage = DateTime.Now;
                    _log.Info("ProductServerClient:Connect->Service is not Running");
                }
            }

            return connected;
        }
        /// <summary>
        /// Stops the timer and the stream, ignoring their errors, and then clears the session and
        /// every flag in all cases, so the next Connect logs in afresh and restarts the stream.
        /// </summary>
        public void Disconnect()
        {
            if (_session != null) _log.DebugFormat("Disconnecting ProductServerClient with session {0}", _session.SessionGuid);
            else _log.Debug("Disconnecting ProductServerClient with session {0}");
            try
            {
                try
                {
                    _connectionChecker.Stop();
                    _serverEventClient.Stop();
                }
                catch (Exception ex)
                {

                }
            }
            finally
            {
                _session = null;
                _connected = false;
                _connecting = false;
                _sseStarted = false;
            }
        }
        /// <summary>
        /// Returns the server's database details, or null on any failure. After a 401, both flags
        /// are false, so the next timer tick runs Connect for a fresh login.
        /// </summary>
        public GetDatabaseInformationResponse GetDatabaseInformation()
        {
            try
            {
                // The null-conditional keeps this log line from throwing without a session; the
                // request then throws and lands in the general catch, which returns null.
                _log.DebugFormat("REQUEST: GetDatabaseInformation {0}", _session?.SessionGuid);
                var result = Execute<GetDatabaseInformationResponse>(new GetDatabaseInformation() { SessionGuid = _session.SessionGuid });
                _log.Debug("RESPONSE: GetDatabaseInformation successful");
                return result;
            }
            catch (WebServiceException wex)
            {
                if (wex.StatusCode == 401)
                {
                    _session = null;
                    _connected = false;
                    _connecting = false;
                    _connectionChecker.Start();
                }
                _log.Error("ProductServerClient:GetDatabaseInformation->Error", wex);
                return null;
            }
            catch(Exception ex)
            {
                _log.Error("ProductServerClient:GetDatabaseInformation->Error", ex);
                return null;
            }
        }
        /// <summary>
        /// Returns null when the request fails, including when there is no session.
        /// </summary>
        public UpdateDatabaseResponse UpdateDatabase(string language = null)
        {
            UpdateDatabaseResponse result = null;
            try
            {
                _log.Debug("REQUEST: UpdateDatabase");
                result = Execute<UpdateDatabaseResponse>(new UpdateDatabase() { SessionGuid = _session.SessionGuid, Language = language });
                _log.Debug("RESPONSE: UpdateDatabase started");
            }
            catch (Exception ex)
            {
                _log.Error("ProductServerClient:UpdateDatabase->Error", ex);
            }

            return result;
        }
        /// <summary>
        /// A WebServiceException is passed on to the caller, while every other failure, such as a
        /// missing session, is only logged.
        /// </summary>
        public void TransferOldIndex(string repositoryPath)
        {
            try
            {
                _log.Debug("REQUEST: TransferOldIndex");

                var result = Execute<TransferOldIndexResponse>(new TransferOldIndex() { SessionGuid = _session.SessionGuid, IndexRepositoryPath = repositoryPath });
                _log.Debug("RESPONSE: TransferOldIndex started");
            }
            catch (WebServiceException wex)
            {
                throw wex;
            }
            catch (Exception ex)
            {
                _log.Error("ProductServerClient:TransferOldIndex->Error", ex);
            }

        }
        /// <summary>
        /// Failures are logged and swallowed and the response is discarded, so callers cannot learn
        /// whether the directory changed.
        /// </summary>
        public void SetIndexDirectory(string indexDirectory)
        {
            try
            {
                _log.Debug("REQUEST: SetIndexDirectory");

                var result = Execute<SetIndexDirectoryResponse>(new SetIndexDirectory() { SessionGuid = _session.SessionGuid, IndexDirectory = indexDirectory });
                _log.Debug("RESPONSE: SetIndexDirectory successful");
            }
            catch (Exception ex)
            {
                _log.Error("ProductServerClient:SetIndexDirectory->Error", ex);
            }

        }
        /// <summary>
        /// Sends the system name with the document and import store addresses; failures are only
        /// logged.
        /// </summary>
        public void SetFirstRegisteredSystem(string systemname, string documentPath, string importPath)
        {
            try
            {
                _log.Debug("REQUEST: SetFirstRegisteredSystem");

                var result = Execute<SetFirstRegisteredSystemResponse>(new SetFirstRegisteredSystem()
                {
                    SessionGuid = _session.SessionGuid,
                    FileStoreAddress = documentPath,
                    ImportStoreAddress = importPath,
                    Systemname = systemname
                });
                _log.Debug("RESPONSE: SetFirstRegisteredSystem successful");
            }
            catch (Exception ex)
            {
                _log.Error("ProductServerClient:SetFirstRegisteredSystem->Error", ex);
            }

        }
        /// <summary>
        /// Tags the translated event with this product's folder and type so admin listeners can
        /// tell which product it came from.
        /// </summary>
        public void SendMessage(GlobalInformationEventArgs info)
        {
            var newEvent = ServerEventsManager.TranslateGlobalInformationEvent(info);
            newEvent.ProductFolder = _product.FolderName;
            newEvent.ProductType = _product.InstalledProductType;
            ServerEventsManager.Instance.SendInformation(newEvent);
        }
        /// <summary>
        /// Publishes a database manager state for this product using the same message type that
        /// RaiseIncomingServerEvent maps onto product state.
        /// </summary>
        public void SendDatabaseManagerState(DatabaseManagerOperationState state)
        {
            ServerEventsManager.Instance.SendInformation(new cyravik.AdminContract.Common.AdminInformationEventArgs()
            {
                ProductType = dvProductType.Server,
                ProductFolder = _product.FolderName,
                MessageType = AdminInformationEventMessageType.DATABASE_MANAGER_OPERATION_STATE,
                Message = state.ToString(),
                OperationType = AdminInformationEventOperationType.STATUS
            });
        }
        /// <summary>
        /// Called from the stream callbacks with CONNECTED or DISCONNECTED; the product type is
        /// fixed to Server.
        /// </summary>
        protected void SendConnectionState(string state)
        {
            ServerEventsManager.Instance.SendInformation(new cyravik.AdminContract.Common.AdminInformationEventArgs()
            {
                ProductType = dvProductType.Server,
                Message = state,
                MessageType = AdminInformationEventMessageType.CONNECTION_STATE,
                OperationType = AdminInformationEventOperationType.STATUS,
                ProductFolder = _product.FolderName
            });
        }
        /// <summary>
        /// On any error this reports Ready, so callers cannot tell a failure from an idle
        /// backup manager.
        /// </summary>
        public BackupManagerOperationState GetBackupInformation()
        {
            try
            {
                // This log line dereferences _session directly, so a missing session also ends in
                // the Ready fallback.
                _log.DebugFormat("REQUEST: GetBackupInformation {0}", _session.SessionGuid);
                var result = Execute<GetBackupInformationResponse>(new GetBackupInformation() { SessionGuid = _session.SessionGuid });
                _log.Debug("RESPONSE: GetBackupInformation successful");
                return result.BackupManagerState;
            }
            catch (Exception ex)
            {
                _log.Error("ProductServerClient:GetBackupInformation->Error", ex);
                return BackupManagerOperationState.Ready;
            }
        }

        /// <summary>
        /// The response is discarded and failures are only logged; GetBackupInformation reports the
        /// backup manager's state.
        /// </summary>
        public void Backup(dvBackupInstruction instruction)
        {
            try
            {
                _log.Debug("REQUEST: StartBackup");
                var result = Execute<StartBackupResponse>(new StartBackup() { BackupInstruction = instruction, SessionGuid = _session.SessionGuid });
                _log.Debug("RESPONSE: Server Backup started");
            }
            catch (Exception ex)
            {
                _log.Error("ProductServerClient:StartBackup->Error", ex);
            }
        }
        /// <summary>
        /// Mirrors Backup: failures are only logged.
        /// </summary>
        public void Restore(dvBackupInstruction instruction)
        {
            try
            {
                _log.Debug("REQUEST: StartRestore");
                var result = Execute<StartRestoreResponse>(new StartRestore() { BackupInstruction = instruction, SessionGuid = _session.SessionGuid });
                _log.Debug("RESPONSE: Server Restore started");
            }
            catch (Exception ex)
            {
                _log.Error("ProductServerClient:StartRestore->Error", ex);
            }
        }
        /// <summary>
        /// Has no catch, so a failed call or a missing session throws to the caller.
        /// </summary>
        internal dvBackupInstruction ReadBackupFile(string backupFile)
        {
            var response = Execute<ReadBackupFileResponse>(new ReadBackupFile() { BackupFile = backupFile, SessionGuid = _session.SessionGuid });
            return response.BackupInstruction;
        }

#endregion
        #region "Properties"
        /// <summary>
        /// True only for a session with a non-empty GUID, whereas Connected accepts any session
        /// object.
        /// </summary>
        public bool SessionIsValid
        {
            get
            {
                return _session != null && _session.SessionGuid != Guid.Empty;
            }
           
        }
        /// <summary>
        /// Tracks the login session only, so this can be true while the event stream is down.
        /// </summary>
        public bool Connected { get { return _session != null; } }
        /// <summary>
        /// Stays false between a successful login and the first OnConnect or heartbeat, because
        /// _connecting is still true during that span.
        /// </summary>
        public bool ServerEventsConnected { get { return _connected && !_connecting && _sseStarted; } }

        #endregion
    }
}
