/*
 * Lets a pan gesture move a single child view within bounds, with a bindable CustomScale and
 * IsScaling that other code can set or bind to. On each Running update, if the content implements
 * IInfiniteScrollingView, the gesture's running totals move its InfTranslationX/Y, divided by
 * CustomScale. Each axis moves only when the scaled content is larger than this container. Other
 * content has its own TranslationX/Y moved instead, limited by the screen size. The offsets x and
 * y are stored only on Completed, so each new pan continues from where the last completed one
 * stopped.
 */
using ralnoVel.Core.Interfaces;
using System;
using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    public class PanContainer : ContentView
    {
        /// <summary>
        /// Each change to CustomScale is written to the platform debug log through IPlatformDebug.
        /// </summary>
        public static readonly BindableProperty CustomScaleProperty = BindableProperty.Create("CustomScale", typeof(double), typeof(PanContainer), 1.0d, BindingMode.OneWay, null, (bindable, value, newValue) =>
        {
            ((PanContainer)bindable).CustomScale = (double)newValue;
            DependencyService.Get<IPlatformDebug>().Error("PanContainer setting CustomScale " + (double)newValue);
        });
        public static readonly BindableProperty IsScalingProperty = BindableProperty.Create("IsScaling", typeof(bool), typeof(PanContainer), false, BindingMode.OneWay, null, (bindable, value, newValue) =>
        {
            ((PanContainer)bindable).IsScaling = (bool)newValue;
            DependencyService.Get<IPlatformDebug>().Error("PanContainer setting IsScaling " + ((bool)newValue).ToString());
        });

        public double CustomScale
        {
            get { return (double)GetValue(CustomScaleProperty); }
            set { SetValue(CustomScaleProperty, value); }
        }

        public bool IsScaling
        {
            get { return (bool)GetValue(IsScalingProperty); }
            set { SetValue(IsScalingProperty, value); }
        }

        /// <summary>
        /// Translation stored when the last pan completed; 0 until then, and the base to which each
        /// Running update adds the gesture's totals.
        /// </summary>
        private double x;
        private double y;
        private double startScale;
        private double currentScale;
        private double xOffset;
        private double yOffset;
        private int timerCount;

        public PanContainer()
        {
            PanGestureRecognizer panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(panGesture);
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Null when the content does not implement IInfiniteScrollingView, which selects the
            // plain translation branch below.
            var scrollingView = Content as IInfiniteScrollingView;

            switch (e.StatusType)
            {
                case GestureStatus.Running:

                    if (scrollingView != null)
                    {
                        // Content size at the current scale, compared with this container's Width
                        // and Height to decide which axes may move.
                        var scaledWidth = scrollingView.InfWidth * CustomScale;
                        var scaledHeight = scrollingView.InfHeight * CustomScale;

                        DependencyService.Get<IPlatformDebug>().Error("x: " + x + " TX: " + e.TotalX
                            + " P1: " + Math.Min(0, x + e.TotalX)
                            + " P2: " + -Math.Abs(scrollingView.InfWidth - BaseApp.ScreenWidth)
                            + " InfW: " + scrollingView.InfWidth
                            + " InfWS: " + scaledWidth
                            + " SW: " + BaseApp.ScreenWidth
                            + " W: " + Content.Width);

                        // When the scaled width fits inside the container, InfTranslationX is left
                        // as it was.
                        if(scaledWidth > Width)
                        {
                            var maxX = scaledWidth - Width;
                            // TotalX counts from the gesture start, so it is added to the offset
                            // saved at the last Completed and divided by the scale, as is the limit.
                            // Example: InfWidth 1000, CustomScale 2 and Width 500 give maxX 1500, so
                            // the offset stays in [-750, 0].
                            scrollingView.InfTranslationX = Math.Max(Math.Min(0, x + e.TotalX / CustomScale), -Math.Abs(maxX / CustomScale));
                        }

                        if (scaledHeight > Height)
                        {
                            var maxY = scaledHeight - Height;
                            // The vertical offset is clamped to [-maxY, 0]. Example: InfHeight
                            // 800, CustomScale 2 and Height 600 give maxY 1000, so the range is
                            // [-1000, 0].
                            scrollingView.InfTranslationY = Math.Max(Math.Min(0, y + e.TotalY / CustomScale), -Math.Abs(maxY));
                        }

                    }
                    else
                    {
                        // Keeps translation between 0 and minus the size difference with the
                        // screen. Example: Width 1200 on a 400-wide screen gives [-800, 0].
                        // Because of Math.Abs, content narrower than the screen (300 on 400) may
                        // still move by up to 100.
                        Content.TranslationX = Math.Max(Math.Min(0, x + e.TotalX), -Math.Abs(Content.Width - BaseApp.ScreenWidth));
                        Content.TranslationY = Math.Max(Math.Min(0, y + e.TotalY), -Math.Abs(Content.Height - BaseApp.ScreenHeight));
                    }
                    break;
                // Only Completed saves the offset; other statuses leave x and y unchanged, so the
                // next pan starts from the last completed position.
                case GestureStatus.Completed:
                    if (scrollingView != null)
                    {
                        x = scrollingView.InfTranslationX;
                        y = scrollingView.InfTranslationY;
                    }
                    else
                    {
                        x = Content.TranslationX;
                        y = Content.TranslationY;
                    }
                    break;
            }
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = CustomScale;
                Content.AnchorX = 0;
                Content.AnchorY = 0;
                IsScaling = true;
                DependencyService.Get<IPlatformDebug>().Error("OnPinch Start " + startScale);
                Device.StartTimer(TimeSpan.FromMilliseconds(50), TimerElapsed);
            }

            if (e.Status == GestureStatus.Running)
            {
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);
                CustomScale = (float)currentScale;
                timerCount = 0;
                DependencyService.Get<IPlatformDebug>().Error("OnPinch Running " + currentScale + "  " + Content.TranslationX + "," + Content.TranslationY);
            }

            if (e.Status == GestureStatus.Completed)
            {
                IsScaling = false;
                DependencyService.Get<IPlatformDebug>().Error("OnPinch Completed " + startScale + "  " + xOffset + "," + yOffset);
            }
        }

        private bool TimerElapsed()
        {
            DependencyService.Get<IPlatformDebug>().Error("Timer " + timerCount);
            timerCount ++;
            if (timerCount < 10)
            {
                return true;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                IsScaling = false;
            });
            return false;
        }
    }
}
