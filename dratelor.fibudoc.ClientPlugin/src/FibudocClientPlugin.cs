using cyravik.Contract.Plugins.ClientPlugin;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Dto;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
namespace dratelor.fibudoc.ClientPlugin
{
    /// <summary>
    /// fibu-doc - dratelor intigration
    /// </summary>
    /// <remarks>
    /// The plugin's Type must not be marked <see langword="abstract"/>.
    /// </remarks>
    [ClientPluginInfo(
        ClientPluginClassName = "dratelor.fibudoc.ClientPlugin",
        ClientPluginName = "FibudocClientPlugin",
        ClientPluginGuid = "71C15DEA-3ADC-48E6-B212-423A63F20226",
        ClientPluginDescription = "fibu-doc client plugin implementation"
    )]
    public class FibudocClientPlugin : IClientPlugin
    {
        #region Properties
        /// <summary>
        /// Only one indexing window exists at a time; it is reset to null when closed so the next
        /// "dvImport" creates a fresh one.
        /// </summary>
        private frmMain _mainForm = null;
        /// <summary>
        /// The button ids here must match the itemName values in _javascriptRegisterActions, and
        /// each verb must match a branch in Run.
        /// </summary>
        private String _javascriptCreateRibbonButtons = @"var menuController=cyravik.logic.Core.application.getController('Menu');
        var menu=menuController.getMainMenu();
        //var newTab=Ext.create('Ext.tab.Tab',);
        menu.add({
            title: 'Test',
            tabType: 'mainmenu',
            items:[{
                xtype:'toolbar',
                style:{
                    borderStyle:'none none solid none'
                },
                items: [{
                    xtype: 'buttongroup',
                    columns: 2,
                    height: 80,
                    headerPosition:'bottom',
                    title: 'fibu-doc',
                    items: [{
                        text:'fibu-doc Barcodescan',
                        scale: 'large',
                        rowspan: 3,
                        icon: 'plugin://dratelor.fibudoc.ClientPlugin/images/barcode_large.png',
                        iconAlign: 'top',
                        id:'menuActionPluginFibudocClientPluginScan',
                        cls: 'x-btn-as-arrow',
                        action: 'actPluginFibudocClientPlugin',
                        verb:'scan',
                        listeners:{
                            click:function(){
                                cyravik.logic.DesktopConnector.globalWaitDlg=Ext.MessageBox.wait('Scandialog wird geöffnet',cyravik.logic.Core.userInformation.Systemname,{
                                    interval: 500,
                                    increment: 15});    
                            }
                        }
                    },{
                        text:'fibu-doc Verschlagwortung',
                        scale: 'large',
                        rowspan: 3,
                        icon: 'plugin://dratelor.fibudoc.ClientPlugin/images/fibudoclogo.png',
                        iconAlign: 'top',
                        id:'menuActionPluginFibudocClientPluginDvImport',
                        cls: 'x-btn-as-arrow',
                        action: 'actPluginFibudocClientPlugin',
                        verb: 'dvImport'
                    }]
                }]
            }]
        });
    ";
        /// <summary>
        /// Registers both ribbon buttons so they are always visible and enabled.
        /// </summary>
        private string _javascriptRegisterActions = @"
cyravik.logic.UiAccessController.plugins.push({
    itemName:'menuActionPluginFibudocClientPluginScan',
    enabled:true,
    visible:true,
    calculate:function(){
        this.visible=true;
        this.enabled=true;
    },
    apply:function(){
        cyravik.logic.UiAccessController.standardButtonSetter(this,this.itemName);
    },
});
cyravik.logic.UiAccessController.plugins.push({
    itemName:'menuActionPluginFibudocClientPluginDvImport',
    enabled:true,
    visible:true,
    calculate:function(){
        this.visible=true;
        this.enabled=true;
    },
    apply:function(){
        cyravik.logic.UiAccessController.standardButtonSetter(this,this.itemName);
    },
});";
        #endregion Properties

