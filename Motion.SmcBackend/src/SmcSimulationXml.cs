using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Motion.SmcBackend
{
    /// <summary>XML preparation failure.</summary>
    public enum SmcSimulationXmlFault
    {
        /// <summary>Missing `GeneralConfig` element.</summary>
        NoGeneralConfig,

        /// <summary>The correction file is found neither where the XML points nor in the fallback folders.</summary>
        NoCorrection,
    }

    /// <summary>Failure → do not start the simulation. <see cref="Argument"/> = path or name.</summary>
    public sealed class SmcSimulationXmlException : Exception
    {
        public SmcSimulationXmlException(SmcSimulationXmlFault fault, string argument)
            : base(fault + ": " + argument)
        {
            Fault = fault;
            Argument = argument ?? string.Empty;
        }

        public SmcSimulationXmlFault Fault { get; }

        public string Argument { get; }
    }

    /// <summary>Writes a simulation copy of a configuration XML.</summary>
    /// <remarks>
    /// The copy carries the suffix `_Simulation` and is written to the simulation folder;
    /// the source file stays unchanged.
    /// </remarks>
    public static class SmcSimulationXml
    {
        public const string Suffix = "_Simulation";
        const string BaseMacro = "[BaseDirectoryPath]";

        static readonly XNamespace Cfg = "SCANmotionControl";

        /// <summary>Path of the simulation copy of <paramref name="source"/> in the simulation folder.</summary>
        public static string PathFor(string source, string simulationFolder)
        {
            return Path.Combine(Path.GetFullPath(simulationFolder), Path.GetFileNameWithoutExtension(Path.GetFullPath(source)) + Suffix + ".xml");
        }

        /// <summary>Writes the simulation configuration file and returns its path (see <see cref="PathFor"/>).</summary>
        public static string Write(string source, string simulationFolder, string runFolder, bool warningOnly, out IReadOnlyList<string> changes)
        {
            var list = new List<string>();
            changes = list;

            var doc = XDocument.Load(source, LoadOptions.PreserveWhitespace);
            var general = doc.Root?.Element(Cfg + "GeneralConfig");

            if (general == null)
            {
                throw new SmcSimulationXmlException(SmcSimulationXmlFault.NoGeneralConfig, source);
            }

            var sourceDir = Path.GetDirectoryName(Path.GetFullPath(source)) ?? string.Empty;

            // Base for the [BaseDirectoryPath] macro, pinned because the copy lives in another folder.
            var baseDir = PinBaseDirectory(doc, general, sourceDir, list);

            // Relative paths are made absolute: the file moves to another folder.
            foreach (var element in doc.Descendants(Cfg + "ProgramFileDirectory"))
            {
                Absolutize(element, sourceDir, list);
            }

            var simulation = general.Element(Cfg + "SimulationConfig");

            if (simulation == null)
            {
                simulation = new XElement(Cfg + "SimulationConfig");
                general.Add(simulation);
            }

            // The old value, or "-" if it is absent, is recorded in the change list before it is
            // overwritten.
            list.Add("SimulationMode " + ValueOf(simulation, "SimulationMode") + " → Simulation");
            SetChild(simulation, Cfg + "SimulationMode", "Simulation");

            // Output goes to the run folder, written with a trailing separator.
            SetChild(simulation, Cfg + "SimOutputFileDirectory", runFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            SetChild(simulation, Cfg + "BinaryOutput", "false");
            SetChild(simulation, Cfg + "DisableFileOutput", "false");

            // WarningOnly: dynamic violations are reported as warnings.
            if (warningOnly)
            {
                list.Add("DynamicViolationReaction " + ValueOf(general, "DynamicViolationReaction") + " → WarningOnly");
                SetChild(general, Cfg + "DynamicViolationReaction", "WarningOnly");
            }

            var log = general.Element(Cfg + "LogConfig");

            if (log != null)
            {
                // The log file goes to the run folder.
                var logFolder = Path.Combine(runFolder, "Log");
                Directory.CreateDirectory(logFolder);
                SetChild(log, Cfg + "LogfilePath", Path.Combine(logFolder, "Log.txt"));
            }

            foreach (var element in doc.Descendants(Cfg + "CorrectionFilePath"))
            {
                var path = element.Value.Trim();

                if (path.Length == 0)
                {
                    continue;
                }

                // The file exists where the XML points, with the macro resolved.
                if (File.Exists(Resolve(path, sourceDir, baseDir)))
                {
                    if (!HasMacro(path))
                    {
                        // Values with the macro stay machine-independent.
                        Absolutize(element, sourceDir, list);
                    }

                    continue;
                }

                // Otherwise look for the file by name in the fallback folders, in order.
                var chosen = CorrectionFolders(sourceDir)
                    .Select(folder => Path.Combine(folder, Path.GetFileName(path.Replace(BaseMacro, string.Empty))))
                    .FirstOrDefault(File.Exists);

                if (chosen == null)
                {
                    throw new SmcSimulationXmlException(SmcSimulationXmlFault.NoCorrection, path);
                }

                list.Add("CorrectionFilePath " + path + " → " + chosen);
                element.Value = chosen;
            }

            Directory.CreateDirectory(simulationFolder);

            var written = PathFor(source, simulationFolder);
            // An existing copy at the same path is overwritten.
            doc.Save(written);
            return written;
        }

        /// <summary>Returns the base folder for the macro.</summary>
        /// <remarks>An existing `BaseDirectoryPath` is made absolute. Otherwise it is added with <paramref name="sourceDir"/>
        /// only when some value uses the macro.</remarks>
        static string PinBaseDirectory(XDocument doc, XElement general, string sourceDir, List<string> list)
        {
            var baseDirectory = general.Element(Cfg + "BaseDirectoryPath");

            if (baseDirectory != null)
            {
                Absolutize(baseDirectory, sourceDir, list);
                // The returned base is the value after Absolutize, so relative base paths resolve
                // against the source folder.
                return baseDirectory.Value.Trim();
            }

            // Looks only at leaf elements, and the match is case-sensitive, unlike HasMacro.
            bool usesMacro = doc.Descendants().Any(x => !x.HasElements && x.Value.Contains(BaseMacro));

            if (!usesMacro)
            {
                return sourceDir;
            }

            // Added as the first child of GeneralConfig.
            general.AddFirst(new XElement(Cfg + "BaseDirectoryPath", sourceDir));
            list.Add("BaseDirectoryPath - → " + sourceDir);
            return sourceDir;
        }

        /// <summary>Makes a relative value absolute against the source folder; empty, rooted and macro values stay.</summary>
        static void Absolutize(XElement e, string sourceDir, List<string> list)
        {
            var path = e.Value.Trim();

            if (path.Length == 0 || HasMacro(path) || Path.IsPathRooted(path))
            {
                return;
            }

            var absolute = Path.GetFullPath(Path.Combine(sourceDir, path));
            list.Add(e.Name.LocalName + " " + path + " → " + absolute);
            e.Value = absolute;
        }

        static string Resolve(string path, string sourceDir, string baseDir)
        {
            var rooted = path.Replace(BaseMacro, baseDir);
            return Path.IsPathRooted(rooted) ? rooted : Path.Combine(sourceDir, rooted);
        }

        static bool HasMacro(string path)
        {
            return path.IndexOf(BaseMacro, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Fallback folders for correction files, in search order.</summary>
        static IEnumerable<string> CorrectionFolders(string sourceDir)
        {
            var exe = AppDomain.CurrentDomain.BaseDirectory;
            yield return sourceDir;
            yield return Path.Combine(sourceDir, "CorrectionFiles");
            yield return Path.Combine(exe, "CorrectionFiles");
            // Resolves a Platform folder that sits beside the executable's folder.
            yield return Path.GetFullPath(Path.Combine(exe, "..", "Platform", "CorrectionFiles"));
        }

        static string ValueOf(XElement parent, string name)
        {
            return parent.Element(Cfg + name)?.Value ?? "-";
        }

        static void SetChild(XElement parent, XName name, string value)
        {
            var element = parent.Element(name);

            if (element == null)
            {
                parent.Add(new XElement(name, value));
            }
            else
            {
                element.Value = value;
            }
        }
    }
}
