/*
 * Runs an async poll on a DispatcherTimer only while its owner element is visible and an optional
 * IsEnabled check allows it. The owner's visibility, Loaded and Unloaded events drive Sync, which
 * starts or stops the timer. Each tick, and each time the owner becomes visible, calls PollAsync,
 * which skips a poll while the previous one is still running. With an interval source, the
 * interval is re-read on each tick and at each start.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace UI.ViewKit
{
    /// <summary>视图高频轮询计时器：自己挂上 Owner 的可见性，只在可见时跑。</summary>
    public sealed class VisibilityPollingTimer
    {
        private readonly FrameworkElement _owner;
        private readonly Func<Task> _poll;
        private readonly DispatcherTimer _timer;
        private readonly Func<TimeSpan> _intervalSource;

        /// <summary>
        /// Timer ticks and the visibility handler run on the dispatcher thread, and the flag is set
        /// before the first await and cleared in finally, so overlapping ticks see it without
        /// locking.
        /// </summary>
        private bool _busy;

        /// <summary>间隔是常量。</summary>
        public VisibilityPollingTimer(FrameworkElement owner, TimeSpan interval, Func<Task> poll)
            : this(owner, interval, null, poll) { }

        /// <summary>间隔每拍现取（自适应节奏）。</summary>
        public VisibilityPollingTimer(FrameworkElement owner, Func<TimeSpan> intervalSource, Func<Task> poll)
            : this(owner, ReadSource(intervalSource), intervalSource, poll)
        {
            // ReadSource runs in the chained constructor before this check, so it accepts null and
            // yields one second; the check then rejects the null source.
            if (intervalSource == null) throw new ArgumentNullException(nameof(intervalSource));
        }

        private VisibilityPollingTimer(FrameworkElement owner, TimeSpan interval, Func<TimeSpan> intervalSource, Func<Task> poll)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            if (poll == null) throw new ArgumentNullException(nameof(poll));

            _owner = owner;
            _poll = poll;
            _intervalSource = intervalSource;
            _timer = new DispatcherTimer { Interval = interval };
            _timer.Tick += OnTick;

            owner.IsVisibleChanged += OnIsVisibleChanged;
            owner.Loaded += OnLoaded;
            owner.Unloaded += OnUnloaded;
        }

        private static TimeSpan ReadSource(Func<TimeSpan> source)
        {
            var value = source != null ? source() : TimeSpan.Zero;
            // Example: a source that returns zero or a negative span starts the timer at one
            // second.
            return value > TimeSpan.Zero ? value : TimeSpan.FromSeconds(1);  // 没有有效值当 1 秒
        }

        /// <summary>开关外部条件（如卡片展开状态）；变更后调 Sync()。</summary>
        public Func<bool> IsEnabled { get; set; }

        /// <summary>变为可见时回调（如首拉失败的立即重试）。</summary>
        public Action Shown { get; set; }

        /// <summary>轮询异常回调（不设就吞掉）。</summary>
        public Action<Exception> Failed { get; set; }

        /// <summary>异步轮询：上一拍还在飞就跳过本拍。</summary>
        public async Task PollAsync()
        {
            if (_busy) return;

            _busy = true;
            try
            {
                await _poll();
            }
            catch (Exception ex)
            {
                // Without a Failed handler the exception is dropped, and polling goes on at later
                // ticks.
                Failed?.Invoke(ex);
            }
            finally
            {
                _busy = false;
            }
        }

        /// <summary>计时器间隔（变了才改）。</summary>
        public TimeSpan Interval
        {
            get => _timer.Interval;
            set
            {
                if (_timer.Interval != value) _timer.Interval = value;
            }
        }

        /// <summary>可见 + IsEnabled 放行就跑。</summary>
        public void Sync()
        {
            var enabled = IsEnabled;
            if (_owner.IsVisible && (enabled == null || enabled()))
            {
                FollowSource();
                _timer.Start();
            }
            else
            {
                _timer.Stop();
            }
        }

        private void FollowSource()
        {
            if (_intervalSource == null) return;

            var value = _intervalSource();
            // Non-positive values from the source are ignored, and the last interval is kept.
            if (value > TimeSpan.Zero) Interval = value;
        }

        private async void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!_owner.IsVisible)
            {
                _timer.Stop();
                return;
            }

            Sync();
            // The poll runs as soon as the owner becomes visible instead of waiting a full
            // interval.
            Shown?.Invoke();
            await PollAsync();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => Sync();

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _timer.Stop();

            // Sync is queued at Background priority, so it reads IsVisible only after
            // higher-priority work queued by the unload, and restarts the timer only if the owner
            // is still visible and enabled.
            _owner.Dispatcher.BeginInvoke(new Action(Sync), DispatcherPriority.Background);
        }

        private async void OnTick(object sender, EventArgs e)
        {
            FollowSource();
            await PollAsync();
        }
    }
}
