/*
 * Keeps one BitmapSource picture in a templated WPF control. The picture can come from a live
 * camera preview in the PART_Preview template part, from an image file chosen in an open-file
 * dialog, or from a GoogleImageSearch dialog seeded with the shared search text. Five static
 * routed commands, bound at class level, drive these paths, and IsInPreview decides which of them
 * are enabled. Changes to Image, Search and IsInPreview are re-raised as bubbling routed events.
 * OnApplyTemplate must run before the camera or file commands, because they call into the template
 * part it resolves.
 */
namespace Pridabex.Windows.Controls
{
  using System;
  using System.Drawing;
  using System.IO;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Interop;
  using System.Windows.Media.Imaging;
  using Dialogs;
  using Microsoft.Win32;
  using Source;

  [TemplatePart(Name = "PART_Preview", Type = typeof(PhotoCam))]
  public class Photo : System.Windows.Controls.Control
  {
    /// <summary>
    /// Button resolved from PART_EliminarImagen. It stays null until a template that supplies it is
    /// applied.
    /// </summary>
    System.Windows.Controls.Button _btnEliminar;
    /// <summary>
    /// Camera host resolved from PART_Preview. The preview, stop, capture and file-loading paths
    /// all call methods on it.
    /// </summary>
    private PhotoCam           _camControl;

