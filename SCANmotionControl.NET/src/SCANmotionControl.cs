/// <summary>
/// Exposes a native motion-control library to .NET as a flat set of static methods, each making
/// exactly one call into SCANmotionControlPINVOKE and, apart from
/// slsc_cfg_get_scanmotioncontrol_version, handing back the native uint status unchanged. The class
/// has no fields, so all state lives behind the uint Handle values: slsc_cfg_initialize_from_file
/// and slsc_cfg_initialize_copy produce one through an out parameter, and the other handle-based
/// methods take one in. Enum arguments are cast to int on the way in, wrapper objects cross as
/// getCPtr pointers, and arrays and counts pass through unchecked. Only some methods test
/// SWIGPendingException after the call and rethrow it.
/// </summary>
public class SCANmotionControl {
  /// <summary>
  /// Passes only the native pointer of internal_CALLBACK, obtained through JobCallback.getCPtr.
  /// This method stores no reference to the callback object, so keeping it reachable for as long as
  /// the native side may use it is left to the caller.
  /// </summary>
  public static uint slsc_cfg_register_callback_job_calculated(uint Handle, JobCallback internal_CALLBACK) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_register_callback_job_calculated(Handle, JobCallback.getCPtr(internal_CALLBACK));
    // The pending-exception test runs after ret is captured, so when an exception is pending the
    // status is dropped and the exception is thrown instead of being returned.
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Same registration pattern as the job-calculated callback, but it takes an ExecTimeCallback.
  /// Only its getCPtr pointer crosses the boundary and no managed reference is held here.
  /// </summary>
  public static uint slsc_cfg_register_callback_job_finished_executing(uint Handle, ExecTimeCallback internal_CALLBACK) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_register_callback_job_finished_executing(Handle, ExecTimeCallback.getCPtr(internal_CALLBACK));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Registers a LoadProgressCallback the same way. The uint result reports the registration
  /// status, and a pending exception replaces that result.
  /// </summary>
  public static uint slsc_cfg_register_callback_job_progress_rtc_buffer(uint Handle, LoadProgressCallback internal_CALLBACK) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_register_callback_job_progress_rtc_buffer(Handle, LoadProgressCallback.getCPtr(internal_CALLBACK));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes the same JobCallback type as slsc_cfg_register_callback_job_calculated, so one callback
  /// object can be passed to both registrations. Each call forwards only that object's native
  /// pointer.
  /// </summary>
  public static uint slsc_cfg_register_callback_job_ready(uint Handle, JobCallback internal_CALLBACK) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_register_callback_job_ready(Handle, JobCallback.getCPtr(internal_CALLBACK));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// ErrorCode and ErrorMsg are filled directly by the PINVOKE declaration, and the message comes
  /// back as a managed string, so no buffer or size is needed. ErrorNr is forwarded without any
  /// bounds check against slsc_ctrl_get_error_count.
  /// </summary>
  public static uint slsc_ctrl_get_error(uint Handle, uint ErrorNr, out ulong ErrorCode, out string ErrorMsg) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_error(Handle, ErrorNr, out ErrorCode, out ErrorMsg);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Level is received already typed as slsc_EventLevel, with no int cast, because the PINVOKE
  /// declaration has the enum out parameter itself. EventNr is forwarded unchecked, as ErrorNr is
  /// in slsc_ctrl_get_error.
  /// </summary>
  public static uint slsc_ctrl_get_event(uint Handle, uint EventNr, out slsc_EventLevel Level, out ulong ErrorCode, out string EventMsg) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_event(Handle, EventNr, out Level, out ErrorCode, out EventMsg);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// JobID is forwarded unchecked. slsc_job_begin, slsc_job_begin_absolute and
  /// slsc_job_begin_module are the methods here that hand out a JobID. The file name returns as a
  /// managed string through the out parameter.
  /// </summary>
  public static uint slsc_ctrl_get_simulation_filename(uint Handle, uint JobID, out string SimulationFileName) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_simulation_filename(Handle, JobID, out SimulationFileName);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Out-string overload, routed to the __SWIG_0 native entry. Unlike the StringBuilder overload it
  /// needs no Size argument, and it also checks for a pending exception, which that overload does
  /// not.
  /// </summary>
  public static uint slsc_cfg_get_current_kinematic(uint Handle, out string KinematicName) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_current_kinematic__SWIG_0(Handle, out KinematicName);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// All kinematic names come back in the single KinematicNames string. Any splitting into
  /// individual names is left to the caller, because nothing here parses it.
  /// </summary>
  public static uint slsc_cfg_get_kinematic_names(uint Handle, out string KinematicNames) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_kinematic_names(Handle, out KinematicNames);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes no kinematic name, so the answer depends on what is selected on Handle.
  /// slsc_cfg_get_axis_names_from_kinematic asks about an explicitly named kinematic instead.
  /// </summary>
  public static uint slsc_cfg_get_current_axis_names(uint Handle, out string AxisNames) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_current_axis_names(Handle, out AxisNames);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// KinematicName is marshalled as a string by the PINVOKE declaration and is not validated here.
  /// An unknown name can surface only through ret or a pending exception.
  /// </summary>
  public static uint slsc_cfg_get_axis_names_from_kinematic(uint Handle, string KinematicName, out string AxisNames) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_axis_names_from_kinematic(Handle, KinematicName, out AxisNames);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Mirrors slsc_cfg_get_axis_names_from_kinematic but returns transformation names. The result
  /// again arrives as one string through the out parameter.
  /// </summary>
  public static uint slsc_cfg_get_trafo_names_from_kinematic(uint Handle, string KinematicName, out string TrafoNames) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_trafo_names_from_kinematic(Handle, KinematicName, out TrafoNames);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// MultiParaChannels crosses only as the native pointer from getCPtr, and no managed reference to
  /// it is kept. Target is handed over as the raw array, with no length check.
  /// </summary>
  public static uint slsc_job_multi_para_line(uint Handle, double[] Target, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_multi_para_line(Handle, Target, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Arc form of the multi-channel move: Mid and Target are separate raw arrays, and the channel
  /// object is passed by native pointer, as in slsc_job_multi_para_line.
  /// </summary>
  public static uint slsc_job_multi_para_arc(uint Handle, double[] Mid, double[] Target, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_multi_para_arc(Handle, Mid, Target, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Center and Revolutions describe the circle. Revolutions is a double forwarded as is, so
  /// fractional values reach the native side unchanged.
  /// </summary>
  public static uint slsc_job_multi_para_circle(uint Handle, double[] Center, double Revolutions, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_multi_para_circle(Handle, Center, Revolutions, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Two center arrays, CenterStart and CenterTarget, plus Revolutions are forwarded. As with the
  /// other multi-channel calls, only the getCPtr pointer of MultiParaChannels crosses.
  /// </summary>
  public static uint slsc_job_multi_para_helix(uint Handle, double[] CenterStart, double[] CenterTarget, double Revolutions, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_multi_para_helix(Handle, CenterStart, CenterTarget, Revolutions, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// NSwitches is forwarded as given and never compared with LaserSwitches.Length. For example, a
  /// 4-element LaserSwitches array is sent with whatever count the caller passes, so keeping the
  /// two consistent is the caller's job.
  /// </summary>
  public static uint slsc_job_multi_para_dashed_line(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_multi_para_dashed_line(Handle, Target, NSwitches, LaserSwitches, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Combines the arc geometry of slsc_job_multi_para_arc with the unchecked NSwitches and
  /// LaserSwitches pair of the dashed line.
  /// </summary>
  public static uint slsc_job_multi_para_dashed_arc(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_multi_para_dashed_arc(Handle, Mid, Target, NSwitches, LaserSwitches, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Dashed circle with channel data: Revolutions, NSwitches and LaserSwitches are forwarded
  /// exactly as given.
  /// </summary>
  public static uint slsc_job_multi_para_dashed_circle(uint Handle, double[] Center, double Revolutions, uint NSwitches, double[] LaserSwitches, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_multi_para_dashed_circle(Handle, Center, Revolutions, NSwitches, LaserSwitches, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// NumSignals travels next to Signals without being derived from Signals.Length. Recording 3
  /// signals therefore means passing a 3-element array and 3. Settings crosses as its getCPtr
  /// pointer.
  /// </summary>
  public static uint slsc_job_start_raw_record(uint Handle, slsc_RecordingSettings Settings, slsc_RawRtcSignal[] Signals, uint NumSignals) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_start_raw_record(Handle, slsc_RecordingSettings.getCPtr(Settings), Signals, NumSignals);
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Hands Handle to the native delete and returns its status. The class keeps no table of handles,
  /// so nothing here stops later calls from passing the same value again.
  /// </summary>
  public static uint slsc_cfg_delete(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_delete(Handle);
    return ret;
  }

  /// <summary>
  /// No pending-exception check is made here, so the uint status is the only failure signal. State
  /// is filled directly as slsc_OperationStatus by the PINVOKE declaration.
  /// </summary>
  public static uint slsc_cfg_get_operation_status(uint Handle, out slsc_OperationStatus State) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_operation_status(Handle, out State);
    return ret;
  }

  /// <summary>
  /// This getter and slsc_cfg_set_laser_pre_trigger_time form a pair that reads and writes one
  /// double on the configuration behind Handle.
  /// </summary>
  public static uint slsc_cfg_get_laser_pre_trigger_time(uint Handle, out double PreTriggerTime) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_laser_pre_trigger_time(Handle, out PreTriggerTime);
    return ret;
  }

  /// <summary>
  /// PreTriggerTime is forwarded without range checks. Any rejection comes back only through the
  /// returned status.
  /// </summary>
  public static uint slsc_cfg_set_laser_pre_trigger_time(uint Handle, double PreTriggerTime) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_laser_pre_trigger_time(Handle, PreTriggerTime);
    return ret;
  }

  /// <summary>
  /// Reads the switch offset time through the out double. The method makes no pending-exception
  /// check.
  /// </summary>
  public static uint slsc_cfg_get_laser_switch_offset_time(uint Handle, out double SwitchOffsetTime) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_laser_switch_offset_time(Handle, out SwitchOffsetTime);
    return ret;
  }

  /// <summary>
  /// The counterpart setter forwards SwitchOffsetTime unchanged. Validation, if any, is left to the
  /// native side.
  /// </summary>
  public static uint slsc_cfg_set_laser_switch_offset_time(uint Handle, double SwitchOffsetTime) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_laser_switch_offset_time(Handle, SwitchOffsetTime);
    return ret;
  }

  /// <summary>
  /// Getter for the minimum off time. It pairs with slsc_cfg_set_laser_min_off_time below.
  /// </summary>
  public static uint slsc_cfg_get_laser_min_off_time(uint Handle, out double MinOffTime) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_laser_min_off_time(Handle, out MinOffTime);
    return ret;
  }

  /// <summary>
  /// MinOffTime is forwarded as given, with no clamping or sign check here.
  /// </summary>
  public static uint slsc_cfg_set_laser_min_off_time(uint Handle, double MinOffTime) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_laser_min_off_time(Handle, MinOffTime);
    return ret;
  }

  /// <summary>
  /// Reads the configuration-level jump speed. slsc_job_set_jump_speed calls a different native
  /// entry with the same Handle.
  /// </summary>
  public static uint slsc_cfg_get_jump_speed(uint Handle, out double JumpSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_jump_speed(Handle, out JumpSpeed);
    return ret;
  }

  /// <summary>
  /// Sets the configuration-level value through slsc_cfg_set_jump_speed. The job-level setter
  /// further down is a separate native call, and no link between the two is made here.
  /// </summary>
  public static uint slsc_cfg_set_jump_speed(uint Handle, double JumpSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_jump_speed(Handle, JumpSpeed);
    return ret;
  }

  /// <summary>
  /// Configuration-level mark-speed getter. Its job-level counterpart is slsc_job_set_mark_speed.
  /// </summary>
  public static uint slsc_cfg_get_mark_speed(uint Handle, out double MarkSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_mark_speed(Handle, out MarkSpeed);
    return ret;
  }

  /// <summary>
  /// MarkSpeed is forwarded unchanged. This wrapper does not compare it with the value set through
  /// slsc_cfg_set_min_mark_speed.
  /// </summary>
  public static uint slsc_cfg_set_mark_speed(uint Handle, double MarkSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_mark_speed(Handle, MarkSpeed);
    return ret;
  }

  /// <summary>
  /// Reads the minimum mark speed. The matching setter, slsc_cfg_set_min_mark_speed, appears after
  /// the StringBuilder overload.
  /// </summary>
  public static uint slsc_cfg_get_min_mark_speed(uint Handle, out double MinMarkSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_min_mark_speed(Handle, out MinMarkSpeed);
    return ret;
  }

  /// <summary>
  /// Caller-buffer overload that maps to the __SWIG_1 native entry, which writes the name into
  /// KinematicName. Size is passed as given and not derived from KinematicName's capacity.
  /// </summary>
  public static uint slsc_cfg_get_current_kinematic(uint Handle, System.Text.StringBuilder KinematicName, uint Size) {
    // No pending-exception check follows this call, unlike the out-string overload, so the status
    // is the only failure signal.
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_current_kinematic__SWIG_1(Handle, KinematicName, Size);
    return ret;
  }

  public static uint slsc_cfg_get_positions_size(uint Handle, slsc_TransformationStep TrafoStep, out uint PosSize) {
    // TrafoStep is cast to its int value, the same conversion slsc_ctrl_get_positions applies to
    // its own TrafoStep, so one enum member reaches both native calls as the same number.
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_positions_size(Handle, (int)TrafoStep, out PosSize);
    return ret;
  }

  /// <summary>
  /// Setter paired with slsc_cfg_get_min_mark_speed. The value is forwarded without checks.
  /// </summary>
  public static uint slsc_cfg_set_min_mark_speed(uint Handle, double MinMarkSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_min_mark_speed(Handle, MinMarkSpeed);
    return ret;
  }

  /// <summary>
  /// Corner tolerance read at configuration level. slsc_job_set_corner_tolerance is a separate
  /// job-level entry.
  /// </summary>
  public static uint slsc_cfg_get_corner_tolerance(uint Handle, out double CornerTolerance) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_corner_tolerance(Handle, out CornerTolerance);
    return ret;
  }

  /// <summary>
  /// CornerTolerance is forwarded as given. A negative or zero value is passed on as is.
  /// </summary>
  public static uint slsc_cfg_set_corner_tolerance(uint Handle, double CornerTolerance) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_corner_tolerance(Handle, CornerTolerance);
    return ret;
  }

  /// <summary>
  /// Line tolerance getter. It pairs with slsc_cfg_set_line_tolerance.
  /// </summary>
  public static uint slsc_cfg_get_line_tolerance(uint Handle, out double LineTolerance) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_line_tolerance(Handle, out LineTolerance);
    return ret;
  }

  /// <summary>
  /// Forwards LineTolerance unchanged. Its job-level counterpart is slsc_job_set_line_tolerance.
  /// </summary>
  public static uint slsc_cfg_set_line_tolerance(uint Handle, double LineTolerance) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_line_tolerance(Handle, LineTolerance);
    return ret;
  }

  /// <summary>
  /// BlendMode arrives already typed as slsc_BlendModes, while the setter casts its argument to
  /// int. A mode that is set and then read back therefore crosses the boundary as the same
  /// underlying number.
  /// </summary>
  public static uint slsc_cfg_get_blend_mode(uint Handle, out slsc_BlendModes BlendMode) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_blend_mode(Handle, out BlendMode);
    return ret;
  }

  /// <summary>
  /// The enum is cast to int, so for example a member whose underlying value is 2 reaches native
  /// code as the int 2. Undefined enum values are not filtered here.
  /// </summary>
  public static uint slsc_cfg_set_blend_mode(uint Handle, slsc_BlendModes BlendMode) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_blend_mode(Handle, (int)BlendMode);
    return ret;
  }

  /// <summary>
  /// Handle is an out parameter here, so a new handle value is produced rather than consumed.
  /// OriginalHandle is passed in as the source.
  /// </summary>
  public static uint slsc_cfg_initialize_copy(out uint Handle, uint OriginalHandle) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_initialize_copy(out Handle, OriginalHandle);
    return ret;
  }

