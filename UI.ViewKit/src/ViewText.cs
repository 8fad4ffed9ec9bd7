using System;
using System.Resources;

namespace UI.ViewKit
{
    /// <summary>
    /// 뷰 문자열을 등록된 자원 집합에서 현재 로캘로 읽는 진입점.
    /// </summary>
    public static class ViewText
    {
        private static readonly object Gate = new object();

        // 앞에서부터 찾는다. 먼저 등록된 자원이 나중에 등록된 자원보다 우선한다.
        // 교체할 때는 새 배열을 만들어 참조만 바꾼다(copy-on-write) — 읽는 쪽 락이 없다.
        private static ResourceManager[] _sources = new[]
        {
            new ResourceManager("UI.ViewKit.Resources.Strings", typeof(ViewText).Assembly)
        };

        private static System.Globalization.CultureInfo _culture =
            System.Globalization.CultureInfo.GetCultureInfo("en");

        /// <summary>현재 로캘. 바꿀 때는 <see cref="SetCulture"/>를 쓴다.</summary>
        public static System.Globalization.CultureInfo Culture { get { return _culture; } }

        /// <summary>
        /// 자원 집합을 찾는 순서 끝에 추가한다. 같은 BaseName이 이미 있으면 무시한다.
        /// </summary>
        public static void Register(ResourceManager resources)
        {
            if (resources == null) throw new ArgumentNullException("resources");
            // The lock only serializes writers, so two Register calls cannot both copy the old
            // array and lose one of the additions.
            lock (Gate)
            {
                foreach (var source in _sources)
                    if (string.Equals(source.BaseName, resources.BaseName, StringComparison.Ordinal))
                        return;
                var next = new System.Collections.Generic.List<ResourceManager>(_sources) { resources };
                _sources = next.ToArray();
            }
            // Refresh is called outside the lock so that bindings re-reading strings cannot block
            // on Gate.
            LocalizationSource.Instance.Refresh();
        }

        /// <summary>로캘을 바꾸고 자원을 읽는 모든 바인딩을 다시 고친다.</summary>
        public static void SetCulture(System.Globalization.CultureInfo culture)
        {
            if (culture == null) throw new ArgumentNullException("culture");
            // The culture is swapped as a plain reference, and readers take one snapshot per
            // lookup.
            _culture = culture;
            LocalizationSource.Instance.Refresh();
        }

        /// <summary>
        /// 키로 문자열을 읽는다. 없으면 "!!키!!"를 돌려 누락을 눈에 띄게 한다.
        /// 캡션·툴팁처럼 문자열이 필수인 곳에 쓴다.
        /// </summary>
        public static string Str(string key)
        {
            if (string.IsNullOrEmpty(key)) return string.Empty;
            ResourceManager[] sources = _sources;
            System.Globalization.CultureInfo culture = _culture;
            foreach (var source in sources)
            {
                try
                {
                    string text = source.GetString(key, culture);
                    if (text != null) return text;
                }
                catch (Exception) { /* 자원을 읽지 못해도 다음 집합으로 */ }
            }
            // A missing key returns a marked text instead of an empty string, so gaps stay visible
            // in the UI.
            return "!!" + key + "!!";
        }

        /// <summary>
        /// 문자열이 실제로 있으면 참과 함께 돌려준다. <see cref="Str"/>와 달리
        /// 없을 때 "!!키!!"를 만들지 않으므로, 항목 이름처럼 원본 문자열이 있으면
        /// 그것을 그대로 쓰고 없을 때만 본딴 문자열로 대체하는 곳에 쓴다.
        /// </summary>
        public static bool TryStr(string key, out string text)
        {
            text = null;
            if (string.IsNullOrEmpty(key)) return false;
            ResourceManager[] sources = _sources;
            System.Globalization.CultureInfo culture = _culture;
            foreach (var source in sources)
            {
                try
                {
                    // text may keep a value from a failed lookup, but on a false result it is
                    // always left null or the last lookup's null.
                    text = source.GetString(key, culture);
                    if (text != null) return true;
                }
                catch (Exception) { /* 자원을 읽지 못해도 다음 집합으로 */ }
            }
            return false;
        }

        /// <summary>인자가 1개 이상인 문구의 <c>string.Format</c>.</summary>
        public static string Format(string key, params object[] args)
        {
            string text = Str(key);
            if (args == null || args.Length == 0) return text;
            // Formatting uses the view culture, not the thread culture; a text whose placeholders
            // don't match the arguments is shown unformatted rather than throwing.
            try { return string.Format(_culture, text, args); }
            catch (FormatException) { return text; }
        }
    }
}
