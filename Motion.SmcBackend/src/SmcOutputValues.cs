/*
 * Holds two ushort outputs and two analog outputs plus an error text, all fixed at construction.
 */
namespace Motion.SmcBackend
{
    public sealed class SmcOutputValues
    {
        public SmcOutputValues(ushort? ext1, ushort? ext2, double? analog1, double? analog2, string error)
        {
            Ext1 = ext1;
            Ext2 = ext2;
            Analog1 = analog1;
            Analog2 = analog2;
            // A null error becomes an empty string, while the four output values keep null as
            // given.
            Error = error ?? string.Empty;
        }

        public ushort? Ext1 { get; }
        public ushort? Ext2 { get; }
        public double? Analog1 { get; }
        public double? Analog2 { get; }
        public string Error { get; }
    }
}
