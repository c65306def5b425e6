/*
 * Implements a draggable photo album tile for a WPF Canvas: a cover image or placeholder icon in a
 * frame, with a caption whose height follows its measured text. The left-button press, move and
 * release handlers drive dragging. With rotation on, the tile swings to trail the pointer, and its
 * release velocity feeds a 25 ms dispatcher timer that glides it, cuts speed by 5% per tick and,
 * when a parent element is set, bounces it off the screen edges. SetAlbumInfo loads the cover,
 * switches which placeholder or image elements are visible and sizes the caption; the bitmap
 * handlers report the outcome through DownloadComplete. The press handler must record the shared
 * drag state (press time, grab angle and distance, last pointer sample) before the move and
 * release handlers read it. When HitParent has a subscriber, a release, or a glide with a parent
 * element set, that leaves the tile's center inside its containing panel raises HitParent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Cache;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;


namespace AlbumControlLibrary
{
    public partial class PhotoAlbum : UserControl
    {
        /// <summary>
        /// Pointer position in the parent canvas at the moment of the press; used only when
        /// rotation is off, as the origin for the drag offset.
        /// </summary>
        private Point pMousePositionRelatedToParentOnMouseDown = new Point();
        /// <summary>
        /// Last pointer sample in the parent canvas; each velocity sample is measured from here, so
        /// it must be reset on every press.
        /// </summary>
        private Point pLastMousePositionRelatedToParentOnMouseMove = new Point();
        /// <summary>
        /// The album's own Canvas Left/Top at the press, so a non-rotating drag can add the
        /// pointer's offset to it.
        /// </summary>
        private Point pCanvasPositionOnMouseDown = new Point();
        /// <summary>
        /// True from the left-button press until its release; move and release handlers do nothing
        /// without it.
        /// </summary>
        private bool bMouseDown = false;
        /// <summary>
        /// Becomes true only once a move arrives more than 30 ms after the press, so a quick click
        /// does not shift or spin the album.
        /// </summary>
        private bool bCanMove = false;
        /// <summary>
        /// Press time; during a rotating drag it is advanced to the time of each velocity sample,
        /// so it then holds the time of the last sample rather than of the press.
        /// </summary>
        private DateTime MouseDownTime;
        /// <summary>
        /// Z order given at the last press, derived from the press time so a later press usually
        /// stacks above earlier ones.
        /// </summary>
        private int zIndex = 0;
        /// <summary>
        /// Current rotation in degrees, shared by the drag code and AlbumRotateAngle so a new press
        /// starts from the angle already shown.
        /// </summary>
        private double dRotateAngle = 0;
        /// <summary>
        /// Pointer angle around the album center at the press, minus the rotation then in effect;
        /// subtracting it during a drag keeps the grabbed point under the pointer.
        /// </summary>
        private double dMouseDownAng = 0;
        /// <summary>
        /// Distance from the album center to the pointer at the press; the drag keeps the center
        /// this far behind the pointer.
        /// </summary>
        private double dMouseDownDist = 0;
        /// <summary>
        /// Timer rate; 1000 / 40 gives a 25 ms interval in integer arithmetic.
        /// </summary>
        private const int FPS = 40;
        /// <summary>
        /// Shared render transform; the rotation is added before the scale, so the rotation is
        /// applied first and the scale second.
        /// </summary>
        private TransformGroup tfgAlbumTransformGroup = new TransformGroup();
        private RotateTransform rtAlbumRotateTransform = new RotateTransform();
        private ScaleTransform stAlbumScaleTransform = new ScaleTransform();
        /// <summary>
        /// the album info
        /// </summary>
        public PhotoAlbumInfo AlbumInfo = new PhotoAlbumInfo();

        /// <summary>
        /// Drives the inertia glide; started on release and stopped when the speed dies out, on a
        /// new press, or when the album is handed to the parent.
        /// </summary>
        DispatcherTimer MovingTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Glide velocity in device-independent pixels per timer tick, positive to the right and
        /// down.
        /// </summary>
        double dXSpeed, dYSpeed;
        /// <summary>
        /// Primary screen size read once at construction; used as the bounce limits during the
        /// glide.
        /// </summary>
        double WindowWidth, WindowHeight;
        /// <summary>
        /// Converts pointer speed in pixels per millisecond into pixels per timer tick; set in the
        /// constructor.
        /// </summary>
        double SpeedScaleFactor = 0;
        public event HitParentHandler HitParent;
        /// <summary>
        /// Opacity that FadeInAnimation ends on and FadeOutAnimation starts from.
        /// </summary>
        public double storedOpacity = 1.0;
        /// <summary>
        /// Element hosting this album; when non-null it turns on hover, focus visuals and edge
        /// bouncing, and its Canvas position and scale map the album to screen space.
        /// </summary>
        System.Windows.UIElement ParentalUserControl = null;
        /// <summary>
        /// Backing flag for PhotoSharingMode.
        /// </summary>
        bool isInSharingCenter = false;
        /// <summary>
        /// Set by SetAlbumInfo; when true, caption heights are forced to 0, both there and in the
        /// LargeTextMode and PhotoSharingMode setters.
        /// </summary>
        bool isInWorkingArea = false;
        public event DownloadCompleteHandler DownloadComplete;

        /// <summary>
        /// handler for user hit the parental usercontrol
        /// the parental user control should set the handler using the HitParent event
        /// when user hit the sub photoalbum to the parent, the delegate will trigger
        /// </summary>
        /// <param name="sender">the album</param>
        public delegate void HitParentHandler(PhotoAlbum sender);
        /// <summary>
        /// Raised with true once a remote cover is ready (already cached or just downloaded), with
        /// false when its download or decode fails; local covers never raise it.
        /// </summary>
        public delegate void DownloadCompleteHandler(PhotoAlbum sender, bool bSuccess);


        /// <summary>
        /// Chains to the main constructor with no parent element, so hover, focus visuals and edge
        /// bouncing stay off until SetAlbumInfo supplies one.
        /// </summary>
        public PhotoAlbum()
            : this(null)
        {
        }

        public PhotoAlbum(System.Windows.UIElement inParentalUserControl)
        {
            // Must run first: every following step touches elements created from the markup, such
            // as PhotoAlbumControl and PhotoTextBlock.
            this.InitializeComponent();

            this.bRotateEffectEnable = true;
            this.bInertiaEffectEnable = true;

            // Mouse Event Hooker
            PhotoAlbumControl.MouseEnter += new MouseEventHandler(PhotoAlbumControl_MouseEnter);
            // Handlers are attached to the inner PhotoAlbumControl, not to the UserControl itself,
            // so sender in these handlers is that element and mouse capture is taken on it.
            PhotoAlbumControl.MouseLeftButtonDown += new MouseButtonEventHandler(PhotoAlbumControl_MouseLeftButtonDown);
            PhotoAlbumControl.MouseLeftButtonUp += new MouseButtonEventHandler(PhotoAlbumControl_MouseLeftButtonUp);
            PhotoAlbumControl.MouseLeave += new MouseEventHandler(PhotoAlbumControl_MouseLeave);
            PhotoAlbumControl.MouseMove += new MouseEventHandler(PhotoAlbumControl_MouseMove);

            // For rotateTransform
            tfgAlbumTransformGroup.Children.Add(rtAlbumRotateTransform);
            // The group is only built here; it becomes the RenderTransform on the first rotating
            // drag or when a scale or angle is set.
            tfgAlbumTransformGroup.Children.Add(stAlbumScaleTransform);

            // For the text blocks
            this.LargeTextMode = false;

            // For inertia effect
            MovingTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000 / FPS);
            // Each tick advances the glide one step; the timer runs only while the album is
            // coasting.
            MovingTimer.Tick += new EventHandler(MovingTimer_Tick);
            // Taken once, so a later change of screen resolution is not picked up by this
            // instance.
            WindowWidth = SystemParameters.PrimaryScreenWidth;
            WindowHeight = SystemParameters.PrimaryScreenHeight;
            // Example: on a 1920 x 1080 screen, min(1, 1) * 0.8 * 1000 / 40 = 20. On a larger
            // screen the factor shrinks, so the same pointer flick yields a slower glide.
            SpeedScaleFactor = Math.Min(1920 / WindowWidth, 1080 / WindowHeight) * 0.8 * 1000 / FPS;

            // Stored last; SetAlbumInfo may replace it later.
            ParentalUserControl = inParentalUserControl;
        }

        /// <summary>
        /// Controls the moves of an album
        /// </summary>
        void MovingTimer_Tick(object sender, EventArgs e)
        {
            // Slowing down the photo albums.
            if (Math.Abs(dXSpeed) <= 1 && Math.Abs(dYSpeed) <= 1)
            {
                // Both components at or below 1 pixel per tick count as stopped. Example: a 20
                // px/tick start decays by 0.95 per tick and drops to 1 after about 59 ticks,
                // roughly 1.5 s.
                dXSpeed = 0;
                dYSpeed = 0;
                MovingTimer.Stop();
                return;
            }
            // The album moves by the current speed first, and only then is the speed decayed and
            // checked against the edges.
            Canvas.SetLeft(this, dXSpeed + Canvas.GetLeft(this));
            Canvas.SetTop(this, dYSpeed + Canvas.GetTop(this));
            // 5% drag per tick on both axes, independent of any bounce below.
            dXSpeed = 0.95 * dXSpeed;
            dYSpeed = 0.95 * dYSpeed;

            /* Cannot move the albums out of parental control's boarder*/
            if (ParentalUserControl != null)
            {
                // Scale defaults to 1, and the start positions are the parent's own Canvas
                // offsets, so the sums below approximate the album's left/top edge on screen.
                double parentScaleX = 1;
                double xMostPosition = Canvas.GetLeft(ParentalUserControl);
                double parentScaleY = 1;
                double yMostPosition = Canvas.GetTop(ParentalUserControl);

                // M11 and M22 are the horizontal and vertical scale terms of the parent's current
                // render transform matrix.
                if (ParentalUserControl.RenderTransform != null)
                {
                    parentScaleX = ParentalUserControl.RenderTransform.Value.M11;
                    parentScaleY = ParentalUserControl.RenderTransform.Value.M22;
                }

                // A zero scale would collapse every offset to the parent's position, so the
                // unscaled offset is used instead; the same rule applies to the Y axis below.
                if (parentScaleX != 0)
                {
                    xMostPosition += (Canvas.GetLeft(this) * parentScaleX);
                }
                else
                {
                    xMostPosition += Canvas.GetLeft(this);
                }

                if (parentScaleY != 0)
                {
                    yMostPosition += (Canvas.GetTop(this) * parentScaleY);
                }
                else
                {
                    yMostPosition += Canvas.GetTop(this);
                }

                // X Axis
                if (dXSpeed < 0 && xMostPosition <= 0)
                {
                    // Only speed heading toward an edge is reversed, so an album still outside the
                    // edge after a bounce is not flipped back again. Example: dXSpeed -10 and
                    // dYSpeed 5 at the left edge become 8 and 3.4. The right edge is tested
                    // against the screen width minus the scaled album width.
                    dXSpeed = -0.8 * dXSpeed;
                    dYSpeed = 0.68 * dYSpeed;
                }
                else if (dXSpeed > 0 && xMostPosition >= WindowWidth - (this.Width * parentScaleX))
                {
                    dXSpeed = -0.8 * dXSpeed;
                    dYSpeed = 0.68 * dYSpeed;
                }

                // Y Axis
                if (dYSpeed < 0 && yMostPosition <= 0)
                {
                    // Top and bottom bounces mirror the X axis: the hitting axis is reversed at
                    // 80% and the other axis damped to 68%.
                    dYSpeed = -0.8 * dYSpeed;
                    dXSpeed = 0.68 * dXSpeed;
                }
                else if (dYSpeed > 0 && yMostPosition >= WindowHeight - (this.Height * parentScaleY))
                {
                    dYSpeed = -0.8 * dYSpeed;
                    dXSpeed = 0.68 * dXSpeed;
                }

                // Checking whether this should be sent to the parent page.
                if (HitParent != null)
                {
                    // Together these four tests ask whether the album's center lies inside the
                    // render size of its containing panel. Example: Width 200 and Left -90 put the
                    // center at x = 10, which passes.
                    if (Canvas.GetLeft(this) > -this.Width / 2 && Canvas.GetTop(this) > -this.Height / 2)
                    {
                        if (Canvas.GetLeft(this) + this.Width / 2 < (this.Parent as UIElement).RenderSize.Width)
                        {
                            if (Canvas.GetTop(this) + this.Height / 2 < (this.Parent as UIElement).RenderSize.Height)
                            {
                                // The glide is stopped before the event is raised, so the handler
                                // receives a stationary album.
                                dXSpeed = 0;
                                dYSpeed = 0;
                                MovingTimer.Stop();
                                HitParent(this);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unselect the frame
        /// </summary>
        public void Unselect()
        {
            // Collapsed and Hidden both hide the paths; Hidden keeps the selection path's layout
            // space, matching IsSelected's setter.
            PhotoFocusPath.Visibility = Visibility.Collapsed;
            PhotoSelectedPath.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Animation for fade in.
        /// </summary>
        public void FadeInAnimation()
        {
            // With FillBehavior.Stop the property falls back to its local value once the animation
            // ends, so the local Opacity set below is what stays afterwards.
            DoubleAnimation FadeIn = new DoubleAnimation();
            FadeIn.From = 0.00;
            FadeIn.To = this.storedOpacity;
            FadeIn.Duration = new Duration(TimeSpan.FromSeconds(1));
            FadeIn.FillBehavior = FillBehavior.Stop;
            BeginAnimation(OpacityProperty, FadeIn);
            // Sets the value that remains after the animation stops; without this the album would
            // drop back to its previous opacity.
            this.Opacity = storedOpacity;

            // Display photo text.
            PhotoTextBlock.Visibility = Visibility.Visible;

            // The caption is refreshed from AlbumInfo here, so text changed in AlbumInfo after
            // SetAlbumInfo shows on the next fade-in.
            PhotoTextBlock.Text = this.AlbumInfo.AlbumText;

            // Large-text captions are fixed at one 32-unit row; otherwise the height follows the
            // measured width.
            if (this.LargeTextMode)
            {
                PhotoTextBlock.Height = 32;
            }
            else
            {
                FormattedText formattedText = new FormattedText(
                    PhotoTextBlock.Text,
                    CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(PhotoTextBlock.FontFamily,
                         PhotoTextBlock.FontStyle,
                         PhotoTextBlock.FontWeight,
                         PhotoTextBlock.FontStretch),
                    PhotoTextBlock.FontSize,
                    Brushes.Black);

                // The text is measured as one unbroken line; each 166 units of that width adds a
                // 32-unit row, with one row as the minimum. Example: a width of 400 gives
                // ceil(2.41) = 3 rows, a height of 96.
                if (formattedText.Width > 166)
                {
                    PhotoTextBlock.Height = Math.Ceiling(formattedText.Width / 166) * 32;
                }
                else // The TextAlbum height must be at least 32
                {
                    PhotoTextBlock.Height = 32;
                }
            }
            // The control's height is the album frame plus the caption, so a longer caption grows
            // the control downward.
            this.Height = PhotoAlbumControl.Height + PhotoTextBlock.Height;
        }

        /// <summary>
        /// Animation for fade out.
        /// </summary>
        public void FadeOutAnimation()
        {
            // The caption is hidden at once rather than faded with the rest.
            PhotoTextBlock.Visibility = Visibility.Hidden;

            DoubleAnimation FadeOut = new DoubleAnimation();
            FadeOut.From = this.storedOpacity;
            FadeOut.To = 0.00;
            FadeOut.Duration = new Duration(TimeSpan.FromSeconds(1));
            FadeOut.FillBehavior = FillBehavior.Stop;
            BeginAnimation(OpacityProperty, FadeOut);
            // Like FadeInAnimation, the local value becomes the end value so the album stays
            // transparent after the animation stops.
            this.Opacity = 0;
        }

        /// <summary>
        /// Set the album info on the control
        /// </summary>
        /// <param name="inAlbumType">the type of this album</param>
        /// <param name="inAlbumUri">the Uri of the album cover</param>
        /// <param name="inAlbumText">the text of the album</param>
        /// <param name="inAlbumID">the ID of the album</param>
        public void SetAlbumInfo(PhotoAlbumType inAlbumType, Uri inAlbumUri, string inAlbumText, object inAlbumID)
        {
            // Keeps the current parent element and fills every remaining option with false and an
            // empty original Uri string.
            SetAlbumInfo(inAlbumType, inAlbumUri, inAlbumText, inAlbumID, ParentalUserControl, false, false, false, false, false,"");
        }

        /// <summary>
        /// Set the album info on the control
        /// </summary>
        /// <param name="inAlbumType">the type of this album</param>
        /// <param name="inAlbumUri">the Uri of the album cover</param>
        /// <param name="inAlbumText">the text of the album</param>
        /// <param name="inAlbumID">the ID of the album</param>
        public void SetAlbumInfo(PhotoAlbumType inAlbumType, Uri inAlbumUri, string inAlbumText, object inAlbumID, UIElement inParentalUserControl)
        {
            // Same defaults as the shortest overload, but replaces the parent element.
            SetAlbumInfo(inAlbumType, inAlbumUri, inAlbumText, inAlbumID, inParentalUserControl, false, false, false, false, false,"");
        }

        /// <summary>
        /// Set the album info on the control
        /// </summary>
        /// <param name="inAlbumType">the type of this album</param>
        /// <param name="inAlbumUri">the Uri of the album cover</param>
        /// <param name="inAlbumText">the text of the album</param>
        /// <param name="inAlbumID">the ID of the album</param>
        public void SetAlbumInfo(PhotoAlbumType inAlbumType, Uri inAlbumUri, string inAlbumText, object inAlbumID, UIElement inParentalUserControl, bool inPhotoSharingMode, bool inWorkingAreaMode, bool DisplayFlickrIcon, bool DisplayFacebookIcon)
        {
            // Portal mode off, so inertia is re-enabled, and an empty original Uri string.
            SetAlbumInfo(inAlbumType, inAlbumUri, inAlbumText, inAlbumID, inParentalUserControl, inPhotoSharingMode, inWorkingAreaMode, DisplayFlickrIcon, DisplayFacebookIcon,false,"");
        }

        /// <summary>
        /// Set the album info on the control
        /// </summary>
        /// <param name="inAlbumType">the type of this album</param>
        /// <param name="inAlbumUri">the Uri of the album cover</param>
        /// <param name="inAlbumText">the text of the album</param>
        /// <param name="inAlbumID">the ID of the album</param>
        public void SetAlbumInfo(PhotoAlbumType inAlbumType, Uri inAlbumUri, string inAlbumText, object inAlbumID, UIElement inParentalUserControl, bool inPhotoSharingMode, bool inWorkingAreaMode, bool DisplayFlickrIcon, bool DisplayFacebookIcon, bool inPortalMode)
        {
            // Only the original Uri string is defaulted to empty here.
            SetAlbumInfo(inAlbumType, inAlbumUri, inAlbumText, inAlbumID, inParentalUserControl, inPhotoSharingMode, inWorkingAreaMode, DisplayFlickrIcon, DisplayFacebookIcon, inPortalMode, "");
        }

        /// <summary>
        /// Stores the album data, loads or chooses the cover, sizes the caption, then applies the
        /// mode flags. The order of the final steps matters: isInWorkingArea is assigned before
        /// PhotoSharingMode because that setter reads it.
        /// </summary>
        public void SetAlbumInfo(PhotoAlbumType inAlbumType, Uri inAlbumUri, string inAlbumText, object inAlbumID, UIElement inParentalUserControl, bool inPhotoSharingMode, bool inWorkingAreaMode, bool DisplayFlickrIcon, bool DisplayFacebookIcon, bool inPortalMode, string inOriginalUriString)
        {
            // Assign basic info of the album
            this.AlbumInfo.AlbumID = inAlbumID;
            this.AlbumInfo.AlbumText = inAlbumText;
            this.AlbumInfo.AlbumType = inAlbumType;
            this.AlbumInfo.AlbumUri = inAlbumUri;
            this.AlbumInfo.AlbumOriginalUriString = inOriginalUriString;
            // The caption text is set before the height measurement below, which reads it.
            PhotoTextBlock.Text = this.AlbumInfo.AlbumText;

            // Album types not listed here, such as Favorite25, leave every cover element's
            // visibility as it was.
            switch (inAlbumType)
            {
                case PhotoAlbumType.CustomCover:
                    // inAlbumUri must be non-null for this case; its IsAbsoluteUri and Scheme are
                    // read immediately.
                    BitmapImage bi = new BitmapImage();

                    // Relative Uris and file Uris are loaded synchronously from disk; any other
                    // absolute Uri goes through the asynchronous download path.
                    if (!inAlbumUri.IsAbsoluteUri || inAlbumUri.Scheme.Equals("file"))
                    {
                        if (File.Exists(inAlbumUri.OriginalString.Replace("file:///", "")))
                        {
                            bi.BeginInit();
                            if (inWorkingAreaMode)
                            {
                                // Decoding to a fixed width keeps memory bounded; the working area
                                // decodes at five times the rectangle width.
                                bi.DecodePixelWidth = (int)CustomPhotoRectangle.Width * 5;  // Performance concern: Need to be removed for blocked photos.
                            }
                            else
                            {
                                bi.DecodePixelWidth = (int)CustomPhotoRectangle.Width;  // Performance concern
                            }
                            bi.UriSource = inAlbumUri;
                            // OnLoad reads the whole image during EndInit, so it is ready before
                            // the file handle is let go and before AdjustImageDirection reads its
                            // size.
                            bi.CacheOption = BitmapCacheOption.OnLoad;
                            bi.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.Default);
                            bi.EndInit();
                            // Freezing makes the bitmap read-only and usable from other threads;
                            // it is fully loaded at this point, so that is possible.
                            bi.Freeze();
                            // No DownloadComplete is raised for a local cover; only the remote
                            // path reports.
                            AdjustImageDirection(bi);
                        }
                    }
                    else
                    {
                        // Remote path: the same decode width rules, but the bitmap stays unfrozen
                        // so its download events can fire.
                        bi.BeginInit();
                        if (inWorkingAreaMode)
                        {
                            bi.DecodePixelWidth = (int)CustomPhotoRectangle.Width * 5;  // Performance concern: Need to be removed for blocked photos.
                        }
                        else
                        {
                            bi.DecodePixelWidth = (int)CustomPhotoRectangle.Width;  // Performance concern
                        }
                        bi.UriSource = inAlbumUri;
                        bi.CacheOption = BitmapCacheOption.None;
                        bi.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.Default);

                        // Handlers are attached before EndInit so no event raised during
                        // initialization is missed.
                        bi.DownloadCompleted += albumCover_DownloadCompleted;
                        bi.DownloadFailed += albumCover_DownloadFailed;
                        bi.DecodeFailed += albumCover_DecodeFailed;

                        // For an image that is not yet available, the cover is applied later by
                        // albumCover_DownloadCompleted.
                        bi.EndInit();

                        // If the image has already been catched...
                        if (!bi.IsDownloading)
                        {
                            // When the image is already available no download event will arrive,
                            // so the cover is applied and success reported right away.
                            AdjustImageDirection(bi);
                            if (this.DownloadComplete != null)
                                this.DownloadComplete(this, true);
                        }
                    }

                    // Update Visibilities
                    CustomPhotoRectangle.Visibility = Visibility.Visible;
                    // The hover border starts hidden; MouseEnter shows it when a parent element is
                    // present.
                    CustomPhotoBoarderRectangle.Visibility = Visibility.Collapsed;
                    DefaultPhotoPicture.Visibility = Visibility.Collapsed;
                    break;
                // Default, NoAlbum and NoInternet all show the placeholder picture and differ only
                // in which single icon (default, delete or no-internet) is visible.
                case PhotoAlbumType.Default:
                    DefaultPhotoPicture.Visibility = Visibility.Visible;
                    DefaultIcon.Visibility = Visibility.Visible;
                    NoInternetIcon.Visibility = Visibility.Collapsed;
                    AlbumDeleteIcon.Visibility = Visibility.Collapsed;

                    CustomPhotoRectangle.Visibility = Visibility.Collapsed;
                    CustomPhotoBoarderRectangle.Visibility = Visibility.Collapsed;
                    DefaultPhotoHoverRectangle.Visibility = Visibility.Collapsed;
                    break;
                case PhotoAlbumType.NoAlbum:
                    DefaultPhotoPicture.Visibility = Visibility.Visible;
                    DefaultIcon.Visibility = Visibility.Collapsed;
                    NoInternetIcon.Visibility = Visibility.Collapsed;
                    AlbumDeleteIcon.Visibility = Visibility.Visible;

                    CustomPhotoRectangle.Visibility = Visibility.Collapsed;
                    CustomPhotoBoarderRectangle.Visibility = Visibility.Collapsed;
                    DefaultPhotoHoverRectangle.Visibility = Visibility.Collapsed;
                    break;
                case PhotoAlbumType.NoInternet:
                    DefaultPhotoPicture.Visibility = Visibility.Visible;
                    DefaultIcon.Visibility = Visibility.Collapsed;
                    NoInternetIcon.Visibility = Visibility.Visible;
                    AlbumDeleteIcon.Visibility = Visibility.Collapsed;

                    CustomPhotoRectangle.Visibility = Visibility.Collapsed;
                    CustomPhotoBoarderRectangle.Visibility = Visibility.Collapsed;
                    DefaultPhotoHoverRectangle.Visibility = Visibility.Collapsed;
                    break;
            }

            // Outside the working area the caption height follows the same rule as
            // FadeInAnimation: one 32-unit row in large-text mode, otherwise one row per 166 units
            // of measured width.
            if (inWorkingAreaMode == false)
            {
                if (this.LargeTextMode)
                {
                    PhotoTextBlock.Height = 32;
                }
                else
                {
                    FormattedText formattedText = new FormattedText(
                        PhotoTextBlock.Text,
                        CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight,
                        new Typeface(PhotoTextBlock.FontFamily,
                             PhotoTextBlock.FontStyle,
                             PhotoTextBlock.FontWeight,
                             PhotoTextBlock.FontStretch),
                        PhotoTextBlock.FontSize,
                        Brushes.Black);

                    if (formattedText.Width > 166)
                    {
                        PhotoTextBlock.Height = Math.Ceiling(formattedText.Width / 166) * 32;
                    }
                    else // The TextAlbum height must be at least 32
                    {
                        PhotoTextBlock.Height = 32;
                    }
                }
            }
            // The root canvas still occupies 32 pixel height though the text is hiden.
            else
            {
                // In the working area the caption takes no height, so the control is exactly the
                // album frame.
                PhotoTextBlock.Height = 0;
            }
            // This height may be replaced again below when PhotoSharingMode is set to true, since
            // that setter re-measures with its own font.
            this.Height = PhotoAlbumControl.Height + PhotoTextBlock.Height;

            // Clears any focus or hover state left from an earlier album on this instance.
            PhotoFocusPath.Visibility = Visibility.Collapsed;
            CustomPhotoBoarderRectangle.Visibility = Visibility.Collapsed;

            // Replaces the parent element; a null here turns off hover visuals, focus visuals and
            // edge bouncing for later interaction.
            this.ParentalUserControl = inParentalUserControl;
            // Must come before PhotoSharingMode, whose setter checks this flag to decide the
            // caption height.
            this.isInWorkingArea = inWorkingAreaMode;
            // Setting true restyles the caption and frames; setting false only stores the flag and
            // leaves any earlier sharing style in place.
            this.PhotoSharingMode = inPhotoSharingMode;

            // Each icon flag simply maps true to Visible and false to Collapsed.
            if (DisplayFacebookIcon == true)
            {
                FacebookIcon.Visibility = Visibility.Visible;
            }
            else
            {
                FacebookIcon.Visibility = Visibility.Collapsed;
            }

            if (DisplayFlickrIcon == true)
            {
                FlickrIcon.Visibility = Visibility.Visible;
            }
            else
            {
                FlickrIcon.Visibility = Visibility.Collapsed;
            }

            // Portal mode turns off the glide; every other call turns it back on, overriding any
            // value set directly on bInertiaEffectEnable.
            if (inPortalMode == true)
            {
                this.bInertiaEffectEnable = false;
            }
            else
            {
                this.bInertiaEffectEnable = true;
            }
        }

        /// <summary>
        /// Adjust the custom album cover direction.
        /// </summary>
        /// <param name="bi"></param>
        private void AdjustImageDirection(BitmapImage bi)
        {
            // Callers pass the bitmap from an event sender or from SetAlbumInfo; a null leaves the
            // current cover unchanged.
            if (bi == null) return;

            // Sizes are read from the decoded bitmap; a portrait image (taller than wide) is
            // rotated so it lands landscape, while square and landscape images are used as they
            // are.
            if (bi.Height > bi.Width)
            {
                TransformedBitmap tb = new TransformedBitmap();
                tb.BeginInit();
                tb.Source = bi;
                // Wrapping in a TransformedBitmap rotates the pixels themselves, so the
                // rectangle's own transforms stay untouched.
                tb.Transform = new RotateTransform(90);
                tb.EndInit();

                // Fill stretches the image to the rectangle in both directions, ignoring its
                // aspect ratio.
                CustomPhotoRectangle.Stretch = System.Windows.Media.Stretch.Fill;
                CustomPhotoRectangle.Source = tb;

            }
            else
            {

                // Same stretch rule as the rotated case, with the unrotated bitmap.
                CustomPhotoRectangle.Stretch = System.Windows.Media.Stretch.Fill;
                CustomPhotoRectangle.Source = bi;
            }
        }

        /// <summary>
        /// Fires when The CustomAlbumCover finished downloading.
        /// </summary>
        private void albumCover_DownloadCompleted(object sender, EventArgs e)
        {
            // The sender is the BitmapImage created in SetAlbumInfo; anything else is ignored.
            BitmapImage bi = sender as BitmapImage;
            if (bi == null)
            {
                return;
            }

            // The cover is applied before subscribers are told, so a DownloadComplete handler
            // already sees the image in place.
            AdjustImageDirection(bi);
            if (this.DownloadComplete != null)
                this.DownloadComplete(this, true);
        }


        /// <summary>
        /// Decode failures and download failures both report false through the same event; the
        /// exception details in e are not passed on.
        /// </summary>
        private void albumCover_DecodeFailed(object sender, ExceptionEventArgs e)
        {
            BitmapImage bi = sender as BitmapImage;
            if (bi == null)
            {
                return;
            }

            // The cover element is left as it was; only subscribers learn of the failure.
            if (this.DownloadComplete != null)
                this.DownloadComplete(this, false);
        }

        /// <summary>
        /// Mirrors albumCover_DecodeFailed for a failed network fetch.
        /// </summary>
        private void albumCover_DownloadFailed(object sender, ExceptionEventArgs e)
        {
            BitmapImage bi = sender as BitmapImage;
            if (bi == null)
            {
                return;
            }

            if (this.DownloadComplete != null)
                this.DownloadComplete(this, false);
        }


        /// <summary>
        /// The mouse moved within the images.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotoAlbumControl_MouseMove(object sender, MouseEventArgs e)
        {
            // if the left key is pressed
            if (bMouseDown)
            {
                // The first move after the press arms dragging only once more than 30 ms have
                // passed; earlier moves are ignored entirely.
                if (bCanMove == false)
                {
                    // Uses the press time, which has not yet been advanced by velocity sampling
                    // because sampling needs bCanMove.
                    double Duration = DateTime.Now.Subtract(MouseDownTime).TotalMilliseconds;
                    if (Duration > 30)
                    {
                        bCanMove = true;
                    }
                }
                // With rotation on, the album both spins and trails the pointer; with it off, it
                // is translated by the pointer offset only.
                if (bCanMove)
                {
                    if (bRotateEffectEnable)// enable rotate effect
                    {
                        // Calculate the mouse position related to the album center
                        double mouseXPosRelatedToCenter = e.GetPosition(this.Parent as Canvas).X - (Canvas.GetLeft(this) + this.Width / 2);
                        // The center comes from the album's current Canvas position, which each
                        // earlier move has already updated.
                        double mouseYPosRelatedToCenter = e.GetPosition(this.Parent as Canvas).Y - (Canvas.GetTop(this) + this.Height / 2);


                        // Calculate the rotate angle of the album and do the rotation
                        dRotateAngle = Math.Atan2(mouseYPosRelatedToCenter, mouseXPosRelatedToCenter) * 180 / Math.PI - dMouseDownAng;
                        // The new angle equals the angle at the press plus how far the pointer has
                        // swung around the center, so the grabbed point keeps its place on the
                        // album.
                        rtAlbumRotateTransform.Angle = dRotateAngle;
                        // The rotation pivot is the album's middle, using the current Width and
                        // Height.
                        rtAlbumRotateTransform.CenterX = Width / 2;
                        rtAlbumRotateTransform.CenterY = Height / 2;
                        // Assigned on every move, so the shared group stays the active transform
                        // even if RenderTransform was changed elsewhere.
                        RenderTransform = tfgAlbumTransformGroup;

                        // Do move by setting Left and Top properties.
                        // Notice: the order of (RenderTransform and SetLeft/Top) operations is important
                        // Since the position of a album relates to its rotation angle
                        // thus we perform RenderTransform firstly
                        double totalRotateAngle = (dRotateAngle + dMouseDownAng) / 180 * Math.PI;
                        // The center is placed dMouseDownDist behind the pointer along the
                        // pointer's angle, so the album is pulled along like a grabbed object.
                        // Example: a distance of 50 and an angle of 0 put the center 50 units left
                        // of the pointer.
                        Canvas.SetLeft(this, e.GetPosition(this.Parent as Canvas).X - Width / 2 - dMouseDownDist * Math.Cos(totalRotateAngle));
                        Canvas.SetTop(this, e.GetPosition(this.Parent as Canvas).Y - Height / 2 - dMouseDownDist * Math.Sin(totalRotateAngle));

                        // Calculate the inertial velocities of the album
                        Point CanvasMousePositionOnMouseMove = e.GetPosition(this.Parent as Canvas);

                        // Only real movement makes a sample; repeated events at the same point
                        // keep the previous velocity.
                        if (CanvasMousePositionOnMouseMove.X != pLastMousePositionRelatedToParentOnMouseMove.X || CanvasMousePositionOnMouseMove.Y != pLastMousePositionRelatedToParentOnMouseMove.Y)
                        {
                            // Time since the last sample, because MouseDownTime is advanced after
                            // each sample below.
                            double MovingDuration = DateTime.Now.Subtract(MouseDownTime).TotalMilliseconds;
                            // Samples 1 ms or less apart are skipped without updating the last
                            // position, so their movement is folded into the next sample.
                            if (MovingDuration > 1)
                            {
                                // Example: 10 units moved in 20 ms with a factor of 20 gives 10 /
                                // 20 * 20 = 10 units per tick for the glide.
                                dXSpeed = (CanvasMousePositionOnMouseMove.X - pLastMousePositionRelatedToParentOnMouseMove.X) / MovingDuration * SpeedScaleFactor;
                                dYSpeed = (CanvasMousePositionOnMouseMove.Y - pLastMousePositionRelatedToParentOnMouseMove.Y) / MovingDuration * SpeedScaleFactor;
                                pLastMousePositionRelatedToParentOnMouseMove = CanvasMousePositionOnMouseMove;
                                // MouseDownTime now marks this sample, so the next duration covers
                                // only the following interval.
                                MouseDownTime = MouseDownTime.AddMilliseconds(MovingDuration);
                            }
                        }


                    }
                    else// disable rotate effect
                    {
                        // Without rotation the album keeps its offset from the pointer: new
                        // position = press position + pointer movement since the press.
                        Point CanvasMousePositionOnMouseMove = e.GetPosition(this.Parent as Canvas);
                        // The Canvas position captured at the press must be a number here; it is
                        // read from the Canvas.Left and Canvas.Top values in the press handler.
                        Canvas.SetLeft(this, (CanvasMousePositionOnMouseMove.X - pMousePositionRelatedToParentOnMouseDown.X) + pCanvasPositionOnMouseDown.X);
                        Canvas.SetTop(this, (CanvasMousePositionOnMouseMove.Y - pMousePositionRelatedToParentOnMouseDown.Y) + pCanvasPositionOnMouseDown.Y);
                    }
                }
            }
        }


        /// <summary>
        /// Fires when the mouse left button is up.
        /// Private Method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotoAlbumControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Since it should be re-clicked to select sub images, the image group should loss focus after focus out.
            if (ParentalUserControl != null)
            {
                // Focus is dropped on every release within a parent, so the album must be clicked
                // again to show focus.
                PhotoFocusPath.Visibility = Visibility.Collapsed;
            }
            // Cancel this selection mode;
            if (bMouseDown)
            {
                // Checking whether this should be sent to the parent page.
                bool isHitParent = false;
                // Uses the same center-inside-the-panel test as the glide timer; a hit is reported
                // at once and suppresses the glide.
                if (HitParent != null)
                {
                    // Example: Width 200 and Left -120 put the center at x = -20, which fails, so
                    // the album stays put and may glide.
                    if (Canvas.GetLeft(this) > -this.Width / 2 && Canvas.GetTop(this) > -this.Height / 2)
                    {
                        if (Canvas.GetLeft(this) + this.Width / 2 < (this.Parent as UIElement).RenderSize.Width)
                        {
                            if (Canvas.GetTop(this) + this.Height / 2 < (this.Parent as UIElement).RenderSize.Height)
                            {
                                // Recorded so the glide below does not start for an album that has
                                // just been handed to the parent.
                                isHitParent = true;
                                HitParent(this);
                            }
                        }
                    }
                }

                // A glide needs an actual drag, rotation on, inertia on and no hand-off; a plain
                // click never starts the timer.
                if (bCanMove && bRotateEffectEnable && bInertiaEffectEnable && !isHitParent)
                {
                    MovingTimer.Start();
                }

                // Reset the flags.
                bMouseDown = false;
                // Both flags are cleared so the next press restarts the 30 ms arming delay.
                bCanMove = false;

                // Release the mouse.
                (sender as UIElement).ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Fires when the left mouse button is down.
        /// Private Method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotoAlbumControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a new press; the move handler reads this time for the 30 ms arming delay.
            bMouseDown = true;
            // Recorded before velocity sampling so the first sample measures from the press.
            MouseDownTime = DateTime.Now;

            // The focus path shows only within a parent and outside sharing mode, and any hover
            // highlights are hidden in its favor.
            if ((this.ParentalUserControl != null) && (!PhotoSharingMode))
            {
                PhotoFocusPath.Visibility = Visibility.Visible;
                CustomPhotoBoarderRectangle.Visibility = Visibility.Collapsed;
                DefaultPhotoHoverRectangle.Visibility = Visibility.Collapsed;
            }

            // Reuses the leave logic to collapse the hover border or highlight for the current
            // album type.
            PhotoAlbumControl_MouseLeave(sender, e);

            // Rotating drags record the grab geometry relative to the center; plain drags record
            // the pointer and the album position.
            if (bRotateEffectEnable)// enable rotate effect
            {
                // Center of the album in the parent canvas, from Canvas Left/Top plus half the
                // size.
                double xMidPos = Canvas.GetLeft(this) + this.Width / 2;
                double yMidPos = Canvas.GetTop(this) + this.Height / 2;
                double mouseXPosRelatedToCenter, mouseYPosRelatedToCenter;
                // The parent is expected to be a Canvas; the pointer is measured in its
                // coordinates to match Canvas.Left/Top.
                Point CanvasMousePositionOnMouseDown = e.GetPosition(this.Parent as Canvas);
                mouseXPosRelatedToCenter = CanvasMousePositionOnMouseDown.X - xMidPos;
                mouseYPosRelatedToCenter = CanvasMousePositionOnMouseDown.Y - yMidPos;
                // Subtracting the current rotation stores the grab angle in the album's own frame,
                // so the first move reproduces the angle already shown.
                dMouseDownAng = (Math.Atan2(mouseYPosRelatedToCenter, mouseXPosRelatedToCenter) * 180 / Math.PI - dRotateAngle);
                // Straight-line distance from the center to the grabbed point, via the square root
                // of the summed squares.
                dMouseDownDist = Math.Pow(mouseXPosRelatedToCenter * mouseXPosRelatedToCenter + mouseYPosRelatedToCenter * mouseYPosRelatedToCenter,
                                    0.5);
                // Resetting the last sample here keeps the first velocity sample from measuring
                // against a point from an earlier drag.
                pLastMousePositionRelatedToParentOnMouseMove = e.GetPosition(this.Parent as Canvas);

                // A press on a gliding album catches it by stopping the timer; its stored speed is
                // replaced by the next sample.
                if (bInertiaEffectEnable)
                {
                    MovingTimer.Stop();
                }
            }
            else// disable the rotate effect
            {
                // Plain drag origin: the pointer now and the album's Canvas Left/Top, combined in
                // the move handler.
                pMousePositionRelatedToParentOnMouseDown = e.GetPosition(this.Parent as Canvas);
                // Reads the attached Canvas.Left value from this element directly.
                pCanvasPositionOnMouseDown.X = (double)GetValue(Canvas.LeftProperty);
                pCanvasPositionOnMouseDown.Y = (double)GetValue(Canvas.TopProperty);
            }
            (sender as UIElement).CaptureMouse();

            // Ticks shifted right by 10 and masked to a non-negative int, so Convert.ToInt32
            // cannot overflow and a later press usually yields a larger z value.
            zIndex = Convert.ToInt32((MouseDownTime.Ticks >> 10) & int.MaxValue);
            Panel.SetZIndex(this, zIndex);
        }

        /// <summary>
        /// Fires when mouse leave ...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotoAlbumControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hover visuals exist only when a parent element is set.
            if (ParentalUserControl != null)
            {
                // Each cover type has its own hover element: the border rectangle for custom
                // covers, the hover rectangle for the placeholders.
                switch (AlbumInfo.AlbumType)
                {
                    // Favorite25 albums have no hover visual to clear.
                    case PhotoAlbumType.Favorite25:
                        break;
                    case PhotoAlbumType.CustomCover:
                        CustomPhotoBoarderRectangle.Visibility = Visibility.Collapsed;
                        break;
                    case PhotoAlbumType.Default:
                    case PhotoAlbumType.NoInternet:
                    case PhotoAlbumType.NoAlbum:
                        DefaultPhotoHoverRectangle.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }

        /// <summary>
        /// Fires when mouse enter.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotoAlbumControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover is not shown while the focus path is up, and sharing mode never shows hover.
            if (PhotoFocusPath.Visibility != Visibility.Visible && ParentalUserControl != null)
            {
                switch (AlbumInfo.AlbumType)
                {
                    case PhotoAlbumType.Favorite25:
                        break;
                    case PhotoAlbumType.CustomCover:
                        if (!PhotoSharingMode)
                        {
                            CustomPhotoBoarderRectangle.Visibility = Visibility.Visible;
                        }
                        break;
                    case PhotoAlbumType.Default:
                    case PhotoAlbumType.NoInternet:
                    case PhotoAlbumType.NoAlbum:
                        if (!PhotoSharingMode)
                        {
                            DefaultPhotoHoverRectangle.Visibility = Visibility.Visible;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Set the select status of a photo album
        /// </summary>
        public bool IsSelected
        {
            // Selection is read back from the selection path's visibility rather than from a
            // separate flag.
            get
            {
                if (this.PhotoSelectedPath.Visibility == Visibility.Visible)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // false uses Hidden, the same state Unselect applies.
            set
            {
                if (value)
                {
                    PhotoSelectedPath.Visibility = Visibility.Visible;
                }
                else
                {
                    PhotoSelectedPath.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Check/Set whether the album is under single frame mode or not.
        /// </summary>
        public bool SingleFrameMode
        {
            // Only the multiple-frame border group decides the result, so any state other than
            // Visible reads as single-frame.
            get
            {
                if (this.MultipleFrameBoarderGroup.Visibility == Visibility.Visible)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                // Single Frame Mode
                if (value)
                {
                    // Each mode shows its own border, focus path and selected path and collapses
                    // the other mode's three.
                    this.MultipleFrameBoarderGroup.Visibility = Visibility.Collapsed;
                    this.SingleFrameBoarderGroup.Visibility = Visibility.Visible;
                    this.PhotoFocusPath_MultipleFrame.Visibility = Visibility.Collapsed;
                    this.PhotoFocusPath_SingleFrame.Visibility = Visibility.Visible;
                    this.PhotoSelectedPath_MuitipleFrame.Visibility = Visibility.Collapsed;
                    this.PhotoSelectedPath_SingleFrame.Visibility = Visibility.Visible;
                }
                // Multiple Frame mode
                else
                {
                    this.MultipleFrameBoarderGroup.Visibility = Visibility.Visible;
                    this.SingleFrameBoarderGroup.Visibility = Visibility.Collapsed;
                    this.PhotoFocusPath_MultipleFrame.Visibility = Visibility.Visible;
                    this.PhotoFocusPath_SingleFrame.Visibility = Visibility.Collapsed;
                    this.PhotoSelectedPath_MuitipleFrame.Visibility = Visibility.Visible;
                    this.PhotoSelectedPath_SingleFrame.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Check/Set whether the album is under sharing center mode or not.
        /// </summary>
        private bool PhotoSharingMode
        {
            // Private; set only through SetAlbumInfo.
            get
            {
                return this.isInSharingCenter;
            }
            // Setting true restyles the caption and recolors the frames; setting false only clears
            // the flag.
            set
            {
                // Stored first so the hover and focus checks see the new mode.
                this.isInSharingCenter = value;
                if (value == true)
                {
                    // This setter replaces the font chosen by LargeTextMode, so a later read of
                    // LargeTextMode returns false because the size is 19.
                    PhotoTextBlock.FontWeight = FontWeights.Bold;
                    PhotoTextBlock.FontFamily = new FontFamily("Segoe UI");
                    PhotoTextBlock.FontSize = 19;
                    // Reads isInWorkingArea, which SetAlbumInfo assigns just before this setter
                    // runs.
                    if (this.isInWorkingArea == false)
                    {
                        // Adjust the height of the control so that it can dynamically grow to fit the text.
                        FormattedText formattedText = new FormattedText(
                            PhotoTextBlock.Text,
                            CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface(PhotoTextBlock.FontFamily,
                                 PhotoTextBlock.FontStyle,
                                 PhotoTextBlock.FontWeight,
                                 PhotoTextBlock.FontStretch),
                            PhotoTextBlock.FontSize,
                            Brushes.Black);

                        if (formattedText.Width > 166)
                        {
                            // Rows are counted as in FadeInAnimation, but capped at three below.
                            double NewHeight = Math.Ceiling(formattedText.Width / 166);
                            // Example: a measured width of 400 gives 3 rows, which hits the cap; a
                            // width of 300 gives 2 rows, a height of 64.
                            if (NewHeight < 3)
                            {
                                PhotoTextBlock.Height = NewHeight * 32;
                            }
                            else
                            {
                                // Three rows, 96 units, is the limit; any longer text is left to
                                // the fixed height of the block.
                                PhotoTextBlock.Height = 32 * 3;
                                // Clip some of the text to fit into the given area.
                            }
                        }
                        else // The TextAlbum height must be at least 32
                        {
                            PhotoTextBlock.Height = 32;
                        }
                    }
                    else
                    {
                        // In the working area the caption takes no height.
                        PhotoTextBlock.Height = 0;
                    }
                    // Recomputes the control height from the new caption height, overriding the
                    // one SetAlbumInfo set.
                    this.Height = PhotoAlbumControl.Height + PhotoTextBlock.Height;

                    // All focus, selection and border fills switch to the same fixed color; they
                    // are not restored when sharing mode is turned off.
                    PhotoFocusPath_MultipleFrame.Fill = new SolidColorBrush(Color.FromRgb(255, 80, 0));
                    PhotoFocusPath_SingleFrame.Fill = new SolidColorBrush(Color.FromRgb(255, 80, 0));
                    PhotoSelectedPath_MuitipleFrame.Fill = new SolidColorBrush(Color.FromRgb(255, 80, 0));
                    PhotoSelectedPath_SingleFrame.Fill = new SolidColorBrush(Color.FromRgb(255, 80, 0));
                    CustomPhotoBoarderRectangle.Fill = new SolidColorBrush(Color.FromRgb(255, 80, 0));
                }
            }
        }

        /// <summary>
        /// Check/Set whether the album title should display in Large Text mode or not.
        /// </summary>
        public bool LargeTextMode
        {
            // Large-text mode is detected from the font size alone; a size of exactly 24 reads as
            // true.
            get
            {
                // The size 24 set in the setter is what makes this test true.
                if (this.PhotoTextBlock.FontSize == 24)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // Both branches set a bold font and recompute the caption height; they differ in font,
            // size, shadow and how the height is found.
            set
            {
                // Large text uses a fixed one-row height of 32 and removes the shadow effect.
                if (value == true)
                {
                    PhotoTextBlock.FontWeight = FontWeights.Bold;
                    PhotoTextBlock.FontFamily = new FontFamily("Segoe UI");
                    PhotoTextBlock.FontSize = 24;
                    PhotoTextBlock.Effect = null;

                    // The constructor runs this setter before SetAlbumInfo, while isInWorkingArea
                    // is still false.
                    if (this.isInWorkingArea == false)
                    {
                        PhotoTextBlock.Height = 32;
                    }
                    else
                    {
                        PhotoTextBlock.Height = 0;
                    }
                    this.Height = PhotoAlbumControl.Height + PhotoTextBlock.Height;
                }
                else
                {
                    // Normal text uses size 19 and, outside the working area, a glow effect and a
                    // measured height.
                    PhotoTextBlock.FontWeight = FontWeights.Bold;
                    PhotoTextBlock.FontFamily = new FontFamily("Segoe Script");
                    PhotoTextBlock.FontSize = 19;
                    if (this.isInWorkingArea == false)
                    {
                        // A zero-depth, zero-direction shadow in white with a 6-unit blur draws a
                        // glow around the text rather than an offset shadow.
                        DropShadowEffect dropEffect = new DropShadowEffect();
                        dropEffect.Color = Colors.White;
                        dropEffect.Direction = 0;
                        dropEffect.ShadowDepth = 0;
                        dropEffect.Opacity = 1;
                        dropEffect.BlurRadius = 6;
                        PhotoTextBlock.Effect = dropEffect;

                        // Adjust the height of the control so that it can dynamically grow to fit the text.
                        FormattedText formattedText = new FormattedText(
                            PhotoTextBlock.Text,
                            CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface(PhotoTextBlock.FontFamily,
                                 PhotoTextBlock.FontStyle,
                                 PhotoTextBlock.FontWeight,
                                 PhotoTextBlock.FontStretch),
                            PhotoTextBlock.FontSize,
                            Brushes.Black);

                        // Same row rule as FadeInAnimation: one 32-unit row per 166 units of
                        // measured width, minimum one row, no cap.
                        if (formattedText.Width > 166)
                        {
                            PhotoTextBlock.Height = Math.Ceiling(formattedText.Width / 166) * 32;
                        }
                        else // The TextAlbum height must be at least 32
                        {
                            PhotoTextBlock.Height = 32;
                        }
                    }
                    else
                    {
                        PhotoTextBlock.Height = 0;
                    }
                    // Either branch finishes by resizing the control to frame plus caption.
                    this.Height = PhotoAlbumControl.Height + PhotoTextBlock.Height;
                }
            }
        }

        /// <summary>
        /// Get/Set the Album's scale.
        /// </summary>
        public double AlbumScaleFactor
        {
            // Returns the horizontal scale; the setter always keeps X and Y equal.
            get
            {
                // Both fields are assigned at construction, so this normally returns ScaleX.
                if (this.tfgAlbumTransformGroup != null && this.stAlbumScaleTransform != null)
                {
                    return this.stAlbumScaleTransform.ScaleX;
                }
                else
                {
                    return 0;
                }
            }
            // Scales uniformly; the scale transform keeps its default center, so scaling is about
            // the album's top-left corner after rotation.
            set
            {
                // Setting the value changes the live transform, so an album already using the
                // group updates at once.
                if (this.stAlbumScaleTransform != null)
                {
                    this.stAlbumScaleTransform.ScaleX = value;
                    this.stAlbumScaleTransform.ScaleY = value;
                }
                // Installs the shared group on first use, so the current rotation applies together
                // with the new scale.
                if (this.RenderTransform != this.tfgAlbumTransformGroup)
                {
                    this.RenderTransform = this.tfgAlbumTransformGroup;
                }
            }
        }

        /// <summary>
        /// Get/Set the Album's rotation angle.
        /// </summary>
        public double AlbumRotateAngle
        {
            // The last angle applied, whether from a drag or from this setter.
            get
            {
                return this.dRotateAngle;
            }
            // The stored angle also serves as the starting rotation for the next drag.
            set
            {
                // Written before the transform so the two always agree.
                this.dRotateAngle = value;
                if (this.rtAlbumRotateTransform != null)
                {
                    this.rtAlbumRotateTransform.Angle = this.dRotateAngle;
                    // The pivot uses the size at the moment of the call; a later height change
                    // from the caption does not move it until the angle is set again.
                    this.rtAlbumRotateTransform.CenterX = this.Width / 2;
                    this.rtAlbumRotateTransform.CenterY = this.Height / 2;
                }
                // As in AlbumScaleFactor, the shared group is installed if some other transform is
                // active.
                if (this.RenderTransform != this.tfgAlbumTransformGroup)
                {
                    this.RenderTransform = this.tfgAlbumTransformGroup;
                }
            }
        }

        /// <summary>
        /// Get/Set the Album's text block visiblity.
        /// </summary>
        public Visibility AlbumTextBlockVisibility
        {
            // Returns the caption's visibility, which FadeInAnimation and FadeOutAnimation also
            // change.
            get
            {
                return this.PhotoTextBlock.Visibility;
            }
            // Changes visibility only; the caption's height and the control height are left as
            // they are.
            set
            {
                this.PhotoTextBlock.Visibility = value;
            }
        }

        /// <summary>
        /// a bool value that enable/disable the rotate effect
        /// </summary>
        public bool bRotateEffectEnable
        {
            // Set to true by the constructor; when false, dragging only translates the album and
            // no glide starts on release.
            get;
            set;
        }

        /// <summary>
        /// a bool value that enable/disable the inertia(itertia) effect
        /// </summary>
        public bool bInertiaEffectEnable
        {
            // Set to true by the constructor and rewritten by every SetAlbumInfo call from its
            // portal flag; takes effect only when rotation is also enabled.
            get;
            set;
        }
    }
}
