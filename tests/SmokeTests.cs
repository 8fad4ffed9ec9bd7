using Motion.SmcBackend;
using Xunit;
namespace Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Opens()
        {
            using var dir = new TempFolder();
            var r = SmcInstance.Open(dir.Config("Hardware"), out var inst);
            Assert.True(r.Success, r.ToString());
            Assert.Equal("Hardware", inst.Identity.Simulation);
            Assert.Equal(new[] { "X", "Y" }, inst.Identity.Axes);
            inst.ReadState(out var st);
            Assert.Equal(SmcExec.Idle, st.Exec);
            inst.Close();
        }
    }
}
