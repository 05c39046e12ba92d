using System.ComponentModel;
using System.Drawing;
using AddinExpress.MSO;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace cyravik.Client.OutlookAddin {
    partial class AddinModule {
        private System.ComponentModel.IContainer components;
        private ADXRibbonTab cyravikRibbonTab;
        private ADXRibbonGroup cyravikRibbonGroupSaveToInbox;
        private ADXRibbonButton cyravikRibbonButtonSaveToInbox;
        private ImageList cyravikImageList;
        private ADXRibbonGroup cyravikRibbonGroupSaveToInboxAndImport;
        private ADXRibbonButton cyravikRibbonButtonSaveToInboxAndImport;
        private ADXRibbonTab cyravikRibbonTabSaveToCyravikMailSend;
        private ADXRibbonGroup cyravikRibbonGroupSaveToCyravikMailSend;
        public ADXRibbonCheckBox cyravikRibbonCheckBoxSaveToInbox;
        private ADXRibbonContextMenu adxRibbonContextMenuRightclickOnMail;
        private ADXRibbonMenu adxRibbonMenuRightclickOnMail;
        private ADXRibbonButton adxRibbonButtonSaveToInbox;
        private ADXRibbonButton adxRibbonButtonSaveToInboxAndImport;
        private ADXOutlookAppEvents adxOutlookAppEvents1;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.cyravikRibbonTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.cyravikRibbonGroupSaveToInbox = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.cyravikRibbonButtonSaveToInbox = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.cyravikImageList = new System.Windows.Forms.ImageList(this.components);
            this.cyravikRibbonGroupSaveToInboxAndImport = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.cyravikRibbonButtonSaveToInboxAndImport = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.cyravikRibbonTabSaveToCyravikMailSend = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.cyravikRibbonGroupSaveToCyravikMailSend = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.cyravikRibbonCheckBoxSaveToInbox = new AddinExpress.MSO.ADXRibbonCheckBox(this.components);
            this.adxRibbonContextMenuRightclickOnMail = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.adxRibbonMenuRightclickOnMail = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonButtonSaveToInbox = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButtonSaveToInboxAndImport = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxOutlookAppEvents1 = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            // 
            // cyravikRibbonTab
            // 
            this.cyravikRibbonTab.Caption = "cyravik";
            this.cyravikRibbonTab.Controls.Add(this.cyravikRibbonGroupSaveToInbox);
            this.cyravikRibbonTab.Controls.Add(this.cyravikRibbonGroupSaveToInboxAndImport);
            this.cyravikRibbonTab.Id = "adxRibbonTab_07e18f25ecfd4ab099f4eef4ef1527be";
            this.cyravikRibbonTab.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // cyravikRibbonGroupSaveToInbox
            // 
            this.cyravikRibbonGroupSaveToInbox.Controls.Add(this.cyravikRibbonButtonSaveToInbox);
            this.cyravikRibbonGroupSaveToInbox.Id = "adxRibbonGroup_46e1a5f819a64e6180798977665e6d5f";
            this.cyravikRibbonGroupSaveToInbox.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikRibbonGroupSaveToInbox.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // cyravikRibbonButtonSaveToInbox
            // 
            this.cyravikRibbonButtonSaveToInbox.Caption = Properties.resStrings.Explorer_Save;
            this.cyravikRibbonButtonSaveToInbox.Id = "adxRibbonButton_5bd6110003104473895543b6942c3118";
            this.cyravikRibbonButtonSaveToInbox.Image = 3;
            this.cyravikRibbonButtonSaveToInbox.ImageList = this.cyravikImageList;
            this.cyravikRibbonButtonSaveToInbox.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikRibbonButtonSaveToInbox.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.cyravikRibbonButtonSaveToInbox.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonXControlSizeLarge;
            this.cyravikRibbonButtonSaveToInbox.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.cyravikRibbonButtonSaveToInbox_OnClick);
            // 
            // cyravikImageList
            // 
            this.cyravikImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("cyravikImageList.ImageStream")));
            this.cyravikImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.cyravikImageList.Images.SetKeyName(0, "icon_import_16.png");
            this.cyravikImageList.Images.SetKeyName(1, "icon_import_28.png");
            this.cyravikImageList.Images.SetKeyName(2, "icon_inbox1_16.png");
            this.cyravikImageList.Images.SetKeyName(3, "icon_inbox1_28.png");
            this.cyravikImageList.Images.SetKeyName(4, "logo_cyravik_16.png");
            this.cyravikImageList.Images.SetKeyName(5, "logo_cyravik_32.png");
            this.cyravikImageList.Images.SetKeyName(6, "LOGO_16.png");
            this.cyravikImageList.Images.SetKeyName(7, "LOGO_32.png");
            // 
            // cyravikRibbonGroupSaveToInboxAndImport
            // 
            this.cyravikRibbonGroupSaveToInboxAndImport.Controls.Add(this.cyravikRibbonButtonSaveToInboxAndImport);
            this.cyravikRibbonGroupSaveToInboxAndImport.Id = "adxRibbonGroup_85011d92556c43e3aa8b469d0cf6dee6";
            this.cyravikRibbonGroupSaveToInboxAndImport.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikRibbonGroupSaveToInboxAndImport.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // cyravikRibbonButtonSaveToInboxAndImport
            // 
            this.cyravikRibbonButtonSaveToInboxAndImport.Caption = Properties.resStrings.Explorer_SaveAndImport;
            this.cyravikRibbonButtonSaveToInboxAndImport.Id = "adxRibbonButton_f342627dc61e41a3a3f35f6304520879";
            this.cyravikRibbonButtonSaveToInboxAndImport.Image = 1;
            this.cyravikRibbonButtonSaveToInboxAndImport.ImageList = this.cyravikImageList;
            this.cyravikRibbonButtonSaveToInboxAndImport.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikRibbonButtonSaveToInboxAndImport.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.cyravikRibbonButtonSaveToInboxAndImport.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonXControlSizeLarge;
            this.cyravikRibbonButtonSaveToInboxAndImport.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.cyravikRibbonButtonSaveToInboxAndImport_OnClick);
            // 
            // cyravikRibbonTabSaveToCyravikMailSend
            // 
            this.cyravikRibbonTabSaveToCyravikMailSend.Caption = "cyravik";
            this.cyravikRibbonTabSaveToCyravikMailSend.Controls.Add(this.cyravikRibbonGroupSaveToCyravikMailSend);
            this.cyravikRibbonTabSaveToCyravikMailSend.Id = "adxRibbonTab_7f1b66d577324354a9ab588babd6fb7c";
            this.cyravikRibbonTabSaveToCyravikMailSend.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            // 
            // cyravikRibbonGroupSaveToCyravikMailSend
            // 
            this.cyravikRibbonGroupSaveToCyravikMailSend.Controls.Add(this.cyravikRibbonCheckBoxSaveToInbox);
            this.cyravikRibbonGroupSaveToCyravikMailSend.Id = "adxRibbonGroup_ed44443fd07e44c3bedb493724a59556";
            this.cyravikRibbonGroupSaveToCyravikMailSend.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cyravikRibbonGroupSaveToCyravikMailSend.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            // 
            // cyravikRibbonCheckBoxSaveToInbox
            // 
            this.cyravikRibbonCheckBoxSaveToInbox.Caption = "Save copy in cyravik...";
            this.cyravikRibbonCheckBoxSaveToInbox.Id = "adxRibbonCheckBox_4dfdde77e2d045638f102044514ac528";
            this.cyravikRibbonCheckBoxSaveToInbox.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            this.cyravikRibbonCheckBoxSaveToInbox.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.cyravikRibbonCheckBoxSaveToInbox_OnClick);
            this.cyravikRibbonCheckBoxSaveToInbox.PropertyChanging += new AddinExpress.MSO.ADXRibbonPropertyChanging_EventHandler(this.cyravikRibbonCheckBoxSaveToInbox_PropertyChanging);
            // 
            // adxRibbonContextMenuRightclickOnMail
            // 
            this.adxRibbonContextMenuRightclickOnMail.ContextMenuNames.AddRange(new string[] {
            "Outlook.Explorer.ContextMenuAttachments",
            "Outlook.Explorer.ContextMenuMailItem",
            "Outlook.Mail.Read.ContextMenuAttachments",
            "Outlook.Explorer.ContextMenuMultipleItems",
            "Outlook.Appointment.ContextMenuAttachments"});
            this.adxRibbonContextMenuRightclickOnMail.Controls.Add(this.adxRibbonMenuRightclickOnMail);
            this.adxRibbonContextMenuRightclickOnMail.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment) 
            | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // adxRibbonMenuRightclickOnMail
            // 
            this.adxRibbonMenuRightclickOnMail.Caption = "cyravik";
            this.adxRibbonMenuRightclickOnMail.Controls.Add(this.adxRibbonButtonSaveToInbox);
            this.adxRibbonMenuRightclickOnMail.Controls.Add(this.adxRibbonButtonSaveToInboxAndImport);
            this.adxRibbonMenuRightclickOnMail.Id = "adxRibbonMenu_ca51baeb6c97415e92a86da0773c3490";
            this.adxRibbonMenuRightclickOnMail.Image = 4;
            this.adxRibbonMenuRightclickOnMail.ImageList = this.cyravikImageList;
            this.adxRibbonMenuRightclickOnMail.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenuRightclickOnMail.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment) 
            | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // adxRibbonButtonSaveToInbox
            // 
            this.adxRibbonButtonSaveToInbox.Caption = Properties.resStrings.Explorer_Save;
            this.adxRibbonButtonSaveToInbox.Id = "adxRibbonButton_93c6e836358c41c680e3021695b7d03b";
            this.adxRibbonButtonSaveToInbox.Image = 2;
            this.adxRibbonButtonSaveToInbox.ImageList = this.cyravikImageList;
            this.adxRibbonButtonSaveToInbox.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButtonSaveToInbox.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment) 
            | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.adxRibbonButtonSaveToInbox.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonSaveToInbox_OnClick);
            // 
            // adxRibbonButtonSaveToInboxAndImport
            // 
            this.adxRibbonButtonSaveToInboxAndImport.Caption = Properties.resStrings.Explorer_SaveAndImport;
            this.adxRibbonButtonSaveToInboxAndImport.Id = "adxRibbonButton_3914036ac1194a05b3bcbc364212a437";
            this.adxRibbonButtonSaveToInboxAndImport.Image = 0;
            this.adxRibbonButtonSaveToInboxAndImport.ImageList = this.cyravikImageList;
            this.adxRibbonButtonSaveToInboxAndImport.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButtonSaveToInboxAndImport.Ribbons = ((AddinExpress.MSO.ADXRibbons)(((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookAppointment) 
            | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.adxRibbonButtonSaveToInboxAndImport.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonSaveToInboxAndImport_OnClick);
            // 
            // adxOutlookAppEvents1
            // 
            this.adxOutlookAppEvents1.HandleEvents = ((AddinExpress.MSO.ADXOutlookAppEvents.HandledOutlookEvents)(resources.GetObject("adxOutlookAppEvents1.HandleEvents")));
            this.adxOutlookAppEvents1.ItemLoad += new AddinExpress.MSO.ADXOlItem_EventHandler(this.chkInspector_Save_GetPressed);
            // 
            // AddinModule
            // 
            this.AddinName = "cyravik.Client.OutlookAddin";
            this.DisplayAlerts = false;
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);
        }
    }
}
