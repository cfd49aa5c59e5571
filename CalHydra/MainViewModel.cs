/*
 * Connects a WPF shell to one calculation document and the trade currently selected in it, and
 * exposes the project's file, highlighting, perspective and result state as bindable properties
 * and commands. New and opened documents come from CalculationConnector. The CalculationDocument
 * setter moves the document event handlers from the old document to the new one, and
 * OnTradeChanged does the same for the selected trade's network, UI and message events. Those
 * handlers are forwarded as this class's own events and property notifications. Commands open file
 * dialogs and pass the chosen path to the public methods, which keep Filename and
 * IsDocumentModified in step with the document. The chosen perspective, HighlightedComponents and
 * the per-trade perspective memory in _documentTradeData are shared state; the memory is cleared
 * each time the document is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using CalHydra.Extensions;
using CalHydra.Persistence;
using CalHydra.Properties;
using CalHydra.Services;
using CalHydra.Updater;
using Talrovel.Api.CalHydra;
using Talrovel.Api.ComponentParameter;
using Talrovel.Api.Hydraulic;
using Talrovel.Api.Hydraulic.Common;
using Talrovel.Api.Upw;
using Talrovel.Api.Upw.Persistence;
using Talrovel.Common.Installation;
using Talrovel.Common.ProjectData.Model;
using Talrovel.Core.BauteilLibrary.Repositories;
using Talrovel.Core.CadCtrl;
using Talrovel.Core.Calculation.Connector;
using Talrovel.Core.Calculation.Contracts;
using Talrovel.Core.Calculation.Document.ExtensionMethods;
using Talrovel.Core.Calculation.Ui;
using Talrovel.Core.Dpni.Contracts;
using Talrovel.Core.Dpni.Contracts.Ui;
using Talrovel.Core.Dpni.Implementation.Shared;
using Talrovel.Core.Dpni.Implementation.WasteWater;
using Talrovel.Core.Hydraulic.ResultConverter;
using Talrovel.Core.Hydraulic.Services.NetzwerkAnalyse;
using Talrovel.Core.Hydraulic.UI.Common.Views.Services;
using Talrovel.Core.Upw.CadApi;
using Talrovel.Core.Upw.CadApi.Extensions;
using Talrovel.Core.Upw.Ui.Contracts;
using Talrovel.Raumbuch.Infrastructure.Persistence;
using Microsoft.Win32;
using Application = System.Windows.Application;
using Keyboard = System.Windows.Input.Keyboard;
using Path = System.IO.Path;

namespace CalHydra
{
    public class MainViewModel : INotifyPropertyChanged
    {
        private const string DenCalcFileExtension = ".dencalc";
        /// <summary>
        /// Static, so it is shared by every instance of this class. It is filled lazily by the
        /// UpwSymbolDefinitionService property on first read.
        /// </summary>
        private static UpwSymbolDefinitionService _upwSymbolDefinitionService;
        private readonly CalHydraLicense _calHydraLicense;
        private readonly Func<bool> _canCloseFile;
        private readonly Derivat _derivat;
        private readonly Action _signalProgressFunc;
        private readonly Update _update;
        private IReadOnlyCollection<PlaneInfo> _availablePlaneInfos;
        private ICalculationDocument _calculationDocument;
        private string _filename;
        private IReadOnlyDictionary<string, int> _highlightedComponents;
        private bool _isDocumentModified;
        private bool _isGrayoutAnalysisPerspectiveActive;
        private PlaneInfo _selectedPlaneInfo;
        /// <summary>
        /// Starts at NetworkCreationPipework, the same perspective UpdateSelectedPerspective falls
        /// back to for a trade with no stored entry.
        /// </summary>
        private PerspectiveType _selectedPerspective = PerspectiveType.NetworkCreationPipework;
        private int _selectedTabIndex;

        /// <summary>
        /// Remembers the perspective each trade had when it was last left, so switching back to it
        /// restores that view. The CalculationDocument setter clears it, so entries never outlive
        /// the document they were recorded for.
        /// </summary>
        private readonly Dictionary<IDpniTradeItem, DocumentTradeData> _documentTradeData =
            new Dictionary<IDpniTradeItem, DocumentTradeData>();

        /// <summary>
        /// Ends by calling NewProject, so canCloseFile must already be callable here. The commands
        /// are created first, so they exist before the first document is assigned.
        /// </summary>
        public MainViewModel(
            CalHydraLicense calHydraLicense,
            Action signalProgressFunc,
            Func<bool> canCloseFile)
        {
            _calHydraLicense = calHydraLicense;
            _signalProgressFunc = signalProgressFunc;
            _canCloseFile = canCloseFile;
            _update = new Update();
            // Built once from the installation data of the license and reused for every
            // CalculationConnector request this instance makes.
            _derivat =
                new Derivat(calHydraLicense.InstallationInfo.Installation
                    .Derivat);

            LoadCommand = new DelegateCommand(Load);
            SaveCommand = new DelegateCommand(SaveProject);
            SaveAsCommand = new DelegateCommand(SaveProjectAs);
            NewCommand = new DelegateCommand(ActivateNewProject);
            ImportNetworkCommand = new DelegateCommand(ImportNetwork);
            ExportResultCommand =
                new DelegateCommand(ExportResult, CanExportResult);
            CheckForUpdatesCommand = new DelegateCommand(CheckForUpdates);
            ShowLicenseManagerCommand = new DelegateCommand(ShowLicenseManager);
            GoToOnlineHelpCommand = new DelegateCommand(GoToOnlineHelp);
            ShowAcceptanceWizardCommand =
                new DelegateCommand(ShowAcceptanceWizard);

            NewProject();
        }

        public event Talrovel.Api.CalHydra.IPC.CalculationStateChanged.CalculationStateChangedHandler
            CalculationStateChanged;

        public event EventHandler<ICalculationDocument> DocumentChanged;
        public event EventHandler<string> FilenameChanged;
        public event EventHandler IsDocumentModifiedChanged;
        public event NotifyCollectionChangedEventHandler MessageCollectionChanged;
        public event EventHandler ProjectDataChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creates the service from the default component repository on first access and returns
        /// that same instance afterwards. CreateSymbolDefinition events from every document are
        /// routed through it.
        /// </summary>
        public static UpwSymbolDefinitionService UpwSymbolDefinitionService
        {
            get
            {
                if (_upwSymbolDefinitionService == null)
                {
                    _upwSymbolDefinitionService = new UpwSymbolDefinitionService(
                        ComponentRepository.DefaultInstance);
                }

                return _upwSymbolDefinitionService;
            }
        }

        /// <summary>
        /// The default returns false, so ExtendOldSelection depends only on the Ctrl key until a
        /// host replaces this delegate.
        /// </summary>
        public Func<bool> IsPickAddActiveFunc { get; set; } = () => false;

        public IReadOnlyCollection<PlaneInfo> AvailablePlaneInfos
        {
            get => _availablePlaneInfos;
            set
            {
                _availablePlaneInfos = value;
                OnPropertyChanged();
            }
        }

        public ICalculationDocument CalculationDocument
        {
            get => _calculationDocument;
            // The value is used without a null check, so it must not be null. Handlers are removed
            // from the old document before the field is replaced, so a discarded document can no
            // longer raise events into this view model.
            set
            {
                _documentTradeData.Clear();

                if (_calculationDocument != null)
                {
                    _calculationDocument.StartingAsyncOperation -=
                        StartingAsyncOperation;
                    _calculationDocument.FinishedAsyncOperation -=
                        FinishedAsyncOperation;
                    _calculationDocument.DocumentModified -= DocumentModified;
                    _calculationDocument.FeatureAllowedRequest -=
                        _calculationDocument_FeatureAllowedRequest;
                    _calculationDocument.CreateSymbolDefinition -=
                        _calculationDocument_CreateSymbolDefinition;
                    _calculationDocument.BeforeValidateRaumbuch -=
                        _calculationDocument_BeforeValidateRaumbuch;
                    _calculationDocument.RaumbuchAvailable -=
                        _calculationDocument_RaumbuchAvailable;
                    _calculationDocument.ProjectDataChanged -= OnProjectDataChanged;
                }

                _calculationDocument = value;

                _calculationDocument.StartingAsyncOperation +=
                    StartingAsyncOperation;
                _calculationDocument.FinishedAsyncOperation +=
                    FinishedAsyncOperation;
                _calculationDocument.DocumentModified += DocumentModified;
                _calculationDocument.FeatureAllowedRequest +=
                    _calculationDocument_FeatureAllowedRequest;
                _calculationDocument.CreateSymbolDefinition +=
                    _calculationDocument_CreateSymbolDefinition;
                _calculationDocument.BeforeValidateRaumbuch +=
                    _calculationDocument_BeforeValidateRaumbuch;
                _calculationDocument.RaumbuchAvailable +=
                    _calculationDocument_RaumbuchAvailable;

                _calculationDocument.ProjectDataChanged += OnProjectDataChanged;

                // Listeners are notified only after all handlers are attached. DpniNetwork is
                // raised as well because it is read through the selected trade, and the plane list
                // is rebuilt from the new document's planes.
                OnPropertyChanged();
                OnPropertyChanged(nameof(DpniNetwork));
                UpdatePlaneInfos();
            }
        }

        /// <summary>
        /// True only in the FlowPath and ReadOnlyPipework perspectives. ComponentsHighlighted uses
        /// it to decide whether Abgangsarmatur entries are kept.
        /// </summary>
        public bool CanSelectedFließwege =>
            SelectedPerspective == PerspectiveType.FlowPath ||
            SelectedPerspective == PerspectiveType.ReadOnlyPipework;

        public ICommand CheckForUpdatesCommand { get; }

        /// <summary>
        /// Null while no trade is selected. DpniUi and ProjectState follow the same rule.
        /// </summary>
        public UpwDocument DpniNetwork => SelectedTrade?.Dpni.Network;

        public IDpniUi DpniUi => SelectedTrade?.DpniUi;

        public ICommand ExportResultCommand { get; }

        /// <summary>
        /// Requires the NetworkCreationPipework perspective. Ctrl must be the only modifier held,
        /// so Ctrl+Shift does not count, although the pick-add delegate alone is enough.
        /// </summary>
        public bool ExtendOldSelection =>
            SelectedPerspective == PerspectiveType.NetworkCreationPipework &&
            (IsPickAddActiveFunc() ||
             Keyboard.Modifiers == ModifierKeys.Control);

        public string Filename
        {
            get => _filename;
            // The setter writes into _calculationDocument, so a document must be assigned before a
            // name is set. NewProject and OpenProject assign the document first for this reason.
            private set
            {
                if (_filename != value)
                {
                    _filename = value;
                    OnPropertyChanged();
                    _calculationDocument.DocumentFileName = Filename;
                    FilenameChanged?.Invoke(this, Filename);
                }
            }
        }

        public Action FocusHandlesFunc { get; set; }

        public ICommand GoToOnlineHelpCommand { get; }

        /// <summary>
        /// key: component id value: color as argb
        /// </summary>
        public IReadOnlyDictionary<string, int> HighlightedComponents
        {
            get => _highlightedComponents;
            // Equals compares references here, so assigning a new dictionary raises
            // PropertyChanged even when its content matches the old one.
            private set
            {
                if (Equals(value, _highlightedComponents))
                {
                    return;
                }

                _highlightedComponents = value;
                OnPropertyChanged();
            }
        }

        public ICommand ImportNetworkCommand { get; }

        public bool IsDocumentModified
        {
            get => _isDocumentModified;
            // IsDocumentModifiedChanged is queued with BeginInvoke instead of being raised inline.
            // Its listeners therefore run after the current dispatcher work, and by then they see
            // the final state of the surrounding operation.
            set
            {
                if (_isDocumentModified != value)
                {
                    _isDocumentModified = value;
                    OnPropertyChanged();
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(OnDocumentModifiedChanged));
                }
            }
        }

        public bool IsGrayoutAnalysisPerspectiveActive
        {
            get => _isGrayoutAnalysisPerspectiveActive;
            set
            {
                _isGrayoutAnalysisPerspectiveActive = value;
                OnPropertyChanged();
            }
        }

        public ICommand LoadCommand { get; }
        public ICommand NewCommand { get; }

        public Action<PerspectiveType> PerspectiveActivator { get; set; }

        public ProjectState? ProjectState => SelectedTrade?.Dpni.ProjectState;
        /// <summary>
        /// Reads straight from the current document, so it changes whenever CalculationDocument is
        /// replaced.
        /// </summary>
        public ProjektDeckblatt ProjektDeckblatt => CalculationDocument.ProjektDeckblatt;
        public ICommand SaveAsCommand { get; }
        public ICommand SaveCommand { get; }

        public PerspectiveType SelectedPerspective => _selectedPerspective;

        public PlaneInfo SelectedPlaneInfo
        {
            get => _selectedPlaneInfo;
            set
            {
                _selectedPlaneInfo = value;
                OnPropertyChanged();
            }
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (value == _selectedTabIndex)
                {
                    return;
                }

                _selectedTabIndex = value;
                OnPropertyChanged();
            }
        }

        public IDpniTradeItem SelectedTrade { get; private set; }

        public ICommand ShowAcceptanceWizardCommand { get; }
        public ICommand ShowLicenseManagerCommand { get; }

        /// <summary>
        /// Falls back to a fixed placeholder name for a document that has never been saved, whose
        /// Filename is empty.
        /// </summary>
        internal string FilenameForTitle => string.IsNullOrEmpty(Filename)
            ? "unbenannt.dencalc"
            : Filename;

        /// <summary>
        /// Passing updateTimeStamp as false hands the stored acceptance time to the dialog and
        /// never writes it back. Passing true hands over null and stores whatever non-null time the
        /// dialog returns. The result is false when the dialog reports that no license changed.
        /// </summary>
        public static bool UserAcceptedLicenses(
            CalHydraLicense calHydraLicense, bool updateTimeStamp = true)
        {
            var dialog =
                new Talrovel.Core.TermsOfUseWizard.Views.LicenseAcceptance.LicensesAcceptanceWizard();

            var timeStampOfAcceptance = updateTimeStamp
                ? null
                : (DateTime?)Settings.Default.TimeStampOfAcceptance;
            var productName = calHydraLicense.InstallationInfo.Installation.DisplayName;
            var anyLicenseChanged = dialog.Show(productName, ref timeStampOfAcceptance);

            if (!anyLicenseChanged)
            {
                return false;
            }

            if (updateTimeStamp)
            {
                if (timeStampOfAcceptance != null)
                {
                    Settings.Default.TimeStampOfAcceptance =
                        timeStampOfAcceptance.Value;
                }
            }

            return true;
        }

        /// <summary>
        /// Switches to the document tab before NewProject asks canCloseFile. If that check refuses,
        /// the tab changes but the current document stays.
        /// </summary>
        public void ActivateNewProject()
        {
            ActivateDocumentTab();
            NewProject();
        }

        /// <summary>
        /// Does nothing until a host sets PerspectiveActivator. The host is expected to call
        /// OnPerspectiveChanged back to update the internal state.
        /// </summary>
        public void ActivatePerspective(PerspectiveType perspectiveToActivate)
        {
            PerspectiveActivator?.Invoke(perspectiveToActivate);
        }

        public void AutomaticallyCheckForUpdates()
        {
            _update.CheckForUpdates(true);
        }

        /// <summary>
        /// In the AnalysisGrayOut perspective incoming highlights are ignored and the existing
        /// highlighting is kept.
        /// </summary>
        public void ComponentsHighlighted(
            IReadOnlyDictionary<string, HighlightType> highlightedComponents)
        {
            if (_selectedPerspective == PerspectiveType.AnalysisGrayOut)
            {
                // Grund: Anbindungen.
                // Dort muss es möglich sein, die Komponenten im Netzwerk und nicht die vom Anwender angehäkelten zu markieren
                return;
            }

            // Example in NetworkCreationPipework: the input {A: Fließweg, B: Abgangsarmatur}
            // becomes {A: DodgerBlue ARGB}. B is dropped because CanSelectedFließwege is false.
            // Any HighlightType that Convert does not map makes it throw.
            HighlightedComponents = highlightedComponents
                .Where(c => c.Value != HighlightType.Abgangsarmatur || CanSelectedFließwege)
                .ToDictionary(x => x.Key,
                    x => Convert(x.Value));
        }

        public void ExportResult(string filename)
        {
            // GetResult is null when no trade is selected; the serializer receives that value
            // unchanged.
            var result = GetResult();

            var serializer = new CalculationResultSerializer();
            serializer.Serialize(result, filename);

            // Holding both left Ctrl and left Shift while exporting also writes the schema next to
            // the result. For example, result.calhydraResult produces result.xsd.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                serializer.WriteSchemaFile(Path.ChangeExtension(filename, ".xsd"));
            }
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher, so it can be called from a worker thread. It
        /// sets orange highlights only when nothing is highlighted yet, and existing highlights
        /// win. ToDictionary throws if handles contains the same value twice.
        /// </summary>
        public void FocusHandles(IEnumerable<string> handles)
        {
            var uiDispatcher = Application.Current.Dispatcher;
            uiDispatcher.Invoke(() =>
            {
                uiDispatcher.Invoke(() =>
                {
                    if (HighlightedComponents == null ||
                        !HighlightedComponents.Any())
                    {
                        HighlightedComponents =
                            handles.ToDictionary(h => h,
                                h => Color.Orange.ToArgb());
                    }

                    FocusHandlesFunc?.Invoke();
                });
            });
        }

        /// <summary>
        /// Gets a result from the root of the component.
        /// </summary>
        public CalculationResult GetResult()
        {
            return SelectedTrade?.Dpni?.GetCalculationResult();
        }

        /// <summary>
        /// Get the Result from the root component
        /// </summary>
        public string GetResultAsXml()
        {
            // Null when no trade is selected or the trade has no result.
            var result = SelectedTrade?.Dpni?.GetCalculationResult();
            if (result == null)
            {
                return null;
            }

            var doc = new CalculationResultSerializer().Serialize(result);
            using (var sw = new StringWriter())
            {
                using (var xtw = XmlWriter.Create(sw))
                {
                    doc.WriteTo(xtw);
                    // The writer buffers output, so it must be flushed before the StringWriter's
                    // content is read, or the string may come back incomplete.
                    xtw.Flush();
                    return sw.GetStringBuilder().ToString();
                }
            }
        }

        public XmlDocument GetResultAsXmlDocument()
        {
            var result = SelectedTrade?.Dpni?.GetCalculationResult();
            return result != null
                ? new CalculationResultSerializer().Serialize(result)
                : null;
        }

        public void ImportNetwork(string filename)
        {
            ActivateDocumentTab();

            // The extension is lower-cased, so .UPW and .upw are treated alike. Any other
            // extension imports nothing, but the plane list is still refreshed and the document is
            // still marked modified.
            var extension = Path.GetExtension(filename).ToLower();
            if (extension == ".upw")
            {
                // The UPW file is passed through UpwCleaner before it becomes the network. The
                // second argument, false, is passed to SetNetwork unchanged.
                var doc = UpwXmlSerializer.LoadUpw(filename);
                SelectedTrade?.Dpni.SetNetwork(UpwCleaner.Clean(doc), false);
            }

            if (extension == ".chp")
            {
                var chp = CalHydraPipework.FromFile(filename);
                // The document's planes are replaced before the network, so UpdatePlaneInfos below
                // lists the planes that came from the imported file.
                _calculationDocument.Planes = chp.Planes;
                SelectedTrade?.Dpni.SetNetwork(UpwCleaner.Clean(chp.UpwDocument), false);
                if (chp.ParameterList != null)
                {
                    SelectedTrade?.Dpni.SetParameter(chp.ParameterList);
                }
            }

            UpdatePlaneInfos();

            IsDocumentModified = true;
            OnPropertyChanged(nameof(DpniNetwork));
        }

        /// <summary>
        /// Unlike the file overload, the document is handed to SetNetwork as given, without going
        /// through UpwCleaner.
        /// </summary>
        public void ImportNetwork(UpwDocument upwDocument,
            ParameterList parameterList = null)
        {
            ActivateDocumentTab();
            SelectedTrade?.Dpni.SetNetwork(upwDocument, false);

            if (parameterList != null)
            {
                SelectedTrade?.Dpni.SetParameter(parameterList);
            }

            UpdatePlaneInfos();

            IsDocumentModified = true;
            OnPropertyChanged(nameof(DpniNetwork));
        }

        public void OnPerspectiveChanged(PerspectiveType newPerspective)
        {
            // Every perspective change starts with an empty highlight set, and because a new
            // dictionary is assigned, PropertyChanged is raised each time.
            HighlightedComponents = new Dictionary<string, int>();

            // Compares against the old perspective, because _selectedPerspective is updated only
            // below. For example, NetworkCreationPipework to AnalysisGrayOut sets the flag, and
            // AnalysisGrayOut to FlowPath clears it.
            if (_selectedPerspective == PerspectiveType.AnalysisGrayOut)
            {
                IsGrayoutAnalysisPerspectiveActive = false;
            }
            else if (newPerspective == PerspectiveType.AnalysisGrayOut)
            {
                IsGrayoutAnalysisPerspectiveActive = true;
            }

            _selectedPerspective = newPerspective;
            OnPropertyChanged(nameof(SelectedPerspective));
        }

        public void OnTradeChanged(IDpniTradeItem newTrade)
        {
            if (SelectedTrade == newTrade)
            {
                return;
            }

            // The old trade's current perspective is stored before the handlers are removed, so
            // returning to it later restores that view.
            var oldTrade = SelectedTrade;
            if (oldTrade != null)
            {
                _documentTradeData[oldTrade] = new DocumentTradeData(oldTrade,
                    SelectedPerspective);
                oldTrade.Dpni.ComponentChanged -= Dpni_ComponentChanged;
                oldTrade.Dpni.ProjectStateChanged -= Dpni_ProjectStateChanged;
                oldTrade.DpniUi.AccentuateComponents -= DpniUi_AccentuateComponents;
                oldTrade.Dpni.NetworkChanged -= DpniNetworkChanged;
                oldTrade.Dpni.Messages.CollectionChanged -= DpniOnMessageCollectionChanged;
            }

            SelectedTrade = newTrade;

            if (newTrade != null)
            {
                newTrade.Dpni.ComponentChanged += Dpni_ComponentChanged;
                newTrade.Dpni.ProjectStateChanged += Dpni_ProjectStateChanged;
                newTrade.Dpni.NetworkChanged += DpniNetworkChanged;
                newTrade.DpniUi.AccentuateComponents += DpniUi_AccentuateComponents;
                newTrade.Dpni.Messages.CollectionChanged +=
                    DpniOnMessageCollectionChanged;
                // Runs after the new handlers are attached, so the perspective switch it triggers
                // already sees the new trade selected.
                UpdateSelectedPerspective(newTrade);
            }

            OnPropertyChanged(nameof(ProjectState));
            OnPropertyChanged(nameof(DpniNetwork));
        }

        /// <summary>
        /// A missing file returns silently. The canCloseFile check is not made here, so callers
        /// that replace an open document, such as Load, must ask it first.
        /// </summary>
        public void OpenProject(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            ActivateDocumentTab();

            CalculationDocument = CalculationConnector
                .GetInstance(_derivat, GetLicenseInformation(), _signalProgressFunc)
                .OpenCalculationDocument(fileName,
                    new ComponentSelectionService(this),
                    isPositionInsideUpwRoomHandler: (room, point) =>
                        room.IsPositionInsideEntwässerungsfläche(point));

            // Order matters: the document is assigned first, because Filename writes into it. The
            // modified flag is reset only after the name is set, and listeners are told about the
            // new document last.
            Filename = fileName;
            IsDocumentModified = false;
            DocumentChanged?.Invoke(this, CalculationDocument);
        }

        public void SaveProject()
        {
            // A document that has never been saved, so Filename is empty, goes through the Save As
            // dialog instead.
            if (!string.IsNullOrEmpty(Filename))
            {
                SaveProject(Filename);
                return;
            }

            SaveProjectAs();
        }

        public void SaveProject(string fileName)
        {
            // Filename and the modified flag change only after Save returns. If Save throws, both
            // keep their previous values.
            _calculationDocument.Save(fileName);
            Filename = fileName;
            IsDocumentModified = false;
        }

        /// <summary>
        /// Gets the Messages from the selected calculation component.
        /// </summary>
        /// <param name="trade">Can contain a trade.</param>
        /// <returns>Messages as XML result. If there are no Messages available it is null.</returns>
        public string TryGetMessagesAsXml(out CalHydraTrade? trade)
        {
            trade = null;

            // The messages are copied with ToArray before conversion. An empty collection is not
            // null, so it still produces an XML document; null comes back only when there is no
            // trade or no message collection.
            var messages = SelectedTrade?.Dpni?.Messages?.ToArray();
            if (messages == null)
            {
                return null;
            }

            trade = SelectedTrade.Trade.ToCalHydraTrade();
            var result = global::Talrovel.Core.Hydraulic.ResultConverter.ResultConverter.Convert(messages);
            var doc = new CalculationResultSerializer().Serialize(result);

            using (var sw = new StringWriter())
            {
                using (var xtw = XmlWriter.Create(sw))
                {
                    doc.WriteTo(xtw);
                    xtw.Flush();
                    return sw.GetStringBuilder().ToString();
                }
            }
        }

        /// <summary>
        /// Maps each highlight type to the ARGB value stored in HighlightedComponents. Values with
        /// no case throw ArgumentOutOfRangeException, and ComponentsHighlighted passes that
        /// exception on to its caller.
        /// </summary>
        private static int Convert(HighlightType ht)
        {
            switch (ht)
            {
                case HighlightType.Abgangsarmatur:
                    return Color.Orange.ToArgb();
                case HighlightType.Fließweg:
                    return Color.DodgerBlue.ToArgb();
                case HighlightType.DarkGreen_Hellpink:
                    return Color.Magenta.ToArgb();
                case HighlightType.GrayOut:
                    return Color.DarkGray.ToArgb();
                default:
                    throw new ArgumentOutOfRangeException(nameof(ht), ht, null);
            }
        }

        private void _calculationDocument_BeforeValidateRaumbuch(object sender,
            Talrovel.Core.Calculation.Contracts.EventArgs.RaumbuchValidationEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Title = "Raumbuch-Datei auswählen",
                Filter = "Raumbuch-Datei (*.raumbuch)|*.raumbuch"
            };

            // If the user cancels the dialog, no validation data is set on the event arguments.
            if (dialog.ShowDialog() == true)
            {
                var container = RbPersistor.Load(dialog.FileName);
                e.SetValidationData(container.Raumbuch, container.Raumanforderungen);
            }
        }

        private void _calculationDocument_CreateSymbolDefinition(object sender,
            IUpwSymbolDefinition e)
        {
            UpwSymbolDefinitionService.DefineBlock(e);
        }

        private void _calculationDocument_FeatureAllowedRequest(object sender,
            FeatureAllowedEventArgs e)
        {
            // Only the DruckrohrEntwässerung feature is decided here. Requests for any other
            // feature leave IsAllowed as the sender set it.
            if (e.Feature == DpniFeatures.DruckrohrEntwässerung)
            {
                e.IsAllowed = _calHydraLicense
                    .GetLicenseType(LicenseFeature.DruckrohrEntwässerung) ==
                              LicenseMode.V1Pro;
            }
        }

        private void _calculationDocument_RaumbuchAvailable(object sender,
            Talrovel.Core.Calculation.Contracts.EventArgs.RaumbuchAvailableEventArgs e)
        {
            e.RaumbuchAvailable =
                _calHydraLicense.GetLicenseType(LicenseFeature.Raumbuch) ==
                LicenseMode.V1Pro;
        }

        /// <summary>
        /// WasserAllgemein follows the licensed mode of the Trinkwasser feature. Schmutzwasser and
        /// Regenwasser are fixed at V1Pro here.
        /// </summary>
        private IReadOnlyDictionary<Trade, LicenseMode> GetLicenseInformation()
        {
            return new Dictionary<Trade, LicenseMode>
            {
                {
                    Trade.WasserAllgemein,
                    _calHydraLicense.GetLicenseType(LicenseFeature.Trinkwasser)
                },
                { Trade.Schmutzwasser, LicenseMode.V1Pro },
                { Trade.Regenwasser, LicenseMode.V1Pro }
            };
        }

        private void ActivateDocumentTab()
        {
            // Index 1 is the document tab and index 0, used by ActivateStartseitenTab, is the
            // start tab. These depend on the tab order in the view.
            SelectedTabIndex = 1;
        }

        private void ActivateStartseitenTab()
        {
            SelectedTabIndex = 0;
        }

        private bool CanExportResult()
        {
            // False while no trade is selected. Comparing the enum includes Calculated and every
            // state declared after it.
            return SelectedTrade?.Dpni.ProjectState >= Talrovel.Core.Dpni.Contracts.ProjectState.Calculated;
        }

        private void CheckForUpdates()
        {
            _update.CheckForUpdates(false);
        }

        private void DocumentModified(object sender, EventArgs e)
        {
            IsDocumentModified = true;
        }

        /// <summary>
        /// Single throws unless exactly one component in the network has this id. The component's
        /// data is passed through UpdateComponentData and the result is written back to the same
        /// component.
        /// </summary>
        private void Dpni_ComponentChanged(object sender, string id)
        {
            if (SelectedTrade == null)
            {
                return;
            }

            var component =
                SelectedTrade.Dpni.Network.Components.Single(c => c.Id == id);
            var data = SelectedTrade.Dpni.UpdateComponentData(id, component.Data);
            component.SetData(data);
        }

        /// <summary>
        /// Attached only while a trade is selected, so SelectedTrade is expected to be non-null
        /// here. The trade and both states are converted to the API's types before
        /// CalculationStateChanged is raised.
        /// </summary>
        private void Dpni_ProjectStateChanged(object sender,
            ProjectStateChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ProjectState));

            CalculationStateChanged?.Invoke(
                new Talrovel.Api.CalHydra.IPC.CalculationStateChanged.CalculationStateChangedEventArgs(
                    SelectedTrade.Trade.ToCalHydraTrade(),
                    e.OldState.ToCalculationState(),
                    e.NewState.ToCalculationState()));
        }

        private void DpniNetworkChanged(object sender, UpwDocument e)
        {
            OnPropertyChanged(nameof(DpniNetwork));
        }

        private void DpniOnMessageCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Forwards the original sender, the message collection, rather than this view model.
            MessageCollectionChanged?.Invoke(sender, e);
        }

        private void DpniUi_AccentuateComponents(object sender,
            ComponentsAccentuationEventArgs e)
        {
            // Copies the accentuations into a new dictionary. The reference always changes, so
            // PropertyChanged is raised even for identical content.
            HighlightedComponents = e.ComponentAccentuations
                .ToDictionary(x => x.Key, x => x.Value);
        }

        private void ExportResult()
        {
            var dialog = new SaveFileDialog
            {
                Filter = "CalHydra Ergebnis (*.calhydraResult)|*.calhydraResult"
            };
            if (dialog.ShowDialog() == true)
            {
                ExportResult(dialog.FileName);
            }
        }

        /// <summary>
        /// Re-enables the main window that StartingAsyncOperation disabled. Invoke waits for the UI
        /// thread, so the window is enabled again before the handler returns.
        /// </summary>
        private void FinishedAsyncOperation(object sender, EventArgs args)
        {
            var uiDispatcher = Application.Current.Dispatcher;
            uiDispatcher.Invoke(() => uiDispatcher.Invoke(() => Application.Current.MainWindow.IsEnabled = true));
        }

        private void GoToOnlineHelp()
        {
            var productId = _calHydraLicense.Installations.ProductId;
            // The license's product id is added to the end of the help address.
            Process.Start("https://help.example/" + productId);
        }

        private void ImportNetwork()
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                Filter = "CalHydra Netzwerk (*.chp)|*.chp|" +
                         "UPW Dokument (*.upw)|*.upw"
            };

            if (dialog.ShowDialog() == true)
            {
                ImportNetwork(dialog.FileName);
            }
        }

        private void Load()
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                Filter = $"Talrovel Berechnung (*{DenCalcFileExtension})|*{DenCalcFileExtension}"
            };

            // The canCloseFile check runs only after a file has been chosen, so cancelling the
            // dialog never triggers it.
            if (dialog.ShowDialog() == true && _canCloseFile())
            {
                OpenProject(dialog.FileName);
            }
        }

        private void NewProject()
        {
            // If closing is refused, the current document, name and modified flag all stay
            // unchanged.
            if (!_canCloseFile())
            {
                return;
            }

            CalculationDocument = CalculationConnector
                .GetInstance(_derivat, GetLicenseInformation(), _signalProgressFunc)
                .NewCalculationDocument(new ComponentSelectionService(this),
                    isPositionInsideUpwRoomHandler: (room, point) =>
                        room.IsPositionInsideEntwässerungsfläche(point));

            Filename = string.Empty;
            // An empty property name tells WPF bindings that every property may have changed, so
            // the whole view refreshes after the document is replaced.
            OnPropertyChanged(string.Empty);
            IsDocumentModified = false;
            DocumentChanged?.Invoke(this, CalculationDocument);
        }

        private void OnDocumentModifiedChanged()
        {
            IsDocumentModifiedChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnProjectDataChanged(object sender, EventArgs e)
        {
            ProjectDataChanged?.Invoke(this, null);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(
            [CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        private void SaveProjectAs()
        {
            // DefaultExt adds .dencalc when the user types a name without an extension.
            var dialog = new SaveFileDialog
            {
                Filter = $"Talrovel Berechnung (*{DenCalcFileExtension})|*{DenCalcFileExtension}",
                DefaultExt = DenCalcFileExtension
            };

            if (dialog.ShowDialog() == true)
            {
                SaveProject(dialog.FileName);
            }
        }

        private void ShowAcceptanceWizard()
        {
            UserAcceptedLicenses(_calHydraLicense, false);
        }

        private void ShowLicenseManager()
        {
            _calHydraLicense.ShowLicenseManager();
        }

        /// <summary>
        /// Disables the whole main window while the document runs an asynchronous operation.
        /// FinishedAsyncOperation enables it again.
        /// </summary>
        private void StartingAsyncOperation(object sender, EventArgs args)
        {
            var uiDispatcher = Application.Current.Dispatcher;
            uiDispatcher.Invoke(() =>
                uiDispatcher.Invoke(() => Application.Current.MainWindow.IsEnabled = false));
        }

        private void UpdatePlaneInfos()
        {
            // A document with no planes gives an empty list. In that case SelectedPlaneInfo
            // becomes null; otherwise it is the first plane.
            var planeInfos = _calculationDocument?.Planes?.ToPlaneInfos() ?? new List<PlaneInfo>();
            AvailablePlaneInfos = new ReadOnlyCollection<PlaneInfo>(planeInfos);
            SelectedPlaneInfo = AvailablePlaneInfos.FirstOrDefault();
        }

        private void UpdateSelectedPerspective(IDpniTradeItem neuesGewerk)
        {
            if (neuesGewerk == null)
            {
                return;
            }

            // A trade met for the first time since the last document switch has no stored entry
            // and opens in NetworkCreationPipework.
            if (_documentTradeData.TryGetValue(neuesGewerk, out var documentTradeData))
            {
                ActivatePerspective(documentTradeData.PerspectiveType);
            }
            else
            {
                ActivatePerspective(PerspectiveType.NetworkCreationPipework);
            }
        }
    }
}
