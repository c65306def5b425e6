/*
 * Implements a WPF album tile that the user drags across its parent Canvas, optionally turning it
 * around the grabbed point and flinging it with inertia. A press records the time, the grab angle
 * and distance, the pointer position and the z-order, and captures the mouse. Moves then
 * reposition and rotate the tile and sample a velocity. On release the tile either raises
 * HitParent or starts a DispatcherTimer. The timer moves the tile with friction, bounces it off
 * the primary-screen edges, and raises HitParent once the tile's centre lies inside its parent.
 * SetAlbumInfo, FadeInAnimation and the LargeTextMode setter use the same rule to size the caption
 * beneath the cover.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace AlbumControlLibrary
{
	//==============================================
	/// <summary>
	/// Music Album Type
	/// </summary>
    public enum MusicAlbumType { Default = 1, CustomCover = 2, Favorite25 = 3 }
    /// <summary>
    /// Music Album Struct
    /// </summary>
    public struct MusicAlbumInfo
    {
        /// <summary>
        /// SetAlbumInfo fills these fields, assigning AlbumGUID last, after the caption and the
        /// parent control have been updated.
        /// </summary>
        public int AlbumID;
        public MusicAlbumType AlbumType;
        public Uri AlbumUri;
        public string AlbumText;
        public int SourceID;
        public int PlaylistID;
        public int TrackID;
        public int TrackdatabaseID;
        public string AlbumGUID;
    }
    //==============================================
    public partial class MusicAlbum : UserControl
    {
        /// <summary>
        /// The timer interval is 1000 / 40 = 25 ms, using integer division, and SpeedScaleFactor
        /// also uses this 25 ms tick length.
        /// </summary>
        private const int FPS = 40; //Frames per second.

        /// <summary>
        /// Used only by the non-rotating drag, which moves the tile by the pointer's offset from
        /// where it was pressed.
        /// </summary>
        private Point pMousePositionRelatedToParentOnMouseDown = new Point();
        /// <summary>
        /// Last pointer sample in parent-canvas coordinates; the press seeds it and each velocity
        /// sample replaces it.
        /// </summary>
        private Point pLastMousePositionRelatedToParentOnMouseMove = new Point();
        private Point pCanvasPositionOnMouseDown = new Point();
        /// <summary>
        /// Holds only the rotate transform; the first rotating move assigns it to RenderTransform.
        /// </summary>
        private TransformGroup tfgAlbumTransformGroup = new TransformGroup();
        private RotateTransform rtAlbumRotateTransform = new RotateTransform();

        /// <summary>
        /// bMouseDown lasts from press to release. bCanMove turns true only after the button has
        /// been held more than 30 ms, which separates a click from a drag.
        /// </summary>
        private bool bMouseDown = false;
        private bool bCanMove = false;

        /// <summary>
        /// Set on press and then advanced to each accepted velocity sample, so it also serves as
        /// the timestamp of the last sample; its ticks also give the z-index.
        /// </summary>
        private DateTime MouseDownTime;

        private int zIndex = 0;
        /// <summary>
        /// Held in degrees and kept between drags, so the next press measures its grab angle
        /// against the tile's current rotation.
        /// </summary>
        public double dRotateAngle = 0; // Angle between ((the album controls center) and (the parent canvas positive X axis)).
        public double dMouseDownAng = 0;// The difference between the angle between ((the mouse down position) and (the album center)) 
                                        // and the angle between ((the mouse position) and (the album center)).
        public double dMouseDownDist = 0;// Scalar from the position of the mouse down point to the album center while the mouse button down remains.
        /// <summary>
        /// Pointer speed in px/ms multiplied by SpeedScaleFactor; the timer adds it to Left/Top on
        /// each tick.
        /// </summary>
        private double dXSpeed = 0; // Sliding speed in px/millisecond
        private double dYSpeed = 0;

        /// <summary>
        /// Primary-screen size, used as the bounce limits in the timer.
        /// </summary>
        private double WindowWidth;
        private double WindowHeight;
        /// <summary>
        /// Example on a 1920x1080 screen: min(1, 1) * 0.8 * 25 = 20. On a 1280x720 screen: 1.5 *
        /// 0.8 * 25 = 30, so smaller screens fling farther per tick.
        /// </summary>
        private double SpeedScaleFactor;

		// Timer
        private DispatcherTimer MovingTimer = new DispatcherTimer();

        /// <summary>
        /// When this is null, the tile shows no hover or pressed visuals, and the timer skips
        /// bouncing and HitParent detection.
        /// </summary>
        private UIElement ParentalUserControl;

        public MusicAlbumInfo AlbumInfo = new MusicAlbumInfo();

        #region General

        /// <summary>
		/// HitParent
		/// </summary>
        public delegate void HitParentHandler(MusicAlbum sender);
        /// <summary>
        /// Backing delegate for HitParent; callers check it for null before invoking it.
        /// </summary>
        private HitParentHandler hitParentHandler;
        /// <summary>
        /// HitParent
        /// </summary>
        public event HitParentHandler HitParent
        {
            // Delegate.Combine with a null list returns the added handler, and Delegate.Remove of
            // the last handler returns null, so an empty event stays null.
            add
            {
                hitParentHandler = (HitParentHandler)Delegate.Combine(hitParentHandler, value);
            }
            remove
            {
                hitParentHandler = (HitParentHandler)Delegate.Remove(hitParentHandler, value);
            }
        }
        
        /// <summary>
        /// Music Album Control Constructor
        /// </summary>
        public MusicAlbum()
            : this(null)
        {

        }
        /// <summary>
        /// Music Album Control Constructor
        /// </summary>
        /// <param name="inParentalUserControl"></param>
		public MusicAlbum(UIElement inParentalUserControl)
        {
            // Must run first, because the named XAML elements used below are created here.
            this.InitializeComponent();

            // Both effects start enabled; SetAlbumInfo later sets inertia from its portal-mode
            // flag.
            this.bRotateEffectEnable = true;
            this.bInertiaEffectEnable = true;

            //==
            //Assign Mouse Event
            this.MusicAlbumControl.MouseEnter += new MouseEventHandler(MusicAlbumControl_MouseEnter);
            // The handlers are attached to the inner element, so sender in the button handlers is
            // that element, and it is the element that captures the mouse.
            this.MusicAlbumControl.MouseLeave += new MouseEventHandler(MusicAlbumControl_MouseLeave);
            this.MusicAlbumControl.MouseMove += new MouseEventHandler(MusicAlbumControl_MouseMove);
            this.MusicAlbumControl.MouseLeftButtonDown += new MouseButtonEventHandler(MusicAlbumControl_MouseLeftButtonDown);
            this.MusicAlbumControl.MouseLeftButtonUp += new MouseButtonEventHandler(MusicAlbumControl_MouseLeftButtonUp);
            //==
            this.tfgAlbumTransformGroup.Children.Add(this.rtAlbumRotateTransform);
            
            //==
            this.LargeTextMode = false;

            // new TimeSpan(0, 0, 0, 0, 25) gives a 25 ms tick, or 40 ticks per second.
            this.MovingTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000 / FPS);
            this.MovingTimer.Tick += new EventHandler(MovingTimer_Tick);

            // SystemParameters reports these in device-independent units.
            WindowWidth = SystemParameters.PrimaryScreenWidth;
            WindowHeight = SystemParameters.PrimaryScreenHeight;
            SpeedScaleFactor = Math.Min(1920 / WindowWidth, 1080 / WindowHeight) * 0.80 * (1000d / FPS);

            // SetAlbumInfo overwrites this value whenever it is called.
            this.ParentalUserControl = inParentalUserControl;
        }

        private void MovingTimer_Tick(object sender, EventArgs e)
        {
            // Check movement stopping.
            if (Math.Abs(dXSpeed) <= 1 && Math.Abs(dYSpeed) <= 1)
            {
                dXSpeed = 0;
                dYSpeed = 0;
                this.MovingTimer.Stop();
                return;
            }
            // Horizontal movement.
            Canvas.SetLeft(this, dXSpeed + Canvas.GetLeft(this));
            Canvas.SetTop(this, dYSpeed + Canvas.GetTop(this));
            // Speed scaling down due to friction.
            dXSpeed = 0.95 * dXSpeed;
            dYSpeed = 0.95 * dYSpeed;
            // Boundary detections.
            if (ParentalUserControl != null)
            {
                // Estimates the tile's edge as the parent's Canvas offset plus the tile's offset
                // scaled by the parent's render scale.
                double dAlbumPositionLeft = Canvas.GetLeft(ParentalUserControl);
                double dAlbumPositionTop = Canvas.GetTop(ParentalUserControl);

                double dAlbumScaleFactorX = 1.0;
                double dAlbumScaleFactorY = 1.0;
                // M11 and M22 are the transform's diagonal scale terms; the default identity
                // transform gives 1.
                if (ParentalUserControl.RenderTransform != null)
                {
                    dAlbumScaleFactorX = ParentalUserControl.RenderTransform.Value.M11;
                    dAlbumScaleFactorY = ParentalUserControl.RenderTransform.Value.M22;
                }

                // A zero scale falls back to the unscaled offset instead of collapsing the
                // position to the parent's origin.
                if (dAlbumScaleFactorX != 0.0)
                {
                    dAlbumPositionLeft += (Canvas.GetLeft(this) * dAlbumScaleFactorX);
                }
                else
                {
                    dAlbumPositionLeft += Canvas.GetLeft(this);
                }
                if (dAlbumScaleFactorY != 0.0)
                {
                    dAlbumPositionTop += (Canvas.GetTop(this) * dAlbumScaleFactorY);
                }
                else
                {
                    dAlbumPositionTop += Canvas.GetTop(this);
                }

                // Reverses only when moving toward the edge being crossed, so a tile already past
                // an edge is not flipped back and forth. For example, at the right edge dX = 10
                // becomes -8 and dY = 5 becomes 3.4.
                if ((dXSpeed < 0 && dAlbumPositionLeft <= 0) || (dXSpeed > 0 && dAlbumPositionLeft >= WindowWidth - (this.Width * dAlbumScaleFactorX)))
                {
                    dXSpeed = -0.80 * dXSpeed;
                    dYSpeed = 0.68 * dYSpeed;
                }
                // Same bounce on the vertical axis, damping the horizontal speed to 68%.
                if ((dYSpeed < 0 && dAlbumPositionTop <= 0) || (dYSpeed > 0 && dAlbumPositionTop >= WindowHeight - (this.Height * dAlbumScaleFactorY)))
                {
                    dYSpeed = -0.80 * dYSpeed;
                    dXSpeed = 0.68 * dXSpeed;
                }

                // HitParent detection.
                if (hitParentHandler != null)
                {
                    if (Canvas.GetLeft(this) > -this.Width / 2 && Canvas.GetTop(this) > -this.Height / 2)
                    {
                        if (Canvas.GetLeft(this) + this.Width / 2 < (this.Parent as UIElement).RenderSize.Width)
                        {
                            if (Canvas.GetTop(this) + this.Height / 2 < (this.Parent as UIElement).RenderSize.Height)
                            {
                                dXSpeed = 0;
                                dYSpeed = 0;
                                this.MovingTimer.Stop();
                                hitParentHandler(this);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unselect
        /// </summary>
        public void Unselect()
        {
            // Hides the selection marker with Hidden, so it keeps its layout space; the IsSelected
            // setter uses Collapsed instead.
            this.MusicBackgroundRectangle.Visibility = System.Windows.Visibility.Visible;
            this.MusicSelectedPath.Visibility = System.Windows.Visibility.Hidden;
        }
		/// <summary>
		/// FadeInAnimation
		/// </summary>
        public void FadeInAnimation()
        {
            // Fades opacity from 0 to 1 over 1 s.
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 0;
            animation.To = 1;
            animation.Duration = new Duration(new TimeSpan(0, 0, 1));
            // With FillBehavior.Stop the animation releases Opacity when it ends, leaving the
            // local value of 1 set just below in place.
            animation.FillBehavior = FillBehavior.Stop;
            this.BeginAnimation(MusicAlbum.OpacityProperty, animation);
            this.Opacity = 1;
            //==
            this.MusicTextBlock.Visibility = Visibility.Visible;
            // Sets the caption from AlbumInfo, so SetAlbumInfo must run first for the text to be
            // current.
            this.MusicTextBlock.Text = this.AlbumInfo.AlbumText;
            if (this.LargeTextMode == true)
            {
                this.MusicTextBlock.Height = 31d;
            }
            else
            {
                FormattedText formattedText = new FormattedText(this.MusicTextBlock.Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.MusicTextBlock.FontFamily, this.MusicTextBlock.FontStyle, this.MusicTextBlock.FontWeight, this.MusicTextBlock.FontStretch), this.MusicTextBlock.FontSize, Brushes.Black);
                // Estimates wrapped lines as ceil(width / 180), each 31 px high. For example, a
                // width of 400 gives ceil(2.22) = 3 lines, or 93 px. Large text mode always uses
                // one line.
                if (formattedText.Width > 180)
                {
                    this.MusicTextBlock.Height = Math.Ceiling(formattedText.Width / 180) * 31;
                }
                else
                {
                    this.MusicTextBlock.Height = 31;
                }
            }
            // The tile height is the cover area plus the caption, so it changes whenever the
            // caption wraps differently.
            this.Height = MusicAlbumControl.Height + MusicTextBlock.Height;
        }
		/// <summary>
		/// FadeOutAnimation
		/// </summary>
        public void FadeOutAnimation()
        {
            // The caption vanishes at once rather than fading, and after the 1 s animation Opacity
            // stays at the local value of 0.
            MusicTextBlock.Visibility = Visibility.Collapsed;
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 1;
            animation.To = 0;
            animation.Duration = new Duration(new TimeSpan(0, 0, 1));
            animation.FillBehavior = FillBehavior.Stop;
            this.BeginAnimation(MusicAlbum.OpacityProperty, animation);
            this.Opacity = 0;
        }
		/// <summary>
		/// SetAlbumInfo
		/// </summary>
        /// <param name="inAlbumType"></param>
        /// <param name="inAlbumUri"></param>
        /// <param name="inAlbumText"></param>
        /// <param name="inAlbumID"></param>
        /// <param name="inSourceID"></param>
        /// <param name="inPlaylistID"></param>
        /// <param name="inTrackID"></param>
        /// <param name="inTrackdatabaseID"></param>
        /// <param name="inParentalUserControl"></param>
        /// <param name="inAlbumGUID"></param>
        public void SetAlbumInfo(MusicAlbumType inAlbumType, Uri inAlbumUri, string inAlbumText, int inAlbumID, int inSourceID, int inPlaylistID, int inTrackID, int inTrackdatabaseID, UIElement inParentalUserControl, string inAlbumGUID)
        {
            // Passes portal mode as false, which keeps inertia enabled.
            this.SetAlbumInfo(inAlbumType, inAlbumUri, inAlbumText, inAlbumID, inSourceID, inPlaylistID, inTrackID, inTrackdatabaseID, inParentalUserControl, inAlbumGUID, false);
        }
        /// <summary>
        /// SetAlbumInfo
        /// </summary>
        /// <param name="inAlbumType"></param>
        /// <param name="inAlbumUri"></param>
        /// <param name="inAlbumText"></param>
        /// <param name="inAlbumID"></param>
        /// <param name="inSourceID"></param>
        /// <param name="inPlaylistID"></param>
        /// <param name="inTrackID"></param>
        /// <param name="inTrackdatabaseID"></param>
        /// <param name="inParentalUserControl"></param>
        /// <param name="inAlbumGUID"></param>
        /// <param name="inPortalMode"></param>
        public void SetAlbumInfo(MusicAlbumType inAlbumType,
                                    Uri inAlbumUri,
                                    string inAlbumText,
                                    int inAlbumID,
                                    int inSourceID,
                                    int inPlaylistID,
                                    int inTrackID,
                                    int inTrackdatabaseID,
                                    UIElement inParentalUserControl,
                                    string inAlbumGUID,
                                    bool inPortalMode)
        {
            // check if the inAlbumUri is correct, otherwise use default album
            if (inAlbumUri == null)
            {
                // A null Uri makes the tile Default and is stored as null.
                inAlbumType = MusicAlbumType.Default;
            }
            else if (File.Exists(inAlbumUri.OriginalString) == false || inAlbumUri.OriginalString == "cdrom.png")
            {
                inAlbumType = MusicAlbumType.Default;
                inAlbumUri = new Uri("cdrom.png", UriKind.RelativeOrAbsolute);
            }

            // Any other value cast to MusicAlbumType leaves the three cover visuals as they were.
            switch (inAlbumType)
            {
                case MusicAlbumType.CustomCover:
                    ImageBrush ibBackground = new ImageBrush();
                    BitmapImage bitmapImageCover = new BitmapImage();
                    try
                    {
                        bitmapImageCover.BeginInit();
                        // Decodes the image at the rectangle's width, truncated to int, rather
                        // than at full size.
                        bitmapImageCover.DecodePixelWidth = (int)this.CustomMusicPictureRectangle.Width;
                        bitmapImageCover.UriSource = inAlbumUri;
                        // OnLoad reads the whole image during EndInit, so load failures are raised
                        // inside this try block and the file is not kept open afterward.
                        bitmapImageCover.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImageCover.EndInit();

                        ibBackground.ImageSource = bitmapImageCover;
                        this.CustomMusicPictureRectangle.Fill = ibBackground;

                        this.DefaultMusicPicture.Visibility = Visibility.Hidden;
                        this.Favorite25MusicPicture.Visibility = Visibility.Hidden;
                        this.CustomMusicPictureRectangle.Visibility = Visibility.Visible;
                    }
                    catch
                    {
                        // A cover that fails to load is recorded as Default, so
                        // AlbumInfo.AlbumType matches the visual that is shown.
                        inAlbumType = MusicAlbumType.Default;
                        this.DefaultMusicPicture.Visibility = Visibility.Visible;
                        this.Favorite25MusicPicture.Visibility = Visibility.Hidden;
                        this.CustomMusicPictureRectangle.Visibility = Visibility.Hidden;
                    }

                    break;
                case MusicAlbumType.Favorite25:
                    
                    this.Favorite25MusicPicture.Visibility = Visibility.Visible;
                    this.DefaultMusicPicture.Visibility = Visibility.Hidden;
                    this.CustomMusicPictureRectangle.Visibility = Visibility.Hidden;
                    break;
                case MusicAlbumType.Default:
                    this.DefaultMusicPicture.Visibility = Visibility.Visible;
                    this.Favorite25MusicPicture.Visibility = Visibility.Hidden;
                    this.CustomMusicPictureRectangle.Visibility = Visibility.Hidden;
                    break;
            }

            // update the txt on the album
            AlbumInfo.AlbumID = inAlbumID;
            // AlbumInfo is a struct field, so these assignments update the control's own copy
            // directly.
            AlbumInfo.AlbumText = inAlbumText;
            AlbumInfo.AlbumType = inAlbumType;
            AlbumInfo.AlbumUri = inAlbumUri;
            AlbumInfo.PlaylistID = inPlaylistID;
            AlbumInfo.SourceID = inSourceID;
            AlbumInfo.TrackdatabaseID = inTrackdatabaseID;
            AlbumInfo.TrackID = inTrackID;

            this.MusicTextBlock.Text = AlbumInfo.AlbumText;
            // The tooltip carries the caption text as well.
            this.MusicTextBlock.ToolTip = this.MusicTextBlock.Text;

            // Same height rule as FadeInAnimation: one 31 px line in large mode, otherwise
            // ceil(width / 180) lines.
            if (this.LargeTextMode == true)
            {
                this.MusicTextBlock.Height = 31d;
            }
            else
            {
                FormattedText formattedText = new FormattedText(this.MusicTextBlock.Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.MusicTextBlock.FontFamily, this.MusicTextBlock.FontStyle, this.MusicTextBlock.FontWeight, this.MusicTextBlock.FontStretch), this.MusicTextBlock.FontSize, Brushes.Black);
                if (formattedText.Width > 180)
                {
                    this.MusicTextBlock.Height = Math.Ceiling(formattedText.Width / 180) * 31;
                }
                else
                {
                    this.MusicTextBlock.Height = 31;
                }
            }
            this.Height = MusicAlbumControl.Height + MusicTextBlock.Height;

            // Store the parental canvas object of this Album Control.
            ParentalUserControl = inParentalUserControl;

            //==
            AlbumInfo.AlbumGUID = inAlbumGUID;
            // Portal mode disables inertia, so releasing the tile never starts the timer.
            if (inPortalMode == true)
            {
                this.bInertiaEffectEnable = false;
            }
            else
            {
                this.bInertiaEffectEnable = true;
            }
        }

        #endregion
        #region MusicAlbumControl

        private void MusicAlbumControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only during a drag that began with a press on this tile.
            if (bMouseDown == true)
            {
                if (bCanMove == false)
                {
                    //if outed one 30ms, meaning that the album is very likely to slide instead of being clicked.
                    double ms = DateTime.Now.Subtract(MouseDownTime).TotalMilliseconds;
                    // Moves within the first 30 ms after the press are ignored, so a quick click
                    // does not shift the tile.
                    if (ms > 30) { bCanMove = true; }
                }

                if (bCanMove == true)
                {
                    if (bRotateEffectEnable == true)
                    {
                        // Uses the tile's centre before this move, in parent-canvas coordinates.
                        double CenterX = Canvas.GetLeft(this) + (this.Width / 2);
                        double CenterY = Canvas.GetTop(this) + (this.Height / 2);
                        double RelativeX = e.GetPosition(this.Parent as Canvas).X - CenterX;
                        double RelativeY = e.GetPosition(this.Parent as Canvas).Y - CenterY;

                        // the angle between the album controls center and the parent canvas positive X axis.
                        this.dRotateAngle = (Math.Atan2(RelativeY, RelativeX) * 180) / Math.PI - this.dMouseDownAng;

                        this.rtAlbumRotateTransform.Angle = dRotateAngle;
                        // Rotates around the tile's own centre.
                        this.rtAlbumRotateTransform.CenterX = this.Width / 2;
                        this.rtAlbumRotateTransform.CenterY = this.Height / 2;

                        // Perform rotation to the control, It is faster to perform rotation before moving the contorl.
                        this.RenderTransform = tfgAlbumTransformGroup;

                        // Rotate angle in rad
                        double dRotateAngleRad = (dRotateAngle + dMouseDownAng) * Math.PI / 180;

                        // Places the centre dMouseDownDist behind the pointer along that bearing,
                        // keeping the grab distance fixed so the tile trails the pointer. For
                        // example, with a distance of 50 and a bearing of 0°, the centre sits 50
                        // px left of the pointer.
                        Canvas.SetLeft(this, e.GetPosition(this.Parent as Canvas).X - (this.Width / 2) - dMouseDownDist * Math.Cos(dRotateAngleRad));
                        Canvas.SetTop(this, e.GetPosition(this.Parent as Canvas).Y - (this.Height / 2) - dMouseDownDist * Math.Sin(dRotateAngleRad));

                        // Calculate sliding speed in px/millisecond from the first mouse move signal after the mouse-down event.
                        Point pMousePositionRelatedToParentOnMouseMove = e.GetPosition(this.Parent as Canvas);
                        // Samples velocity only when the pointer has actually moved.
                        if (pMousePositionRelatedToParentOnMouseMove.X != pLastMousePositionRelatedToParentOnMouseMove.X
                            || pMousePositionRelatedToParentOnMouseMove.Y != pLastMousePositionRelatedToParentOnMouseMove.Y)
                        {
                            // Because MouseDownTime is advanced at each sample, this is the time
                            // since the last accepted sample. The first interval also includes the
                            // 30 ms click threshold.
                            double TimeInterval = DateTime.Now.Subtract(MouseDownTime).TotalMilliseconds;
                            // Avoid deviding by zero.
                            if (TimeInterval > 10)
                            {
                                dXSpeed = (pMousePositionRelatedToParentOnMouseMove.X - pLastMousePositionRelatedToParentOnMouseMove.X) / TimeInterval * SpeedScaleFactor;
                                dYSpeed = (pMousePositionRelatedToParentOnMouseMove.Y - pLastMousePositionRelatedToParentOnMouseMove.Y) / TimeInterval * SpeedScaleFactor;

                                // Store this mouse position at the parent canvas for the comparisons at next mouse move event.
                                pLastMousePositionRelatedToParentOnMouseMove = pMousePositionRelatedToParentOnMouseMove;

                                // Save current time as the comparison point for calculating time interval next mouse move event.
                                MouseDownTime = MouseDownTime.AddMilliseconds(TimeInterval);
                            }
                        }
                    }
                    else
                    {
                        // The non-rotating drag computes no velocity, so releasing after it never
                        // starts inertia.
                        Point pMousePositionRelatedToParentOnMouseMove = e.GetPosition(this.Parent as Canvas);

                        // Update album center position.
                        Canvas.SetLeft(this, pMousePositionRelatedToParentOnMouseMove.X - pMousePositionRelatedToParentOnMouseDown.X + pCanvasPositionOnMouseDown.X);
                        Canvas.SetTop(this, pMousePositionRelatedToParentOnMouseMove.Y - pMousePositionRelatedToParentOnMouseDown.Y + pCanvasPositionOnMouseDown.Y);
                    }
                }
            }
        }

        private void MusicAlbumControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Update albums in non portal mode.
            if (ParentalUserControl != null)
            {
                // Mirrors the press handler, which shows the pressed visual only when a parent
                // control is set.
                this.MusicPressedPath.Visibility = Visibility.Hidden;
            }

            if (bMouseDown == true)
            {
                bool bOnParentCallAlready = false;
                // HitParent detection.
                if (hitParentHandler != null)
                {
                    // Uses the same centre-inside-parent test as the timer; a hit here prevents
                    // inertia from starting.
                    if (Canvas.GetLeft(this) > -this.Width / 2 && Canvas.GetTop(this) > -this.Height / 2)
                    {
                        if (Canvas.GetLeft(this) + this.Width / 2 < (this.Parent as UIElement).RenderSize.Width)
                        {
                            if (Canvas.GetTop(this) + this.Height / 2 < (this.Parent as UIElement).RenderSize.Height)
                            {
                                bOnParentCallAlready = true;
                                hitParentHandler(this);
                            }
                        }
                    }
                }

                // Inertia starts only after a real drag, with rotation and inertia both enabled
                // and no HitParent raised, using the speed from the last sample.
                if (bCanMove == true && bRotateEffectEnable == true && bInertiaEffectEnable == true && bOnParentCallAlready == false)
                {
                    this.MovingTimer.Start();
                }
                bMouseDown = false;
                bCanMove = false;
                // Unpin the mouse from the album.
                (sender as UIElement).ReleaseMouseCapture();
            }
        }
        
        private void MusicAlbumControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.bMouseDown = true;
            // Starts the 30 ms click-versus-drag window and the first velocity interval.
            this.MouseDownTime = DateTime.Now;

            // Update albums in non portal mode.
            if (ParentalUserControl != null)
            {
                this.MusicPressedPath.Visibility = Visibility.Visible;
                this.MusicHoveredPath.Visibility = Visibility.Hidden;
            }

            if (this.bRotateEffectEnable == true)
            {
                // the center of the album control.
                double dAlbumCenterX = Canvas.GetLeft(this) + (Width / 2);
                double dAlbumCenterY = Canvas.GetTop(this) + (Height / 2);

                // the position relativly compared to the album control's center
                double dRelativeX = e.GetPosition(this.Parent as Canvas).X - dAlbumCenterX;
                double dRelativeY = e.GetPosition(this.Parent as Canvas).Y - dAlbumCenterY;

                // the angle between the position which the mouse pointed and the album control, 
                // smultaneously considering the rotated angle of the album control.
                dMouseDownAng = (Math.Atan2(dRelativeY, dRelativeX) * 180) / Math.PI - dRotateAngle;

                // the distance between the pointing location by the mouse and the album center.
                dMouseDownDist = Math.Pow((dRelativeX * dRelativeX) + (dRelativeY * dRelativeY), 0.5);

                //Store current refrence for calculating touch speed
                pLastMousePositionRelatedToParentOnMouseMove = e.GetPosition(this.Parent as Canvas);

                // If Inertia Effect is Enable then stop the inertia movement.
                if (this.bInertiaEffectEnable == true)
                {
                    // Grabbing a moving tile stops its inertia; this happens only in the rotating
                    // mode.
                    this.MovingTimer.Stop();
                }
            }
            else
            {
                // Store Positions at the Mouse Down.
                pMousePositionRelatedToParentOnMouseDown = e.GetPosition(this.Parent as Canvas);
                // Left and Top at the press; the drag adds the pointer's offset to them.
                pCanvasPositionOnMouseDown.X = (double)this.GetValue(Canvas.LeftProperty);
                pCanvasPositionOnMouseDown.Y = (double)this.GetValue(Canvas.TopProperty);
            }

            // Capture the mouse to follow its movement.
            (sender as UIElement).CaptureMouse();

            // Bring the album in front of the albums pressed earlier.
            this.zIndex = Convert.ToInt32(this.MouseDownTime.Ticks >> 10 & int.MaxValue);
            Canvas.SetZIndex(this, this.zIndex);
        }
        
        private void MusicAlbumControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.ParentalUserControl != null)
            {
                // Hover visuals appear only when a parent control is set.
                this.MusicHoveredPath.Visibility = Visibility.Hidden;
            }
        }
        private void MusicAlbumControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.ParentalUserControl != null)
            {
                this.MusicHoveredPath.Visibility = Visibility.Visible;
            }
        }
        #endregion
        #region Properties
		/// <summary>
		/// IsSelected
		/// </summary>
        public bool IsSelected
        {
            // Both Hidden and Collapsed read as not selected.
            get { if (MusicSelectedPath.Visibility == Visibility.Visible) return true; else return false; }
            set
            {
                // Setting true shows the marker without touching the background rectangle; setting
                // false shows the background and collapses the marker.
                if (value == true) { MusicSelectedPath.Visibility = Visibility.Visible; }
                else { MusicBackgroundRectangle.Visibility = Visibility.Visible; MusicSelectedPath.Visibility = Visibility.Collapsed; }
            }
        }

        public bool LargeTextMode
        {
            get
            {
                // Large mode is inferred from a font size of 24, so any other code that sets that
                // size also reads as large mode.
                if (this.MusicTextBlock.FontSize == 24)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value == true)
                {
                    this.MusicTextBlock.FontWeight = FontWeights.Bold;
                    this.MusicTextBlock.FontFamily = new FontFamily("Segoe UI");
                    this.MusicTextBlock.FontSize = 24;

                    // Removes the glow that small mode adds.
                    this.MusicTextBlock.Effect = null;

                    // Large mode always uses one 31 px line, whatever the text length.
                    this.MusicTextBlock.Height = 31d;
                    this.Height = MusicAlbumControl.Height + MusicTextBlock.Height;
                }
                else
                {
                    this.MusicTextBlock.FontWeight = FontWeights.Bold;
                    this.MusicTextBlock.FontFamily = new FontFamily("Segoe Script");
                    this.MusicTextBlock.FontSize = 19;
                    // A zero-depth white shadow blurred by 6 px draws a halo around the script
                    // text.
                    this.MusicTextBlock.Effect = new DropShadowEffect() { Color = Colors.White, Direction = 0, ShadowDepth = 0, Opacity = 1.0, BlurRadius = 6 };



                    // Measures the current text in the newly set font, using the same wrap rule as
                    // SetAlbumInfo.
                    FormattedText formattedText = new FormattedText(this.MusicTextBlock.Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.MusicTextBlock.FontFamily, this.MusicTextBlock.FontStyle, this.MusicTextBlock.FontWeight, this.MusicTextBlock.FontStretch), this.MusicTextBlock.FontSize, Brushes.Black);
                    if (formattedText.Width > 180)
                    {
                        this.MusicTextBlock.Height = Math.Ceiling(formattedText.Width / 180) * 31;
                    }
                    else
                    {
                        this.MusicTextBlock.Height = 31;
                    }
                    this.Height = MusicAlbumControl.Height + MusicTextBlock.Height;
                }
            }
        }

        /// <summary>
        /// Passes straight through to the caption's visibility and does not change the tile height.
        /// </summary>
        public Visibility AlbumTextBlockVisibility
        {
            get { return MusicTextBlock.Visibility; }
            set { MusicTextBlock.Visibility = value; }
        }

        /// <summary>
        /// Rotation mode must be on for inertia to start; without it, the tile uses the plain
        /// offset drag.
        /// </summary>
        public bool bRotateEffectEnable { get; set; }
        public bool bInertiaEffectEnable { get; set; }

        #endregion
    }
}
