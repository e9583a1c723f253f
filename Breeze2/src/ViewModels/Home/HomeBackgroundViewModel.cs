/*
 * Shows the home-tab background, starting with a bundled default image and switching to a
 * user-chosen JPEG stored through the account interface. The constructor loads the default at
 * once, then asks the settings interface for a saved custom path and loads that if one comes back.
 * Every load goes through LoadBackgroundFromUri, which sets CustomBackground and the brush and
 * falls back to the unset command when the file is missing. The class also acts as a modal
 * registered with the popup controller for the main window, exposing ZIndex and Visible.
 */
using System;
using System.IO;
using CyviVex.Common;
using System.Windows;
using Microsoft.Win32;
using Serilog;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Controller.Actions;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Breeze2.Support;
using System.Runtime.InteropServices;
using CyviVex.Notifications;
using Breeze2.Utils;
using Breeze2.ViewModels.Search;

namespace Breeze2.ViewModels.Home
{
  public class HomeBackgroundViewModel : ViewModel, IModal
  {
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int _zIndex;
    readonly IEcapiAccountInterface _ecapiAccountInterface;
    readonly IEcapiSettingsInterface _ecapiSettingsInterface;
    readonly IActionReceiver _actionReceiver;
    private readonly Uri DefaultBackgroundUri = new Uri("pack://application:,,,/CyviVex;component/Resources/today-wallpaper.jpg");
    const int MIN_IMAGE_SIZE = 600;

    /// <summary>
    /// The popup this modal represents. The set command asks for it to be shown when a picked image
    /// is too small.
    /// </summary>
    public Breeze2Popup Popup => Breeze2Popup.InvalidHomeBackgroundImage;

    public int ZIndex
    {
      get => _zIndex;
      set
      {
        if (_zIndex == value) return;
        _zIndex = value;
        Changed();
      }
    }

    public HomeBackgroundViewModel(IEcapiClient client,
      IActionReceiver actionReceiver)
    {
      PopupController.Register(this, AppWindowType.Main);

      _ecapiAccountInterface = new EcapiAccountInterface(client);
      _ecapiSettingsInterface = new EcapiSettingsInterface(client);
      _actionReceiver = actionReceiver;

      LoadBackgroundFromUri(DefaultBackgroundUri);

      // The async lambda runs as an Action, so Invoke returns at its first await and the
      // constructor finishes with the default image in place. The saved custom image replaces it
      // once the setting arrives.
      Application.Current.Dispatcher.Invoke(async () =>
      {
        string customBackgroundPath = await _ecapiSettingsInterface.GetSetting<string>
          (ECAPISettingKey.HomeTabCustomBackground);

        if (!string.IsNullOrEmpty(customBackgroundPath))
        {
          LoadBackgroundFromUri(new Uri(customBackgroundPath));
        }
      });
    }

    private void LoadBackgroundFromUri(Uri uri)
    {
      // Set before the image loads, so it reflects the requested URI even when loading fails. Uri
      // equality compares by value, so only the default URI gives false.
      CustomBackground = uri != DefaultBackgroundUri;

      try
      {
        BitmapImage image = new BitmapImage(uri);

        BackgroundBrush = new ImageBrush(image) { Stretch = Stretch.UniformToFill };
      }
      catch (FileNotFoundException)
      {
        Log.Warning("Could not find the user's custom today background in the store. Restoring the default");
        // Clears the saved setting and reloads the default. Only FileNotFoundException is caught
        // here, so other load errors propagate to the caller.
        UnsetBackgroundCommand.Execute(null);
      }
    }

    public Brush BackgroundBrush
    {
      get => _backgroundBrush;
      private set
      {
        if (Equals(_backgroundBrush, value)) return;
        _backgroundBrush = value;
        Changed();
      }
    }

    public bool CustomBackground
    {
      get => _customBackground;
      private set
      {
        if (_customBackground == value) return;
        _customBackground = value;
        Changed();
      }
    }

    public bool Visible
    {
      get => _visible;
      set
      {
        if (_visible == value) return;
        _visible = value;
        Changed();
      }
    }

    public ICommand SetBackgroundCommand => new AsyncCommand(async _ =>
    {
      OpenFileDialog dialog = new OpenFileDialog { Filter = "JPEG|*.jpeg;*.jpg" };

      if(dialog.ShowDialog() == true)
      {
        Uri uri = new Uri(dialog.FileName);

        BitmapImage image = new BitmapImage(uri);

        // Both sides must be at least MIN_IMAGE_SIZE pixels. For example, an 800 by 500 image is
        // rejected because its height is below 600.
        bool validImageSize = image.PixelWidth >= MIN_IMAGE_SIZE && image.PixelHeight >= MIN_IMAGE_SIZE;

        if (!validImageSize)
        {
          await _actionReceiver.Post(new ChangePopupAction
          { Popup = Breeze2Popup.InvalidHomeBackgroundImage, Visible = true });

          return;
        }

        // The picked file is handed to the account interface, and the image is then loaded from
        // the path it returns rather than from the picked file. A null or empty result leaves the
        // current background unchanged.
        string newPath = await _ecapiAccountInterface.SetHomeBackground(dialog.FileName);

        if(!string.IsNullOrEmpty(newPath))
        {
          LoadBackgroundFromUri(new Uri(newPath));
        }
      }
    });

    public ICommand UnsetBackgroundCommand => new AsyncCommand(async _ =>
    {
      await _ecapiSettingsInterface.UnsetSetting(ECAPISettingKey.HomeTabCustomBackground);
      LoadBackgroundFromUri(DefaultBackgroundUri);
    });

    // Ignore fields
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Brush _backgroundBrush;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _customBackground;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _visible;
  }
}