    /// <summary>
    /// Backing store for SearchText. Because it is static, every Photo instance shares it, so the
    /// Google search of any instance uses the last search value set on any of them.
    /// </summary>
    static string _searchText;
    // NOTE: BEGIN Search
    public static readonly DependencyProperty CurrentSearchProperty =
       DependencyProperty.Register("Search", typeof(string), typeof(Photo),
         new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSearchChanged)));

    public static readonly DependencyProperty ImageProperty =
       DependencyProperty.Register("Image", typeof(BitmapSource), typeof(Photo),
         new FrameworkPropertyMetadata(new PropertyChangedCallback(OnImageChanged)));

    /// <summary>
    /// Bubbling event raised by OnImageChanged, carrying the old and new BitmapSource.
    /// </summary>
    public static readonly RoutedEvent ImageChangedEvent = EventManager.RegisterRoutedEvent("ImageChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<BitmapSource>), typeof(PhotoCam));

    private static readonly RoutedEvent SearchChangedEvent = EventManager.RegisterRoutedEvent("SearchChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(Photo));

    static Photo()
    {
      // Makes the control use the default style keyed by the Photo type, then creates the routed
      // commands and binds them once for the class.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(Photo), new FrameworkPropertyMetadata(typeof(Photo)));
      InitCommands();
    }

    public Photo()
    {
      // A bool dependency property already defaults to false, so this does not change the value
      // and does not fire OnIsInPreviewChanged. That matters because that callback uses
      // _camControl, which is still null before OnApplyTemplate.
      this.SetValue(Photo.IsInPreviewProperty, false);
      _btnEliminar = null;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // The as casts leave the fields null when the template lacks a part or supplies a different
      // type.
      _camControl = this.GetTemplateChild("PART_Preview") as PhotoCam;
      _btnEliminar = this.GetTemplateChild("PART_EliminarImagen") as System.Windows.Controls.Button;
    }

    void CamControlCapture( object sender, RoutedEventArgs e )
    {
      this.Image = this.Image;
    }

    #region Commands Property Definitions

    static RoutedCommand _previewCommand;
    static RoutedCommand _stopPreviewCommand;
    static RoutedCommand _captureCommand;
    static RoutedCommand _searchCommand;
    static RoutedCommand _searchGoogleCommand;

    /// <summary>
    /// Write-only. Before the template supplies the button, the value is dropped rather than
    /// stored.
    /// </summary>
    public int CommandParameterEliminarImagen
    {
      set
      {
        if (_btnEliminar != null)
        {
          _btnEliminar.CommandParameter = value;
        }
      }
    }

    /// <summary>
    /// Write-only, and ignored while the button is unresolved, just like
    /// CommandParameterEliminarImagen.
    /// </summary>
    public Visibility IsVisibleEliminarImagen
    {
      set
      {
        if (_btnEliminar != null)
        {
          _btnEliminar.Visibility = value;
        }
      }
    }

    /// <summary>
    /// The setter writes SearchText, and the change callback writes it again through
    /// OnSearchChanged. The callback covers values that arrive through bindings or styles and never
    /// pass this setter.
    /// </summary>
    public String Search
    {
      get { return (string)GetValue(CurrentSearchProperty); }
      set
      {
        SearchText = value;
        SetValue(CurrentSearchProperty, value);
      }
    }

    /// <summary>
    /// Converts the dependency-property change into typed routed arguments for the instance
    /// handler. It ignores objects that are not Photo.
    /// </summary>
    private static void OnSearchChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      Photo control = obj as Photo;
      if (control == null) return;

      string oldValue = args.OldValue as string;
      string newValue = args.NewValue as string;

      RoutedPropertyChangedEventArgs<string> e = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue, Photo.SearchChangedEvent);
      control.OnSearchChanged(e);
    }

    protected virtual void OnSearchChanged(RoutedPropertyChangedEventArgs<string> args)
    {
      SearchText = args.NewValue;
      RaiseEvent(args);
    }

    public static String SearchText
    {
      get { return _searchText; }
      set { _searchText = value; }
    }
    // NOTE: END Search

    // NOTE: BEGIN Image
    public void SetGoogleImage(BitmapImage googleImage)
    {
      Image = googleImage;
    }

    public BitmapSource Image
    {
      get { return (BitmapSource)GetValue(ImageProperty); }
      set { SetValue(ImageProperty, value); }
    }

    /// <summary>
    /// Same pattern as OnSearchChanged: wraps the old and new BitmapSource and hands them to the
    /// instance handler, which raises ImageChangedEvent.
    /// </summary>
    private static void OnImageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      Photo control = obj as Photo;
      if (control == null) return;

      BitmapSource oldValue = args.OldValue as BitmapSource;
      BitmapSource newValue = args.NewValue as BitmapSource;

      RoutedPropertyChangedEventArgs<BitmapSource> e = new RoutedPropertyChangedEventArgs<BitmapSource>(oldValue, newValue, Photo.ImageChangedEvent);
      control.OnImageChanged(e);
    }

    protected virtual void OnImageChanged(RoutedPropertyChangedEventArgs<BitmapSource> args)
    {
      RaiseEvent(args);
    }
    // CLR event wrapper
    public event RoutedPropertyChangedEventHandler<BitmapSource> ImageChanged
    {
      add{  AddHandler(ImageChangedEvent, value); }
      remove{ RemoveHandler(ImageChangedEvent, value); }
    }
    public static RoutedCommand PreviewCommand
    {
      get { return Photo._previewCommand; }
    }

    public static RoutedCommand StopPreviewCommand
    {
      get { return Photo._stopPreviewCommand; }
    }

    public static RoutedCommand CaptureCommand
    {
      get { return Photo._captureCommand; }
    }

    public static RoutedCommand SearchCommand
    {
      get { return Photo._searchCommand; }
    }

    public static RoutedCommand SearchGoogleCommand
    {
      get { return Photo._searchGoogleCommand; }
    }

    /// <summary>
    /// Each command gets Executed and CanExecute handlers bound for the whole Photo class. When a
    /// command routes to any Photo, sender in these handlers is that Photo. Preview, Search and
    /// SearchGoogle are enabled only outside preview, and StopPreview and Capture only inside it.
    /// </summary>
    internal static void InitCommands()
    {
      _searchGoogleCommand = new RoutedCommand("SearchGoogleCommand", typeof(Photo));
      CommandManager.RegisterClassCommandBinding(typeof(Photo), new CommandBinding(Photo._searchGoogleCommand, new ExecutedRoutedEventHandler(OnSearchGoogleCommand), new CanExecuteRoutedEventHandler(OnQuerySearchGoogleCommand)));

      _previewCommand = new RoutedCommand("PreviewCommand", typeof(Photo));
      CommandManager.RegisterClassCommandBinding(typeof(Photo), new CommandBinding(Photo._previewCommand, new ExecutedRoutedEventHandler(OnPreviewCommand), new CanExecuteRoutedEventHandler(OnQueryPreviewCommand)));

      _stopPreviewCommand = new RoutedCommand("StopPreviewCommand", typeof(Photo));
      CommandManager.RegisterClassCommandBinding(typeof(Photo), new CommandBinding(Photo._stopPreviewCommand, new ExecutedRoutedEventHandler(OnStopPreviewCommand), new CanExecuteRoutedEventHandler(OnQueryStopPreviewCommand)));

      _captureCommand = new RoutedCommand("CaptureCommand", typeof(Photo));
      CommandManager.RegisterClassCommandBinding(typeof(Photo), new CommandBinding(Photo._captureCommand, new ExecutedRoutedEventHandler(OnCaptureCommand), new CanExecuteRoutedEventHandler(OnQueryCaptureCommand)));

      _searchCommand = new RoutedCommand("SearchCommand", typeof(Photo));
      CommandManager.RegisterClassCommandBinding(typeof(Photo), new CommandBinding(Photo._searchCommand, new ExecutedRoutedEventHandler(OnSearchCommand), new CanExecuteRoutedEventHandler(OnQuerySearchCommand)));
    }

    static void OnPreviewCommand(Object sender, ExecutedRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      if (!control.IsInPreview)
      {
        // IsInPreview becomes true only when PreviewVideo reports success, so a failed start
        // leaves the preview commands enabled.
        if (control._camControl.PreviewVideo())
        {
          control.IsInPreview = true;
        }
      }
    }

    static void OnQueryPreviewCommand(Object sender, CanExecuteRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      e.CanExecute = !control.IsInPreview;
    }

    static void OnStopPreviewCommand(Object sender, ExecutedRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      if (control.IsInPreview)
      {
        // Clearing IsInPreview runs OnIsInPreviewChanged, which stops the preview window as well.
        control.IsInPreview = false;
        control._camControl.StopPreviewWindow();
      }
    }

    static void OnQueryStopPreviewCommand(Object sender, CanExecuteRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      e.CanExecute = control.IsInPreview;
    }

    static void OnCaptureCommand(Object sender, ExecutedRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      if (control.IsInPreview)
      {
        BitmapSource image;
        using (Bitmap captured = control._camControl.CaptureImage())
        {
          // GetHbitmap creates a GDI bitmap handle that the caller must free. The finally block
          // deletes it even when the conversion throws.
          IntPtr hBitmap = captured.GetHbitmap();
          try
          {
            image = Imaging.CreateBitmapSourceFromHBitmap(
              hBitmap,
              IntPtr.Zero,
              Int32Rect.Empty,
              BitmapSizeOptions.FromEmptyOptions());
          }
          finally
          {
            NativeMethods.DeleteObject(hBitmap);
          }
        }

        // The image is stored first, and only then does the control leave preview mode and stop
        // the camera window.
        control.Image = image;
        control.IsInPreview = false;
        control._camControl.StopPreviewWindow();
      }
    }

    static void OnSearchGoogleCommand(Object sender, ExecutedRoutedEventArgs e)
    {
      // Only a null search text returns before the dialog; an empty string still opens it.
      if (SearchText == null)
      {
        return;
      }

      GoogleImageSearch wndGoogleImageSearch = new GoogleImageSearch(SearchText);
      wndGoogleImageSearch.CustomShowDialog();
      // If the dialog closes without a true result, whether DialogResult is null or false, Image
      // is left unchanged.
      if (!wndGoogleImageSearch.DialogResult.HasValue || wndGoogleImageSearch.DialogResult.Value.Equals(false))
      {
        return;
      }

      // The sender is checked only after the dialog closes, so a non-Photo sender still sees the
      // dialog.
      Photo control = sender as Photo;
      if (control == null)
      {
        return;
      }

      control.SetGoogleImage(wndGoogleImageSearch.GoogleImage);
    }

    static void OnQueryCaptureCommand(Object sender, CanExecuteRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      e.CanExecute = control.IsInPreview;
    }

    static void OnSearchCommand(Object sender, ExecutedRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      if (!control.IsInPreview)
      {
        control.GetImageFromFile();
      }
    }

    static void OnQuerySearchCommand(Object sender, CanExecuteRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      e.CanExecute = !control.IsInPreview;
    }

    static void OnQuerySearchGoogleCommand(Object sender, CanExecuteRoutedEventArgs e)
    {
      Photo control = sender as Photo;
      if (control == null) return;

      e.CanExecute = !control.IsInPreview;
    }
    // NOTE: END COMMANDS
    #endregion

    #region IsInPreview Changed

    // BEGIN IsInPreview
    public static readonly DependencyProperty IsInPreviewProperty =
            DependencyProperty.Register("IsInPreview", typeof(bool), typeof(Photo),
              new FrameworkPropertyMetadata(new PropertyChangedCallback(OnIsInPreviewChanged)));

    public static readonly RoutedEvent IsInPreviewChangedEvent = EventManager.RegisterRoutedEvent("IsInPreviewChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(Photo));

    public bool IsInPreview
    {
      get { return (bool)GetValue(IsInPreviewProperty); }
      set { SetValue(IsInPreviewProperty, value); }
    }

    private static void OnIsInPreviewChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
    {
      Photo control = obj as Photo;
      if ( control == null ) return;

      bool oldValue = (bool)args.OldValue;
      bool newValue = (bool)args.NewValue;
      // Whenever the value becomes false, the camera window is stopped. Every path that clears
      // IsInPreview therefore stops it too, before the change event is raised.
      if (!control.IsInPreview)
      {
        control._camControl.StopPreviewWindow();
      }

      RoutedPropertyChangedEventArgs<bool> e = new RoutedPropertyChangedEventArgs<bool>( oldValue, newValue, Photo.IsInPreviewChangedEvent );
      control.OnIsInPreviewChanged( e );
    }

    protected virtual void OnIsInPreviewChanged( RoutedPropertyChangedEventArgs<bool> args )
    {
      RaiseEvent( args );
    }
    // END IsInPreview
    #endregion

    internal void GetImageFromFile()
    {
      OpenFileDialog openDlg = new OpenFileDialog();
      // Limits the picker to BMP, JPG, JPEG and PNG files.
      openDlg.Filter = "Archivos de imagen (*.BMP;*.JPG;*.JPEG;*.PNG)|*.BMP;*.JPG;*.JPEG;*.PNG";
      openDlg.DefaultExt = "JPG";

      // GetValueOrDefault treats a null dialog result as a cancel.
      if (!openDlg.ShowDialog().GetValueOrDefault())
      {
        return;
      }

      try
      {
        // The stream is disposed once the image has been decoded and resized.
        using (Stream openFile = openDlg.OpenFile())
        {
          SetImageFromFile(openFile);
        }
      }
      catch (FileNotFoundException)
      {
      }
      // Runs after a successful load, after a failed decode, or after FileNotFoundException. Any
      // other exception propagates and skips it.
      _camControl.StopPreviewWindow();
    }

    /// <summary>
    /// Upper bound, in pixels, applied separately to the width and the height of a loaded image.
    /// </summary>
    private const int MAX_SIZE = 368;

    private int _height
    {
      get;
      set;
    }

    private int _width
    {
      get;
      set;
    }

    private void SetImageFromFile(Stream stream)
    {
      // Bitmap's stream constructor throws ArgumentException for data that is not a readable
      // image. That exception is swallowed here, so Image keeps its previous value.
      try
      {
        using (Bitmap original = new Bitmap(stream))
        {
          // Each side is clamped on its own, so the aspect ratio can change. For example, 800x600
          // becomes 368x368, and 200x500 becomes 200x368.
          _width = original.Width >= MAX_SIZE ? MAX_SIZE : original.Width;
          _height = original.Height >= MAX_SIZE ? MAX_SIZE : original.Height;
          // The thumbnail is copied into a new Bitmap because GetHbitmap exists on Bitmap, not on
          // Image.
          using (System.Drawing.Image thumbnail = original.GetThumbnailImage(this._width, this._height, null, IntPtr.Zero))
          using (
            Bitmap outputBitmap =
              new Bitmap(thumbnail))
          {
            BitmapSource bmpSource = null;
            IntPtr hBitmap = outputBitmap.GetHbitmap();
            try
            {
              bmpSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
              NativeMethods.DeleteObject(hBitmap);
            }

            this.Image = bmpSource;
          }
        }
      }
      catch (ArgumentException) { }
    }
    /// <summary>
    /// Each value doubles as an index into _internalCommands.
    /// </summary>
    private enum CommandId : byte
    {
      EliminarImagen = 0
    }

    /// <summary>
    /// One lazily filled slot for each CommandId value.
    /// </summary>
    private static RoutedUICommand[] _internalCommands = new RoutedUICommand[1];

    public static RoutedUICommand EliminarImagen
    {
      get { return _EnsureCommand(CommandId.EliminarImagen); }
    }

    /// <summary>
    /// Creates the command on first request while holding a lock, so concurrent first calls create
    /// a single instance. The return reads the slot outside the lock, which works because the slot
    /// is never cleared once filled.
    /// </summary>
    private static RoutedUICommand _EnsureCommand(CommandId idCommand)
    {
      lock (_internalCommands.SyncRoot)
      {
        if (_internalCommands[(byte)idCommand] == null)
        {
          RoutedUICommand command = new RoutedUICommand(GetUIText(idCommand), GetPropertyName(idCommand), typeof(Pridabex.Windows.Input.ClienteCommands));
          _internalCommands[(byte)idCommand] = command;
        }
      }
      return _internalCommands[(byte)idCommand];
    }

    /// <summary>
    /// Returns the command's name for EliminarImagen and an empty string for any other id.
    /// </summary>
    private static string GetPropertyName(CommandId commandid)
    {
      String propertyName = String.Empty;
      if (commandid == CommandId.EliminarImagen)
      {
        return "EliminarImagen";
      }
      return propertyName;
    }

    /// <summary>
    /// Returns the command's display text, which for EliminarImagen is the same as its name; any
    /// other id gives an empty string.
    /// </summary>
    private static string GetUIText(CommandId commandid)
    {
      string name = String.Empty;
      if (commandid == CommandId.EliminarImagen)
      {
        return "EliminarImagen";
      }
      return name;
    }
  }
}
