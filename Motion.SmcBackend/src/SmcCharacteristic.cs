/*
 * Pairs a name with a possibly absent number and an error text, all fixed at construction.
 */
namespace Motion.SmcBackend
{
    public sealed class SmcCharacteristic
    {
        public SmcCharacteristic(string name, double? value, string error)
        {
            // Value keeps null as given, but a null name or error becomes an empty string.
            Name = name ?? string.Empty;
            Value = value;
            Error = error ?? string.Empty;
        }

        public string Name { get; }
        public double? Value { get; }
        public string Error { get; }
    }
}
