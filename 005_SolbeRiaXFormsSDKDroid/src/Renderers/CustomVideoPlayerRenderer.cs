/*
 * Extends the third-party video renderer in two ways: it places the video surface according to the
 * element's fill mode, and it reports playback progress. When the control signals Prepared, the
 * renderer subscribes to video size changes, starts playback and starts a 100 ms timer. Each timer
 * tick hops to the main thread and writes position divided by duration into Completion. Layout
 * passes and size changes both recompute the surface rectangle. An error while a source is set and
 * no player exists marks HasFailed. Clearing Source stops the timer and playback instead of
 * deferring to the base renderer.
 */
using Android.Content;
using Octane.Xamarin.Forms.VideoPlayer.Android.Renderers;
using Octane.Xamarin.Forms.VideoPlayer.Constants;
using SolbeRia.XForms.SDK.Controls.VideoPlayer;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.ComponentModel;
using System.Timers;
using Xamarin.Forms.Platform.Android;

namespace SolbeRia.XForms.SDK.Droid.Renderers
{
    public class CustomVideoPlayerRenderer : VideoPlayerRenderer
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why TimerElapsed
        /// posts its work to the main thread.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Prepared can fire again for each new source, so this flag keeps the Elapsed handler from
        /// being attached more than once.
        /// </summary>
        private bool _hasTimer;
        /// <summary>
        /// Holds the last scaled size computed while the video was playing, in pixels. The paused
        /// branch reuses it to re-centre. Both values start at 0, so the surface is zero-sized
        /// until the first playing pass.
        /// </summary>
        private int _scaledWidth;
        private int _scaledHeight;

        public CustomVideoPlayerRenderer(Context ctx) : base(ctx) => _timer = new Timer() { Interval = 100 };


        private void UpdateVideoSize()
        {
            if (Control.Player != null)
            {
                if (Control.IsPlaying)
                {
                    // Resize stretches the surface to the full renderer bounds and ignores the
                    // video's aspect ratio.
                    if (Element.FillMode == FillMode.Resize)
                    {
                        Control.Layout(0, 0, Width, Height);
                        return;
                    }

                    var videoWidth = Control.Player?.VideoWidth ?? Width;
                    var videoHeight = Control.Player?.VideoHeight ?? Height;
                    // Example: a 1080x600 view showing 1920x1080 video gives fromWidth 0.5625 and
                    // fromHeight about 0.5556. ResizeAspect takes the smaller, giving 1067x600
                    // with bars at the sides. ResizeAspectFill takes the larger, giving 1080x608
                    // (607.5 rounds to even), which overflows vertically.
                    var fromWidth = (double)Width / videoWidth;
                    var fromHeight = (double)Height / videoHeight;

                    double scale;
                    switch (Element.FillMode)
                    {
                        case FillMode.ResizeAspect:
                            scale = Math.Min(fromWidth, fromHeight);
                            break;
                        case FillMode.ResizeAspectFill:
                            scale = Math.Max(fromWidth, fromHeight);
                            break;
                        default:
                            scale = 1;
                            break;
                    }

                    _scaledWidth = (int)Math.Round(videoWidth * scale);
                    _scaledHeight = (int)Math.Round(videoHeight * scale);

                    // Centring uses integer division. In the aspect case, left is (1080-1067)/2 =
                    // 6. In the fill case, top is (600-608)/2 = -4, so the overflow is split
                    // evenly and cropped on both sides.
                    var left = (Width - _scaledWidth) / 2;
                    var top = (Height - _scaledHeight) / 2;
                    var right = left + _scaledWidth;
                    var bottom = top + _scaledHeight;

                    // The child is laid out again only when its rectangle actually differs, which
                    // skips repeat Layout calls on every pass.
                    if (Control.Left != left || Control.Right != right || Control.Top != top || Control.Bottom != bottom)
                    {
                        Control.Layout(left, top, right, bottom);
                    }

                    if (Element is CustomVideoPlayer element)
                    {
                        // Divides by density to convert pixels to device-independent units; for
                        // example, 1067 px at density 2.0 gives 533.5.
                        element.VideoWidth = _scaledWidth / Resources.DisplayMetrics.Density;
                    }
                }
                else
                {
                    // While paused, the size comes from the last playing pass, so the surface
                    // stays centred if the renderer is resized.
                    var left = (Width - _scaledWidth) / 2;
                    var top = (Height - _scaledHeight) / 2;
                    var right = left + _scaledWidth;
                    var bottom = top + _scaledHeight;

                    if (Control.Left != left || Control.Right != right || Control.Top != top || Control.Bottom != bottom)
                    {
                        Control.Layout(left, top, right, bottom);
                    }
                }
            }
        }

        void CustomVideoPlayerRendererPrepared(object sender, EventArgs e)
        {
            // A handler is added on each Prepared, so each new source that prepares adds another
            // subscription to that player.
            Control.Player.VideoSizeChanged += new WeakEventHandler<EventArgs>(CustomVideoPlayerRendererVideoSizeChanged).Handler;
            Control.Player.Start();

            if (!_hasTimer)
            {
                _timer.Elapsed += new WeakEventHandler<ElapsedEventArgs>(TimerElapsed).Handler;
                _hasTimer = true;
            }

            _timer.Start();
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Control may already be gone when the posted action runs, so the player and element
            // are checked on the main thread.
            global::Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var player = Control?.Player;
                if (Element is CustomVideoPlayer element && player != null)
                {
                    // Completion is a fraction: 30000 ms played of 120000 ms gives 0.25. Both
                    // operands are doubles, so a zero Duration yields NaN or infinity instead of
                    // throwing.
                    element.Completion = (double)player.CurrentPosition / (double)player.Duration;
                }
            });
        }

        void CustomVideoPlayerRendererVideoSizeChanged(object sender, EventArgs e)
        {
            UpdateVideoSize();
        }

        void CustomVideoPlayerRendererError(object sender, EventArgs e)
        {
            if (Element is CustomVideoPlayer element)
            {
                // Failure is flagged only when a source was assigned and the sending video view
                // ended up with no player.
                if (element.Source != null)
                {
                    if (sender is Octane.Xamarin.Forms.VideoPlayer.Android.Widget.VideoView)
                    {
                        if ((sender as Octane.Xamarin.Forms.VideoPlayer.Android.Widget.VideoView).Player == null)
                        {
                            element.HasFailed = true;
                        }
                    }
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Octane.Xamarin.Forms.VideoPlayer.VideoPlayer.SourceProperty.PropertyName)
            {
                // A null source stops the timer and playback and clears the path, then returns
                // without calling base, so the base renderer never handles the null source.
                if (Element?.Source is null)
                {
                    _timer.Stop();
                    Stop();
                    Control.SetVideoPath("");
                    return;
                }
                else
                {
                    base.OnElementPropertyChanged(sender, e);
                }
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Octane.Xamarin.Forms.VideoPlayer.VideoPlayer> e)
        {
            base.OnElementChanged(e);

            // These subscriptions need Control, so they come after base.OnElementChanged, which
            // creates it.
            Control.Prepared += new WeakEventHandler<EventArgs>(CustomVideoPlayerRendererPrepared).Handler;
            Control.Error += new WeakEventHandler<EventArgs>(CustomVideoPlayerRendererError).Handler;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // The surface rectangle is recomputed after every base layout, so it follows the
            // renderer's new size.
            UpdateVideoSize();
        }
    }
}