  /// <summary>
  /// One of the entry points that yields a Handle, from XmlConfigFileName. When ret reports
  /// failure, this wrapper does nothing to reset or check the out Handle value.
  /// </summary>
  public static uint slsc_cfg_initialize_from_file(out uint Handle, string XmlConfigFileName) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_initialize_from_file(out Handle, XmlConfigFileName);
    return ret;
  }

  /// <summary>
  /// Takes an existing Handle and returns no new one. It differs from
  /// slsc_cfg_reinitialize_from_file only in taking no file name.
  /// </summary>
  public static uint slsc_cfg_reinitialize(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_reinitialize(Handle);
    return ret;
  }

  /// <summary>
  /// Reuses the existing Handle and supplies XmlConfigFileName. No out handle is produced, unlike
  /// slsc_cfg_initialize_from_file.
  /// </summary>
  public static uint slsc_cfg_reinitialize_from_file(uint Handle, string XmlConfigFileName) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_reinitialize_from_file(Handle, XmlConfigFileName);
    return ret;
  }

  /// <summary>
  /// Forwards only Handle. The wrapper does not check whether a stop was actually issued through
  /// slsc_ctrl_stop or slsc_ctrl_stop_controlled.
  /// </summary>
  public static uint slsc_cfg_reset_after_stop(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_reset_after_stop(Handle);
    return ret;
  }

  /// <summary>
  /// KinematicName is sent as a string. Calls that read the current kinematic or current axis names
  /// take no name and depend on this selection.
  /// </summary>
  public static uint slsc_cfg_select_kinematic(uint Handle, string KinematicName) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_select_kinematic(Handle, KinematicName);
    return ret;
  }

  /// <summary>
  /// Argument order is Handle1, Handle2, KinematicName1, KinematicName2, not handle-name pairs, so
  /// swapping the middle arguments compiles but sends different values. Both handles reach a single
  /// native call.
  /// </summary>
  public static uint slsc_cfg_multi_select_kinematic(uint Handle1, uint Handle2, string KinematicName1, string KinematicName2) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_multi_select_kinematic(Handle1, Handle2, KinematicName1, KinematicName2);
    return ret;
  }

  /// <summary>
  /// Index is forwarded unchecked. slsc_ctrl_reload_correction_file takes an index of the same uint
  /// type.
  /// </summary>
  public static uint slsc_cfg_select_active_correction_file(uint Handle, uint Index) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_select_active_correction_file(Handle, Index);
    return ret;
  }

  /// <summary>
  /// Direction is a plain int, not an enum, so it is passed without a cast. The job-level variant
  /// takes the same two arguments.
  /// </summary>
  public static uint slsc_cfg_set_contour_dependent_speed_control_2d(uint Handle, int Direction, double SpotRadius) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_contour_dependent_speed_control_2d(Handle, Direction, SpotRadius);
    return ret;
  }

  /// <summary>
  /// NrOfPoints is forwarded as given and is not taken from the Length of X, Y or
  /// CorrectionFactors. The three arrays and the count must be kept consistent by the caller.
  /// </summary>
  public static uint slsc_cfg_set_laser_field_correction(uint Handle, uint ActiveChannelIndex, double[] X, double[] Y, double[] CorrectionFactors, uint NrOfPoints) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_laser_field_correction(Handle, ActiveChannelIndex, X, Y, CorrectionFactors, NrOfPoints);
    return ret;
  }

  /// <summary>
  /// SelectedDoF is cast to int. FilterBandwidthHz goes through as a double without any range
  /// check.
  /// </summary>
  public static uint slsc_cfg_set_bandwidth(uint Handle, slsc_PlanningDoF SelectedDoF, double FilterBandwidthHz) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_bandwidth(Handle, (int)SelectedDoF, FilterBandwidthHz);
    return ret;
  }

  /// <summary>
  /// HeuristicIndex is forwarded as is. There is no getter for it in this class.
  /// </summary>
  public static uint slsc_cfg_select_heuristic(uint Handle, uint HeuristicIndex) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_select_heuristic(Handle, HeuristicIndex);
    return ret;
  }

  /// <summary>
  /// Matrix and Offset are raw arrays. Whatever element counts the native side expects are not
  /// enforced here.
  /// </summary>
  public static uint slsc_cfg_set_matrix_and_offset(uint Handle, double[] Matrix, double[] Offset) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_matrix_and_offset(Handle, Matrix, Offset);
    return ret;
  }

  /// <summary>
  /// Differs from slsc_cfg_set_matrix_and_offset by also naming a TrafoSequenceName, which is
  /// marshalled as a string.
  /// </summary>
  public static uint slsc_cfg_set_part_displacement(uint Handle, string TrafoSequenceName, double[] Matrix, double[] Offset) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_part_displacement(Handle, TrafoSequenceName, Matrix, Offset);
    return ret;
  }

  /// <summary>
  /// NrOfPoints is independent of the array lengths, as in slsc_cfg_set_laser_field_correction.
  /// TrafoSequenceName again selects by name.
  /// </summary>
  public static uint slsc_cfg_set_surface_correction(uint Handle, string TrafoSequenceName, double[] X, double[] Y, double[] ZCorrection, uint NrOfPoints) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_surface_correction(Handle, TrafoSequenceName, X, Y, ZCorrection, NrOfPoints);
    return ret;
  }

  /// <summary>
  /// Angle is a single double and Offset a raw array. The job-level slsc_job_set_rot_and_offset_2d
  /// takes the same arguments.
  /// </summary>
  public static uint slsc_cfg_set_rot_and_offset_2d(uint Handle, double Angle, double[] Offset) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_rot_and_offset_2d(Handle, Angle, Offset);
    return ret;
  }

  /// <summary>
  /// UsedTypes is returned as slsc_AxisType, the same enum type slsc_manual_move_kinematic casts to
  /// int for its Select argument.
  /// </summary>
  public static uint slsc_cfg_get_current_controlled_axes_types(uint Handle, out slsc_AxisType UsedTypes) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_current_controlled_axes_types(Handle, out UsedTypes);
    return ret;
  }

  /// <summary>
  /// MinPosition and MaxPosition are not checked for order here. Passing Min greater than Max is
  /// left to the native status.
  /// </summary>
  public static uint slsc_cfg_set_axis_position_limits(uint Handle, string AxisName, double MinPosition, double MaxPosition) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_axis_position_limits(Handle, AxisName, MinPosition, MaxPosition);
    return ret;
  }

  /// <summary>
  /// Both limits come back through out doubles for the named axis. AxisName is not validated in
  /// managed code.
  /// </summary>
  public static uint slsc_cfg_get_axis_position_limits(uint Handle, string AxisName, out double MinPosition, out double MaxPosition) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_axis_position_limits(Handle, AxisName, out MinPosition, out MaxPosition);
    return ret;
  }

  /// <summary>
  /// The setter casts DynamicMonitoringLevel to int, while the getter below receives the enum
  /// directly.
  /// </summary>
  public static uint slsc_cfg_set_axis_dynamic_monitoring_level(uint Handle, string AxisName, slsc_DynamicMonitoringLevel DynamicMonitoringLevel) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_axis_dynamic_monitoring_level(Handle, AxisName, (int)DynamicMonitoringLevel);
    return ret;
  }

  public static uint slsc_cfg_get_axis_dynamic_monitoring_level(uint Handle, string AxisName, out slsc_DynamicMonitoringLevel DynamicMonitoringLevel) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_axis_dynamic_monitoring_level(Handle, AxisName, out DynamicMonitoringLevel);
    return ret;
  }

  /// <summary>
  /// DelayShift is forwarded unchanged for the named axis. It pairs with
  /// slsc_cfg_get_axis_delay_shift.
  /// </summary>
  public static uint slsc_cfg_set_axis_delay_shift(uint Handle, string AxisName, double DelayShift) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_axis_delay_shift(Handle, AxisName, DelayShift);
    return ret;
  }

  public static uint slsc_cfg_get_axis_delay_shift(uint Handle, string AxisName, out double DelayShift) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_axis_delay_shift(Handle, AxisName, out DelayShift);
    return ret;
  }

  /// <summary>
  /// Velocity, Acceleration and Jerk are sent in that order as three doubles. A mix-up between them
  /// is not detectable here, because all three have the same type.
  /// </summary>
  public static uint slsc_cfg_set_axis_dynamic_limits(uint Handle, string AxisName, double Velocity, double Acceleration, double Jerk) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_axis_dynamic_limits(Handle, AxisName, Velocity, Acceleration, Jerk);
    return ret;
  }

  /// <summary>
  /// The three limits come back through out parameters in the same order as the setter takes them.
  /// </summary>
  public static uint slsc_cfg_get_axis_dynamic_limits(uint Handle, string AxisName, out double Velocity, out double Acceleration, out double Jerk) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_axis_dynamic_limits(Handle, AxisName, out Velocity, out Acceleration, out Jerk);
    return ret;
  }

  /// <summary>
  /// SelectedDoF is cast to int. Both factors return through out doubles, acceleration first and
  /// then jerk.
  /// </summary>
  public static uint slsc_cfg_get_calculation_dynamics_jump(uint Handle, slsc_PlanningDoF SelectedDoF, out double JumpAccFactor, out double JumpJerkFactor) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_calculation_dynamics_jump(Handle, (int)SelectedDoF, out JumpAccFactor, out JumpJerkFactor);
    return ret;
  }

  /// <summary>
  /// Mark counterpart of the jump getter, with the same argument layout and the same cast.
  /// </summary>
  public static uint slsc_cfg_get_calculation_dynamics_mark(uint Handle, slsc_PlanningDoF SelectedDoF, out double MarkAccFactor, out double MarkJerkFactor) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_calculation_dynamics_mark(Handle, (int)SelectedDoF, out MarkAccFactor, out MarkJerkFactor);
    return ret;
  }

  /// <summary>
  /// Configuration-level setter. slsc_job_set_calculation_dynamics_jump takes the same arguments
  /// but calls a different native entry.
  /// </summary>
  public static uint slsc_cfg_set_calculation_dynamics_jump(uint Handle, slsc_PlanningDoF SelectedDoF, double JumpAccFactor, double JumpJerkFactor) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_calculation_dynamics_jump(Handle, (int)SelectedDoF, JumpAccFactor, JumpJerkFactor);
    return ret;
  }

  /// <summary>
  /// Writes the mark factors for SelectedDoF. Its job-level twin is
  /// slsc_job_set_calculation_dynamics_mark.
  /// </summary>
  public static uint slsc_cfg_set_calculation_dynamics_mark(uint Handle, slsc_PlanningDoF SelectedDoF, double MarkAccFactor, double MarkJerkFactor) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_calculation_dynamics_mark(Handle, (int)SelectedDoF, MarkAccFactor, MarkJerkFactor);
    return ret;
  }

  /// <summary>
  /// The reaction enum is cast to int on the way in and returned as the enum by the getter that
  /// follows.
  /// </summary>
  public static uint slsc_cfg_set_dynamic_violation_reaction(uint Handle, slsc_DynamicViolationReaction DynamicViolationReaction) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_dynamic_violation_reaction(Handle, (int)DynamicViolationReaction);
    return ret;
  }

  public static uint slsc_cfg_get_dynamic_violation_reaction(uint Handle, out slsc_DynamicViolationReaction DynamicViolationReaction) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_dynamic_violation_reaction(Handle, out DynamicViolationReaction);
    return ret;
  }

  /// <summary>
  /// Six raw arrays, start and end values grouped by name, and MinimalJumpTime are forwarded as is.
  /// The computed duration comes back only through JumpTime.
  /// </summary>
  public static uint slsc_cfg_get_jump_time(uint Handle, double[] SStart, double[] VStart, double[] AStart, double[] SEnd, double[] VEnd, double[] AEnd, double MinimalJumpTime, out double JumpTime) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_jump_time(Handle, SStart, VStart, AStart, SEnd, VEnd, AEnd, MinimalJumpTime, out JumpTime);
    return ret;
  }

  /// <summary>
  /// SimulationSetting is cast to int. slsc_ctrl_get_simulation_filename is the call here that
  /// reads a simulation file name for a job.
  /// </summary>
  public static uint slsc_cfg_set_simulation_setting(uint Handle, slsc_SimulationSetting SimulationSetting) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_simulation_setting(Handle, (int)SimulationSetting);
    return ret;
  }

  public static uint slsc_cfg_get_simulation_setting(uint Handle, out slsc_SimulationSetting SimulationSetting) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_simulation_setting(Handle, out SimulationSetting);
    return ret;
  }

  /// <summary>
  /// Order returns as slsc_TrajectoryOrder. The setter after it sends the int form.
  /// </summary>
  public static uint slsc_cfg_get_trajectory_order(uint Handle, out slsc_TrajectoryOrder Order) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_get_trajectory_order(Handle, out Order);
    return ret;
  }

  public static uint slsc_cfg_set_trajectory_order(uint Handle, slsc_TrajectoryOrder Order) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_trajectory_order(Handle, (int)Order);
    return ret;
  }

  /// <summary>
  /// Default is passed as a raw array, with no length check in this wrapper.
  /// </summary>
  public static uint slsc_cfg_set_table4d_default_input(uint Handle, double[] Default) {
    uint ret = SCANmotionControlPINVOKE.slsc_cfg_set_table4d_default_input(Handle, Default);
    return ret;
  }

  /// <summary>
  /// The only method here with no Handle and no uint status. A new VersionInfo wrapper is built on
  /// every call, so two calls yield two distinct objects.
  /// </summary>
  public static VersionInfo slsc_cfg_get_scanmotioncontrol_version() {
    VersionInfo ret = new VersionInfo(SCANmotionControlPINVOKE.slsc_cfg_get_scanmotioncontrol_version(), true);
    return ret;
  }

  /// <summary>
  /// Forwards only Handle and returns the status. This method and slsc_ctrl_enable_laser form an
  /// on/off pair.
  /// </summary>
  public static uint slsc_ctrl_disable_laser(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_disable_laser(Handle);
    return ret;
  }

  public static uint slsc_ctrl_enable_laser(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_enable_laser(Handle);
    return ret;
  }

  /// <summary>
  /// Takes only Handle. It pairs by name with slsc_ctrl_exec_shutdown_laser_sequence, and the class
  /// tracks no state between the two.
  /// </summary>
  public static uint slsc_ctrl_exec_init_laser_sequence(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_exec_init_laser_sequence(Handle);
    return ret;
  }

  public static uint slsc_ctrl_exec_shutdown_laser_sequence(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_exec_shutdown_laser_sequence(Handle);
    return ret;
  }

  /// <summary>
  /// Manual positioning is switched through this call and slsc_ctrl_disable_manual_positioning. The
  /// slsc_manual_* calls below take the same Handle.
  /// </summary>
  public static uint slsc_ctrl_enable_manual_positioning(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_enable_manual_positioning(Handle);
    return ret;
  }

  public static uint slsc_ctrl_disable_manual_positioning(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_disable_manual_positioning(Handle);
    return ret;
  }

  /// <summary>
  /// ErrorCount comes back through an out uint. slsc_ctrl_get_error takes its ErrorNr as a separate
  /// argument that is not bounded by this count.
  /// </summary>
  public static uint slsc_ctrl_get_error_count(uint Handle, out uint ErrorCount) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_error_count(Handle, out ErrorCount);
    return ret;
  }

  /// <summary>
  /// EventCount is read the same way. slsc_ctrl_clear_all_events takes the same Handle.
  /// </summary>
  public static uint slsc_ctrl_get_event_count(uint Handle, out uint EventCount) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_event_count(Handle, out EventCount);
    return ret;
  }

  public static uint slsc_ctrl_clear_all_events(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_clear_all_events(Handle);
    return ret;
  }

  public static uint slsc_ctrl_get_system_state(uint Handle, slsc_SystemState SysState) {
    // There is no out parameter, so any state reported by the native side has to come back through
    // the memory behind SysState, which the caller supplies and which crosses only as its getCPtr
    // pointer.
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_system_state(Handle, slsc_SystemState.getCPtr(SysState));
    return ret;
  }

  /// <summary>
  /// State arrives directly as slsc_ExecState, with no cast needed.
  /// </summary>
  public static uint slsc_ctrl_get_exec_state(uint Handle, out slsc_ExecState State) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_exec_state(Handle, out State);
    return ret;
  }

  /// <summary>
  /// Number selects the variable and Value returns it. slsc_ctrl_set_free_variable writes with the
  /// same Number and Value types.
  /// </summary>
  public static uint slsc_ctrl_get_free_variable(uint Handle, uint Number, out uint Value) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_free_variable(Handle, Number, out Value);
    return ret;
  }

  /// <summary>
  /// Key is cast to int. JobID is forwarded unchecked, and the single result comes back as an out
  /// double.
  /// </summary>
  public static uint slsc_ctrl_get_job_characteristic(uint Handle, uint JobID, slsc_JobCharacteristic Key, out double Value) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_job_characteristic(Handle, JobID, (int)Key, out Value);
    return ret;
  }

  public static uint slsc_ctrl_get_positions(uint Handle, slsc_PositionType Type, slsc_TransformationStep TrafoStep, double[] Positions) {
    // The only way results can return is through the Positions array, because there is no out
    // parameter. Its length is neither checked nor derived here, and slsc_cfg_get_positions_size
    // takes the same TrafoStep.
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_positions(Handle, (int)Type, (int)TrafoStep, Positions);
    return ret;
  }

  public static uint slsc_ctrl_get_extended_head_status_block(uint Handle, string AxisName, uint[] ExtHeadStatusBlock, uint BlockSize) {
    // BlockSize is forwarded separately from ExtHeadStatusBlock and is not compared with
    // ExtHeadStatusBlock.Length.
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_get_extended_head_status_block(Handle, AxisName, ExtHeadStatusBlock, BlockSize);
    return ret;
  }

  public static uint slsc_ctrl_read_signal(uint Handle, slsc_MeasurementSignal Signal, out double Value) {
    // Signal is cast to int. The measured value comes back as an out double.
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_read_signal(Handle, (int)Signal, out Value);
    return ret;
  }

  /// <summary>
  /// Takes only Handle. It pairs with slsc_manual_laser_signal_on.
  /// </summary>
  public static uint slsc_manual_laser_signal_off(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_manual_laser_signal_off(Handle);
    return ret;
  }

  public static uint slsc_manual_laser_signal_on(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_manual_laser_signal_on(Handle);
    return ret;
  }

  /// <summary>
  /// Position is a raw array, Speed and Timeout are doubles, and Select is cast to int. None of
  /// these is range-checked here.
  /// </summary>
  public static uint slsc_manual_move_kinematic(uint Handle, double[] Position, double Speed, double Timeout, slsc_AxisType Select) {
    uint ret = SCANmotionControlPINVOKE.slsc_manual_move_kinematic(Handle, Position, Speed, Timeout, (int)Select);
    return ret;
  }

  /// <summary>
  /// Immediate form of the setter. slsc_job_set_free_variable adds a TimeDelay and goes to a
  /// different native entry.
  /// </summary>
  public static uint slsc_ctrl_set_free_variable(uint Handle, uint Number, uint Value) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_set_free_variable(Handle, Number, Value);
    return ret;
  }

  /// <summary>
  /// HalfPeriod and PulseLength are forwarded unchanged. The job-level variant adds a TimeDelay.
  /// </summary>
  public static uint slsc_ctrl_set_laser_pulses(uint Handle, double HalfPeriod, double PulseLength) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_set_laser_pulses(Handle, HalfPeriod, PulseLength);
    return ret;
  }

  /// <summary>
  /// Forwards only Handle. It is the immediate control call, separate from the slsc_job_* calls
  /// that take the same Handle.
  /// </summary>
  public static uint slsc_ctrl_start_execution(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_start_execution(Handle);
    return ret;
  }

  /// <summary>
  /// slsc_ctrl_stop and slsc_ctrl_stop_controlled each forward only Handle to different native
  /// entries. slsc_cfg_reset_after_stop is the related reset call.
  /// </summary>
  public static uint slsc_ctrl_stop(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_stop(Handle);
    return ret;
  }

  public static uint slsc_ctrl_stop_controlled(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_stop_controlled(Handle);
    return ret;
  }

  /// <summary>
  /// Channel is cast to int and Value is a double. The job variant adds TimeDelay.
  /// </summary>
  public static uint slsc_ctrl_write_analog_x(uint Handle, slsc_AnalogOutput Channel, double Value) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_write_analog_x(Handle, (int)Channel, Value);
    return ret;
  }

  /// <summary>
  /// Value is a ushort, so it is limited to 0 through 65535 by its type before it reaches native
  /// code.
  /// </summary>
  public static uint slsc_ctrl_write_digital_x(uint Handle, slsc_DigitalOutput Channel, ushort Value) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_write_digital_x(Handle, (int)Channel, Value);
    return ret;
  }

  /// <summary>
  /// Value and Mask are both ushort and are forwarded separately. How Mask combines with Value is
  /// decided on the native side.
  /// </summary>
  public static uint slsc_ctrl_write_digital_mask_x(uint Handle, slsc_DigitalOutput Channel, ushort Value, ushort Mask) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_write_digital_mask_x(Handle, (int)Channel, Value, Mask);
    return ret;
  }

  /// <summary>
  /// RtcName is sent as a string. Value and NextIndex both return through out parameters, and Index
  /// is forwarded unchecked.
  /// </summary>
  public static uint slsc_ctrl_read_digital_input_buffer(uint Handle, string RtcName, uint Index, out ushort Value, out uint NextIndex) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_read_digital_input_buffer(Handle, RtcName, Index, out Value, out NextIndex);
    return ret;
  }

  /// <summary>
  /// PackageSizeInPowersOf2 is forwarded as the raw uint with no conversion, so 3 reaches native
  /// code as 3, not 8.
  /// </summary>
  public static uint slsc_ctrl_enable_data_stream(uint Handle, uint PackageSizeInPowersOf2) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_enable_data_stream(Handle, PackageSizeInPowersOf2);
    return ret;
  }

  public static uint slsc_ctrl_disable_data_stream(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_disable_data_stream(Handle);
    return ret;
  }

  /// <summary>
  /// Step is cast to int. DatasetPath is marshalled as a string.
  /// </summary>
  public static uint slsc_ctrl_log_record(uint Handle, string DatasetPath, slsc_TransformationStep Step) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_log_record(Handle, DatasetPath, (int)Step);
    return ret;
  }

  /// <summary>
  /// Takes a file path for the raw log. slsc_job_start_raw_record is the call here that sets up a
  /// raw recording.
  /// </summary>
  public static uint slsc_ctrl_log_raw_record(uint Handle, string RawRecordLogFilePath) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_log_raw_record(Handle, RawRecordLogFilePath);
    return ret;
  }

  /// <summary>
  /// Index is forwarded unchecked, as in slsc_cfg_select_active_correction_file.
  /// </summary>
  public static uint slsc_ctrl_reload_correction_file(uint Handle, uint Index) {
    uint ret = SCANmotionControlPINVOKE.slsc_ctrl_reload_correction_file(Handle, Index);
    return ret;
  }

  /// <summary>
  /// JobID comes back through the out parameter. It is the kind of value that
  /// slsc_ctrl_get_simulation_filename and slsc_ctrl_get_job_characteristic take.
  /// </summary>
  public static uint slsc_job_begin(uint Handle, out uint JobID) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_begin(Handle, out JobID);
    return ret;
  }

  /// <summary>
  /// Like slsc_job_begin but also sends StartPosition as a raw array.
  /// </summary>
  public static uint slsc_job_begin_absolute(uint Handle, out uint JobID, double[] StartPosition) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_begin_absolute(Handle, out JobID, StartPosition);
    return ret;
  }

  /// <summary>
  /// Adds ModuleFileName to the absolute begin. The playback_module calls below also take a module
  /// file name.
  /// </summary>
  public static uint slsc_job_begin_module(uint Handle, out uint JobID, double[] StartPosition, string ModuleFileName) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_begin_module(Handle, out JobID, StartPosition, ModuleFileName);
    return ret;
  }

  /// <summary>
  /// Pairs by name with the slsc_job_begin variants. The class keeps no record of whether a job is
  /// open.
  /// </summary>
  public static uint slsc_job_end(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_end(Handle);
    return ret;
  }

  public static uint slsc_job_jump(uint Handle, double[] Target) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_jump(Handle, Target);
    return ret;
  }

  /// <summary>
  /// MinimalJumpTime is forwarded alongside Target. slsc_cfg_get_jump_time takes the same kind of
  /// value.
  /// </summary>
  public static uint slsc_job_jump_min_time(uint Handle, double[] Target, double MinimalJumpTime) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_jump_min_time(Handle, Target, MinimalJumpTime);
    return ret;
  }

  /// <summary>
  /// The para_ variants add a ParaTarget array to the plain call and forward it unchecked.
  /// </summary>
  public static uint slsc_job_para_jump(uint Handle, double[] Target, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_jump(Handle, Target, ParaTarget);
    return ret;
  }

  public static uint slsc_job_para_jump_min_time(uint Handle, double[] Target, double MinimalJumpTime, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_jump_min_time(Handle, Target, MinimalJumpTime, ParaTarget);
    return ret;
  }

  /// <summary>
  /// Takes only Target. Other values it depends on, such as speed, come from separate setter calls
  /// rather than arguments.
  /// </summary>
  public static uint slsc_job_line(uint Handle, double[] Target) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_line(Handle, Target);
    return ret;
  }

  public static uint slsc_job_para_line(uint Handle, double[] Target, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_line(Handle, Target, ParaTarget);
    return ret;
  }

  /// <summary>
  /// Mid and Target are separate raw arrays. Their lengths are not compared here.
  /// </summary>
  public static uint slsc_job_arc(uint Handle, double[] Mid, double[] Target) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_arc(Handle, Mid, Target);
    return ret;
  }

  public static uint slsc_job_para_arc(uint Handle, double[] Mid, double[] Target, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_arc(Handle, Mid, Target, ParaTarget);
    return ret;
  }

  /// <summary>
  /// Revolutions is a double, so fractional turns are passed through as given.
  /// </summary>
  public static uint slsc_job_circle(uint Handle, double[] Center, double Revolutions) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_circle(Handle, Center, Revolutions);
    return ret;
  }

  public static uint slsc_job_para_circle(uint Handle, double[] Center, double Revolutions, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_circle(Handle, Center, Revolutions, ParaTarget);
    return ret;
  }

  /// <summary>
  /// NSwitches is independent of LaserSwitches.Length, as in the multi-channel dashed calls.
  /// </summary>
  public static uint slsc_job_dashed_line(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_dashed_line(Handle, Target, NSwitches, LaserSwitches);
    return ret;
  }

  public static uint slsc_job_para_dashed_line(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_dashed_line(Handle, Target, NSwitches, LaserSwitches, ParaTarget);
    return ret;
  }

  public static uint slsc_job_dashed_arc(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_dashed_arc(Handle, Mid, Target, NSwitches, LaserSwitches);
    return ret;
  }

  public static uint slsc_job_para_dashed_arc(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_dashed_arc(Handle, Mid, Target, NSwitches, LaserSwitches, ParaTarget);
    return ret;
  }

  public static uint slsc_job_dashed_circle(uint Handle, double[] Center, double Revolutions, uint NSwitches, double[] LaserSwitches) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_dashed_circle(Handle, Center, Revolutions, NSwitches, LaserSwitches);
    return ret;
  }

  /// <summary>
  /// The third argument is named Angle here, while slsc_job_dashed_circle names it Revolutions. It
  /// is forwarded unchanged either way.
  /// </summary>
  public static uint slsc_job_para_dashed_circle(uint Handle, double[] Center, double Angle, uint NSwitches, double[] LaserSwitches, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_dashed_circle(Handle, Center, Angle, NSwitches, LaserSwitches, ParaTarget);
    return ret;
  }

  /// <summary>
  /// CenterStart and CenterTarget are raw arrays, and Revolutions is a double.
  /// </summary>
  public static uint slsc_job_helix(uint Handle, double[] CenterStart, double[] CenterTarget, double Revolutions) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_helix(Handle, CenterStart, CenterTarget, Revolutions);
    return ret;
  }

  public static uint slsc_job_para_helix(uint Handle, double[] CenterStart, double[] CenterTarget, double Revolutions, double[] ParaTarget) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_helix(Handle, CenterStart, CenterTarget, Revolutions, ParaTarget);
    return ret;
  }

  /// <summary>
  /// Options crosses as a getCPtr pointer, and a pending exception is rethrown.
  /// slsc_job_end_polyline is the matching close call, and the class itself tracks no open
  /// polyline.
  /// </summary>
  public static uint slsc_job_begin_polyline(uint Handle, slsc_PolylineOptions Options) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_begin_polyline(Handle, slsc_PolylineOptions.getCPtr(Options));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static uint slsc_job_end_polyline(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_end_polyline(Handle);
    return ret;
  }

  /// <summary>
  /// slsc_job_para_disable and slsc_job_para_enable switch the para mode, and enable also supplies
  /// ParaTargetDefault as a raw array.
  /// </summary>
  public static uint slsc_job_para_disable(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_disable(Handle);
    return ret;
  }

  public static uint slsc_job_para_enable(uint Handle, double[] ParaTargetDefault) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_enable(Handle, ParaTargetDefault);
    return ret;
  }

  /// <summary>
  /// ModuleFileName is marshalled as a string. The non-para form below has the same signature.
  /// </summary>
  public static uint slsc_job_para_playback_module(uint Handle, string ModuleFileName) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_para_playback_module(Handle, ModuleFileName);
    return ret;
  }

  public static uint slsc_job_playback_module(uint Handle, string ModuleFileName) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_playback_module(Handle, ModuleFileName);
    return ret;
  }

  /// <summary>
  /// Job-level tolerance setter. The configuration-level value is set through
  /// slsc_cfg_set_corner_tolerance instead.
  /// </summary>
  public static uint slsc_job_set_corner_tolerance(uint Handle, double CornerTolerance) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_corner_tolerance(Handle, CornerTolerance);
    return ret;
  }

  public static uint slsc_job_set_line_tolerance(uint Handle, double LineTolerance) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_line_tolerance(Handle, LineTolerance);
    return ret;
  }

  public static uint slsc_job_set_contour_dependent_speed_control_2d(uint Handle, int Direction, double SpotRadius) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_contour_dependent_speed_control_2d(Handle, Direction, SpotRadius);
    return ret;
  }

  /// <summary>
  /// TimeDelay is the extra argument compared with slsc_ctrl_set_free_variable. All values are
  /// forwarded unchanged.
  /// </summary>
  public static uint slsc_job_set_free_variable(uint Handle, uint Number, uint Value, double TimeDelay) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_free_variable(Handle, Number, Value, TimeDelay);
    return ret;
  }

  public static uint slsc_job_set_jump_speed(uint Handle, double JumpSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_jump_speed(Handle, JumpSpeed);
    return ret;
  }

  /// <summary>
  /// PathLength is forwarded as a double, with no sign check.
  /// </summary>
  public static uint slsc_job_set_laser_on_move(uint Handle, double PathLength) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_laser_on_move(Handle, PathLength);
    return ret;
  }

  /// <summary>
  /// Adds TimeDelay to the arguments of slsc_ctrl_set_laser_pulses.
  /// </summary>
  public static uint slsc_job_set_laser_pulses(uint Handle, double HalfPeriod, double PulseLength, double TimeDelay) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_laser_pulses(Handle, HalfPeriod, PulseLength, TimeDelay);
    return ret;
  }

  public static uint slsc_job_set_mark_speed(uint Handle, double MarkSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_mark_speed(Handle, MarkSpeed);
    return ret;
  }

  public static uint slsc_job_set_min_mark_speed(uint Handle, double MinimalMarkSpeed) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_min_mark_speed(Handle, MinimalMarkSpeed);
    return ret;
  }

  /// <summary>
  /// Same arguments as slsc_cfg_set_calculation_dynamics_jump, but it calls the job-level native
  /// entry.
  /// </summary>
  public static uint slsc_job_set_calculation_dynamics_jump(uint Handle, slsc_PlanningDoF SelectedDoF, double JumpAccFactor, double JumpJerkFactor) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_calculation_dynamics_jump(Handle, (int)SelectedDoF, JumpAccFactor, JumpJerkFactor);
    return ret;
  }

  public static uint slsc_job_set_calculation_dynamics_mark(uint Handle, slsc_PlanningDoF SelectedDoF, double MarkAccFactor, double MarkJerkFactor) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_calculation_dynamics_mark(Handle, (int)SelectedDoF, MarkAccFactor, MarkJerkFactor);
    return ret;
  }

  public static uint slsc_job_set_matrix_and_offset(uint Handle, double[] Matrix, double[] Offset) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_matrix_and_offset(Handle, Matrix, Offset);
    return ret;
  }

  public static uint slsc_job_set_rot_and_offset_2d(uint Handle, double Angle, double[] Offset) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_set_rot_and_offset_2d(Handle, Angle, Offset);
    return ret;
  }

  /// <summary>
  /// Time is forwarded unchanged. The on and off variants differ only in which native entry they
  /// call.
  /// </summary>
  public static uint slsc_job_wait_with_laser_off(uint Handle, double Time) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_wait_with_laser_off(Handle, Time);
    return ret;
  }

  public static uint slsc_job_wait_with_laser_on(uint Handle, double Time) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_wait_with_laser_on(Handle, Time);
    return ret;
  }

  /// <summary>
  /// TimeDelay follows Value. Channel is cast to int, as in slsc_ctrl_write_analog_x.
  /// </summary>
  public static uint slsc_job_write_analog_x(uint Handle, slsc_AnalogOutput Channel, double Value, double TimeDelay) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_write_analog_x(Handle, (int)Channel, Value, TimeDelay);
    return ret;
  }

  public static uint slsc_job_write_digital_x(uint Handle, slsc_DigitalOutput Channel, ushort Value, double TimeDelay) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_write_digital_x(Handle, (int)Channel, Value, TimeDelay);
    return ret;
  }

  /// <summary>
  /// Job form of the masked digital write, with Value and Mask as ushort plus TimeDelay.
  /// </summary>
  public static uint slsc_job_write_digital_mask_x(uint Handle, slsc_DigitalOutput Channel, ushort Value, ushort Mask, double TimeDelay) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_write_digital_mask_x(Handle, (int)Channel, Value, Mask, TimeDelay);
    return ret;
  }

  /// <summary>
  /// Returns only the status, with no out value. Any input read is retrieved separately, for
  /// example through slsc_ctrl_read_digital_input_buffer.
  /// </summary>
  public static uint slsc_job_read_digital_input(uint Handle, double TimeDelay) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_read_digital_input(Handle, TimeDelay);
    return ret;
  }

  /// <summary>
  /// Opens a pixel line by name, with slsc_job_pixel_co2 and slsc_job_end_pixel_line_co2 as its
  /// counterparts. No pixel-line state is held in this class.
  /// </summary>
  public static uint slsc_job_begin_pixel_line_co2(uint Handle, double LaserMinCycleTime, double MaxDutyCycle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_begin_pixel_line_co2(Handle, LaserMinCycleTime, MaxDutyCycle);
    return ret;
  }

  public static uint slsc_job_pixel_co2(uint Handle, double[] Position, double PulseLength) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_pixel_co2(Handle, Position, PulseLength);
    return ret;
  }

  public static uint slsc_job_end_pixel_line_co2(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_end_pixel_line_co2(Handle);
    return ret;
  }

  /// <summary>
  /// NPixel is forwarded independently of PulseLengths.Length. LaserMinCycleTime and MaxDutyCycle
  /// are sent with the array in a single call.
  /// </summary>
  public static uint slsc_job_pixel_array_co2(uint Handle, double[] LastPulsePosition, double[] PulseLengths, uint NPixel, double LaserMinCycleTime, double MaxDutyCycle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_pixel_array_co2(Handle, LastPulsePosition, PulseLengths, NPixel, LaserMinCycleTime, MaxDutyCycle);
    return ret;
  }

  /// <summary>
  /// Options crosses as its getCPtr pointer, and a pending exception is rethrown. It pairs by name
  /// with slsc_job_shot and slsc_job_end_shot.
  /// </summary>
  public static uint slsc_job_begin_shot(uint Handle, slsc_ShotOptions Options) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_begin_shot(Handle, slsc_ShotOptions.getCPtr(Options));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static uint slsc_job_shot(uint Handle, double[] Position, double PulseDuration) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_shot(Handle, Position, PulseDuration);
    return ret;
  }

  public static uint slsc_job_end_shot(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_end_shot(Handle);
    return ret;
  }

  /// <summary>
  /// Wobbel crosses as its getCPtr pointer, and no managed reference is kept.
  /// slsc_job_wobbel_disable takes only Handle.
  /// </summary>
  public static uint slsc_job_wobbel_enable(uint Handle, slsc_Wobbel Wobbel) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_wobbel_enable(Handle, slsc_Wobbel.getCPtr(Wobbel));
    if (SCANmotionControlPINVOKE.SWIGPendingException.Pending) throw SCANmotionControlPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static uint slsc_job_wobbel_disable(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_wobbel_disable(Handle);
    return ret;
  }

  /// <summary>
  /// RecordSetA and RecordSetB are cast to int separately and sent in that order.
  /// </summary>
  public static uint slsc_job_start_record(uint Handle, slsc_RecordSet RecordSetA, slsc_RecordSet RecordSetB) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_start_record(Handle, (int)RecordSetA, (int)RecordSetB);
    return ret;
  }

  public static uint slsc_job_stop_record(uint Handle) {
    uint ret = SCANmotionControlPINVOKE.slsc_job_stop_record(Handle);
    return ret;
  }

  /// <summary>
  /// Takes no Handle, only the string, which is forwarded unchanged. Like the handle-based calls,
  /// it returns the native status.
  /// </summary>
  public static uint slsc_util_reset_pcie(string UnusedPathToProgramFile) {
    uint ret = SCANmotionControlPINVOKE.slsc_util_reset_pcie(UnusedPathToProgramFile);
    return ret;
  }

}
