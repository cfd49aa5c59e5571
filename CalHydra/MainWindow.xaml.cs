/*
 * Hosts the CalHydra main window: it checks the license on load, then builds the view model, the
 * docked tool views and the trade toolbar while a startup progress bar counts up. It also answers
 * selection, highlighting and trade requests through IDpniClient. Licensing state in
 * _calHydraLicense and the _isStarted flag decide whether startup goes on and what closing does.
 * Window scaling passes through a static hook around the shared WindowScaling callback. On close
 * it saves the tool view layout and the scaling setting, and automation mode hides the window
 * instead of closing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CalHydra.Docking;
using CalHydra.Properties;
using CalHydra.Services;
using Talrovel.Api.CalHydra;
using Talrovel.Common.Installation;
using Talrovel.Common.Internet;
using Talrovel.Common.ViewManagement;
using Talrovel.Common.WpfTelerik.Dialogs;
using Talrovel.Core.Calculation.Contracts;
using Talrovel.Core.Calculation.Ui;
using Talrovel.Core.Calculation.Ui.ControlCenter.Context;
using Talrovel.Core.Calculation.Ui.Extensions;
using Talrovel.Core.Dpni.Contracts;
using Talrovel.Core.Dpni.Contracts.Ui;
using Talrovel.Core.Dpni.Implementation.Shared;
using Talrovel.Core.Upw.Ui.Contracts;
using Talrovel.Ui.Wpf.Dialogs;
using Talrovel.Ui.Wpf.Services;
using Telerik.Windows.Controls.Docking;



namespace CalHydra
{
  /// <summary>
  /// Interaktionslogik für MainWindow.xaml
  /// </summary>
  public partial class MainWindow : TalrovelWindow, IDpniClient
  {
      #region Fields

      /// <summary>
      /// Holds the WindowScaling callback that was in place before the first MainWindow was built;
      /// it is static, so every later window wraps the same callback.
      /// </summary>
      private static Action<double, Window, FrameworkElement> _applyScaleFactorOld;

      private CalHydraLicense _calHydraLicense;

      /// <summary>
      /// Set by SetAutomationMode; it suppresses the save query and turns closing into hiding.
      /// </summary>
      private bool _automationMode;
      /// <summary>
      /// Becomes true only at the end of Init; until then SignalStartupProgress counts and
      /// OnClosing skips saving the tool view layout.
      /// </summary>
      private bool _isStarted;
      private int _progressValue;
      private RadToolViewManager _radToolViewManager;
      #endregion

      #region Constructors

      public MainWindow()
      {
        // The null check installs the hook only once, so the callback is never wrapped twice and
        // ApplyScaleFactor never calls itself.
        if (_applyScaleFactorOld == null)
        {
          _applyScaleFactorOld = WindowScaling.ApplyScaleFactorCallback;
          WindowScaling.ApplyScaleFactorCallback = ApplyScaleFactor;
        }
        ResetToolViewsCommand = new DelegateCommand(ResetToolViews);
        // SkipWhile drops only the leading factors below 0.67 and stops at the first one that is
        // at least 0.67.
        ScalingValue.DefaultInstance.AvailableScalingFactors = ScalingValue.DefaultInstance.AvailableScalingFactors.SkipWhile(f => f < 0.67).ToArray();

        InitializeComponent();

        ShowCalHydraInfoCommand = new DelegateCommand(ShowCalHydraInfo);
        Loaded += MainWindow_Loaded;

        ScalingValue.DefaultInstance.ScalingChanged += DefaultInstance_ScalingChanged;
        var scaling = Settings.Default.ApplicationScaling;
        // A stored scaling of 0.0 counts as unset and becomes 100 %.
        if (scaling == 0.0)
        {
          scaling = 1.0;
        }
        ScalingValue.DefaultInstance.Set(scaling);
      }
    
      /// <summary>
      /// Wraps the original scaling callback; going back to exactly 1 from a transform above 1.75
      /// first applies 1.75, then 1, e.g. 2.0 → 1.75 → 1.0, while any other change is passed
      /// through in one call.
      /// </summary>
      public static void ApplyScaleFactor(double scaleFactor, Window rootWindow,
      FrameworkElement mainChild)
      {
        if (mainChild.LayoutTransform.Value.M11 > 1.75 && Math.Abs(scaleFactor - 1) < double.Epsilon)
        {
          _applyScaleFactorOld.Invoke(1.75, rootWindow, mainChild);
        }
        _applyScaleFactorOld.Invoke(scaleFactor, rootWindow, mainChild);
      }

      private void DefaultInstance_ScalingChanged(object sender, ScalingChangedEventArgs e)
      {
        WindowScaling?.ApplyCurrentScaling();
      }

      /// <summary>
      /// Runs the license gate before anything else; on every failed check the application shuts
      /// down and Init is never reached.
      /// </summary>
      private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _calHydraLicense = new CalHydraLicense(this, Installations.GetDefaultInstance(true));
            // An empty property name tells WPF bindings that all properties changed, so
            // InstallationDisplayName is read again now that the license exists.
            OnPropertyChanged(string.Empty);
            
            if (_calHydraLicense.CurrentLicense == null)
            {
                Application.Current.Shutdown();
                return;
            }
            if (_calHydraLicense.BlockCalHydraLicense() != LicenseMode.Product)
            {
              Application.Current.Shutdown();
              return;
            }

            // The license acceptance dialog appears only while the first-run flag is set; the flag
            // is cleared and saved only after the user accepts, so a refusal shows it again on the
            // next start.
            if (Settings.Default.AcceptanceWizardFirstRun)
            {
                if (!MainViewModel.UserAcceptedLicenses(_calHydraLicense, true))
                {
                    Application.Current.Shutdown();
                    return;
                }
                Settings.Default.AcceptanceWizardFirstRun = false;
                Settings.Default.Save();
            }
            Init();
        }

        #endregion

        #region Properties

        public string InstallationDisplayName => _calHydraLicense?.InstallationInfo?.Installation.DisplayName;

        public bool IsStarted => _isStarted;
        /// <summary>
        /// Changes only when the value differs, then raises the change and forces a repaint so the
        /// bar moves during the synchronous startup.
        /// </summary>
        public int ProgressValue
        {
          get => _progressValue;
          set
          {
            if (_progressValue == value)
            {
              return;
            }
            _progressValue = value;
            OnPropertyChanged(nameof(ProgressValue));
            RefreshProgress();
          }
        }

        public ICommand ResetToolViewsCommand { get; set; }

        public ICommand ShowCalHydraInfoCommand { get; set; }

        public Talrovel.Core.CadCtrl.ZoomMode SelectedZoomMode { get; set; } = Talrovel.Core.CadCtrl.ZoomMode.Extents;

        public MainViewModel ViewModel
        {
            get => DataContext as MainViewModel;
            set => DataContext = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the handles of the components inside the window the user draws on the CAD view.
        /// </summary>
        public string[] AreaSelectionStarted(string message1, string message2)
        {
          return UpwCadView.GetUserWindowSelection(message1, message2).ToArray();
        }

        /// <summary>
        /// Always allows the pipework evaluation to go ahead.
        /// </summary>
        public bool BeforeEvaluatePipework(Talrovel.Core.Dpni.Contracts.Ui.IDpniTradeItem dpniTradeItem)
        {
          return true;
        }

        public void ComponentsHighlighted(IReadOnlyDictionary<string, HighlightType>
          highlightedComponents)
        {
          ViewModel.ComponentsHighlighted(highlightedComponents);
        }

        public void FocusHandles()
        {
          UpwCadView.FocusHandles();
        }

        /// <summary>
        /// The order matters: the tool view manager must exist before InitHaustechnikToolbar, which
        /// passes it to each trade context, and the view model must be set before that, because the
        /// toolbar reads its document. The view model also gets SignalStartupProgress, so it can
        /// move the bar as well.
        /// </summary>
        public void Init()
        {
          _radToolViewManager = new RadToolViewManager(DockManager, new ToolViewDefaults(this));
          StartupProgress.Maximum = 8;
          SignalStartupProgress();

          ViewModel = new MainViewModel(_calHydraLicense, SignalStartupProgress, CanCloseFile);
          ViewModel.DocumentChanged += ViewModel_DocumentChanged;
          InitHaustechnikToolbar();

          _radToolViewManager.Docking.ToolWindowCreated += (s, e) => TelerikToolWindowUtils.OnToolWindowCreated(e, this);
          // The saved tool view layout is read from the per-user configuration folder of the
          // default installation after the contexts have created their tool windows.
          ToolViewPersistence.LoadViewConfiguration(_radToolViewManager, ApplicationFolderPathes.GetUserConfigurationDirectory(Installations.GetDefaultInstance(true)));
          
          SignalStartupProgress();
          ViewModel.AutomaticallyCheckForUpdates();

          ViewModel.FilenameChanged += ViewModel_FilenameChanged;
          ViewModel.IsDocumentModifiedChanged += ViewModel_IsDocumentModifiedChanged;
          ViewModel.ProjectDataChanged += ViewModel_OnProjectDataChanged;

          SignalStartupProgress();

          UpwCadView.SelectionChanged += UpwCadView_SelectionChanged;
          KeyDown += MainWindow_KeyDown;
          SignalStartupProgress();
          ViewModel.FocusHandlesFunc = FocusHandles;

          SignalStartupProgress();
          ShowTitle();
          HideSplashScreen();

          SetzeStartseitenAdresse();

          // From here on SignalStartupProgress does nothing and closing saves the layout.
          _isStarted = true;
        }

        public void PerspectiveChanged(PerspectiveType perspectiveType)
        {
          // CAD picking is turned off only in the table perspective.
          UpwCadView.AllowCadSelection = perspectiveType != PerspectiveType.Table;
          ViewModel?.OnPerspectiveChanged(perspectiveType);
        }

        public bool PrintMaterial()
        {
          //Dies wird in CalHydra derzeit nicht unterstützt
          return false;
        }

    /// <summary>
    /// Synchronously invoking an empty delegate at Render priority makes the dispatcher first run
    /// pending work of that priority or higher, so layout and rendering of the new progress value
    /// happen before the caller goes on.
    /// </summary>
    public void RefreshProgress()
    {
      Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate
      {
  
      }));

    }

    /// <summary>
    /// Single throws when no trade, or more than one, has the id "ht", for example when
    /// ValidateTrade left heating out of the toolbar; the same holds for "pw" and "ww" below.
    /// </summary>
    public void SelectHeatingTrade()
        {
          var c = HaustechnikToolbar.Trades.Single(t => t.Id == "ht"); 
          HaustechnikToolbar.SelectedContext = c;
        }

        /// <summary>
        /// Wraps the single picked handle in an array; if no component was picked, the array is
        /// empty.
        /// </summary>
        public string[] SelectionStarted(string message)
        {
          var handle = UpwCadView.GetUserPickboxSelection(message);
          if (handle != null)
          {
            return new[]
            {
              handle
            };
          }
          return new string[0];
        }

        public void SelectPotableWaterTrade()
        {
          var c = HaustechnikToolbar.Trades.Single(t => t.Id == "pw");
          HaustechnikToolbar.SelectedContext = c;
        }

        public void SelectWasteWaterTrade()
        {
          var c = HaustechnikToolbar.Trades.Single(t => t.Id == "ww");
          HaustechnikToolbar.SelectedContext = c;
        }


    /// <summary>
    /// Hides six menu and toolbar entries for automated use; the flag also changes how CanCloseFile
    /// and MainWindow_OnClosing behave.
    /// </summary>
    public void SetAutomationMode()
        {
            _automationMode = true;
      SetMenuVisible(CalHydraMenuItem.GutachtenErstellen, false);
      SetMenuVisible(CalHydraMenuItem.ArbeitsblätterErstellen, false);
      SetMenuVisible(CalHydraMenuItem.Projektwechsel, false);
      SetMenuVisible(CalHydraMenuItem.Bauteilcheck, false);
      SetMenuVisible(CalHydraMenuItem.Abgleich, false);
      SetMenuVisible(CalHydraMenuItem.ÖkobilanzErstellen, false);
    }

    public void SetMenuVisible(CalHydraMenuItem menuItem, bool visible)
        {
      MenuExtensions.SetMenuVisible(MainMenu, menuItem, visible);
      MenuExtensions.SetToolbarVisible(ToolBar, menuItem, visible);
        }

        public bool ShowMaterialEditor()
        {
          //Dies wird in CalHydra derzeit nicht unterstützt
          return false;
        }

        /// <summary>
        /// base.OnClosing raises the Closing event first, so a handler that cancels stops all
        /// saving here.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }

            // The layout is saved only after Init has run, since _radToolViewManager is created
            // there.
            if (_isStarted)
            {
              ToolViewPersistence.SaveViewConfiguration(_radToolViewManager, ApplicationFolderPathes.GetUserConfigurationDirectory(_calHydraLicense.Installations));
            }

            Settings.Default.ApplicationScaling = ScalingValue.DefaultInstance.Get();
            Settings.Default.Save();
          
            _calHydraLicense?.Dispose();

        }

        /// <summary>
        /// Finds the toolbar context whose type matches the item's trade and marks the perspective
        /// it should activate; for any other trade, or if no such context is listed, nothing is
        /// changed.
        /// </summary>
        private void ActivatePerspective(IDpniTradeItem tradeItem, PerspectiveType perspectiveType)
        {
          DpniContext context = null;
          switch (tradeItem.Trade)
          {
            case Trade.PotableWater:
              context = HaustechnikToolbar.Trades.OfType<PotableWaterContext>().FirstOrDefault();
              break;
            case Trade.Heating:
              context = HaustechnikToolbar.Trades.OfType<HeatingContext>().FirstOrDefault();
              break;
            case Trade.WasteWater:
              context = HaustechnikToolbar.Trades.OfType<WasteWaterContext>().FirstOrDefault();
              break;
          }

          if (context != null)
          {
            context.PerspectiveToActivate = perspectiveType;
          }
        }

        private void Beenden_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns true when the window may close or the file may be replaced: when nothing is
        /// modified, in automation mode, or when the user answers No. Cancel keeps the file; after
        /// Yes the project is saved and checked again, so a save that leaves changes behind also
        /// returns false.
        /// </summary>
        private bool CanCloseFile()
        {
            if (ViewModel != null && ViewModel.IsDocumentModified && !_automationMode)
            {
                switch (SaveQuery())
                {
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        ViewModel.SaveProject();
                        if (ViewModel.IsDocumentModified)
                        {
                            return false;
                        }
                        break;
                }
            }

            return true;
        }
        
        private void HideSplashScreen()
        {
            ((Storyboard)FindResource("FadeOutSplashScreen")).Begin(this);
        }

        /// <summary>
        /// Runs in Init and again after every document change, so each new document gets three
        /// fresh trade contexts whose Activate events pass the trade to the view model.
        /// </summary>
        private void InitHaustechnikToolbar()
        {
          var tradeToActivate = ViewModel.CalculationDocument.UiSettings?.SelectedTrade;


          var pwContext = new PotableWaterContext(ViewModel.CalculationDocument, null, _radToolViewManager, this, null, null);
          pwContext.Activate += (s, ea) => ViewModel.OnTradeChanged(pwContext.Trade);

          var wwContext = new WasteWaterContext(ViewModel.CalculationDocument, null, _radToolViewManager, this, null, null);
          wwContext.Activate += (s, ea) => ViewModel.OnTradeChanged(wwContext.Trade);

          var htContext = new HeatingContext(ViewModel.CalculationDocument, null, _radToolViewManager, this, null, null);
          htContext.Activate += (s, ea) => ViewModel.OnTradeChanged(htContext.Trade);

          ViewModel.PerspectiveActivator = (PerspectiveType p) => { ActivatePerspective(ViewModel.SelectedTrade, p); };

          var contexts = new DpniContext[] { pwContext, wwContext, htContext };
          // This is a lazy query: ValidateTrade runs again each time the toolbar enumerates
          // Trades, so only trades licensed as Product are listed.
          var trades = contexts.Where(c =>
            ValidateTrade(c.Trade)
          );

          // The selection uses all three contexts, not only the licensed ones: the trade stored in
          // the document's UI settings if one matches, otherwise potable water.
          HaustechnikToolbar.SelectedContext = contexts.FirstOrDefault(c => c.Trade.Trade == tradeToActivate) ?? contexts.First();
          HaustechnikToolbar.Trades = trades;
          ViewModel.IsPickAddActiveFunc = () =>
          {
            // Only the first listed trade context is asked; with no listed trade the answer is
            // false.
            return HaustechnikToolbar.Trades.OfType<DpniContext>().FirstOrDefault()?.IsPickAddActive ?? false;
          };
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
          if (e.Key == Key.Escape)
          {
            // Escape clears the selection by selecting an empty set in normal mode without
            // extending the old selection.
            ViewModel?.DpniUi.GetSelectionObject(ViewModel.SelectedPerspective)?.SelectComponents(Enumerable.Empty<string>(), DpniSelectionMode.Normal,false);
          }
        }

        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // In automation mode the window is hidden instead of closed, so the host keeps it
            // alive.
            if (_automationMode)
            {
                e.Cancel = true;
                Visibility = Visibility.Collapsed;
                return;
            }
            if (!_automationMode && !this.CanCloseFile())
            {
                e.Cancel = true;
            }
        }
        
        private void ResetToolViews()
        {
          _radToolViewManager.ResetViewPositions();
        }

        private MessageBoxResult SaveQuery()
        {
            // Yes saves, No discards, Cancel keeps the window open; see CanCloseFile.
            return MessageBox.Show("Möchten Sie die Änderungen an '" + ViewModel.FilenameForTitle + "' speichern?", "Talrovel Calhydra", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        private void ShowCalHydraInfo()
        {
            var aboutDlg = new AppInfoDialog
            {
                Owner = this
            };
            aboutDlg.ShowDialog();
        }

        private void ShowTitle()
        {
            // With project data the title looks like "Display // 42 - Name - 12345 Town"; without
            // it only the installation name is shown.
            if (ViewModel.CalculationDocument.IsProjectDataAvailable)
            {
                var plz = ViewModel.CalculationDocument.ProjektDeckblatt.Liegenschaft.Postleitzahl;
                var ort = ViewModel.CalculationDocument.ProjektDeckblatt.Liegenschaft.Ort;
                var bezeichnung = ViewModel.CalculationDocument.ProjektDeckblatt.ProjektBezeichnung;
                var projektNummer = ViewModel.CalculationDocument.ProjektDeckblatt.ProjektNummer;
                Title = InstallationDisplayName + " // " + projektNummer + " - " + bezeichnung + " - " + plz + " " + ort;
            }
            else
            {
                Title = InstallationDisplayName;
            }
        }

        /// <summary>
        /// Counts only while starting; the same callback given to the view model does nothing after
        /// startup.
        /// </summary>
        private void SignalStartupProgress()
        {
            if (!_isStarted)
            {
              ProgressValue++;
            }
        }

        /// <summary>
        /// The CAD view stays hidden until this timeline completes.
        /// </summary>
        private void Timeline_OnCompleted(object sender, EventArgs e)
        {
          UpwCadView.Visibility = Visibility.Visible;
        }

        private void UpwCadView_OnCreateSymbolDefinition(object sender, IUpwSymbolDefinition e)
        {
            MainViewModel.UpwSymbolDefinitionService.DefineBlock(e);
        }

        private void UpwCadView_SelectionChanged(object sender, Talrovel.Core.CadCtrl.CadSelectionChangedEventArgs e)
        {
            // An existing string array is used as is; other sequences are copied once so Length
            // can be read.
            var handles = e.SelectedHandles as string[] ?? e.SelectedHandles.ToArray();
            var selection = ViewModel?.DpniUi.GetSelectionObject(ViewModel.SelectedPerspective);
            var tableResult = ViewModel?.SelectedPerspective == PerspectiveType.ResultTable;
            // In the result table a selection of more than one handle is ignored.
            if (tableResult && handles.Length > 1)
            {
              return;
            }

            var resultView = ViewModel?.SelectedPerspective == PerspectiveType.ResultView;
            // Mode choice: the result view uses Changed; elsewhere Fließweg is used when the view
            // model allows flow path selection and Normal otherwise, with a missing view model
            // counting as false.
            DpniSelectionMode mode = resultView
              ? DpniSelectionMode.Changed
              : ViewModel?.CanSelectedFließwege ?? false ? DpniSelectionMode.Fließweg : DpniSelectionMode.Normal;
            selection?.SelectComponents(handles, mode, ViewModel?.ExtendOldSelection ?? false);

        }

        /// <summary>
        /// A trade is listed only when its own license feature is in Product mode; trades not named
        /// here are never listed.
        /// </summary>
        private bool ValidateTrade(Talrovel.Core.Dpni.Contracts.Ui.IDpniTradeItem dpniTradeItem)
        {
            switch (dpniTradeItem.Trade)
            {
                case Trade.PotableWater:
                    return _calHydraLicense.GetLicenseType(LicenseFeature.Trinkwasser) == LicenseMode.Product;
                case Trade.WasteWater:
                    return _calHydraLicense.GetLicenseType(LicenseFeature.Abwasser) == LicenseMode.Product;
                case Trade.Heating:
                    return _calHydraLicense.GetLicenseType(LicenseFeature.Heizung) == LicenseMode.Product;
                default:
                    return false;
            }
        }

        private void ViewModel_DocumentChanged(object sender, ICalculationDocument e)
        {
            InitHaustechnikToolbar();
        }

        private void ViewModel_FilenameChanged(object sender, string e)
        {
            ShowTitle();
        }

        private void ViewModel_IsDocumentModifiedChanged(object sender, EventArgs e)
        {
            ShowTitle();
        }

        private void ViewModel_OnProjectDataChanged(object sender, EventArgs e)
        {
            ShowTitle();
        }

        /// <summary>
        /// Closing the main window ends the whole application.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }
        
        public Uri StartSeitenAdresse { get; set; }

        /// <summary>
        /// Uses the offline start page next to the executing assembly, and switches to the online
        /// page only when an online address exists and the connection check reaches it; the
        /// property change then updates the bound view.
        /// </summary>
        private void SetzeStartseitenAdresse() 
        {
          string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
          var uriProvider = new StartseitenUriProvider(Installations.GetDefaultInstance(true).ProductId, currentPath);
          StartSeitenAdresse = uriProvider.OfflineStartseitenLocation;
          Uri oUri = uriProvider.OnlineStartseitenLocation;
          
          if (oUri != null)
          {
            ConnectionChecker c = new ConnectionChecker();
            if (c.IsAvailable(oUri))
              StartSeitenAdresse = oUri;
          }
          OnPropertyChanged(nameof(StartSeitenAdresse));
        }
        #endregion
    }
}
