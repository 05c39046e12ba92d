/*
 * Drives the scan window as a Caliburn.Micro screen. It keeps the page thumbnail list and runs
 * scanning, opening, deleting, rotating, validating and importing as coroutines. Each coroutine
 * yields an AbstractBackgroundWork built from lambdas for the work, the completion, the failure
 * and the progress, then raises property-change notifications for buttons and status text. The
 * import mode, button label and window title depend on the static
 * RemotableScanModule.ScanModuleConfiguration, the selected parent object and the
 * service-extension upload route. ToggleSelectedPagesCountBadgeAndButtonActivation recounts the
 * selection after most operations and can switch the mode. A finished import raises
 * OnImportDocument, and failures are reported through OnLog.
 */
using Caliburn.Micro;
using cyravik.Client.ScanModule.Helpers;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModule.Properties;
using cyravik.Client.ScanModule.Workers;
using cyravik.Client.ScanModuleCommon;
using cyravik.Contract.Configuration.AutoProfiler;
using cyravik.Contract.Dto;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Text;

namespace cyravik.Client.ScanModule.ViewModels
{
	/// <summary>
	/// Exported through MEF under its own type, so the container builds it through the importing
	/// constructor below.
	/// </summary>
	[Export(typeof(MainWindowViewModel))]
	public class MainWindowViewModel : Screen
	{
		/// <summary>
		/// Set to false while a scan, file open or device dialog runs and back to true afterwards.
		/// Being an auto-property, it raises no notification itself, so every writer notifies by
		/// hand.
		/// </summary>
		public bool CanPressSourceButtons { get; private set; }

		/// <summary>
		/// True only while at least one page is selected, as computed by the recount. The delete,
		/// rotate, validate and import methods set it to false while their work runs.
		/// </summary>
		public bool CanPressActionButtons { get; private set; }

		/// <summary>
		/// Always recomputed from the configuration, the validation flag and the current selection.
		/// The setter discards its value, so only a NotifyOfPropertyChange on this name makes
		/// bindings re-read it.
		/// </summary>
		public bool CanPressImportButton
		{
			get
			{
				bool switchCanPressImportButton = false;

				//Wenn Validieren ohne Issues zwingend ist, prüfe ob alle Seiten validiert sind
				if (RemotableScanModule.ScanModuleConfiguration != null && RemotableScanModule.ScanModuleConfiguration.AllowImportOnlyAfterCheck)
				{
					// With the check made mandatory, both conditions must hold: the last
					// validation succeeded and at least one page is selected.
					switchCanPressImportButton = AllPagesAreValidated && CanPressActionButtons;
				}
				else
				{
					switchCanPressImportButton = CanPressActionButtons;

					if (RemotableScanModule.ScanModuleConfiguration != null)
					{
						//Wenn eine Seite in der Auswahl Fehler hat, dann muss die Seite zuerst revalidiert werden
						if (ThumbnailList.Count(p => p.HasErrors && p.IsSelected) > 0 && ThumbnailList.Count(p => p.IsSelected && !p.HasErrors) > 0)
						{
							switchCanPressImportButton = false;
						}
					}
				}
				return switchCanPressImportButton;
			}

			set
			{
			}
		}

		/// <summary>
		/// Bound to the import format menu; every menu handler closes it again.
		/// </summary>
		public bool IsImportFormatMenuOpen { get; set; }

		/// <summary>
		/// Taken from the PDF flag of AllowedOutputFormats. Without a configuration, both formats
		/// are offered.
		/// </summary>
		public bool IsPdfFormatAvailable { get; set; }

		public bool IsTifFormatAvailable { get; set; }

		/// <summary>
		/// Reports whether the inbox entry may be offered. _baseImportMode becomes ServiceExtension
		/// only in mnuImportAsPdfIntoInboxClicked, so after switching to the inbox the entry stays
		/// offered.
		/// </summary>
		public bool AllowInboxImport
		{
			get
			{
				return _baseImportMode == ImportMode.ServiceExtension || CurrentImportMode == ImportMode.ServiceExtension;
			}
		}

		/// <summary>
		/// Import button label saved when switching to the inbox; the PDF and TIF menu handlers
		/// restore it.
		/// </summary>
		private string _baseCommandText;

		/// <summary>
		/// Main window owner captured at the start of btnScan and put back once scanning ends.
		/// </summary>
		private Window _defaultOwner;

		/// <summary>
		/// Fallback title; SetWindowTitle uses it for every mode and parent combination it does not
		/// handle.
		/// </summary>
		private string _windowTitle = null;

		private string _commandText = Resources.btnImport;

		[ImportingConstructor]
		public MainWindowViewModel(IWindowManager windowManager)
		{
			// Every dialog of this view model (delete question, validation result, close
			// confirmation, settings) is shown through this window manager.
			_windowManager = windowManager;

			// The window starts with the stored setting; btnSettings can change it later.
			AlwaysInForeground = SettingsHelper.CurrentSettings.AlwaysInForeground;
			CanPressSourceButtons = true;
			ThumbnailList = new BindableCollection<SinglePage>();
			_windowTitle = Resources.MainWindowDisplayName;
			// Publishes this instance through the static module, so code holding
			// RemotableScanModule can reach the window.
			RemotableScanModule.CurrentMainWindowViewModel = this;
			CurrentImportImageSource = "..\\Icons\\thumb_pdf_32.png";
			// PDF is preselected; the check below may switch to TIF.
			_selectedOutputFormat = ScanModuleConfiguration.OutputFormat.PDF;
			if (RemotableScanModule.ScanModuleConfiguration != null)
			{
				if (!string.IsNullOrEmpty(RemotableScanModule.ScanModuleConfiguration.WindowTitle))
				{
					_windowTitle = RemotableScanModule.ScanModuleConfiguration.WindowTitle;
				}

				// The output format is a flag set. For example, a value holding only the TIF flag
				// yields IsPdfFormatAvailable false and IsTifFormatAvailable true.
				var format = RemotableScanModule.ScanModuleConfiguration.AllowedOutputFormats;
				IsPdfFormatAvailable = format.HasFlag(ScanModuleConfiguration.OutputFormat.PDF);
				IsTifFormatAvailable = format.HasFlag(ScanModuleConfiguration.OutputFormat.TIF);
			}
			else
			{
				IsTifFormatAvailable = IsPdfFormatAvailable = true;
			}
			// When only TIF output is allowed, TIF is preselected through the menu handler. At
			// this point the base mode is still Create, so only the format and icon change.
			if (IsTifFormatAvailable && !IsPdfFormatAvailable)
				mnuImportAsTifClicked();

			// DisplayName is the title Caliburn shows on the window. SetWindowTitle overwrites it
			// whenever the mode or parent object changes.
			DisplayName = _windowTitle;
		}

		/// <summary>
		/// Backing field for the status line. Its setter raises no notification.
		/// </summary>
		private string _infoMessage;

		private IWindowManager _windowManager = null;

		/// <summary>
		/// Shown only while barcode settings are present; the CurrentBarcodeSettings setter drives
		/// it.
		/// </summary>
		public bool ShowValidateButton
		{
			get
			{
				return _showValidateButton;
			}

			set
			{
				_showValidateButton = value;
				NotifyOfPropertyChange(() => ShowValidateButton);
			}
		}

		/// <summary>
		/// Label of the import button. It switches between Resources.btnImport, the configured
		/// CommandText for barcode routing, and Resources.Inbox.
		/// </summary>
		public string CommandText
		{
			get
			{
				return _commandText;
			}

			set
			{
				_commandText = value;
				NotifyOfPropertyChange(() => CommandText);
			}
		}