        #region Methods
        /// <summary>
        /// Gets/sets the instance of IClientPluginHost that provides an interface to the application framework.
        /// </summary>
        /// <remarks>
        /// The instance of <see cref="T:cyravik.Contract.Plugins.ClientPlugin.IClientPluginHost"/> provided through this property
        /// is guaranteed to not be null.
        /// </remarks>
        public IClientPluginHost ClientPluginHost { get; set; }
        /// <summary>
        /// Wird bei Start der Anwendung aufgerufen. Achtung! Zu diesem Zeitpunkt ist noch keine Datenverbindung verfügbar, die UI ist noch nicht gestartet.
        /// </summary>
        /// <remarks>
        /// Die Fibu-DOC-Schnittstelle für DrateLor nutzt die InitPlugin-Methode nur um sich an gewisse Upload-Events zu registrieren,
        /// andere Aufgaben ist nicht vorgesehen.
        /// </remarks>
        public void InitPlugin()
        {
             
            ClientPluginHost.Log.Info("Initialisation of plugin dratelor.fibudoc.ClientPlugin");
            // Subscribed here because the upload event can fire before the UI starts; the handler
            // filters on the "dvImport" route itself.
            ClientPluginHost.ServiceExtensionFileUploadFinshed += OnServiceExtensionFileUploadFinished;
        }
        /// <summary>
        /// Wird beim start der UI aufgerufen. Die Datenbankverbindung ist verfügbar.
        /// </summary>
        public void InitUI()
        {
            // prüfen ob der fibu-doc Upload-Eintrag auch in der Datenbank existiert (somit wurde die Erweiterung vom Administrator aktiviert)
            if (ClientPluginHost.ServiceExtensionUploadRoutes.Exists(x => x.ServiceExtensionName == "dratelor.fibudoc.ServiceExtension"))
            {
                ClientPluginHost.Log.Info("Initialisation of user interface of dratelor.fibudoc.ClientPlugin");
                ClientPluginHost.CreateMainTab("fibu-doc");
            }
            
        }

