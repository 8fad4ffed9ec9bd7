/*
 * Holds the current dark-or-light choice and raises a static event on every Set call, even when
 * the value is unchanged.
 */
using System;

namespace UI.ViewKit
{
    public static class ViewTheme
    {
        /// <summary>当前是否深色主题。</summary>
        public static bool IsDark { get; private set; }

        /// <summary>主题切换事件（订阅方收到后切换自家的固定配色）。</summary>
        public static event EventHandler Changed;

        public static void Set(bool dark)
        {
            IsDark = dark;
            Changed?.Invoke(null, EventArgs.Empty);
        }
    }
}