		/// <summary>
		/// The page collection is handed to every worker. All selection, deletion, rotation, import
		/// and renumbering act on it.
		/// </summary>
		public BindableCollection<SinglePage> ThumbnailList
		{
			get
			{
				return _thumbnailList;
			}

			set
			{
				_thumbnailList = value;
				NotifyOfPropertyChange(() => ThumbnailList);
			}
		}

		/// <summary>
		/// Assigning raises no change event. Callers follow each assignment with
		/// NotifyOfPropertyChange(() =&gt; InfoMessage).
		/// </summary>
		public string InfoMessage
		{
			get
			{
				return _infoMessage;
			}

			set
			{
				_infoMessage = value;
			}
		}

		/// <summary>
		/// Progress bar state shared by file opening, validation and the external-operation
		/// methods. All of these auto-properties need explicit notifications.
		/// </summary>
		public bool PageProgressVisible { get; set; }

		public int CurrentPageInBatch { get; set; }

		public int TotalPagesInBatch { get; set; }

		public string BadgeText { get; set; }

		public bool ShowActionBadge { get; set; }

		/// <summary>
		/// Path of the large image for the selected thumbnail, or an empty string when nothing is
		/// selected.
		/// </summary>
		public string CurrentPageSource { get; set; }

		public string CurrentImportImageSource { get; set; }

		private SinglePage _selectedThumbnail = null;

		/// <summary>
		/// Format passed to ImportPagesWorker. It is set only by the three menu handlers and by the
		/// constructor.
		/// </summary>
		private ScanModuleConfiguration.OutputFormat _selectedOutputFormat = ScanModuleConfiguration.OutputFormat.None;

		private ParentObject _selectedParentObject = null;

		/// <summary>
		/// Backing field of CurrentImportMode. It is read directly here but written only through
		/// the property setter.
		/// </summary>
		private ImportMode _currentImportMode = ImportMode.Create;

		private BarcodeParserSettings _currentBarcodeSettings = null;

		/// <summary>
		/// Remembers the ServiceExtension mode while the user has temporarily picked the inbox. The
		/// PDF and TIF handlers use it to return.
		/// </summary>
		private ImportMode _baseImportMode = ImportMode.Create;

		/// <summary>
		/// The assignment is ignored unless the configuration allows changing the parent object. An
		/// accepted value also refreshes the window title.
		/// </summary>
		public ParentObject SelectedParentObject
		{
			get
			{
				return _selectedParentObject;
			}

			set
			{
				if (RemotableScanModule.ScanModuleConfiguration.AllowChangingParentObject)
				{
					_selectedParentObject = value;
					SetWindowTitle();
				}
			}
		}

		public BarcodeParserSettings CurrentBarcodeSettings
		{
			get
			{
				return _currentBarcodeSettings;
			}

			// A null value hides the validate button and any other value shows it. Each assignment
			// is logged with the resulting visibility.
			set
			{
				_currentBarcodeSettings = value;
				if (_currentBarcodeSettings == null)
				{
					ShowValidateButton = false;
				}
				else
				{
					ShowValidateButton = true;
				}

				var sLog = "CurrentBarcodeSettings[SET]:ShowValidateButton=" + ShowValidateButton.ToString();

				OnLog?.Invoke(new LogEventArgs { Mode = ScanModuleCommon.LogMode.Info, Message = sLog });
			}
		}

		public ImportMode CurrentImportMode
		{
			get
			{
				return _currentImportMode;
			}
			set
			{
				// Without a parent object the mode falls back to Create first. The requested
				// value is taken only when the configuration allows changing the parent object or
				// uses barcode routing. With no configuration the mode can therefore only stay or
				// fall back.
				if (_selectedParentObject == null)
				{
					_currentImportMode = ImportMode.Create;
				}

				if (RemotableScanModule.ScanModuleConfiguration != null && (RemotableScanModule.ScanModuleConfiguration.AllowChangingParentObject || RemotableScanModule.ScanModuleConfiguration.ImportMode == ImportMode.ServiceExtension))
				{
					_currentImportMode = value;
				}

				// The log holds both the stored mode and the requested value, so a rejected
				// request shows up as two different names.
				var sLog = "CurrentImportMode[SET]:CurrentImportMode=" + _currentImportMode.ToString() + " ;value=" + value.ToString() + " ;";

				OnLog?.Invoke(new LogEventArgs { Mode = ScanModuleCommon.LogMode.Info, Message = sLog });

				SetWindowTitle();
			}
		}

		/// <summary>
		/// Builds DisplayName from the mode. For example, NewVersion with parent "Report" and ID 17
		/// gives " &lt;new-version text&gt; Report (ID: 17)" with a leading space. Inbox gives only
		/// the inbox text, and ServiceExtension gives the configured window title. Create or
		/// NewVersion without a parent falls back to _windowTitle.
		/// </summary>
		private void SetWindowTitle()
		{
			var title = string.Empty;
			var format = " {0} {1} (ID: {2})";

			if (CurrentImportMode == ImportMode.Inbox)
			{
				format = " {0}";
				title += string.Format(format, Resources.titleScanToInbox);
			}
			else if (CurrentImportMode == ImportMode.ServiceExtension)
			{
				title = RemotableScanModule.ScanModuleConfiguration.WindowTitle;
			}
			else if (CurrentImportMode == ImportMode.NewVersion && _selectedParentObject != null)
			{
				title += string.Format(format, Resources.titltScanNewVersion, _selectedParentObject.ObjectName, _selectedParentObject.ObjectId);
			}
			else if (CurrentImportMode == ImportMode.Create && _selectedParentObject != null)
			{
				title += string.Format(format, Resources.titleScanToFolder, _selectedParentObject.ObjectName, _selectedParentObject.ObjectId);
			}
			else
			{
				title = _windowTitle;
			}


			DisplayName = title;
		}

		/// <summary>
		/// A route with BarcodeObjecttype greater than zero turns on the barcode search during
		/// validation and the mode switching in the recount.
		/// </summary>
		public dtoServiceextensionuploadroute CurrentServiceExtensionUploadRoute { get; set; }

		public SinglePage SelectedThumbnail
		{
			get
			{
				return _selectedThumbnail;
			}
			set
			{
				// Acts only on a real change. The preview path follows the new thumbnail and is
				// cleared when the selection becomes null.
				if (_selectedThumbnail != value)
				{
					_selectedThumbnail = value;
					NotifyOfPropertyChange(() => SelectedThumbnail);
					if (_selectedThumbnail != null)
					{
						CurrentPageSource = _selectedThumbnail.LargeImageFile;
					}
					else
					{
						CurrentPageSource = "";
					}
					NotifyOfPropertyChange(() => CurrentPageSource);
				}
			}
		}

		public IEnumerable<IResult> btnSelectAll()
		{
			return ToggleThumbnailSelection(true);
		}

		public IEnumerable<IResult> btnUnSelectAll()
		{
			return ToggleThumbnailSelection(false);
		}

		/// <summary>
		/// Selects or clears every page inside background work, then recounts the selection. The
		/// collection change notification is raised only afterwards.
		/// </summary>
		private IEnumerable<IResult> ToggleThumbnailSelection(bool selected)
		{
			yield return new AbstractBackgroundWork(
				bw =>
				{
					foreach (var p in ThumbnailList)
					{
						p.IsSelected = selected;
					}
					ToggleSelectedPagesCountBadgeAndButtonActivation();
				},
				() =>
				{
					NotifyOfPropertyChange(() => ThumbnailList);
				},
				exception => { },
				progressEventArgs => { });
		}

		/// <summary>
		/// Each checkbox change triggers a full recount of the selection.
		/// </summary>
		public void CheckboxCheckedChanged(RoutedEventArgs e)
		{
			ToggleSelectedPagesCountBadgeAndButtonActivation();
		}

