using System;
using System.IO;

namespace Tests
{
    /// <summary>A fresh folder per test, removed afterwards.</summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "scanner-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        /// <summary>The plainest configuration the device stand-in and SmcSimulationXml accept.</summary>
        public string Config(string mode, string extra = "")
        {
            var path = File("Config_" + mode + ".xml");
            System.IO.File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Configuration xmlns=\"SCANmotionControl\">\n  <GeneralConfig>\n" + extra +
                "    <SimulationConfig>\n      <SimulationMode>" + mode + "</SimulationMode>\n      <SimOutputFileDirectory>out</SimOutputFileDirectory>\n    </SimulationConfig>\n  </GeneralConfig>\n</Configuration>\n");
            return path;
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
