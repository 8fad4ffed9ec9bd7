/*
 * Shows a small borderless splash card with a spinning arc and the app name on its own STA thread,
 * so it keeps animating while the calling thread builds the main window. Show starts that thread
 * and returns at once. Run builds and shows the window there, publishing its dispatcher and window
 * under _gate. Close can be called from any thread: it marks the request and posts Window.Close to
 * that dispatcher, and CloseWhenRendered waits until the main window first renders before doing
 * this. Closing the splash shuts its dispatcher down, which ends the thread.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace UI.ViewKit
{
    /// <summary>
    /// 공용 시작 페이지. 별도의 STA UI 스레드에서 스플래시를 보여준다.
    /// Window는 그 스레드에서 만들고 보여주므로 Window 스레드 친화성을 지킨다.
    /// </summary>
    public sealed class StartupIndicator
    {
        /// <summary>
        /// A 56 px square spinner drawn with a 5 px stroke. Build derives the arc's center and
        /// radius from both values.
        /// </summary>
        private const double SpinnerSize = 56.0;
        private const double StrokeWidth = 5.0;

        /// <summary>
        /// Guards the handoff between Close and Run: _closeRequested, _dispatcher and _window are
        /// read and written together under this lock.
        /// </summary>
        private readonly object _gate = new object();
        private Dispatcher _dispatcher;
        private Window _window;
        private bool _closeRequested;

        private StartupIndicator() { }

        /// <summary>
        /// <paramref name="dark"/>에 따라 어두운(#2B2B2B) 또는 밝은 팔레트로 스플래시를 띄운다.
        /// </summary>
        public static StartupIndicator Show(string appName, bool dark)
        {
            var indicator = new StartupIndicator();
            // A null app name becomes empty, so the label and title always get a string.
            var thread = new Thread(() => indicator.Run(appName ?? "", dark));
            thread.Name = "StartupIndicator";
            // A background thread, so a splash still running does not keep the process alive.
            thread.IsBackground = true;
            // WPF windows must be created on an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return indicator;
        }

        public void CloseWhenRendered(Window main)
        {
            if (main == null) { Close(); return; }
            // The handler removes itself on its first call, so the main window stops referencing
            // this indicator once the splash is closed.
            EventHandler handler = null;
            handler = (s, e) =>
            {
                main.ContentRendered -= handler;
                Close();
                // The splash was shown without activation, so the main window is activated
                // explicitly once the splash closes.
                main.Activate();
            };
            main.ContentRendered += handler;
        }

        public void Close()
        {
            Window window;
            Dispatcher dispatcher;
            lock (_gate)
            {
                _closeRequested = true;
                dispatcher = _dispatcher;
                window = _window;
            }
            // A null dispatcher means Run has not published a window yet. The flag set above then
            // makes Run return without showing one.
            if (dispatcher == null) return;
            // Window.Close has to run on the splash thread, so it is posted to that thread's
            // dispatcher rather than called here.
            dispatcher.BeginInvoke((Action)(() => window.Close()));
        }

        private void Run(string appName, bool dark)
        {
            try
            {
                Window indicator = Build(appName, dark);
                // Closed is raised on the splash thread, so CurrentDispatcher there is the splash
                // dispatcher. Shutting it down ends Dispatcher.Run below and lets the thread exit.
                indicator.Closed += (s, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                lock (_gate)
                {
                    // If Close was already requested, return before showing, so the window never
                    // appears.
                    if (_closeRequested) return;
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    _window = indicator;
                }
                indicator.Show();
                // Blocks here, pumping messages and the spinner animation, until the Closed
                // handler shuts the dispatcher down.
                Dispatcher.Run();
            }
            catch (Exception exception)
            {
                // A failure here only means no splash is shown. It is written to debug output and
                // the thread ends.
                System.Diagnostics.Debug.WriteLine("StartupIndicator: " + exception);
            }
        }

        private static Window Build(string appName, bool dark)
        {
            SolidColorBrush background = Brush(dark ? "#2B2B2B" : "#F4F5F6");
            SolidColorBrush border = Brush(dark ? "#454545" : "#D0D3D6");
            SolidColorBrush textBrush = Brush(dark ? "#E6E6E6" : "#3A3A3A");
            SolidColorBrush track = Brush(dark ? "#4A3239" : "#EBD3D9");
            SolidColorBrush spinner = Brush(dark ? "#D83A55" : "#C11D3B");
            // With size 56 and stroke 5, center is 28 and radius is 25.5. The stroke's outer edge
            // therefore touches the 56 px box.
            double center = SpinnerSize / 2.0;
            double radius = center - StrokeWidth / 2.0;
            var trackCircle = new Ellipse { Width = SpinnerSize, Height = SpinnerSize, Stroke = track, StrokeThickness = StrokeWidth };
            var rotation = new RotateTransform(0.0, center, center);
            // The path data becomes "M 28,2.5 A 25.5,25.5 0 1 1 2.5,28": a clockwise large arc
            // from the top to the left side, a three-quarter ring drawn over the track circle. The
            // rotation turns it about the center.
            var arc = new Path
            {
                Width = SpinnerSize,
                Height = SpinnerSize,
                Stroke = spinner,
                StrokeThickness = StrokeWidth,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Data = Geometry.Parse(string.Format(CultureInfo.InvariantCulture,
                    "M {0},{1} A {2},{2} 0 1 1 {1},{0}", center, StrokeWidth / 2.0, radius)),
                RenderTransform = rotation
            };
            // One full turn per second, repeated until the window closes.
            var animation = new DoubleAnimation(0.0, 360.0, TimeSpan.FromSeconds(1.0)) { RepeatBehavior = RepeatBehavior.Forever };
            rotation.BeginAnimation(RotateTransform.AngleProperty, animation);
            var spinnerGrid = new Grid { HorizontalAlignment = HorizontalAlignment.Center };
            spinnerGrid.Children.Add(trackCircle);
            spinnerGrid.Children.Add(arc);
            var label = new TextBlock { Text = appName, Foreground = textBrush, FontSize = 16.0, FontWeight = FontWeights.SemiBold, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0.0, 16.0, 0.0, 0.0) };
            var content = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            content.Children.Add(spinnerGrid);
            content.Children.Add(label);
            var card = new Border { Width = 160.0, Height = 140.0, Background = background, BorderBrush = border, BorderThickness = new Thickness(1.0), CornerRadius = new CornerRadius(8.0), Child = content };
            // AllowsTransparency requires WindowStyle.None. With a transparent background, only
            // the rounded card is visible. ShowActivated false keeps the splash from taking focus
            // when it appears.
            return new Window
            {
                Title = appName,
                Content = card,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false,
                ShowActivated = false,
                FontFamily = new FontFamily("Segoe UI, Malgun Gothic"),
                UseLayoutRounding = true,
                SnapsToDevicePixels = true
            };
        }

        private static SolidColorBrush Brush(string hex)
        {
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
            // A frozen brush cannot be modified after this point.
            brush.Freeze();
            return brush;
        }
    }
}
