/*
 * Holds the user-level display settings (language, theme family, dark mode, chart renderer and
 * anti-aliasing) and stores them as XML in a Settings folder next to the application. Load
 * replaces the static Current with what Read returns. Save makes the given object Current and then
 * writes it. Failures are reported through LastError and the return value instead of exceptions;
 * the one exception is a null argument to Save.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace UI.ViewKit
{
    /// <summary>
    /// 앱 업무와 독립된 UI 표시 설정. 언어, 테마와 그래픽 렌더러는 작업
    /// 문서가 아니라 사용자 환경 설정에 속한다.
    /// </summary>
    public sealed class SharedUiOptions
    {
        public const string FileName = "AppSettings_Common.xml";
        public const string DefaultLanguage = "en";
        public const string DefaultChartRenderer = "GpuAuto";
        public const string DefaultChartAntiAliasing = "Msaa4x";
        public static SharedUiOptions Current { get; private set; } = new SharedUiOptions();
        /// <summary>
        /// Message of the last failed Read or Save. Each call clears it first, so null after a call
        /// means that call succeeded or found no file.
        /// </summary>
        public static string LastError { get; private set; }

        public string Language { get; set; } = DefaultLanguage;
        public string ThemeFamily { get; set; } = ThemeService.DefaultFamily;
        public bool DarkTheme { get; set; }

        public string ChartRenderer { get; set; } = DefaultChartRenderer;
        public string ChartAntiAliasing { get; set; } = DefaultChartAntiAliasing;

        /// <summary>
        /// Resolves to the application base directory, then Settings, then AppSettings_Common.xml.
        /// Only Save creates the folder.
        /// </summary>
        public static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings", FileName); }
        }

        /// <summary>
        /// Shallow copy. Every member is a string or a bool, so setting properties on the copy
        /// leaves the original unchanged.
        /// </summary>
        public SharedUiOptions Clone() { return (SharedUiOptions)MemberwiseClone(); }

        public static void Load() { Current = Read(); }

        /// <summary>디스크의 값을 읽어 돌려준다. 적용하지 않으며, Load는 이 값을 현재 설정으로 삼는다</summary>
        public static SharedUiOptions Read()
        {
            LastError = null;
            string path = FilePath;
            try
            {
                // A missing file is not an error: defaults are returned and LastError stays null.
                if (!File.Exists(path)) return new SharedUiOptions();
                // Sharing ReadWrite and Delete lets the file be read while another handle has it
                // open. The reader rejects DTDs and has no resolver for external entities.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite | FileShare.Delete))
                using (var reader = XmlReader.Create(stream, new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                }))
                    return new XmlSerializer(typeof(SharedUiOptions)).Deserialize(reader) as SharedUiOptions
                        ?? new SharedUiOptions();
            }
            catch (Exception failure)
            {
                // Any open or parse failure falls back to defaults, so callers always get a usable
                // object.
                LastError = failure.Message;
                return new SharedUiOptions();
            }
        }

        public static bool Save(SharedUiOptions options)
        {
            if (options == null) throw new ArgumentNullException("options");
            // Current is replaced before writing, so it holds the new values even when the write
            // below fails and false is returned.
            Current = options;
            LastError = null;
            string path = FilePath;
            // Serializing into a sibling .tmp file first means a failed write leaves the existing
            // settings file as it was.
            string tempPath = path + ".tmp";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var stream = File.Create(tempPath))
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = "  "
                }))
                    new XmlSerializer(typeof(SharedUiOptions)).Serialize(writer, options);

                // File.Replace swaps the temp file over an existing target and keeps no backup.
                // File.Move is used when there is no target yet, because Replace needs one.
                if (File.Exists(path)) File.Replace(tempPath, path, null);
                else File.Move(tempPath, path);
                return true;
            }
            catch (Exception failure)
            {
                LastError = failure.Message;
                // The leftover temp file is removed on a best-effort basis. A failure here is
                // ignored so that LastError keeps the original message.
                try { if (File.Exists(tempPath)) File.Delete(tempPath); }
                catch (Exception) { }
                return false;
            }
        }
    }
}
