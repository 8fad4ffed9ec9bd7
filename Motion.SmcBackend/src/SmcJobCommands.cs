namespace Motion.SmcBackend
{
    using System;
    using System.Collections.Generic;

    /// <summary>What a <see cref="SmcJobCommand"/> is.</summary>
    public enum SmcJobCommandKind
    {
        SetMarkSpeed,
        SetJumpSpeed,
        Jump,
        JumpMinTime,
        Line,
        Arc,
        Wait,
        StartRawRecord,
        StopRecord,
        PlaybackModule,
        SetRotAndOffset,
        WaitLaserOn,
        WriteAnalog,
        SetLaserPulses,
    }

    /// <summary>
    /// One instruction in a device-neutral job before any device stringifies it.
    /// </summary>
    public struct SmcJobCommand
    {
        public SmcJobCommandKind Kind;

        /// <summary>
        /// A flat struct used by every kind; each kind reads only its own fields, and the rest stay
        /// at their defaults.
        /// </summary>
        public double X;
        public double Y;
        public double MidX;
        public double MidY;
        public double Speed;
        public double Seconds;
        /// <summary>
        /// The array reference is shared with the recording, not copied.
        /// </summary>
        public uint[] Signals;
        public bool RingBuffer;

        /// <summary>Radians, for <see cref="SmcJobCommandKind.SetRotAndOffset"/>.</summary>
        public double Angle;

        public string File;
        public double HalfPeriod;
        public double PulseLength;
        public int Channel;
        public double Value;

        /// <summary>The path this event belongs to, or <see cref="SmcJobCommands.NoPath"/> for shared setup/teardown.</summary>
        public int PathOrder;

        /// <summary>Which marking pass the geometry commands belong to.</summary>
        public int Pass;

        /// <summary>For diagnostics only, never parsed.</summary>
        public string Describe()
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            switch (this.Kind)
            {
                case SmcJobCommandKind.SetMarkSpeed:
                case SmcJobCommandKind.SetJumpSpeed:
                    // Jump speed and mark speed share one format because both carry only Speed.
                    return string.Format(culture, "{0:0.#} mm/s", this.Speed);

                case SmcJobCommandKind.Arc:
                    return string.Format(culture, "X {0:0.####} · Y {1:0.####} mm · mid ({2:0.###}, {3:0.###})", this.X, this.Y, this.MidX, this.MidY);

                case SmcJobCommandKind.JumpMinTime:
                    return string.Format(culture, "X {0:0.####} · Y {1:0.####} mm · {2:0.######} s", this.X, this.Y, this.Seconds);

                case SmcJobCommandKind.Wait:
                case SmcJobCommandKind.WaitLaserOn:
                    return string.Format(culture, "{0:0.######} s", this.Seconds);

                case SmcJobCommandKind.StartRawRecord:
                    return string.Format(culture, "{0} · {1:0.######} s{2}", string.Join(",", this.Signals ?? Array.Empty<uint>()), this.Seconds, this.RingBuffer ? " · ring" : string.Empty);

                case SmcJobCommandKind.StopRecord:
                    return string.Empty;

                case SmcJobCommandKind.SetRotAndOffset:
                    return string.Format(culture, "X {0:0.####} · Y {1:0.####} mm · {2:0.######} rad", this.X, this.Y, this.Angle);

                case SmcJobCommandKind.PlaybackModule:
                    return this.File ?? string.Empty;

                case SmcJobCommandKind.SetLaserPulses:
                    return string.Format(culture, "{0:0.###} µs · {1:0.###} µs", this.HalfPeriod * 1e6, this.PulseLength * 1e6);

                case SmcJobCommandKind.WriteAnalog:
                    return string.Format(culture, "ANALOG OUT {0} · {1:0.####}", this.Channel, this.Value);

                default:
                    // Jump and Line fall through to the coordinate form with no extra data.
                    return string.Format(culture, "X {0:0.####} · Y {1:0.####} mm", this.X, this.Y);
            }
        }

        /// <summary>What a device calls the function that executes this instruction, for diagnostics.</summary>
        public string FunctionName
        {
            get
            {
                switch (this.Kind)
                {
                    case SmcJobCommandKind.SetMarkSpeed:
                        return "slsc_job_set_mark_speed";
                    case SmcJobCommandKind.SetJumpSpeed:
                        return "slsc_job_set_jump_speed";
                    case SmcJobCommandKind.Jump:
                        return "slsc_job_jump";
                    case SmcJobCommandKind.JumpMinTime:
                        return "slsc_job_jump_min_time";
                    case SmcJobCommandKind.Line:
                        return "slsc_job_line";
                    case SmcJobCommandKind.Wait:
                        return "slsc_job_wait_with_laser_off";
                    case SmcJobCommandKind.StartRawRecord:
                        return "slsc_job_start_raw_record";
                    case SmcJobCommandKind.StopRecord:
                        return "slsc_job_stop_record";
                    case SmcJobCommandKind.SetRotAndOffset:
                        return "slsc_job_set_rot_and_offset_2d";
                    case SmcJobCommandKind.PlaybackModule:
                        return "slsc_job_playback_module";
                    case SmcJobCommandKind.WaitLaserOn:
                        return "slsc_job_wait_with_laser_on";
                    case SmcJobCommandKind.SetLaserPulses:
                        return "slsc_job_set_laser_pulses";
                    case SmcJobCommandKind.WriteAnalog:
                        return "slsc_job_write_analog_x";
                    // Arc is the only kind left for the default; a new kind added to the enum
                    // would also be named as an arc here.
                    default:
                        return "slsc_job_arc";
                }
            }
        }
    }

    /// <summary>
    /// A raw-signal capture wrapped around the commands it observes.
    /// </summary>
    public sealed class SmcRecording
    {
        /// <summary>What to sample, how often, and how much idle time to record either side.</summary>
        public SmcRecording(uint[] signals, double periodSeconds, bool ringBuffer, double marginSeconds)
        {
            // The signal array is kept by reference.
            this.Signals = signals;
            this.PeriodSeconds = periodSeconds;
            this.RingBuffer = ringBuffer;
            this.MarginSeconds = marginSeconds;
        }

        /// <summary>The signal identifiers documented for <c>slsc_job_start_raw_record</c>.</summary>
        public uint[] Signals { get; }

        public double PeriodSeconds { get; }

        public bool RingBuffer { get; }

        /// <summary>Idle time recorded either side of the job's own commands.</summary>
        public double MarginSeconds { get; }
    }

    /// <summary>
    /// Pure transformations of a device-neutral command stream.
    /// </summary>
    public static class SmcJobCommands
    {
        /// <summary>The wait placed between back-to-back jumps.</summary>
        public const double SeparatorSeconds = 0.00001;

        /// <summary>For events that aren't one document path: setup/teardown, recording waits.</summary>
        public const int NoPath = -1;

        /// <summary>
        /// Inserts a <see cref="SeparatorSeconds"/> wait before a jump that directly
        /// follows another jump.
        ///
        /// <para>A line, an arc, a module playback or a wait of positive length between
        /// two jumps separates them already, and no wait is inserted.</para>
        /// </summary>
        public static IReadOnlyList<SmcJobCommand> SeparateJumps(IReadOnlyList<SmcJobCommand> commands)
        {
            if (commands is null)
            {
                return Array.Empty<SmcJobCommand>();
            }

            // The extra capacity of 4 only presizes the list; any number of waits may still be
            // added.
            var separated = new List<SmcJobCommand>(commands.Count + 4);
            var previousWasJump = false;
            foreach (var command in commands)
            {
                switch (command.Kind)
                {
                    case SmcJobCommandKind.Jump:
                    case SmcJobCommandKind.JumpMinTime:
                        if (previousWasJump)
                        {
                            // The wait takes the path and pass of the jump it comes before.
                            separated.Add(new SmcJobCommand { Kind = SmcJobCommandKind.Wait, Seconds = SeparatorSeconds, PathOrder = command.PathOrder, Pass = command.Pass });
                        }

                        previousWasJump = true;
                        break;

                    case SmcJobCommandKind.Line:
                    case SmcJobCommandKind.Arc:
                    // Kinds not listed, such as speed, pulse and analog writes, leave the flag
                    // alone, so two jumps with a speed change between them still get a wait.
                    case SmcJobCommandKind.PlaybackModule:
                        previousWasJump = false;
                        break;

                    case SmcJobCommandKind.Wait:
                    case SmcJobCommandKind.WaitLaserOn:
                        // A zero-length wait does not count as separation.
                        if (command.Seconds > 0d)
                        {
                            previousWasJump = false;
                        }

                        break;
                }

                separated.Add(command);
            }

            return separated;
        }

        /// <summary>
        /// Brackets a command stream with a recording start and stop, or returns it untouched.
        ///
        /// <para>A positive margin adds a wait of that length after the start and before the stop.</para>
        /// </summary>
        public static IReadOnlyList<SmcJobCommand> WithRecording(IReadOnlyList<SmcJobCommand> commands, SmcRecording recording)
        {
            if (recording is null)
            {
                // The same list instance is returned, null included.
                return commands;
            }

            var bracketed = new List<SmcJobCommand>((commands?.Count ?? 0) + 4);
            bracketed.Add(new SmcJobCommand
            {
                Kind = SmcJobCommandKind.StartRawRecord,
                Signals = recording.Signals,
                Seconds = recording.PeriodSeconds,
                RingBuffer = recording.RingBuffer,
                PathOrder = NoPath,
            });

            // The start and end margins are always added together, so the capture stays symmetric.
            if (recording.MarginSeconds > 0d)
            {
                bracketed.Add(new SmcJobCommand { Kind = SmcJobCommandKind.Wait, Seconds = recording.MarginSeconds, PathOrder = NoPath });
            }

            if (commands is not null)
            {
                bracketed.AddRange(commands);
            }

            if (recording.MarginSeconds > 0d)
            {
                bracketed.Add(new SmcJobCommand { Kind = SmcJobCommandKind.Wait, Seconds = recording.MarginSeconds, PathOrder = NoPath });
            }

            bracketed.Add(new SmcJobCommand { Kind = SmcJobCommandKind.StopRecord, PathOrder = NoPath });
            return bracketed;
        }

        /// <summary>
        /// A command stream ready to send: the optional record bracket, then the
        /// separation of back-to-back jumps.
        /// </summary>
        public static IReadOnlyList<SmcJobCommand> ForSending(IReadOnlyList<SmcJobCommand> commands, SmcRecording recording)
        {
            // Recording comes first so its margin waits are there when separation runs, and
            // separation then covers every jump sent.
            return SmcJobCommands.SeparateJumps(SmcJobCommands.WithRecording(commands, recording));
        }
    }
}
