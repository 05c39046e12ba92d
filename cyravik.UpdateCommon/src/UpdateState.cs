namespace cyravik.UpdateCommon
{
    /// <summary>
    /// Every member has an explicit number, so reordering keeps existing values. A new state should
    /// take an unused number rather than renumber an existing one.
    /// </summary>
    [System.Serializable]
    public enum UpdateState
    {
        Idle = 0, //nothing going on

        ClientStart = 1, //the Client has launched
        Checking = 2, //Checking for Updates
        Error = 3, //something went wrong
        Cleanup = 4, //removing old folders
        DownloadReady = 5,  //the download is ready now. java can copy
        DownloadStart = 6,  //java was finished with copy, now start the download
        DownloadAbort = 7,     //the java application aborts the Download
        DownloadSuccessful = 8,//the Download was sucessful
        DownloadError = 9,      //something went wrong while downloading
        Downloading = 10,
        UpdatePrepared = 11, //the update is downloaded, but wont be applied before client restart, will have a commandMessage UpdateNow    
        UpdateReady = 12,   //the Updater is ready now. java can copy
        UpdateStart = 13, //the java application is finished with the copy of the file, not the updater.exe can start
        Updating = 14,
        UpdateSuccessful = 15,//the update installation was successful
        UpdateError = 16, //update error

        // States of the client viewer (033) and its update monitor
        Default = 17,
        UpdateCheck = 18,
        UpdateAvailable = 19,
        UpdateAccepted = 20,
        NoUpdate = 21,
        LockViewer = 22,
        UnlockViewer = 23,
        UpdateMonitorStarted = 24,

        // States of the update caller (016)
        AgentCalled = 25,
        AgentCallFinished = 26,
        UpdateInProgress = 27,
        UpdateFinished = 28,
        UpdateFailed = 29,
        Finalize = 30
    }

    [System.Serializable]
    public enum UpdateUnit
    {
        /// <summary>
        /// None through Monitor take implicit values 0 to 4, and Setup continues at 5. Inserting a
        /// member above Setup would shift Monitor onto Setup's value.
        /// </summary>
        None,
        Service,    //updater.exe                                      
        Caller,     //java-code caller unit (if exists)                
        Client,     //java-code client-unit (client exe)
        Monitor,    //client-launch monitoring unit (monitor py)
        Setup = 5,
        Updater = 6,    //update caller (016)
        System = 7,
        Viewer = 8,     //client viewer (033)
        UpdateMonitor = 9
    }

}
