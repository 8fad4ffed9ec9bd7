using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace UI.ViewKit
{
    /// <summary>
    /// 뷰 문자열의 바인딩용 진입점. <see cref="LocalizationSource"/>의 인덱서에 바인딩하므로
    /// 로캘을 바꾸면 이미 그려진 화면까지 함께 바뀐다.
    /// <code>&lt;TextBlock Text="{local:Str OptionsDlg_RendererValue}"/&gt;</code>
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public sealed class StrExtension : MarkupExtension
    {
        public StrExtension() { }
        public StrExtension(string key) { Key = key; }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Key)) return string.Empty;
            // The binding goes to the indexer, so the "Item[]" notification re-reads every key
            // after a culture change.
            var binding = new Binding("[" + Key + "]")
            {
                Source = LocalizationSource.Instance,
                Mode = BindingMode.OneWay
            };
            return binding.ProvideValue(serviceProvider);
        }
    }

    /// <summary>
    /// 문자열 자원으로 뷰의 크기를 받는 바인딩 진입점. 값을 숫자로 읽지 못하면 13을 돌려준다.
    /// UI 크기만 언어마다 바뀌도록 하고 레이아웃 코드는 그대로 둔다.
    /// </summary>
    [MarkupExtensionReturnType(typeof(double))]
    public sealed class SizeExtension : MarkupExtension
    {
        public SizeExtension() { }
        public SizeExtension(string key) { Key = key; }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // An empty key gives a constant size, without a binding.
            if (string.IsNullOrEmpty(Key)) return SizeConverter.Fallback;
            var binding = new Binding("[" + Key + "]")
            {
                Source = LocalizationSource.Instance,
                Mode = BindingMode.OneWay,
                Converter = SizeConverter.Instance
            };
            return binding.ProvideValue(serviceProvider);
        }
    }

    public sealed class SizeConverter : System.Windows.Data.IValueConverter
    {
        public const double Fallback = 13.0;
        public static readonly SizeConverter Instance = new SizeConverter();

        private SizeConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (string.IsNullOrEmpty(text)) return Fallback;
            double number;
            // Sizes are parsed with the invariant culture, so resources must use '.' as the
            // decimal separator in every language.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return Fallback;
            // Zero or negative values fall back as well, so a layout never gets a size that is not
            // positive.
            return number > 0.0 ? number : Fallback;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 로캘 변경을 바인딩에 알린다. 문자열은 여기서 캐시하지 않고 항상
    /// <see cref="ViewText"/>에서 읽으므로, 여기서는 "전부 고쳐 쓰라"는 신호만 보낸다.
    /// </summary>
    public sealed class LocalizationSource : INotifyPropertyChanged
    {
        public static LocalizationSource Instance { get; } = new LocalizationSource();
        private LocalizationSource() { }

        /// <summary>"[키]" 바인딩이 값을 읽는 자리. <see cref="ViewText.Str"/>로 읽는다.</summary>
        public string this[string key]
        {
            get { return ViewText.Str(key); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void Refresh()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // "Item[]" is the WPF name that refreshes all indexer bindings at once.
            if (handler != null) handler(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
