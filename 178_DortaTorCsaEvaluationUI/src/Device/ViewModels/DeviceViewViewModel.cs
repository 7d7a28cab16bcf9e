/*
 * Backs a device's tab view. It hosts the device block diagram, an SVG diagram for
 * StandardMemoryChip devices, the device's wizard, and a controller LED icon with an alert flag.
 * The device constructor sets up the block and resolves the wizard. Outside DVD mode it also
 * subscribes to the first controller component among the device's siblings, so attachment changes
 * and compatible-list changes come back out as Icon and HasAlert notifications. The wizard's own
 * notifications are relayed through WizardOnPropertyChanged. Dispose detaches these handlers and
 * releases the diagram, the commands, the wizard and any mediator this object created. The LED
 * icons are rendered once into a static dictionary shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Controls;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Management;
using Point = System.Windows.Point;

namespace DortaTor.Csa.Evaluation.UI.Device.ViewModels
{
      public class DeviceViewViewModel : ViewModelBase, IWorkViewViewModel, ITabViewViewModel
      {
          /// <summary>
          /// Shared by all instances and filled once by the first device constructor that reaches
          /// the icon step. The Icon getter reads from it by index.
          /// </summary>
          private static Dictionary<ControllerAttachmentState, BitmapImage> icons;
          private IFileDialogService fileDialogService;
          
          private IMessageBoxService messageBoxService;
          /// <summary>
          /// Kept only so that Dispose can detach the two handlers attached in the device
          /// constructor.
          /// </summary>
          private IControllerComponent controllerComponent;
          /// <summary>
          /// Set only when GetMediator has to create a mediator because the device supplies none.
          /// Dispose disposes only this one.
          /// </summary>
          private EventMediator mediator;
          private bool isSVGPresent;
          private string svgFilePath;

          #region Obsolete Constructors

          /// <summary>
          /// Creates the diagram control and the wizard commands. Each command can run only while a
          /// wizard view model exists. fileDialogService stays null unless a public constructor
          /// assigns it.
          /// </summary>
          [Obsolete("Do not use this constructor directly, use DeviceViewViewModel(IMessageBoxService messageBoxService, IFileDialogService fileDialogService) instead.")]
          public DeviceViewViewModel(IMessageBoxService messageBoxService)
          {
              messageBoxService.AssertNotNull("messageBoxService");
              this.messageBoxService = messageBoxService;

              DiagramControl = new DeviceBlockDiagramControl();

              ExpandWizardCommand = new Command(this, o => WizardViewModel != null, o => SetWizardIsExpanded(true));
              CollapseWizardCommand = new Command(this, o => WizardViewModel != null, o => SetWizardIsExpanded(false));
          }

          [Obsolete("Do not use this constructor directly, use DeviceViewViewModel(IMessageBoxService messageBoxService, IFileDialogService fileDialogService, IDevice device) instead.")]
          public DeviceViewViewModel(IMessageBoxService messageBoxService, IDevice device)
              : this(messageBoxService)
          {
              device.AssertNotNull(nameof(device));

              Device = device;
              DiagramControl.DataContext = device.DeviceBlock;
              if (Device is StandardMemoryChip StandardMemoryChip)
              {
                   // Get the file path where the SVG file is located within the directoey structure
                  if(StandardMemoryChip?.SVGFilename != null)
                  {
                      // Searches the plugin directory and all its subdirectories for the file
                      // name. If no file is found, the path is null and IsSvgFilePresent is false,
                      // yet the SVG view model is still created with that path.
                      this.SvgFilePath = Directory.EnumerateFiles(StandardMemoryChip.GetPluginDir(), StandardMemoryChip.SVGFilename, SearchOption.AllDirectories).FirstOrDefault();
                      SVGControlViewModel = new SVGDiagramControlViewModel(SvgFilePath);
                  }
                  else
                  {
                      this.SvgFilePath = string.Empty;
                  }
              }
               
              device.DeviceBlock.SetValidationPath(device.GetPath());
              
              // The block gets its validation path and the device before being switched to
              // property display. It uses the device's mediator, or one created here.
              device.DeviceBlock.SetDeviceProperties(device, GetMediator());
              device.DeviceBlock.Mode = BlockDisplayMode.Properties;

              // At this point fileDialogService is still null, because the chained public
              // constructor assigns it only after this body returns.
              ResolveWizardViewModel();

              // In DVD mode no controller is hooked up and no icons are built.
              // ControllerComponentViewModel stays null, so Icon is null and HasAlert is false.
              if (RuntimeEnvironment.IsDvdRunning) return;

              // Only the first IControllerComponent among the parent's children is used, and
              // device.Parent must not be null here.
              var subDevice = device.Parent.Children.OfType<IControllerComponent>().FirstOrDefault();
              if (subDevice != null)
              {
                  // The handlers keep the view model alive through the controller until they are
                  // detached in Dispose.
                  controllerComponent = subDevice;
                  subDevice.Controller.AttachmentStateChanged += OnControllerAttachmentStateChanged;

                  subDevice.Acquirer.CompatibleControllerListChanged += OnCompatibleControllerListChanged;

                  ControllerComponentViewModel = new ControllerComponentViewModel(subDevice, TransactionManager.TransactionBroker);
              }

              // The first instance to reach this point renders both LED icons from the
              // application's brush resources, and later instances reuse them.
              if (icons == null)
              {
                  icons = new Dictionary<ControllerAttachmentState, BitmapImage>();
                  CreateIcon(ControllerAttachmentState.Attached, Application.Current.TryFindResource("LedActiveBrush") as RadialGradientBrush);
                  CreateIcon(ControllerAttachmentState.Detached, Application.Current.TryFindResource("LedErrorBrush") as RadialGradientBrush);
              }
          }

          #endregion
          #region Constructors

          /// <summary>
          /// Constructor for use without a device. No wizard, block data context or controller is
          /// set up, so the wizard commands cannot run and Icon is null.
          /// </summary>
          public DeviceViewViewModel(
             IMessageBoxService messageBoxService,
            IFileDialogService fileDialogService)
             : this(messageBoxService)
          {
              fileDialogService.AssertNotNull(nameof(fileDialogService));
              this.fileDialogService = fileDialogService;
          }

          /// <summary>
          /// Chains through both obsolete constructors, so all of the device setup runs before
          /// fileDialogService is assigned below.
          /// </summary>
          public DeviceViewViewModel(
              IMessageBoxService messageBoxService,
              IFileDialogService fileDialogService,
              IDevice device)
              : this(messageBoxService, device)
          {
              fileDialogService.AssertNotNull(nameof(fileDialogService));
              this.fileDialogService = fileDialogService;
              // The wizard is resolved again so it receives the file dialog service.
              ResolveWizardViewModel();
          }
         
          #endregion
          #region Public Propeties

          public IDevice Device { get; private set; }
          public DeviceBlockDiagramControl DiagramControl { get; private set; }
          public WizardViewModel WizardViewModel { get; private set; }

          /// <summary>
          /// Reads as 0 and ignores writes while there is no wizard view model.
          /// </summary>
          public double WizardWidth
          {
              get => WizardViewModel?.Width ?? 0.0;
              set
              {
                  if (WizardViewModel == null) return;
                  WizardViewModel.Width = value;
                  OnPropertyChanged(nameof(WizardWidth));
              }
          }

          public Command ExpandWizardCommand { get; private set; }
          public Command CollapseWizardCommand { get; private set; }

          public bool WizardIsExpanded => WizardViewModel?.IsExpanded ?? false;

          /// <summary>
          /// Gives null when no controller is hooked up or when the controller is virtual. If
          /// reading the controller chain throws, the virtual check is skipped. Otherwise Attached
          /// and Detached map to the cached LEDs, and any other state gives no icon.
          /// </summary>
          public BitmapImage Icon
          {
              get
              {
                  // Dev/DVD mode
                  if (ControllerComponentViewModel == null) return null; 
                  try {
                      if (ControllerComponentViewModel.AcquirerViewModel.Controller.AttachmentCategory == ControllerAttachmentCategory.Virtual)
                      {
                          return null;
                      }
                  }
                  catch { }
                  
                  switch (ControllerComponentViewModel.AttachmentState)
                  {
                      case ControllerAttachmentState.Detached:
                          return icons[ControllerAttachmentState.Detached];
                      case ControllerAttachmentState.Attached:
                          return icons[ControllerAttachmentState.Attached];
                      default:
                          return null;
                  }
              }
          }

          /// <summary>
          /// True only when the controller is detached and at least one visible, exact-match
          /// controller can be acquired. For example, a detached controller whose compatible
          /// controllers are all hidden gives false.
          /// </summary>
          public bool HasAlert => ControllerComponentViewModel?.AttachmentState == ControllerAttachmentState.Detached && AvailableControllers.Any();

          /// <summary>
          /// The null-conditional chain gives null when there is no controller component, and that
          /// null falls back to an empty sequence.
          /// </summary>
          public IEnumerable<AttachedHardwareItem> AvailableControllers => ControllerComponentViewModel?.AcquirerViewModel.AvailableControllers
             .Where(c => !c.Controller.IsHidden && c.IsExactMatch)
                                ?? Enumerable.Empty<AttachedHardwareItem>();

          public ControllerComponentViewModel ControllerComponentViewModel { get; }

          public SVGDiagramControlViewModel SVGControlViewModel { get; }

          public bool IsSvgFilePresent => !string.IsNullOrEmpty(SvgFilePath);
          /// <summary>
          /// Raises notifications only on a real change, and also raises IsSvgFilePresent, which is
          /// derived from this path.
          /// </summary>
          public string SvgFilePath
          {
               get { return svgFilePath; }
               set{
                    if(svgFilePath != value)
                    {
                         svgFilePath = value;
                         OnPropertyChanged(nameof(SvgFilePath));
                         OnPropertyChanged(nameof(IsSvgFilePresent));
                    }
                    
               }
          }
          #endregion
          #region Methods
          
          /// <summary>
          /// Selects the item in the acquirer and then runs its acquire command, in that order.
          /// Does nothing when no controller component exists.
          /// </summary>
          public void AcquireController(AttachedHardwareItem item)
          {
              if (ControllerComponentViewModel == null) return;
              ControllerComponentViewModel.AcquirerViewModel.SelectedControllerItem = item;
              ControllerComponentViewModel.AcquirerViewModel.AcquireControllerCommand.Execute(null);
          }
          /// <summary>
          /// Unhooks and disposes the previous wizard view model first, so it stops forwarding
          /// changes. It then notifies all three wizard-dependent properties, because the new
          /// wizard, or the lack of one, changes each of them.
          /// </summary>
          internal void ResolveWizardViewModel()
          {
              if (WizardViewModel != null)
              {
                  WizardViewModel.PropertyChanged -= WizardOnPropertyChanged;
                  WizardViewModel.Dispose();
                  WizardViewModel = null;
              }
              WizardViewModel = DoResolveWizardViewModel();
              if (WizardViewModel != null)
                  WizardViewModel.PropertyChanged += WizardOnPropertyChanged;

              OnPropertyChanged(nameof(WizardViewModel));
              OnPropertyChanged(nameof(WizardWidth));
              OnPropertyChanged(nameof(WizardIsExpanded));
          }

          protected override void Dispose(bool disposing)
          {
              if (disposing)
              {
                  messageBoxService = null;
                  fileDialogService = null;
                  if (controllerComponent != null)
                  {
                      controllerComponent.Controller.AttachmentStateChanged -= OnControllerAttachmentStateChanged;
                      controllerComponent.Acquirer.CompatibleControllerListChanged -= OnCompatibleControllerListChanged;
                      controllerComponent = null;
                  }
                  // Only a mediator created by this object is disposed here. A mediator obtained
                  // from the device is left alone.
                  mediator?.Dispose();
                  mediator = null;
                  Device = null;
                  DiagramControl?.Dispose();
                  DiagramControl = null;
                  ExpandWizardCommand?.Dispose();
                  ExpandWizardCommand = null;
                  CollapseWizardCommand?.Dispose();
                  CollapseWizardCommand = null;
                  if (WizardViewModel != null)
                  {
                      WizardViewModel.PropertyChanged -= WizardOnPropertyChanged;
                      WizardViewModel.Dispose();
                  }
                  WizardViewModel = null;
              }
              base.Dispose(disposing);
          }
         
          /// <summary>
          /// Prefers the device's mediator. Only when there is no device, or the device returns
          /// null, is a new one created and stored for disposal.
          /// </summary>
          private EventMediator GetMediator() => Device?.GetMediator() ?? (mediator = new EventMediator());

          private void OnControllerAttachmentStateChanged(object sender, EventArgs args)
          {
              // Only events raised by a controller refresh the icon and the alert.
              if (sender is IController)
              {
                  OnPropertyChanged(nameof(Icon));
                  OnPropertyChanged(nameof(HasAlert));
              }
          }

          private void OnCompatibleControllerListChanged(object sender, EventArgs args)
          {
              OnPropertyChanged(nameof(HasAlert));
          }

          /// <summary>
          /// Turns the wizard's IsExpanded and Width notifications into this view model's
          /// WizardIsExpanded and WizardWidth. Other property names are ignored.
          /// </summary>
          private void WizardOnPropertyChanged(object sender, PropertyChangedEventArgs args)
          {
              switch (args.PropertyName)
              {
                  case nameof(WizardViewModel.IsExpanded):
                      OnPropertyChanged(nameof(WizardIsExpanded));
                      break;
                  case nameof(WizardViewModel.Width):
                      OnPropertyChanged(nameof(WizardWidth));
                      break;
              }
          }

          private void SetWizardIsExpanded(bool value)
          {
              if (WizardViewModel != null)
                  WizardViewModel.IsExpanded = value;
          }

          /// <summary>
          /// For a sub-device the wizard comes from its parent. A CustomizableWizard gets a
          /// customizable view model bound to the parent, an initialization wizard gets the message
          /// box service, and any other wizard gets no services. Returns null when nothing matches.
          /// </summary>
          private WizardViewModel DoResolveWizardViewModel()
          {
              if (Device is ISubDeviceNode subdevice)
              {
                  var parent = subdevice.Parent as IDevice;
                  Wizard.Wizard wizard;
                  // Make sure that we have a wizard specially defined for this subdevice
                  if (TryResolveSubDeviceWizard(subdevice, parent, out wizard))
                  {
                      if (wizard is CustomizableWizard customizableWizard)
                          return new CustomizableWizardViewModel(parent, customizableWizard, messageBoxService, fileDialogService, GetMediator());
                      return wizard.IsInitializationWizard
                          // Initialization wizards do not appear on the wizard tab as a result of metadata
                          ? new WizardViewModel(Device, wizard, messageBoxService, GetMediator(), false)
                          : new WizardViewModel(Device, wizard, GetMediator());
                  }
              }
              else
              {
                  // A device that is not a sub-device uses only its first initialization wizard.
                  // If all its wizards are of other kinds, it gets no wizard view model.
                  var wizard = Device?.Wizards?.FirstOrDefault(w => w.IsInitializationWizard);
                  if (wizard != null)
                  {
                      if (wizard is CustomizableWizard customizableWizard)
                          return new CustomizableWizardViewModel(Device, customizableWizard, messageBoxService, fileDialogService, GetMediator());
                  }
                  if (wizard != null)
                      return new WizardViewModel(Device, wizard, messageBoxService, GetMediator());
              }

              return null;
          }

          /// <summary>
          /// Wizard ids are compared ignoring case. A null parent, a parent with no wizards or no
          /// match makes this return false with a null wizard.
          /// </summary>
          private bool TryResolveSubDeviceWizard(ISubDeviceNode subdevice, IDevice parent, out Wizard.Wizard wizard)
          {
               // If subdevice uses the parent framework, return the first wizard with a matched id or the first initializaton wizard
              if (subdevice.InheritParentWizard)
                  wizard = parent?.Wizards?.FirstOrDefault(w => w.Id.EqualsIgnoreCase(subdevice.WizardId))
                           ?? parent?.Wizards?.FirstOrDefault(w => w.IsInitializationWizard);
              else
                  wizard = parent?.Wizards?.FirstOrDefault(w => w.Id.EqualsIgnoreCase(subdevice.WizardId));

              return wizard != null;
          }

          private void CreateIcon(ControllerAttachmentState state, SolidColorBrush color)
          {
              CreateIcon(state, color.Color, color);
          }

          /// <summary>
          /// The colour of the last gradient stop becomes the base for the outline.
          /// </summary>
          private void CreateIcon(ControllerAttachmentState state, RadialGradientBrush color)
          {
              CreateIcon(state, color.GradientStops.Last().Color, color);
          }

          private void CreateIcon(ControllerAttachmentState state, System.Windows.Media.Color strokeColor, Brush fill)
          {
              // The outline keeps the alpha and scales each scRGB channel to a quarter, so ScR 0.8
              // becomes 0.2, which gives a darker rim around the fill.
              var sc = strokeColor.ScA;
              var sr = strokeColor.ScR * 0.25f;
              var sg = strokeColor.ScG * 0.25f;
              var sb = strokeColor.ScB * 0.25f;

              SolidColorBrush sBrush = new SolidColorBrush(Color.FromScRgb(sc, sr, sg, sb));

              Ellipse ellipse = new Ellipse
              {
                  Width = 10,
                  Height = 10,
                  Stroke = sBrush,
                  Fill = fill,
                  Margin = new Thickness(0, 0, 0, 0),
                  StrokeThickness = 1
              };

              // The ellipse is never placed in a visual tree, so it has to be measured and
              // arranged by hand before RenderTargetBitmap can draw it at 16x16 pixels and 96 DPI.
              ellipse.Measure(new Size(16, 16));
              ellipse.Arrange(new Rect(new Size(16, 16)));
              ellipse.UpdateLayout();

              RenderTargetBitmap bmpCopy = new RenderTargetBitmap(16, 16, 96, 96, PixelFormats.Default);
              PngBitmapEncoder pngBitmap = new PngBitmapEncoder();
              MemoryStream ms = new MemoryStream();
              bmpCopy.Render(ellipse);
              pngBitmap.Frames.Add(BitmapFrame.Create(bmpCopy));
              pngBitmap.Save(ms);
              var img = new BitmapImage();
              // Rewinds the stream after Save so that BitmapImage reads the PNG from its start.
              // The stream is not disposed and stays the image's source.
              ms.Position = 0;
              img.BeginInit();
              img.StreamSource = ms;
              img.EndInit();
              // Dictionary.Add throws on a duplicate key, so each state may be rendered only once.
              icons.Add(state, img);
          }
          #endregion
      }
}