        /// <summary>
        /// Gets JavaScript function that will be executed after the UI had been initialized.
        /// </summary>
        /// <remarks>
        /// <para>If this does not return <see langword="null"/> and not <see cref="F:System.String.Empty"/> the client calls
        /// JsMethodContainer.loadScript with the return value of this method.</para>
        /// </remarks>
        public string InitJavascript 
        {
            get
            {
                // Same check as InitUI, so the buttons are only injected when the extension is
                // active.
                if (ClientPluginHost.ServiceExtensionUploadRoutes.Exists(x => x.ServiceExtensionName == "dratelor.fibudoc.ServiceExtension"))
                {
                    // The buttons must exist before their access entries are registered, hence
                    // this order.
                    return _javascriptCreateRibbonButtons + _javascriptRegisterActions;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Wird von ausserhalb zum Plugin aufgerufen, z.B. von einem Javascript
        /// </summary>
        /// <param name="objects">Liste mit diversen Objekten, welche mitgesendet wurden</param>
        /// <param name="data">String der ein Verb beinhaltet (nur wenn im Javascript auch sendData:true gesetzt ist!</param>

        public void Run(List<dtoObjectsBase> objects, string data)
        {
            // data must not be null here; Equals on a null string throws.
            if(data.Equals("scan",StringComparison.InvariantCultureIgnoreCase))
            {
                // The route may be null when no "Barcode" route is configured; it is passed on as
                // is.
                dtoServiceextensionuploadroute uploadRoute = ClientPluginHost.ServiceExtensionUploadRoutes.FirstOrDefault(x => x.ServiceExtensionName.Equals("dratelor.fibudoc.ServiceExtension",StringComparison.CurrentCultureIgnoreCase) && x.UploadRoute.Equals("Barcode", StringComparison.CurrentCultureIgnoreCase));
                ClientPluginHost.ShowScanWindow("SERVICEEXTENSION", null,uploadRoute);
                return;
            }
            if(data.Equals("dvImport",StringComparison.InvariantCultureIgnoreCase))
            {
                // This route is looked up but not used below.
                var route=ClientPluginHost.ServiceExtensionUploadRoutes.FirstOrDefault(x=>x.ServiceExtensionName.Equals("dratelor.fibudoc.ServiceExtension",StringComparison.CurrentCultureIgnoreCase) && x.UploadRoute.Equals("dvImport", StringComparison.CurrentCultureIgnoreCase));
                if (_mainForm == null)
                {
                    _mainForm = new frmMain(this);
                    // Clearing the field on close lets the next click create a new window instead
                    // of showing a disposed one.
                    _mainForm.FormClosed += (s, ev) => { _mainForm = null; };
                }
                _mainForm.Show();
                return;
            }
        }
        /// <summary>
        /// Wird direkt vor Beendigung der Anwendung aufgerufen. Zu diesem Zeitpunkt kann ein Datenbankfehler nicht mehr angezeigt werden.
        /// </summary>
        public void UnInit()
        {
        }
        /// <summary>
        /// Gets the authentication configuration filter for specified authentication module parameters.
        /// </summary>
        /// <remarks>
        /// This method needs to be called only in case the plugin also implements the
        /// <see cref="T:cyravik.Contract.Plugins.AuthenticationModulePlugin.IAuthenticationModulePlugin"/> interface.
        /// </remarks>
        /// <param name="parameters">Gets the parameters that make up the authentication module instance for a
        /// specific authentication. These are returned in the <see cref="T:cyravik.Contract.Dto.dtoAuthmoduleresultvalue"/>
        /// property where the parameters are available in the <see cref="P:cyravik.Contract.Dto.dtoAuthmoduleresultvalue.AuthenticationModuleParameters"/>
        /// property.</param>
        public AuthenticationModuleConfigurationFilter GetAuthenticationConfigurationFilter(Dictionary<string, string> parameters)
        {
            // Only reached if the host treats the plugin as an authentication module.
            throw new NotImplementedException("Das fibu-doc Plugin unterstützt keine erweiterte Anmeldeverfahren");
        }
        /// <summary>
        /// Wird aufgerufen, wenn das Hochladen einer Datei über eine Service-Erweiterung abgeschlossen ist
        /// </summary>
        /// <param name="sender">Der Absender</param>
        /// <param name="e">Informationen zur Hochlade-Route, zur Datei und zum Ergebnis</param>
        public void OnServiceExtensionFileUploadFinished(object sender, ServiceExtensionFileUploadFinishedEventArgs e)
        {
            // Uploads from other extensions or routes are ignored; files on those routes are left
            // in place.
            if (e.UploadRoute.ServiceExtensionName.Equals("dratelor.fibudoc.ServiceExtension",StringComparison.InvariantCultureIgnoreCase) && e.UploadRoute.UploadRoute.Equals("dvImport", StringComparison.InvariantCultureIgnoreCase))
            {
                // löschen der Downloaddatei
                if (System.IO.File.Exists(e.Filename))
                {
                    // A failed delete is only logged, so a locked file does not stop the result
                    // from reaching the window.
                    try
                    {
                        System.IO.File.Delete(e.Filename);
                        // Logged at error level although the delete succeeded.
                        this.ClientPluginHost.Log.ErrorFormat("dratelor.fibudoc.ClientPlugin:Deleted service extension upload file {0}.", e.Filename);
                    }
                    catch (Exception)
                    {
                        this.ClientPluginHost.Log.ErrorFormat("dratelor.fibudoc.ClientPlugin:Could not delete service extension upload file {0}", e.Filename);
                    }
                }
                // ausgabe des Ergebnisses im UI
                if (_mainForm != null)
                {
                    // The event can arrive on a non-UI thread, so the form is updated through
                    // Invoke; the window must still have a handle.
                    _mainForm.Invoke((MethodInvoker)(() =>
                    {
                        // The window receives true when the upload had no error.
                        _mainForm.UploadFinished(!e.Error);
                    }));
                }
            }
        }

        /// <summary>
        /// Fills the list of authentication information values for a specified set of parameters.
        /// </summary>
        /// <remarks>
        /// This method needs to be called only in case the plugin also implements the
        /// <see cref="T:cyravik.Contract.Plugins.AutoLoginProviderPlugin.IAutoLoginProviderPlugin"/> interface.
        /// </remarks>
        /// <param name="parameters">Gets the parameters that make up the authentication module instance for a
        /// specific authentication. These are returned in the <see cref="T:cyravik.Contract.Dto.dtoAuthmoduleresultvalue"/>
        /// property where the parameters are available in the <see cref="P:cyravik.Contract.Dto.dtoAuthmoduleresultvalue.AuthenticationModuleParameters"/>
        /// property.</param>
        /// <param name="values">Initially the list of authentication information values that result from the authentication module result
        /// values. The list can be freely modified.</param>
        public void GetAutoLoginInformation(Dictionary<string, string> parameters, ref List<AuthenticationInformationValue> values)
        {
            // Only reached if the host treats the plugin as an auto-login provider.
            throw new NotImplementedException("Das fibu-doc Plugin unterstützt keine erweiterte Anmeldeverfahren");
        }
        #endregion Methods
    }
}