		/// <summary>
		/// Set to true while delete and import work runs; their completion callbacks clear it.
		/// </summary>
		internal bool IgnoreThumbnailSelectionChangedEvent { get; private set; }

		public void ThumbnailSelectionChanged(SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Counts the selected pages, the selected documents and the selected pages with errors in
		/// one pass. From these it sets the status text, the badge and the action buttons. When a
		/// barcode route is active in ServiceExtension configuration, it also chooses between
		/// barcode routing and the previous mode.
		/// </summary>
		internal void ToggleSelectedPagesCountBadgeAndButtonActivation()
		{
			var iCountSelectedPages = 0;
			var iCountSelectedDocuments = 0;
			var iCountPageErrors = 0;
			foreach (var thumb in ThumbnailList)
			{
				if (thumb.IsSelected)
				{
					iCountSelectedPages++;
					// A document is counted once, through its first page, however many of its
					// pages are selected.
					if (thumb.IsDocumentPage && thumb.IsFirstDocumentPage)
					{
						iCountSelectedDocuments++;
					}
					if (thumb.HasErrors)
					{
						iCountPageErrors++;
					}
				}
			}

			// One selected page gives the singular text; for example, 3 pages give the plural text
			// formatted with 3. Zero pages clear the text and disable the actions.
			if (iCountSelectedPages == 1)
			{
				InfoMessage = Resources.InfoMessage_1PageSelected;
				ShowActionBadge = true;
				CanPressActionButtons = true;
			}
			else if (iCountSelectedPages > 1)
			{
				InfoMessage = string.Format(Resources.InfoMessage_MultiplePagesSelected, iCountSelectedPages);
				ShowActionBadge = true;
				CanPressActionButtons = true;
			}
			else
			{
				InfoMessage = string.Empty;
				ShowActionBadge = false;
				CanPressActionButtons = false;
			}

			//Switches between import mode standardImport and ToBarcodeRoute based on barcode in all pages undependet of selection
			if (CurrentServiceExtensionUploadRoute != null && CurrentServiceExtensionUploadRoute.BarcodeObjecttype > 0)
			{
				if (RemotableScanModule.ScanModuleConfiguration.ImportMode == ImportMode.ServiceExtension)
				{
					// When every selected page has errors (for example 2 of 2), routing by barcode
					// is dropped and the previous mode comes back. With no selection, or with at
					// least one clean page, the else branch forces ServiceExtension.
					if (iCountPageErrors == iCountSelectedPages && iCountSelectedPages > 0)
					{
						// The flag is reopened first, so the SelectedParentObject setter accepts
						// values again while routing by barcode is off.
						RemotableScanModule.ScanModuleConfiguration.AllowChangingParentObject = true;
						CurrentImportMode = _lastImportMode;
						// The mode setter already falls back to Create when there is no parent.
						// Here a missing parent sends the pages to the inbox instead.
						if (SelectedParentObject == null)
						{
							CurrentImportMode = ImportMode.Inbox;
						}
						CommandText = Resources.btnImport;
					}
					else
					{
						RemotableScanModule.ScanModuleConfiguration.AllowChangingParentObject = false;
						// Only a non-routing mode is remembered. Repeated recounts in routing mode
						// therefore never overwrite _lastImportMode with ServiceExtension.
						if (CurrentImportMode != ImportMode.ServiceExtension) _lastImportMode = CurrentImportMode;
						CurrentImportMode = ImportMode.ServiceExtension;
						CommandText = RemotableScanModule.ScanModuleConfiguration.CommandText;
					}
				}
			}

			// The document suffix is added only when a page text exists. For example, 4 pages
			// forming 2 documents give the plural page text followed by the plural document text.
			if (!string.IsNullOrEmpty(InfoMessage) && iCountSelectedDocuments > 0)
			{
				if (iCountSelectedDocuments == 1)
				{
					InfoMessage += Resources.InfoMessage_1DocumentSelected;
				}
				else
				{
					InfoMessage += string.Format(Resources.InfoMessage_MultipleDocumentsSelected, iCountSelectedDocuments);
				}
			}

			NotifyOfPropertyChange(() => InfoMessage);
			// The badge mirrors the status text. CanPressImportButton is notified last because its
			// getter reads CanPressActionButtons, which was set above.
			BadgeText = InfoMessage;
			NotifyOfPropertyChange(() => BadgeText);
			NotifyOfPropertyChange(() => ShowActionBadge);
			NotifyOfPropertyChange(() => CanPressActionButtons);
			NotifyOfPropertyChange(() => CanPressImportButton);
		}

		/// <summary>
		/// Looks up a method named Activate on the view's runtime type through reflection. On the
		/// UI thread it restores the window from its minimized state and calls that method. It also
		/// re-raises ShowValidateButton.
		/// </summary>
		public void BringToFront()
		{
			var view = GetView();
			var focus = view.GetType().GetMethod("Activate");
			Execute.OnUIThread(() =>
			{
				Application.Current.MainWindow.WindowState = WindowState.Normal;
				focus.Invoke(view, null);
				NotifyOfPropertyChange(() => ShowValidateButton);

			});
		}

		/// <summary>
		/// Minimizes the main window, but only when the AlwaysInForeground setting is on. Any
		/// failure is swallowed.
		/// </summary>
		public void SendToBack()
		{
			var view = GetView();
			var focus = view.GetType().GetMethod("Activate");
			Execute.OnUIThread(() =>
			{
				if (SettingsHelper.CurrentSettings.AlwaysInForeground)
				{
					try
					{
						Application.Current.MainWindow.WindowState = WindowState.Minimized;
					}
					catch (Exception)
					{
					}
				}
			});
		}

		/// <summary>
		/// Disables the source buttons while the device selection dialog runs and enables them
		/// again when the coroutine resumes after that result.
		/// </summary>
		public IEnumerable<IResult> btnSelectSource()
		{
			CanPressSourceButtons = false;
			NotifyOfPropertyChange(() => CanPressSourceButtons);

			yield return ScanWorker.ShowDeviceSelectionDialog();

			CanPressSourceButtons = true;
			NotifyOfPropertyChange(() => CanPressSourceButtons);
		}

		/// <summary>
		/// Saves the window owner, clears the validation flag and starts the scanner. It then pulls
		/// pages until the scanner reports no more. Afterwards it reports the page counts, restores
		/// the owner and topmost state, and brings the window forward.
		/// </summary>
		public IEnumerable<IResult> btnScan()
		{
			_defaultOwner = Application.Current.MainWindow.Owner;

			CanPressSourceButtons = false;
			NotifyOfPropertyChange(() => CanPressSourceButtons);

			AllPagesAreValidated = false;
			NotifyOfPropertyChange(() => AllPagesAreValidated);

			yield return ScanWorker.StartScanning();

			// With ScanInMainThread, pages are acquired in this coroutine without a background
			// worker, so no per-page progress is reported.
			if (SettingsHelper.CurrentSettings.ScanInMainThread)
			{
				while (ScanWorker.CanAcquireNextPage)
				{
					ScanWorker.AcquireNextPage(null);
				}
				if (ScanWorker.ScanWasCanceled)
				{
					InfoMessage = string.Format(Resources.InfoMessage_ScanCanceled);
				}
				else
				{
					InfoMessage = string.Format(Resources.InfoMessage_ScanFinished, ScanWorker.ScannedPageCounter);
					if (ScanWorker.EmptyPageCounter > 0)
					{
						// Empty pages are appended to the finished text; for example, 12 scanned
						// pages with 2 empty ones give the finished text followed by " / " and the
						// empty-page text with 2.
						InfoMessage += string.Format(" / " + Resources.InfoMessage_EmptyPages, ScanWorker.EmptyPageCounter);
					}
				}

				if (AlwaysInForeground)
				{
					// The value stays true, but the property setter raises the change again so
					// bindings re-apply it.
					_alwaysInForeground = false;
					AlwaysInForeground = true;

					Execute.OnUIThread(() =>
					{
						try
						{
							// Clearing Topmost, restoring the owner captured before scanning and
							// setting Topmost again puts the window back on top. Errors are
							// ignored.
							var currWin = Application.Current.MainWindow;
							currWin.Topmost = false;
							currWin.Owner = _defaultOwner;
							currWin.Topmost = true;
						}
						catch (Exception)
						{
						}
					});
				}


				BringToFront();
				NotifyOfPropertyChange(() => InfoMessage);
			}
			else
			{
				// On the background path, pages are acquired with the worker, so the progress
				// callback can show each added page.
				yield return new AbstractBackgroundWork(
				bw =>
				{
					while (ScanWorker.CanAcquireNextPage)
					{
						ScanWorker.AcquireNextPage(bw);
					}
				},
				() =>
				{
					if (ScanWorker.ScanWasCanceled)
					{
						InfoMessage = string.Format(Resources.InfoMessage_ScanCanceled);
					}
					else
					{
						InfoMessage = string.Format(Resources.InfoMessage_ScanFinished, ScanWorker.ScannedPageCounter);
						if (ScanWorker.EmptyPageCounter > 0)
						{
							InfoMessage += string.Format(" / " + Resources.InfoMessage_EmptyPages, ScanWorker.EmptyPageCounter);
						}
					}
					if (AlwaysInForeground)
					{
						_alwaysInForeground = false;
						AlwaysInForeground = true;

						Execute.OnUIThread(() =>
						{
							try
							{
								var currWin = Application.Current.MainWindow;
								currWin.Topmost = false;
								currWin.Owner = _defaultOwner;
								currWin.Topmost = true;
							}
							catch (Exception)
							{
							}
						});
					}



					BringToFront();
					NotifyOfPropertyChange(() => InfoMessage);
				},
				exception =>
				{
					// The scan error is shown, logged and followed by the same foreground
					// restoration as a successful scan.
					InfoMessage = string.Format(Resources.InfoMessage_ScanError, exception.Message);
					NotifyOfPropertyChange(() => InfoMessage);
					if (OnLog != null)
					{
						OnLog(new LogEventArgs { Exception = exception, Message = InfoMessage, Mode = ScanModuleCommon.LogMode.Error });
					}

					if (AlwaysInForeground)
					{
						_alwaysInForeground = false;
						AlwaysInForeground = true;

						Execute.OnUIThread(() =>
						{
							try
							{
								var currWin = Application.Current.MainWindow;
								currWin.Topmost = false;
								currWin.Owner = _defaultOwner;
								currWin.Topmost = true;
							}
							catch (Exception)
							{
							}
						});
					}
					BringToFront();
				},
				progressEventArgs =>
				{
					if (progressEventArgs.UserState is BatchPageEventArgs args)
					{
						InfoMessage = string.Format(Resources.InfoMessage_AddedPage, args.PageCounter);
						NotifyOfPropertyChange(() => InfoMessage);
					}
				});
			}


			// Runs once the yielded scan work has completed, and re-enables scanning and opening.
			CanPressSourceButtons = true;
			NotifyOfPropertyChange(() => CanPressSourceButtons);
		}

		/// <summary>
		/// Opens PDF and TIF files into the thumbnail list, either from the names given or from a
		/// multi-select file dialog. It then offers to delete the source files. Other extensions
		/// are skipped without a message. A cancelled dialog, or a single empty name, ends the
		/// coroutine with the buttons re-enabled.
		/// </summary>
		public IEnumerable<IResult> btnOpen(string[] filenames = null, bool deleteSourceFiles = false)
		{
			CanPressSourceButtons = false;
			NotifyOfPropertyChange(() => CanPressSourceButtons);

			AllPagesAreValidated = false;
			NotifyOfPropertyChange(() => AllPagesAreValidated);

			InfoMessage = string.Empty;
			NotifyOfPropertyChange(() => InfoMessage);

			// Declared outside the lambda and reused for each file in turn.
			FileInfo fiOpenFile = null;

			if (filenames == null || filenames.Count() == 0)
			{
				var ofd = new OpenFileDialog();
				ofd.CheckFileExists = true;
				ofd.Filter = Resources.OpenFileDialog_Filter;
				ofd.Multiselect = true;
				var result = ofd.ShowDialog();
				if (!result.HasValue || !result.Value)
				{
					CanPressSourceButtons = true;
					NotifyOfPropertyChange(() => CanPressSourceButtons);
					yield break;
				}
				filenames = ofd.FileNames;
			}

			// A one-element array holding an empty name counts as nothing to open.
			if (filenames != null && filenames.Count() == 1 && string.IsNullOrEmpty(filenames[0]))
			{
				CanPressSourceButtons = true;
				NotifyOfPropertyChange(() => CanPressSourceButtons);
				yield break;
			}

			yield return new AbstractBackgroundWork(
				bw =>
				{
					foreach (var filename in filenames)
					{
						fiOpenFile = new FileInfo(filename);
						// The extension is compared in lower case, so "scan.PDF" and "scan.TIFF"
						// are recognised.
						switch (fiOpenFile.Extension.ToLower())
						{
							case ".pdf":
								{
									var worker = new OpenPdfWorker(bw, fiOpenFile, ThumbnailList);
									worker.OpenPdfFile();
								}
								break;
							case ".tif":
							case ".tiff":
								{
									var worker = new OpenTifWorker(bw, fiOpenFile, ThumbnailList);
									worker.OpenTif();
								}
								break;
						}
					}

					AllPagesAreValidated = false;
					// New pages invalidate an earlier validation, so the import button state is
					// recomputed.
					NotifyOfPropertyChange(() => CanPressImportButton);

				},
				() =>
				{
					bool? result = null;

					// AddFiles can pass deleteSourceFiles to delete without asking.
					if (deleteSourceFiles)
					{
						result = true;
					}
					else
					{
						// The question names the count when several files were opened, for example
						// 3, and uses the single-file text otherwise.
						var model = new MessageBoxViewModel(filenames.Count() > 1 ? string.Format(Resources.DeleteSourceFilesQuestion, filenames.Count()) : Resources.DeleteSourceFileQuestion, Resources.DeleteSourceFileTitle, Resources.Yes, Resources.No, MessageBoxType.Question);
						result = _windowManager.ShowDialog(model, null, null);
					}
					if (result.HasValue && result.Value)
					{
						bool cannotDelete;
						foreach (var filename in filenames)
						{
							cannotDelete = false;
							// Each file is retried until TryFileDelete succeeds or the user picks
							// the second button, which skips that file.
							do
							{
								try
								{
									FileSystemHelper.TryFileDelete(filename);
								}
								catch (Exception)
								{
									cannotDelete = true;
									var model = new MessageBoxViewModel(string.Format("Die Datei {0} kan nicht gelöscht werden. Bitte stellen Sie sicher, dass Sie in keinem anderen Programm geöffnet ist.", Path.GetFileName(filename)), Resources.DeleteSourceFileTitle, "Wiederholen", "Überspringen", MessageBoxType.Warn);
									var retryResult = _windowManager.ShowDialog(model, null, null);
									if (retryResult.HasValue && retryResult.Value)
									{
										cannotDelete = true;
									}
									else
									{
										cannotDelete = false;
									}
								}
							}
							while (cannotDelete);
						}
					}
					CanPressSourceButtons = true;
					NotifyOfPropertyChange(() => CanPressSourceButtons);
					InfoMessage = Resources.InfoMessage_FinishedAddingFile;
					PageProgressVisible = false;
					NotifyOfPropertyChange(() => PageProgressVisible);
					NotifyOfPropertyChange(() => InfoMessage);

				},
				exception =>
				{
					InfoMessage = exception.Message;
					NotifyOfPropertyChange(() => InfoMessage);
					CanPressSourceButtons = true;
					NotifyOfPropertyChange(() => CanPressSourceButtons);
					PageProgressVisible = false;
					NotifyOfPropertyChange(() => PageProgressVisible);
					if (OnLog != null)
					{
						OnLog(new LogEventArgs { Exception = exception, Message = InfoMessage, Mode = ScanModuleCommon.LogMode.Error });
					}
				},
				progressEventArgs =>
				{
					if (progressEventArgs.UserState is BatchPageEventArgs args)
					{
						InfoMessage = string.Format(Resources.InfoMessage_AddingPageNOfM, args.PageCounter, args.TotalPages);
						NotifyOfPropertyChange(() => InfoMessage);
						PageProgressVisible = true;
						NotifyOfPropertyChange(() => PageProgressVisible);
						CurrentPageInBatch = args.PageCounter;
						NotifyOfPropertyChange(() => CurrentPageInBatch);
						TotalPagesInBatch = args.TotalPages;
						NotifyOfPropertyChange(() => TotalPagesInBatch);
					}
				});
			CanPressSourceButtons = true;
			NotifyOfPropertyChange(() => CanPressSourceButtons);
			yield return null;
		}

		/// <summary>
		/// Initialised from the stored setting. Every assignment notifies, even when the value is
		/// unchanged.
		/// </summary>
		public bool AlwaysInForeground
		{
			get
			{
				return _alwaysInForeground;
			}
			set
			{
				_alwaysInForeground = value;
				NotifyOfPropertyChange(() => AlwaysInForeground);
			}
		}

		/// <summary>
		/// Deletes the selected pages through DeletePagesWorker and renumbers the rest. The action
		/// buttons stay disabled after completion until the next recount, since the deleted pages
		/// were the selection.
		/// </summary>
		public IEnumerable<IResult> btnDelete()
		{
			CanPressActionButtons = false;
			NotifyOfPropertyChange(() => CanPressActionButtons);
			NotifyOfPropertyChange(() => CanPressImportButton);

			IgnoreThumbnailSelectionChangedEvent = true;
			yield return new AbstractBackgroundWork(
				bw =>
				{
					var worker = new DeletePagesWorker(bw, ThumbnailList);
					worker.DeleteSelectedPages();
				},
				() =>
				{
					IgnoreThumbnailSelectionChangedEvent = false;
					ReNumberPages();
					InfoMessage = Resources.InfoMessage_DeletedSuccessfully;
					NotifyOfPropertyChange(() => InfoMessage);
					NotifyOfPropertyChange(() => ThumbnailList);
				},
				exception =>
				{
					InfoMessage = string.Format(Resources.InfoMessage_DeletionError, exception.Message);
					NotifyOfPropertyChange(() => InfoMessage);
					if (OnLog != null)
					{
						OnLog(new LogEventArgs { Exception = exception, Message = InfoMessage, Mode = ScanModuleCommon.LogMode.Error });
					}
				},
				progressEventArgs =>
				{
					NotifyOfPropertyChange(() => ThumbnailList);
					if (progressEventArgs.UserState is BatchPageEventArgs args)
					{
						// Only progress events that carry a list index of zero or more update the
						// deletion counter.
						if (args.PageIndexInThumbnailList >= 0)
						{
							InfoMessage = string.Format(Resources.InfoMessage_DeletedCounter, args.PageCounter);
							NotifyOfPropertyChange(() => InfoMessage);
						}
					}
				});
		}

		public IEnumerable<IResult> btnRotateLeft()
		{
			return Rotate(RotatePagesWorker.RotationStyle.Rotate90DegreesLeft);
		}

		public IEnumerable<IResult> btnRotateRight()
		{
			return Rotate(RotatePagesWorker.RotationStyle.Rotate90DegreesRight);
		}

		/// <summary>
		/// Rotates the selected pages through RotatePagesWorker. On success it re-raises
		/// CurrentPageSource, so the preview reloads the selected page's image, and enables the
		/// actions again.
		/// </summary>
		private IEnumerable<IResult> Rotate(RotatePagesWorker.RotationStyle rotationStyle)
		{
			CanPressActionButtons = false;
			NotifyOfPropertyChange(() => CanPressActionButtons);
			NotifyOfPropertyChange(() => CanPressImportButton);

			yield return new AbstractBackgroundWork(
				bw =>
				{
					var worker = new RotatePagesWorker(bw, ThumbnailList);
					worker.RotatePages(rotationStyle);
				},
				() =>
				{
					InfoMessage = Resources.InfoMessage_RotatedSuccessfully;
					NotifyOfPropertyChange(() => InfoMessage);
					if (SelectedThumbnail != null)
					{
						CurrentPageSource = SelectedThumbnail.LargeImageFile;
						NotifyOfPropertyChange(() => CurrentPageSource);

					}
					CanPressActionButtons = true;
					NotifyOfPropertyChange(() => CanPressActionButtons);
					NotifyOfPropertyChange(() => CanPressImportButton);
				},
				exception =>
				{
					InfoMessage = string.Format(Resources.InfoMessage_RotationError, exception.Message);
					NotifyOfPropertyChange(() => InfoMessage);

					if (OnLog != null)
					{
						OnLog(new LogEventArgs { Exception = exception, Message = InfoMessage, Mode = ScanModuleCommon.LogMode.Error });
					}
				},
				progressEventArgs =>
				{
				});
		}

		/// <summary>
		/// Set to true only by a successful validation. Scanning, opening, dropping and validation
		/// errors reset it.
		/// </summary>
		public bool AllPagesAreValidated { get; set; }

		/// <summary>
		/// The server address and user session are passed on only to BarcodeSearchWorker.
		/// </summary>
		public string CurrentServerUrl
		{
			get;
			internal set;
		}

		public dtoUsersessions CurrentUserSession
		{
			get;
			internal set;
		}

		/// <summary>
		/// Reads barcodes using CurrentBarcodeSettings, and runs a page check when blank pages or
		/// pages without matching barcodes are to be skipped. With an active route it also searches
		/// the barcodes on the server. Completion marks the pages as validated and shows the check
		/// result. An unclean result offers an automatic fix.
		/// </summary>
		public IEnumerable<IResult> btnValidate()
		{
			CanPressActionButtons = false;
			NotifyOfPropertyChange(() => CanPressActionButtons);
			NotifyOfPropertyChange(() => CanPressImportButton);

			yield return new AbstractBackgroundWork(
				bw =>
				{
					var worker = new BarcodeScanWorker(bw, ThumbnailList, CurrentBarcodeSettings);
					worker.BarcodeScan();

					if (CurrentBarcodeSettings.SkipBlankPages || CurrentBarcodeSettings.SkipPagesWithoutMatchingBarcodes)
					{
						var pcw = new PageCheckWorker(bw, ThumbnailList);
						// The result is kept in a field because the completion callback reads it
						// to build the dialog.
						_pcrTest = pcw.RunPageCheck();
					}

					if (CurrentServiceExtensionUploadRoute != null && CurrentServiceExtensionUploadRoute.BarcodeObjecttype > 0)
					{
						var worker2 = new BarcodeSearchWorker(bw, ThumbnailList, CurrentServerUrl, CurrentUserSession, CurrentServiceExtensionUploadRoute);
						worker2.BarcodeSearch();
					}

				},
				() =>
				{
					InfoMessage = Resources.InfoMessage_BarcodeScanSuccessfully;
					NotifyOfPropertyChange(() => InfoMessage);
					CanPressActionButtons = true;
					NotifyOfPropertyChange(() => CanPressActionButtons);
					AllPagesAreValidated = true;
					NotifyOfPropertyChange(() => CanPressImportButton);

					var doRevalidate = false;

					if (_pcrTest != null)
					{
						// A clean result shows an information box only. Otherwise a warning offers
						// the automatic fix.
						if (_pcrTest.PageCheckResultIsClean)
						{
							MessageBoxViewModel msgBoxModel = new MessageBoxViewModel(GetValidationResultMessage(_pcrTest), Resources.btnValidate, null, Resources.Cancel, MessageBoxType.Info);
							var result = _windowManager.ShowDialog(msgBoxModel);
						}
						else
						{
							var infoTxt = GetValidationResultMessage(_pcrTest) + Environment.NewLine + Resources.OfferAutomaticFix;
							MessageBoxViewModel msgBoxModel = new MessageBoxViewModel(infoTxt, Resources.btnValidate, Resources.btnFixAutomatic, Resources.Cancel, MessageBoxType.Warn);
							var result = _windowManager.ShowDialog(msgBoxModel);
							// The fix runs only when the dialog returned true.
							doRevalidate = result == true;
						}
					}

					if (doRevalidate)
					{
						// Started through Caliburn's Action.Invoke, so RunValidationAutoFix runs
						// as its own coroutine.
						Caliburn.Micro.Action.Invoke(this, "RunValidationAutoFix");
					}


					// The recount runs last so it sees the error states the workers left on the
					// pages, which can switch the import mode.
					ToggleSelectedPagesCountBadgeAndButtonActivation();
				},
				exception =>
				{
					InfoMessage = string.Format(Resources.InfoMessage_BarcodeScanError, exception.Message);
					NotifyOfPropertyChange(() => InfoMessage);
					CanPressActionButtons = true;
					AllPagesAreValidated = false;
					NotifyOfPropertyChange(() => CanPressActionButtons);
					NotifyOfPropertyChange(() => CanPressImportButton);

					if (OnLog != null)
					{
						OnLog(new LogEventArgs { Exception = exception, Message = InfoMessage, Mode = ScanModuleCommon.LogMode.Error });
					}
				},
				progressEventArgs =>
				{
					if (progressEventArgs.UserState is BatchPageEventArgs args)
					{
						InfoMessage = string.Format(Resources.InfoMessage_ScannedPage, args.PageCounter);
						NotifyOfPropertyChange(() => InfoMessage);
						PageProgressVisible = true;
						NotifyOfPropertyChange(() => PageProgressVisible);
						CurrentPageInBatch = args.PageCounter;
						NotifyOfPropertyChange(() => CurrentPageInBatch);
						TotalPagesInBatch = args.TotalPages;
						NotifyOfPropertyChange(() => TotalPagesInBatch);
					}
				});

		}

		/// <summary>
		/// For the selected pages, it removes blank document pages, sorts the selection through
		/// PageCheckWorker, renumbers all pages and then deselects selected pages that still have
		/// errors. Afterwards it recounts and re-enables the actions.
		/// </summary>
		public IEnumerable<IResult> RunValidationAutoFix()
		{
			CanPressActionButtons = false;
			NotifyOfPropertyChange(() => CanPressActionButtons);
			NotifyOfPropertyChange(() => CanPressImportButton);

			yield return new AbstractBackgroundWork(
				bw =>
				{
					// Indices are gathered first and deleted together. For example, selected pages
					// at 1 and 3 being blank gives [1, 3].
					var removeIdxList = new List<int>();
					for (var i = 0; i < ThumbnailList.Count; i++)
					{
						var p = ThumbnailList[i];
						if (!p.IsSelected) continue;
						if (p.IsBlankDocumentPage) removeIdxList.Add(i);
					}
					var deleteworker = new DeletePagesWorker(bw, ThumbnailList);
					deleteworker.DeletePages(removeIdxList);

					var worker = new PageCheckWorker(bw, ThumbnailList);
					worker.SortSelectedPages();
					ReNumberPages();

					for (var i = 0; i < ThumbnailList.Count; i++)
					{
						var p = ThumbnailList[i];
						if (!p.IsSelected) continue;
						if (p.HasErrors) p.IsSelected = false;
					}

				},
				() =>
				{
					ToggleSelectedPagesCountBadgeAndButtonActivation();

					NotifyOfPropertyChange(() => ThumbnailList);

					CanPressActionButtons = true;
					NotifyOfPropertyChange(() => CanPressActionButtons);
					// The assignment is discarded by the empty setter; the notification that
					// follows makes the getter recompute.
					CanPressImportButton = true;
					NotifyOfPropertyChange(() => CanPressImportButton);

				},
				exception =>
				{

				},
				progressEventArgs =>
				{

				});
		}

		/// <summary>
		/// Builds one line per finding. The barcode line is always present, even for zero barcodes,
		/// which uses the plural text. Blank, not-in-row and error lines appear only when their
		/// count is at least one. The last error line has no trailing newline.
		/// </summary>
		private string GetValidationResultMessage(PageCheckResult result)
		{
			StringBuilder sb = new StringBuilder();
			if (result.PagesWithBarcodeCount == 1)
			{
				sb.AppendLine(Resources.InfoMessage_Found1Barcode);
			}
			else
			{
				sb.AppendFormat(Resources.InfoMessage_FoundNBarcodes, result.PagesWithBarcodeCount);
				sb.AppendLine();
			}
			if (result.BlankPagesCount == 1)
			{
				sb.AppendLine(Resources.InfoMessage_Found1BlankPage);
			}
			else if (result.BlankPagesCount > 1)
			{
				sb.AppendFormat(Resources.InfoMessage_FoundNBlankPages, result.BlankPagesCount);
				sb.AppendLine();
			}
			if (result.BarcodesNotInARow != null && result.BarcodesNotInARow.Count > 0)
			{
				if (result.BarcodesNotInARow.Count == 1)
				{
					sb.AppendLine(Resources.InfoMessage_Found1BarcodeNotInRow);
				}
				else
				{
					sb.AppendFormat(Resources.InfoMessage_FoundNBarcodesNotInRow, result.BarcodesNotInARow.Count);
					sb.AppendLine();
				}
			}
			if (result.ErrorPagesCount == 1)
			{
				sb.AppendLine(Resources.InfoMessage_Found1PageWithoutBarcode);
			}
			else if (result.ErrorPagesCount > 1)
			{
				sb.AppendFormat(Resources.InfoMessage_FoundNPagesWithoutBarcode, result.ErrorPagesCount);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Imports the selected pages in the chosen format and mode. When the barcode settings ask
		/// for skipping, a page check must be clean first, or an error box ends the coroutine. On
		/// success it raises OnImportDocument with the produced files.
		/// </summary>
		public IEnumerable<IResult> btnImport()
		{
			if (CanPressActionButtons == false)
			{
				yield break;
			}

			if (CurrentBarcodeSettings != null && (CurrentBarcodeSettings.SkipBlankPages || CurrentBarcodeSettings.SkipPagesWithoutMatchingBarcodes))
			{
				// The check runs synchronously without a progress worker, before any button is
				// disabled.
				var pcw = new PageCheckWorker(null, ThumbnailList);
				var pcrTest = pcw.RunPageCheck();
				if (pcrTest.PageCheckResultIsClean == false)
				{
					var infoText = Resources.CannotImport + Environment.NewLine + Environment.NewLine + GetValidationResultMessage(pcrTest);
					MessageBoxViewModel msgBoxModel = new MessageBoxViewModel(infoText, Resources.btnImport, null, Resources.Cancel, MessageBoxType.Error);
					var result = _windowManager.ShowDialog(msgBoxModel);
					yield break;
				}
			}

			CanPressActionButtons = false;
			NotifyOfPropertyChange(() => CanPressActionButtons);
			NotifyOfPropertyChange(() => CanPressImportButton);

			IgnoreThumbnailSelectionChangedEvent = true;
			// Declared outside the lambdas so the completion callback can read
			// DestinationFileNames and Mode.
			ImportPagesWorker worker = null;
			yield return new AbstractBackgroundWork(
				bw =>
				{
					worker = new ImportPagesWorker(bw, ThumbnailList);
					worker.ImportPages(_selectedOutputFormat, CurrentImportMode);
				},
				() =>
				{
					IgnoreThumbnailSelectionChangedEvent = false;
					ReNumberPages();
					InfoMessage = Resources.InfoMessage_ImportedSuccessfully;
					NotifyOfPropertyChange(() => InfoMessage);
					NotifyOfPropertyChange(() => ThumbnailList);
					if (OnImportDocument != null && OnImportDocument.GetInvocationList().Length > 0)
					{
						if (worker != null && worker.DestinationFileNames.Count > 0)
						{
							// The event is raised only when at least one file was produced and
							// every one exists. BringClientToFront is false only when the inbox
							// was chosen while the base mode was ServiceExtension.
							if (worker.DestinationFileNames.All(f => File.Exists(f)))
								OnImportDocument(new ImportDocumentEventArgs
								{
									BringClientToFront = CurrentImportMode != ImportMode.Inbox || _baseImportMode != ImportMode.ServiceExtension,
									DocFileNames = worker.DestinationFileNames.ToArray(),
									Mode = worker.Mode,
									SelectedParentObject = SelectedParentObject,
									ServiceExtensionUploadRoute = RemotableScanModule.ScanModuleConfiguration.ServiceExtensionUploadRoute
								});
						}
					}
				},
				exception =>
				{
					InfoMessage = string.Format(Resources.InfoMessage_StitchError, exception.Message);
					NotifyOfPropertyChange(() => InfoMessage);
					if (OnLog != null)
					{
						OnLog(new LogEventArgs { Exception = exception, Message = InfoMessage, Mode = ScanModuleCommon.LogMode.Error });
					}
				},
				progressEventArgs =>
				{
					NotifyOfPropertyChange(() => ThumbnailList);
					if (progressEventArgs.UserState is BatchPageEventArgs args)
					{
						if (args.PageIndexInThumbnailList >= 0)
						{
							InfoMessage = string.Format(Resources.InfoMessage_AddingPageNOfM, args.PageCounter, args.TotalPages);
							NotifyOfPropertyChange(() => InfoMessage);
						}
					}
				});
		}

		/// <summary>
		/// Selects PDF output. After a detour to the inbox, it also returns to routing mode and its
		/// saved label, unless every page has errors. In that case the mode and label stay as they
		/// are.
		/// </summary>
		public void mnuImportAsPdfClicked()
		{
			if (_baseImportMode == ImportMode.ServiceExtension)
			{
				//If there are pages and all of them have errors, dont allow menu selection
				if (ThumbnailList.Count > 0 && ThumbnailList.All(p => p.HasErrors))
				{
				}
				else
				{
					CurrentImportMode = ImportMode.ServiceExtension;
					CommandText = _baseCommandText;
				}
			}
			IsImportFormatMenuOpen = false;
			NotifyOfPropertyChange(() => IsImportFormatMenuOpen);
			CurrentImportImageSource = "..\\Icons\\thumb_pdf_32.png";
			NotifyOfPropertyChange(() => CurrentImportImageSource);
			_selectedOutputFormat = ScanModuleConfiguration.OutputFormat.PDF;
		}

		/// <summary>
		/// Selects TIF output and, like the PDF handler, returns from the inbox to routing mode,
		/// though without the error check.
		/// </summary>
		public void mnuImportAsTifClicked()
		{
			if (_baseImportMode == ImportMode.ServiceExtension)
			{
				CurrentImportMode = ImportMode.ServiceExtension;
				CommandText = _baseCommandText;
			}

			IsImportFormatMenuOpen = false;
			NotifyOfPropertyChange(() => IsImportFormatMenuOpen);
			CurrentImportImageSource = "..\\Icons\\thumb_tiff_32.png";
			NotifyOfPropertyChange(() => CurrentImportImageSource);
			_selectedOutputFormat = ScanModuleConfiguration.OutputFormat.TIF;
		}

		/// <summary>
		/// Switches to the inbox only from ServiceExtension. The mode and label are saved first, so
		/// the PDF and TIF handlers can restore them. Inbox imports always use PDF.
		/// </summary>
		public void mnuImportAsPdfIntoInboxClicked()
		{
			IsImportFormatMenuOpen = false;

			if (CurrentImportMode == ImportMode.ServiceExtension)
			{
				_baseImportMode = CurrentImportMode;
				_baseCommandText = CommandText;
				CurrentImportMode = ImportMode.Inbox;
				CommandText = Resources.Inbox;
			}

			NotifyOfPropertyChange(() => IsImportFormatMenuOpen);
			CurrentImportImageSource = "..\\Icons\\icon_inbox_50.png";
			NotifyOfPropertyChange(() => CurrentImportImageSource);
			_selectedOutputFormat = ScanModuleConfiguration.OutputFormat.PDF;
		}

		/// <summary>
		/// Shows the settings dialog. On confirmation it applies AlwaysInForeground and sets the
		/// window's Topmost on the UI thread, ignoring failures.
		/// </summary>
		public void btnSettings()
		{
			SettingsViewModel model = new SettingsViewModel(this);
			bool? result = _windowManager.ShowDialog(model);
			if (result == true)
			{
				AlwaysInForeground = model.AlwaysInForeground;
				if (AlwaysInForeground)
				{
					Execute.OnUIThread(() =>
					{
						try
						{
							Application.Current.MainWindow.Topmost = true;
						}
						catch (Exception)
						{
						}
					});
				}
				else
				{
					Execute.OnUIThread(() =>
					{
						try
						{
							Application.Current.MainWindow.Topmost = false;
						}
						catch (Exception)
						{
						}
					});
				}
			}
		}

		/// <summary>
		/// Raised after an import whose files all exist.
		/// </summary>
		public event ImportDocumentEventHandler OnImportDocument;

		/// <summary>
		/// Receives the informational logs from the mode and barcode-settings setters, and the
		/// errors from every failing operation.
		/// </summary>
		public event LogEventHandler OnLog;

		/// <summary>
		/// Starts btnOpen through Caliburn with the given names and delete flag, so it runs with
		/// the same background work and dialogs as the button.
		/// </summary>
		public void AddFiles(string[] filenames = null, bool deleteSourceFiles = false)
		{
			Caliburn.Micro.Action.Invoke(this, "btnOpen", null, null, null, new object[] { filenames, deleteSourceFiles });
		}

		/// <summary>
		/// An empty list closes at once. With pages, it refuses if the configuration forbids
		/// closing with active images, and otherwise asks for confirmation. On closing, all pages
		/// are selected and deleted synchronously before returning an already completed task.
		/// </summary>
		public override System.Threading.Tasks.Task<bool> CanCloseAsync(System.Threading.CancellationToken cancellationToken = default)
		{
			var result = false;
			if (ThumbnailList.Count > 0)
			{
				var bCanClose = true;
				if (RemotableScanModule.ScanModuleConfiguration != null)
				{
					if (!RemotableScanModule.ScanModuleConfiguration.AllowClosingWithActiveImages)
					{
						bCanClose = false;
					}
				}

				if (bCanClose)
				{
					var model = new MessageBoxViewModel(Resources.CloseConfirmationQuestion, Resources.CloseConfirmationTitle, Resources.OK, Resources.Cancel, MessageBoxType.Question);
					var res = _windowManager.ShowDialog(model);
					result = res.HasValue && res.Value;
				}
				else
				{
					var model = new MessageBoxViewModel(Resources.CannotCloseMessage, Resources.CannotCloseTitle, Resources.OK, null, MessageBoxType.Warn);
					_windowManager.ShowDialog(model);
					result = false;
				}
			}
			else
			{
				result = true;
			}

			if (result)
			{
				if (ThumbnailList.Count > 0)
				{
					foreach (SinglePage p in ThumbnailList)
					{
						p.IsSelected = true;
					}
					var deleteWorker = new DeletePagesWorker(null, ThumbnailList);
					deleteWorker.DeleteSelectedPages();
				}
				return System.Threading.Tasks.Task.FromResult(true);
			}
			else
			{
				return System.Threading.Tasks.Task.FromResult(false);
			}
		}

		/// <summary>
		/// Moves every selected page in front of dropIndex. Walking backwards, each removed page
		/// before the target shifts it down by one. For example, with [A,B,C,D,E], B and D selected
		/// and dropIndex 4, the target becomes 2 and the list [A,C,E]. D and then B are inserted at
		/// 2, giving [A,C,B,D,E].
		/// </summary>
		internal void DropSelectedElementsTo(int dropIndex)
		{
			AllPagesAreValidated = false;
			NotifyOfPropertyChange(() => CanPressImportButton);

			var selectedPages = new List<SinglePage>();
			for (var i = ThumbnailList.Count - 1; i >= 0; i--)
			{
				var thumb = ThumbnailList[i];
				if (thumb.IsSelected)
				{
					if (i < dropIndex) dropIndex--;
					if (dropIndex < 0) dropIndex = 0;
					selectedPages.Add(thumb);
					ThumbnailList.RemoveAt(i);
				}
			}

			for (var i = 0; i < selectedPages.Count; i++)
			{
				ThumbnailList.Insert(dropIndex, selectedPages[i]);
			}
			ReNumberPages();
			NotifyOfPropertyChange(() => ThumbnailList);
		}

		/// <summary>
		/// Page numbers are 1-based and follow list order; every reorder or removal calls this
		/// afterwards.
		/// </summary>
		private void ReNumberPages()
		{
			for (var i = 0; i < ThumbnailList.Count; i++)
			{
				ThumbnailList[i].PageNumber = i + 1;
			}
		}


		/// <summary>
		/// Converts the theme's System.Drawing colors to WPF colors. Color1 fills the highlight,
		/// title bar and border keys, and a 40% lighter Color1 becomes the light highlight. Color2
		/// is used for the active tab. Each call appends another merged dictionary, and WPF
		/// resolves keys from the last merged dictionary first.
		/// </summary>
		public void SetColorTheme(ColorTheme colorTheme)
		{
			System.Drawing.Color c = default;

			c = colorTheme.Color1;
			var minimalWindowHighlightColor = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
			c = ColorHelper.LightenColor(colorTheme.Color1, 0.4f);
			var minimalWindowBorderColor = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
			c = ColorHelper.LightenColor(colorTheme.Color1, 0.2f);
			var minimalWindowBorderColorInactive = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
			c = colorTheme.Color2;
			var minimalWindowActiveTabBackground = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);

			ResourceDictionary myResourceDictionary = new ResourceDictionary();
			myResourceDictionary.Add("DvBaseHighlightColor1", minimalWindowHighlightColor);
			myResourceDictionary.Add("ProgressBarForeground", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("cyravikRedWindowTitleBarBackgroundBrush", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("TitleBarBackgroundBrush", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("VS2012CloseButtonBackgroundBrush", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("VS2012WindowBorderBrushInactive", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("VS2012WindowBorderBrush", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("cyravikRedWindowBorderBrush", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("cyravikRedCloseButtonBackgroundBrush", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("cyravikRedWindowBorderBrushInactive", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("cyravikRedWindowStatusForeground", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("cyravikRedWindowStatusForegroundInactive", new SolidColorBrush(minimalWindowHighlightColor));
			myResourceDictionary.Add("DvBaseHighlightColor1Light", minimalWindowBorderColor);
			myResourceDictionary.Add("VS2012WindowActiveTabBackground", new SolidColorBrush(minimalWindowActiveTabBackground));
			Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary);
		}

		/// <summary>
		/// Opens dropped PDF and TIF files synchronously on the calling thread. Unlike btnOpen, it
		/// reports no progress, asks nothing about deleting, and leaves AllPagesAreValidated
		/// untouched.
		/// </summary>
		internal void DropExternalFilesTo(string[] droppedFiles)
		{
			foreach (var filename in droppedFiles)
			{
				var fiOpenFile = new FileInfo(filename);
				switch (fiOpenFile.Extension.ToLower())
				{
					case ".pdf":
						{
							var worker = new OpenPdfWorker(null, fiOpenFile, ThumbnailList);
							worker.OpenPdfFile();
						}
						break;
					case ".tif":
					case ".tiff":
						{
							var worker = new OpenTifWorker(null, fiOpenFile, ThumbnailList);
							worker.OpenTif();
						}
						break;
				}
			}
		}


		/// <summary>
		/// Progress for outside callers. It sets the maximum and shows the bar;
		/// SetExternalOperationProgress then moves it, and HideExternalOperationProgress ends it.
		/// </summary>
		public void InitAndShowExternalOperationProgress(string infoText, int maxProgressValue)
		{
			TotalPagesInBatch = maxProgressValue;
			NotifyOfPropertyChange(() => TotalPagesInBatch);
			InfoMessage = infoText;
			NotifyOfPropertyChange(() => InfoMessage);
			PageProgressVisible = true;
			NotifyOfPropertyChange(() => PageProgressVisible);
		}

		public void ShowExternalOperationInfoText(string infoText)
		{
			InfoMessage = infoText;
			NotifyOfPropertyChange(() => InfoMessage);
		}

		public void SetExternalOperationProgress(int progressValue)
		{
			CurrentPageInBatch = progressValue;
			NotifyOfPropertyChange(() => CurrentPageInBatch);
		}

		public void HideExternalOperationProgress()
		{
			PageProgressVisible = false;
			NotifyOfPropertyChange(() => PageProgressVisible);
		}

		/// <summary>
		/// Shown through the dispatcher, so callers on any thread can use it. The message type
		/// picks the icon, with Information as the default, and only an OK button is offered.
		/// </summary>
		public void ShowExternalOperationMessageBox(string title, string message, MessageBoxType messageBoxType)
		{
			Application.Current.Dispatcher.Invoke(new System.Action(() =>
			{
				MessageBoxImage msgBoxIcon = MessageBoxImage.Information;
				switch (messageBoxType)
				{
					case MessageBoxType.Error:
						msgBoxIcon = MessageBoxImage.Error;
						break;
					case MessageBoxType.Question:
						msgBoxIcon = MessageBoxImage.Question;
						break;
					case MessageBoxType.Warn:
						msgBoxIcon = MessageBoxImage.Warning;
						break;
				}

				MessageBox.Show(Application.Current.MainWindow, message, title, MessageBoxButton.OK, msgBoxIcon);
			}));
		}

		private bool _alwaysInForeground = false;

		private bool _showValidateButton = false;

		private BindableCollection<SinglePage> _thumbnailList = null;

		/// <summary>
		/// Mode restored when barcode routing is dropped because every selected page has errors.
		/// </summary>
		private cyravik.Client.ScanModuleCommon.ImportMode _lastImportMode = cyravik.Client.ScanModuleCommon.ImportMode.Create;
		
		/// <summary>
		/// Result of the last page check run by btnValidate. The validation completion reads it.
		/// </summary>
		private PageCheckResult _pcrTest = null;
	}
}
