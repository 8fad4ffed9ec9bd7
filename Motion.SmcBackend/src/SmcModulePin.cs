namespace Motion.SmcBackend
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// The start position and the job id word of a job module, pinned so that they
    /// can be reached by address for as long as this object lives.
    ///
    /// <para><c>GCHandle.Alloc</c> with <see cref="GCHandleType.Pinned"/> keeps both
    /// objects in place until <see cref="Dispose"/> frees the handles.</para>
    /// </summary>
    internal sealed class SmcModulePin : IDisposable
    {
        private GCHandle _startPin;
        private GCHandle _boxPin;
        private int _disposed;

        internal SmcModulePin(double startX, double startY)
        {
            this.Start = new[] { startX, startY, 0d };
            this.Box = new JobIdBox();

            // Pinning fails for objects holding references; the array of doubles and the
            // sequential box of plain integers both qualify.
            this._startPin = GCHandle.Alloc(this.Start, GCHandleType.Pinned);
            this._boxPin = GCHandle.Alloc(this.Box, GCHandleType.Pinned);
        }

        internal double[] Start { get; }

        internal JobIdBox Box { get; }

        internal uint JobId => this.Box.Id;

        public void Dispose()
        {
            // Exchange makes a second or concurrent Dispose a no-op, so a handle is never freed
            // twice.
            if (Interlocked.Exchange(ref this._disposed, 1) != 0)
            {
                return;
            }

            // IsAllocated guards against a handle that was never allocated, for example when the
            // second Alloc threw.
            if (this._startPin.IsAllocated) this._startPin.Free();
            if (this._boxPin.IsAllocated) this._boxPin.Free();
        }

        /// <summary>
        /// The id word's own object: the id followed by a spare tail of 12 bytes,
        /// 16 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal sealed class JobIdBox
        {
            /// <summary>
            /// Sequential layout keeps Id at offset 0, so the box's pinned address is also the
            /// address of the id word.
            /// </summary>
            public uint Id;
            public uint Spare;
            public ulong Guard;
        }
    }
}
