/*
 * Turns a pinch gesture into a bindable CustomScale that never drops below 1, and raises IsScaling
 * while the pinch is active. Started records the current scale, resets the counters and starts a
 * 50 ms timer. Each Running update adds to the scale and restarts the timer's count. IsScaling is
 * cleared on Completed, or by the timer after ten ticks pass with no Running update.
 */
using ralnoVel.Core.Interfaces;
using System;
using Xamarin.Forms;

namespace ralnoVel.Core.Control
{
    public class PinchZoomContainer : ContentView
    {
        /// <summary>
        /// Each change to CustomScale is written to the platform debug log.
        /// </summary>
        public static readonly BindableProperty CustomScaleProperty = BindableProperty.Create("CustomScale", typeof(double), typeof(PinchZoomContainer), 1.0d, BindingMode.OneWay, null, (bindable, value, newValue) =>
        {
            ((PinchZoomContainer)bindable).CustomScale = (double)newValue;
            DependencyService.Get<IPlatformDebug>().Error("PinchZoomContainer setting CustomScale " + (double)newValue);
        });

        public static readonly BindableProperty IsScalingProperty = BindableProperty.Create("IsScaling", typeof(bool), typeof(PinchZoomContainer), false, BindingMode.OneWay, null, (bindable, value, newValue) =>
        {
            ((PinchZoomContainer)bindable).IsScaling = (bool)newValue;
            DependencyService.Get<IPlatformDebug>().Error("PinchZoomContainer setting IsScaling " + ((bool)newValue).ToString());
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

        private double x;
        private double y;
        private double startScale;
        private double currentScale;
        private double xOffset;
        private double yOffset;
        private int timerCount;

        public PinchZoomContainer()
        {
            PinchGestureRecognizer pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // The scale at pinch start is the base for this gesture's increments; currentScale
                // and timerCount restart from it so earlier gestures do not carry over.
                startScale = CustomScale;
                currentScale = startScale;
                timerCount = 0;
                // Anchoring at the top-left corner makes scaling grow the content right and down
                // from that corner.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
                IsScaling = true;
                DependencyService.Get<IPlatformDebug>().Error("OnPinch Start " + startScale);
                Device.StartTimer(TimeSpan.FromMilliseconds(50), TimerElapsed);
            }

            if (e.Status == GestureStatus.Running)
            {
                // e.Scale is relative to the previous update, so each update adds its deviation
                // from 1 times startScale. Example: startScale 2 and e.Scale 1.05 add 0.1, giving
                // 2.1.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);
                // The value is narrowed to float precision before it is stored.
                CustomScale = (float)currentScale;
                // Resetting the count on each update delays the timer's clearing of IsScaling
                // until updates stop.
                timerCount = 0;
                DependencyService.Get<IPlatformDebug>().Error("OnPinch Running " + currentScale + "  " + Content.TranslationX + "," + Content.TranslationY);
            }

            if (e.Status == GestureStatus.Completed)
            {
                // Clears IsScaling at once, though the timer keeps ticking until its count reaches
                // 10.
                IsScaling = false;
                DependencyService.Get<IPlatformDebug>().Error("OnPinch Completed " + startScale + "  " + xOffset + "," + yOffset);
            }
        }

        /// <summary>
        /// Returning true keeps the 50 ms timer running. At the tenth tick with no intervening
        /// Running update, about 500 ms, it clears IsScaling on the main thread and returns false
        /// to stop.
        /// </summary>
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
