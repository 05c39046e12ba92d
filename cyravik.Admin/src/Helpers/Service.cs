using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;

namespace cyravik.Admin.Helpers
{
    /// <summary>
    /// Return values of the Win32_Service methods (Create, Change, ChangeStartMode, Delete, StartService,
    /// StopService).
    /// </summary>
    public enum ServiceErrorCodes
    {
        Success = 0,
        ERROR_SUCCESS = 0,
        NotSupported = 1,
        AccessDenied = 2,
        DependentServicesRunning = 3,
        InvalidServiceControl = 4,
        ServiceCannotAcceptControl = 5,
        ServiceNotActive = 6,
        ServiceRequestTimeout = 7,
        UnknownFailure = 8,
        PathNotFound = 9,
        ServiceAlreadyRunning = 10,
        ServiceDatabaseLocked = 11,
        ServiceDependencyDeleted = 12,
        ServiceDependencyFailure = 13,
        ServiceDisabled = 14,
        ServiceLogonFailed = 15,
        ServiceMarkedForDeletion = 16,
        ServiceNoThread = 17,
        StatusCircularDependency = 18,
        StatusDuplicateName = 19,
        StatusInvalidName = 20,
        StatusInvalidParameter = 21,
        StatusInvalidServiceAccount = 22,
        StatusServiceExists = 23,
        ServiceAlreadyPaused = 24
    }

    /// <summary>
    /// A Windows service through WMI (root\CIMV2 Win32_Service). The methods answer the Win32_Service
    /// return code (see ServiceErrorCodes).
    /// </summary>
    public class Service : IDisposable
    {
        private const string CLASS_NAME = "Win32_Service";
        private const string SCOPE = "root\\CIMV2";

        private ManagementObject _object;

        public Service(string name)
        {
            _object = new ManagementObject(new ManagementScope(SCOPE), new ManagementPath(CLASS_NAME + ".Name=\"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""), null);
        }

        private Service(ManagementObject obj)
        {
            _object = obj;
        }

        public string Name { get { return (string)_object["Name"]; } }
        public string DisplayName { get { return (string)_object["DisplayName"]; } }
        public string PathName { get { return (string)_object["PathName"]; } }
        public string StartMode { get { return (string)_object["StartMode"]; } }
        public string StartName { get { return (string)_object["StartName"]; } }
        public string State { get { return (string)_object["State"]; } }
        public bool Started { get { return _object["Started"] != null && (bool)_object["Started"]; } }
        public uint ProcessId { get { return _object["ProcessId"] == null ? 0 : (uint)_object["ProcessId"]; } }

        /// <summary>
        /// All services of this machine.
        /// </summary>
        public static List<Service> GetInstances()
        {
            var result = new List<Service>();
            using (var searcher = new ManagementObjectSearcher(new ManagementScope(SCOPE), new SelectQuery(CLASS_NAME)))
            {
                foreach (ManagementObject obj in searcher.Get())
                    result.Add(new Service(obj));
            }
            return result;
        }

        public static uint Create(bool desktopInteract, string displayName, byte errorControl, string loadOrderGroup, string[] loadOrderGroupDependencies, string name, string pathName, string[] serviceDependencies, byte serviceType, string startMode, string startName, string startPassword)
        {
            using (var cls = new ManagementClass(new ManagementScope(SCOPE), new ManagementPath(CLASS_NAME), null))
            {
                var inParams = cls.GetMethodParameters("Create");
                inParams["DesktopInteract"] = desktopInteract;
                inParams["DisplayName"] = displayName;
                inParams["ErrorControl"] = errorControl;
                inParams["LoadOrderGroup"] = loadOrderGroup;
                inParams["LoadOrderGroupDependencies"] = loadOrderGroupDependencies;
                inParams["Name"] = name;
                inParams["PathName"] = pathName;
                inParams["ServiceDependencies"] = serviceDependencies;
                inParams["ServiceType"] = serviceType;
                inParams["StartMode"] = startMode;
                inParams["StartName"] = startName;
                inParams["StartPassword"] = startPassword;
                return ReturnValue(cls.InvokeMethod("Create", inParams, null));
            }
        }

        public uint Change(bool desktopInteract, string displayName, byte errorControl, string loadOrderGroup, string[] loadOrderGroupDependencies, string pathName, string[] serviceDependencies, byte serviceType, string startMode, string startName, string startPassword)
        {
            var inParams = _object.GetMethodParameters("Change");
            inParams["DesktopInteract"] = desktopInteract;
            inParams["DisplayName"] = displayName;
            inParams["ErrorControl"] = errorControl;
            inParams["LoadOrderGroup"] = loadOrderGroup;
            inParams["LoadOrderGroupDependencies"] = loadOrderGroupDependencies;
            inParams["PathName"] = pathName;
            inParams["ServiceDependencies"] = serviceDependencies;
            inParams["ServiceType"] = serviceType;
            inParams["StartMode"] = startMode;
            inParams["StartName"] = startName;
            inParams["StartPassword"] = startPassword;
            return ReturnValue(_object.InvokeMethod("Change", inParams, null));
        }

        public uint ChangeStartMode(string startMode)
        {
            var inParams = _object.GetMethodParameters("ChangeStartMode");
            inParams["StartMode"] = startMode;
            return ReturnValue(_object.InvokeMethod("ChangeStartMode", inParams, null));
        }

        /// <summary>
        /// Deletes the service (the Win32_Service method Delete).
        /// </summary>
        public ServiceErrorCodes Delete()
        {
            return (ServiceErrorCodes)Delete0();
        }

        public uint Delete0()
        {
            return ReturnValue(_object.InvokeMethod("Delete", null, null));
        }

        public uint StartService()
        {
            return ReturnValue(_object.InvokeMethod("StartService", null, null));
        }

        public uint StopService()
        {
            return ReturnValue(_object.InvokeMethod("StopService", null, null));
        }

        private static uint ReturnValue(ManagementBaseObject outParams)
        {
            return outParams == null ? (uint)ServiceErrorCodes.UnknownFailure : Convert.ToUInt32(outParams.Properties["ReturnValue"].Value);
        }

        public void Dispose()
        {
            _object?.Dispose();
            _object = null;
        }
    }
}
