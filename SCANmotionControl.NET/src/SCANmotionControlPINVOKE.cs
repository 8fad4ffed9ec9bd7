/*
 * Binds each managed call to one export of the native SCANmotionControl library, named by its
 * EntryPoint string. Most entries take a uint handle as the first argument and return a uint. The
 * struct accessors instead read and write fields of native memory through a proxy's HandleRef.
 * Objects made by a new_ entry are released by the matching delete_ entry, as the callback
 * wrappers do from Dispose. The class is internal, so only this assembly's proxies reach these
 * declarations.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native entry points, one per wrapper call. Enums travel as int, proxies as their handle.
/// </summary>
class SCANmotionControlPINVOKE {

  /// <summary>
  /// A .NET exception raised while native code ran, kept per thread until the wrapper rethrows it.
  /// </summary>
  public class SWIGPendingException {
    /// <summary>
    /// ThreadStatic gives each thread its own slot, so an exception parked on one thread is never
    /// seen by Pending or Retrieve on another. The null initializer runs only on the thread that
    /// first touches the type. Every other thread starts at the default value, which is also null,
    /// so every thread begins with nothing pending.
    /// </summary>
    [ThreadStatic]
    private static Exception pendingException = null;

    /// <summary>
    /// Reads the slot without clearing it, so a wrapper can test it any number of times before it
    /// calls Retrieve.
    /// </summary>
    public static bool Pending {
      get {
        return pendingException != null;
      }
    }

    /// <summary>
    /// Returns the parked exception and empties the slot in the same call, so each exception comes
    /// back once. A second call straight after returns null, and Pending turns false.
    /// </summary>
    public static Exception Retrieve() {
      // The value is copied into a local before the slot is cleared; this is what lets the method
      // return it after pendingException is already null.
      Exception e = pendingException;
      pendingException = null;
      return e;
    }
  }

  /// <summary>
  /// Entries bind lazily: the library is loaded and this name is looked up only on the first call.
  /// A missing library or a misspelled EntryPoint therefore shows up at that call as
  /// DllNotFoundException or EntryPointNotFoundException, not at startup. The C# method name can
  /// change freely, but the EntryPoint string cannot. The HandleRef keeps the callback proxy
  /// reachable until the native call returns, and nothing here holds it after that.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_register_callback_job_calculated")]
  public static extern uint slsc_cfg_register_callback_job_calculated(uint jarg1, HandleRef jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_register_callback_job_finished_executing")]
  public static extern uint slsc_cfg_register_callback_job_finished_executing(uint jarg1, HandleRef jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_register_callback_job_progress_rtc_buffer")]
  public static extern uint slsc_cfg_register_callback_job_progress_rtc_buffer(uint jarg1, HandleRef jarg2);

  /// <summary>
  /// As with the other register calls, the callback goes over as the proxy's native pointer. A null
  /// proxy passed through getCPtr sends a zero pointer rather than throwing on the managed side.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_register_callback_job_ready")]
  public static extern uint slsc_cfg_register_callback_job_ready(uint jarg1, HandleRef jarg2);

  /// <summary>
  /// No CharSet is given, and C# DllImport defaults to Ansi. Out strings are therefore converted
  /// from native ANSI text into a new .NET string by the marshaller, and the caller never sees the
  /// native buffer. The ulong is blittable and written straight into the caller's variable.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_error")]
  public static extern uint slsc_ctrl_get_error(uint jarg1, uint jarg2, out ulong jarg3, out string jarg4);

  /// <summary>
  /// An out enum is written by native code as a raw integer and read back as slsc_EventLevel with
  /// no check. A number the enum does not name still arrives, typed as that enum.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_event")]
  public static extern uint slsc_ctrl_get_event(uint jarg1, uint jarg2, out slsc_EventLevel jarg3, out ulong jarg4, out string jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_simulation_filename")]
  public static extern uint slsc_ctrl_get_simulation_filename(uint jarg1, uint jarg2, out string jarg3);

  /// <summary>
  /// __SWIG_0 and __SWIG_1 are two native variants of one call. This one returns the text through a
  /// marshalled out string. The __SWIG_1 entry further down fills a StringBuilder sized by the
  /// caller instead.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_current_kinematic__SWIG_0")]
  public static extern uint slsc_cfg_get_current_kinematic__SWIG_0(uint jarg1, out string jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_kinematic_names")]
  public static extern uint slsc_cfg_get_kinematic_names(uint jarg1, out string jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_current_axis_names")]
  public static extern uint slsc_cfg_get_current_axis_names(uint jarg1, out string jarg2);

  /// <summary>
  /// An input string is copied into a temporary null-terminated ANSI buffer for the length of the
  /// call. Characters outside the current code page may not survive that conversion unchanged,
  /// which matters for names and file paths passed this way.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_axis_names_from_kinematic")]
  public static extern uint slsc_cfg_get_axis_names_from_kinematic(uint jarg1, string jarg2, out string jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_trafo_names_from_kinematic")]
  public static extern uint slsc_cfg_get_trafo_names_from_kinematic(uint jarg1, string jarg2, out string jarg3);

  /// <summary>
  /// A double[] is blittable, so the marshaller pins it and passes a pointer to its first element
  /// with no length. The array must therefore hold at least as many elements as native code reads.
  /// The trailing HandleRef passes the channel proxy's pointer, and a null proxy becomes a zero
  /// pointer through getCPtr.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_multi_para_line")]
  public static extern uint slsc_job_multi_para_line(uint jarg1, double[] jarg2, HandleRef jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_multi_para_arc")]
  public static extern uint slsc_job_multi_para_arc(uint jarg1, double[] jarg2, double[] jarg3, HandleRef jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_multi_para_circle")]
  public static extern uint slsc_job_multi_para_circle(uint jarg1, double[] jarg2, double jarg3, HandleRef jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_multi_para_helix")]
  public static extern uint slsc_job_multi_para_helix(uint jarg1, double[] jarg2, double[] jarg3, double jarg4, HandleRef jarg5);

  /// <summary>
  /// The uint in front of the dash array travels beside it, but nothing in this declaration ties it
  /// to the array's real Length. Callers keep the two consistent themselves.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_multi_para_dashed_line")]
  public static extern uint slsc_job_multi_para_dashed_line(uint jarg1, double[] jarg2, uint jarg3, double[] jarg4, HandleRef jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_multi_para_dashed_arc")]
  public static extern uint slsc_job_multi_para_dashed_arc(uint jarg1, double[] jarg2, double[] jarg3, uint jarg4, double[] jarg5, HandleRef jarg6);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_multi_para_dashed_circle")]
  public static extern uint slsc_job_multi_para_dashed_circle(uint jarg1, double[] jarg2, double jarg3, uint jarg4, double[] jarg5, HandleRef jarg6);

  /// <summary>
  /// slsc_RawRtcSignal[] is an array of enum values. With an int-sized underlying type it is
  /// blittable and pinned like the double arrays. No length other than the one in jarg4 crosses the
  /// boundary.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_start_raw_record")]
  public static extern uint slsc_job_start_raw_record(uint jarg1, HandleRef jarg2, slsc_RawRtcSignal[] jarg3, uint jarg4);

  /// <summary>
  /// The managed side keeps no record of which uint handles are live. Knowing whether a value has
  /// already been passed here is left to the callers.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_delete")]
  public static extern uint slsc_cfg_delete(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_operation_status")]
  public static extern uint slsc_cfg_get_operation_status(uint jarg1, out slsc_OperationStatus jarg2);

  /// <summary>
  /// Getters return the value through an out double and setters take it directly. That leaves the
  /// return slot free for the uint that every slsc_ entry returns, which these getters and setters
  /// share with all the others.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_laser_pre_trigger_time")]
  public static extern uint slsc_cfg_get_laser_pre_trigger_time(uint jarg1, out double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_laser_pre_trigger_time")]
  public static extern uint slsc_cfg_set_laser_pre_trigger_time(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_laser_switch_offset_time")]
  public static extern uint slsc_cfg_get_laser_switch_offset_time(uint jarg1, out double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_laser_switch_offset_time")]
  public static extern uint slsc_cfg_set_laser_switch_offset_time(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_laser_min_off_time")]
  public static extern uint slsc_cfg_get_laser_min_off_time(uint jarg1, out double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_laser_min_off_time")]
  public static extern uint slsc_cfg_set_laser_min_off_time(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_jump_speed")]
  public static extern uint slsc_cfg_get_jump_speed(uint jarg1, out double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_jump_speed")]
  public static extern uint slsc_cfg_set_jump_speed(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_mark_speed")]
  public static extern uint slsc_cfg_get_mark_speed(uint jarg1, out double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_mark_speed")]
  public static extern uint slsc_cfg_set_mark_speed(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_min_mark_speed")]
  public static extern uint slsc_cfg_get_min_mark_speed(uint jarg1, out double jarg2);

  /// <summary>
  /// A StringBuilder goes over as a writable buffer as large as its current Capacity, and its
  /// contents are copied back after the call. The size given in jarg3 should not exceed that
  /// Capacity. For example, with a Capacity of 64, jarg3 = 64 fits, but jarg3 = 128 does not.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_current_kinematic__SWIG_1")]
  public static extern uint slsc_cfg_get_current_kinematic__SWIG_1(uint jarg1, System.Text.StringBuilder jarg2, uint jarg3);

  /// <summary>
  /// jarg2 is an enum value passed as a plain int, so any int reaches native code, including values
  /// the enum does not define. The size comes back through the out uint.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_positions_size")]
  public static extern uint slsc_cfg_get_positions_size(uint jarg1, int jarg2, out uint jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_min_mark_speed")]
  public static extern uint slsc_cfg_set_min_mark_speed(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_corner_tolerance")]
  public static extern uint slsc_cfg_get_corner_tolerance(uint jarg1, out double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_corner_tolerance")]
  public static extern uint slsc_cfg_set_corner_tolerance(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_line_tolerance")]
  public static extern uint slsc_cfg_get_line_tolerance(uint jarg1, out double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_line_tolerance")]
  public static extern uint slsc_cfg_set_line_tolerance(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_blend_mode")]
  public static extern uint slsc_cfg_get_blend_mode(uint jarg1, out slsc_BlendModes jarg2);

  /// <summary>
  /// The setter takes int while the matching getter returns slsc_BlendModes, so callers cast on the
  /// way in. The cast is unchecked: (int) of a value outside the enum is passed on exactly as it
  /// is.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_blend_mode")]
  public static extern uint slsc_cfg_set_blend_mode(uint jarg1, int jarg2);

  /// <summary>
  /// Both handles are uint. The out marker on jarg1 is what tells the new handle apart from the
  /// source in jarg2. Swapping them does not compile unless the first argument is an assignable
  /// variable.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_initialize_copy")]
  public static extern uint slsc_cfg_initialize_copy(out uint jarg1, uint jarg2);

  /// <summary>
  /// The file path is marshalled as an ANSI string, as described above. The handle this creates
  /// comes back through jarg1 and is later passed to slsc_cfg_delete.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_initialize_from_file")]
  public static extern uint slsc_cfg_initialize_from_file(out uint jarg1, string jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_reinitialize")]
  public static extern uint slsc_cfg_reinitialize(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_reinitialize_from_file")]
  public static extern uint slsc_cfg_reinitialize_from_file(uint jarg1, string jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_reset_after_stop")]
  public static extern uint slsc_cfg_reset_after_stop(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_select_kinematic")]
  public static extern uint slsc_cfg_select_kinematic(uint jarg1, string jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_multi_select_kinematic")]
  public static extern uint slsc_cfg_multi_select_kinematic(uint jarg1, uint jarg2, string jarg3, string jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_select_active_correction_file")]
  public static extern uint slsc_cfg_select_active_correction_file(uint jarg1, uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_contour_dependent_speed_control_2d")]
  public static extern uint slsc_cfg_set_contour_dependent_speed_control_2d(uint jarg1, int jarg2, double jarg3);

  /// <summary>
  /// Three pinned arrays are followed by a trailing uint. No array length crosses the boundary
  /// except what the uint arguments carry, so all three arrays must be at least as long as native
  /// code reads.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_laser_field_correction")]
  public static extern uint slsc_cfg_set_laser_field_correction(uint jarg1, uint jarg2, double[] jarg3, double[] jarg4, double[] jarg5, uint jarg6);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_bandwidth")]
  public static extern uint slsc_cfg_set_bandwidth(uint jarg1, int jarg2, double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_select_heuristic")]
  public static extern uint slsc_cfg_select_heuristic(uint jarg1, uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_matrix_and_offset")]
  public static extern uint slsc_cfg_set_matrix_and_offset(uint jarg1, double[] jarg2, double[] jarg3);

  /// <summary>
  /// jarg2 is an input string, and the two double arrays are pinned and passed as bare pointers in
  /// the order shown.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_part_displacement")]
  public static extern uint slsc_cfg_set_part_displacement(uint jarg1, string jarg2, double[] jarg3, double[] jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_surface_correction")]
  public static extern uint slsc_cfg_set_surface_correction(uint jarg1, string jarg2, double[] jarg3, double[] jarg4, double[] jarg5, uint jarg6);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_rot_and_offset_2d")]
  public static extern uint slsc_cfg_set_rot_and_offset_2d(uint jarg1, double jarg2, double[] jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_current_controlled_axes_types")]
  public static extern uint slsc_cfg_get_current_controlled_axes_types(uint jarg1, out slsc_AxisType jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_axis_position_limits")]
  public static extern uint slsc_cfg_set_axis_position_limits(uint jarg1, string jarg2, double jarg3, double jarg4);

  /// <summary>
  /// The two out doubles are written directly into the caller's variables, because double is
  /// blittable. No copy step stands between the native write and the managed value.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_axis_position_limits")]
  public static extern uint slsc_cfg_get_axis_position_limits(uint jarg1, string jarg2, out double jarg3, out double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_axis_dynamic_monitoring_level")]
  public static extern uint slsc_cfg_set_axis_dynamic_monitoring_level(uint jarg1, string jarg2, int jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_axis_dynamic_monitoring_level")]
  public static extern uint slsc_cfg_get_axis_dynamic_monitoring_level(uint jarg1, string jarg2, out slsc_DynamicMonitoringLevel jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_axis_delay_shift")]
  public static extern uint slsc_cfg_set_axis_delay_shift(uint jarg1, string jarg2, double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_axis_delay_shift")]
  public static extern uint slsc_cfg_get_axis_delay_shift(uint jarg1, string jarg2, out double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_axis_dynamic_limits")]
  public static extern uint slsc_cfg_set_axis_dynamic_limits(uint jarg1, string jarg2, double jarg3, double jarg4, double jarg5);

  /// <summary>
  /// The three out doubles come back in declaration order, matching the three inputs of the setter
  /// just above. Swapping variables at the call site compiles without complaint.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_axis_dynamic_limits")]
  public static extern uint slsc_cfg_get_axis_dynamic_limits(uint jarg1, string jarg2, out double jarg3, out double jarg4, out double jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_calculation_dynamics_jump")]
  public static extern uint slsc_cfg_get_calculation_dynamics_jump(uint jarg1, int jarg2, out double jarg3, out double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_calculation_dynamics_mark")]
  public static extern uint slsc_cfg_get_calculation_dynamics_mark(uint jarg1, int jarg2, out double jarg3, out double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_calculation_dynamics_jump")]
  public static extern uint slsc_cfg_set_calculation_dynamics_jump(uint jarg1, int jarg2, double jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_calculation_dynamics_mark")]
  public static extern uint slsc_cfg_set_calculation_dynamics_mark(uint jarg1, int jarg2, double jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_dynamic_violation_reaction")]
  public static extern uint slsc_cfg_set_dynamic_violation_reaction(uint jarg1, int jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_dynamic_violation_reaction")]
  public static extern uint slsc_cfg_get_dynamic_violation_reaction(uint jarg1, out slsc_DynamicViolationReaction jarg2);

  /// <summary>
  /// Six double arrays go over as bare pointers in the order listed. Because they share one type,
  /// swapping any two compiles and runs, and only the call site keeps the order right. The result
  /// comes back through the out double.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_jump_time")]
  public static extern uint slsc_cfg_get_jump_time(uint jarg1, double[] jarg2, double[] jarg3, double[] jarg4, double[] jarg5, double[] jarg6, double[] jarg7, double jarg8, out double jarg9);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_simulation_setting")]
  public static extern uint slsc_cfg_set_simulation_setting(uint jarg1, int jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_simulation_setting")]
  public static extern uint slsc_cfg_get_simulation_setting(uint jarg1, out slsc_SimulationSetting jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_trajectory_order")]
  public static extern uint slsc_cfg_get_trajectory_order(uint jarg1, out slsc_TrajectoryOrder jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_trajectory_order")]
  public static extern uint slsc_cfg_set_trajectory_order(uint jarg1, int jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_set_table4d_default_input")]
  public static extern uint slsc_cfg_set_table4d_default_input(uint jarg1, double[] jarg2);

  /// <summary>
  /// This entry returns a raw IntPtr rather than a marshalled string. The marshaller neither copies
  /// nor frees what it points to, and the caller decides how to read it.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_cfg_get_scanmotioncontrol_version")]
  public static extern IntPtr slsc_cfg_get_scanmotioncontrol_version();

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_disable_laser")]
  public static extern uint slsc_ctrl_disable_laser(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_enable_laser")]
  public static extern uint slsc_ctrl_enable_laser(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_exec_init_laser_sequence")]
  public static extern uint slsc_ctrl_exec_init_laser_sequence(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_exec_shutdown_laser_sequence")]
  public static extern uint slsc_ctrl_exec_shutdown_laser_sequence(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_enable_manual_positioning")]
  public static extern uint slsc_ctrl_enable_manual_positioning(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_disable_manual_positioning")]
  public static extern uint slsc_ctrl_disable_manual_positioning(uint jarg1);

  /// <summary>
  /// The count comes back through the out uint and is written straight into the caller's variable.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_error_count")]
  public static extern uint slsc_ctrl_get_error_count(uint jarg1, out uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_event_count")]
  public static extern uint slsc_ctrl_get_event_count(uint jarg1, out uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_clear_all_events")]
  public static extern uint slsc_ctrl_clear_all_events(uint jarg1);

  /// <summary>
  /// The second argument is a proxy's native pointer, not an out value. The caller therefore
  /// supplies the target object, and native code works on it in place.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_system_state")]
  public static extern uint slsc_ctrl_get_system_state(uint jarg1, HandleRef jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_exec_state")]
  public static extern uint slsc_ctrl_get_exec_state(uint jarg1, out slsc_ExecState jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_free_variable")]
  public static extern uint slsc_ctrl_get_free_variable(uint jarg1, uint jarg2, out uint jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_job_characteristic")]
  public static extern uint slsc_ctrl_get_job_characteristic(uint jarg1, uint jarg2, int jarg3, out double jarg4);

  /// <summary>
  /// The caller allocates the array before the call. Native code writes into the pinned memory
  /// directly, so the new values are visible in the managed array as soon as the call returns, with
  /// no copy-back.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_positions")]
  public static extern uint slsc_ctrl_get_positions(uint jarg1, int jarg2, int jarg3, double[] jarg4);

  /// <summary>
  /// The uint[] is blittable and pinned like the double arrays, and jarg4 travels beside it. The
  /// string comes first as an ANSI input.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_get_extended_head_status_block")]
  public static extern uint slsc_ctrl_get_extended_head_status_block(uint jarg1, string jarg2, uint[] jarg3, uint jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_read_signal")]
  public static extern uint slsc_ctrl_read_signal(uint jarg1, int jarg2, out double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_manual_laser_signal_off")]
  public static extern uint slsc_manual_laser_signal_off(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_manual_laser_signal_on")]
  public static extern uint slsc_manual_laser_signal_on(uint jarg1);

  /// <summary>
  /// jarg5 is an int, and the first argument after the handle is a pinned array of positions read
  /// by native code.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_manual_move_kinematic")]
  public static extern uint slsc_manual_move_kinematic(uint jarg1, double[] jarg2, double jarg3, double jarg4, int jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_set_free_variable")]
  public static extern uint slsc_ctrl_set_free_variable(uint jarg1, uint jarg2, uint jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_set_laser_pulses")]
  public static extern uint slsc_ctrl_set_laser_pulses(uint jarg1, double jarg2, double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_start_execution")]
  public static extern uint slsc_ctrl_start_execution(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_stop")]
  public static extern uint slsc_ctrl_stop(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_stop_controlled")]
  public static extern uint slsc_ctrl_stop_controlled(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_write_analog_x")]
  public static extern uint slsc_ctrl_write_analog_x(uint jarg1, int jarg2, double jarg3);

  /// <summary>
  /// The value is a 16-bit ushort, so converting from int needs an explicit cast, and in an
  /// unchecked context that cast keeps only the low 16 bits. For example, (ushort)65536 passes 0,
  /// and (ushort)70000 passes 4464.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_write_digital_x")]
  public static extern uint slsc_ctrl_write_digital_x(uint jarg1, int jarg2, ushort jarg3);

  /// <summary>
  /// Both ushort arguments are 16 bits wide, and the same truncation on casting applies to each of
  /// them.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_write_digital_mask_x")]
  public static extern uint slsc_ctrl_write_digital_mask_x(uint jarg1, int jarg2, ushort jarg3, ushort jarg4);

  /// <summary>
  /// A string and a uint go in, and two values come out: a 16-bit ushort and a uint, both written
  /// directly into the caller's variables.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_read_digital_input_buffer")]
  public static extern uint slsc_ctrl_read_digital_input_buffer(uint jarg1, string jarg2, uint jarg3, out ushort jarg4, out uint jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_enable_data_stream")]
  public static extern uint slsc_ctrl_enable_data_stream(uint jarg1, uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_disable_data_stream")]
  public static extern uint slsc_ctrl_disable_data_stream(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_log_record")]
  public static extern uint slsc_ctrl_log_record(uint jarg1, string jarg2, int jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_log_raw_record")]
  public static extern uint slsc_ctrl_log_raw_record(uint jarg1, string jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ctrl_reload_correction_file")]
  public static extern uint slsc_ctrl_reload_correction_file(uint jarg1, uint jarg2);

  /// <summary>
  /// The uint written to jarg2 comes back through the out parameter. It is not the return value,
  /// which is the uint that every slsc_ entry returns.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_begin")]
  public static extern uint slsc_job_begin(uint jarg1, out uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_begin_absolute")]
  public static extern uint slsc_job_begin_absolute(uint jarg1, out uint jarg2, double[] jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_begin_module")]
  public static extern uint slsc_job_begin_module(uint jarg1, out uint jarg2, double[] jarg3, string jarg4);

  /// <summary>
  /// This entry takes only the handle; no other argument crosses the boundary.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_end")]
  public static extern uint slsc_job_end(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_jump")]
  public static extern uint slsc_job_jump(uint jarg1, double[] jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_jump_min_time")]
  public static extern uint slsc_job_jump_min_time(uint jarg1, double[] jarg2, double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_jump")]
  public static extern uint slsc_job_para_jump(uint jarg1, double[] jarg2, double[] jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_jump_min_time")]
  public static extern uint slsc_job_para_jump_min_time(uint jarg1, double[] jarg2, double jarg3, double[] jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_line")]
  public static extern uint slsc_job_line(uint jarg1, double[] jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_line")]
  public static extern uint slsc_job_para_line(uint jarg1, double[] jarg2, double[] jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_arc")]
  public static extern uint slsc_job_arc(uint jarg1, double[] jarg2, double[] jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_arc")]
  public static extern uint slsc_job_para_arc(uint jarg1, double[] jarg2, double[] jarg3, double[] jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_circle")]
  public static extern uint slsc_job_circle(uint jarg1, double[] jarg2, double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_circle")]
  public static extern uint slsc_job_para_circle(uint jarg1, double[] jarg2, double jarg3, double[] jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_dashed_line")]
  public static extern uint slsc_job_dashed_line(uint jarg1, double[] jarg2, uint jarg3, double[] jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_dashed_line")]
  public static extern uint slsc_job_para_dashed_line(uint jarg1, double[] jarg2, uint jarg3, double[] jarg4, double[] jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_dashed_arc")]
  public static extern uint slsc_job_dashed_arc(uint jarg1, double[] jarg2, double[] jarg3, uint jarg4, double[] jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_dashed_arc")]
  public static extern uint slsc_job_para_dashed_arc(uint jarg1, double[] jarg2, double[] jarg3, uint jarg4, double[] jarg5, double[] jarg6);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_dashed_circle")]
  public static extern uint slsc_job_dashed_circle(uint jarg1, double[] jarg2, double jarg3, uint jarg4, double[] jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_dashed_circle")]
  public static extern uint slsc_job_para_dashed_circle(uint jarg1, double[] jarg2, double jarg3, uint jarg4, double[] jarg5, double[] jarg6);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_helix")]
  public static extern uint slsc_job_helix(uint jarg1, double[] jarg2, double[] jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_helix")]
  public static extern uint slsc_job_para_helix(uint jarg1, double[] jarg2, double[] jarg3, double jarg4, double[] jarg5);

  /// <summary>
  /// The options go over as a proxy's pointer. A null proxy reaches native code as a zero pointer
  /// through getCPtr.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_begin_polyline")]
  public static extern uint slsc_job_begin_polyline(uint jarg1, HandleRef jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_end_polyline")]
  public static extern uint slsc_job_end_polyline(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_disable")]
  public static extern uint slsc_job_para_disable(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_enable")]
  public static extern uint slsc_job_para_enable(uint jarg1, double[] jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_para_playback_module")]
  public static extern uint slsc_job_para_playback_module(uint jarg1, string jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_playback_module")]
  public static extern uint slsc_job_playback_module(uint jarg1, string jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_corner_tolerance")]
  public static extern uint slsc_job_set_corner_tolerance(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_line_tolerance")]
  public static extern uint slsc_job_set_line_tolerance(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_contour_dependent_speed_control_2d")]
  public static extern uint slsc_job_set_contour_dependent_speed_control_2d(uint jarg1, int jarg2, double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_free_variable")]
  public static extern uint slsc_job_set_free_variable(uint jarg1, uint jarg2, uint jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_jump_speed")]
  public static extern uint slsc_job_set_jump_speed(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_laser_on_move")]
  public static extern uint slsc_job_set_laser_on_move(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_laser_pulses")]
  public static extern uint slsc_job_set_laser_pulses(uint jarg1, double jarg2, double jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_mark_speed")]
  public static extern uint slsc_job_set_mark_speed(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_min_mark_speed")]
  public static extern uint slsc_job_set_min_mark_speed(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_calculation_dynamics_jump")]
  public static extern uint slsc_job_set_calculation_dynamics_jump(uint jarg1, int jarg2, double jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_calculation_dynamics_mark")]
  public static extern uint slsc_job_set_calculation_dynamics_mark(uint jarg1, int jarg2, double jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_matrix_and_offset")]
  public static extern uint slsc_job_set_matrix_and_offset(uint jarg1, double[] jarg2, double[] jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_set_rot_and_offset_2d")]
  public static extern uint slsc_job_set_rot_and_offset_2d(uint jarg1, double jarg2, double[] jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_wait_with_laser_off")]
  public static extern uint slsc_job_wait_with_laser_off(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_wait_with_laser_on")]
  public static extern uint slsc_job_wait_with_laser_on(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_write_analog_x")]
  public static extern uint slsc_job_write_analog_x(uint jarg1, int jarg2, double jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_write_digital_x")]
  public static extern uint slsc_job_write_digital_x(uint jarg1, int jarg2, ushort jarg3, double jarg4);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_write_digital_mask_x")]
  public static extern uint slsc_job_write_digital_mask_x(uint jarg1, int jarg2, ushort jarg3, ushort jarg4, double jarg5);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_read_digital_input")]
  public static extern uint slsc_job_read_digital_input(uint jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_begin_pixel_line_co2")]
  public static extern uint slsc_job_begin_pixel_line_co2(uint jarg1, double jarg2, double jarg3);

  /// <summary>
  /// The point array is pinned and passed without a length, followed by one double.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_pixel_co2")]
  public static extern uint slsc_job_pixel_co2(uint jarg1, double[] jarg2, double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_end_pixel_line_co2")]
  public static extern uint slsc_job_end_pixel_line_co2(uint jarg1);

  /// <summary>
  /// Two pinned arrays and a uint are followed by two doubles. The uint is the only size that
  /// crosses the boundary.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_pixel_array_co2")]
  public static extern uint slsc_job_pixel_array_co2(uint jarg1, double[] jarg2, double[] jarg3, uint jarg4, double jarg5, double jarg6);

  /// <summary>
  /// As with the polyline call, the options travel as the proxy's native pointer, and a null proxy
  /// turns into a zero pointer.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_begin_shot")]
  public static extern uint slsc_job_begin_shot(uint jarg1, HandleRef jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_shot")]
  public static extern uint slsc_job_shot(uint jarg1, double[] jarg2, double jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_end_shot")]
  public static extern uint slsc_job_end_shot(uint jarg1);

  /// <summary>
  /// The HandleRef keeps the proxy reachable only until this call returns.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_wobbel_enable")]
  public static extern uint slsc_job_wobbel_enable(uint jarg1, HandleRef jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_wobbel_disable")]
  public static extern uint slsc_job_wobbel_disable(uint jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_start_record")]
  public static extern uint slsc_job_start_record(uint jarg1, int jarg2, int jarg3);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_job_stop_record")]
  public static extern uint slsc_job_stop_record(uint jarg1);

  /// <summary>
  /// This is the only slsc_ call here that takes a string instead of a uint handle as its first
  /// argument, so it can be made before any initialize call.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_util_reset_pcie")]
  public static extern uint slsc_util_reset_pcie(string jarg1);

  /// <summary>
  /// The callback wrappers call this from Dispose only while they own the native object. Each
  /// wrapper clears its ownership flag first and then zeroes its handle, so this runs at most once
  /// per object.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_ExecTimeCallback")]
  public static extern void delete_ExecTimeCallback(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_JobCallback")]
  public static extern void delete_JobCallback(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_LoadProgressCallback")]
  public static extern void delete_LoadProgressCallback(HandleRef jarg1);

  /// <summary>
  /// Each property read or write is a separate native call on the struct behind the HandleRef. No
  /// managed copy of the field is kept, so each read returns whatever is in native memory at that
  /// moment.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_VersionInfo_Major_set")]
  public static extern void VersionInfo_Major_set(HandleRef jarg1, uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_VersionInfo_Major_get")]
  public static extern uint VersionInfo_Major_get(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_VersionInfo_Minor_set")]
  public static extern void VersionInfo_Minor_set(HandleRef jarg1, uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_VersionInfo_Minor_get")]
  public static extern uint VersionInfo_Minor_get(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_VersionInfo_Revision_set")]
  public static extern void VersionInfo_Revision_set(HandleRef jarg1, uint jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_VersionInfo_Revision_get")]
  public static extern uint VersionInfo_Revision_get(HandleRef jarg1);

  /// <summary>
  /// Allocates the struct on the native side and returns the bare pointer. Whoever wraps it must
  /// call delete_VersionInfo exactly once, and the ownership-flag pattern of the callback wrappers
  /// provides that.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_new_VersionInfo")]
  public static extern IntPtr new_VersionInfo();

  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_VersionInfo")]
  public static extern void delete_VersionInfo(HandleRef jarg1);

  /// <summary>
  /// These two types have only a delete entry in this class. Their native objects are not created
  /// through these declarations, only released by them.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_slsc_MultiParaChannels")]
  public static extern void delete_slsc_MultiParaChannels(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_slsc_PolylineOptions")]
  public static extern void delete_slsc_PolylineOptions(HandleRef jarg1);

  /// <summary>
  /// The sampling period crosses the boundary as a plain double in both directions.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_RecordingSettings_SamplingPeriod_set")]
  public static extern void slsc_RecordingSettings_SamplingPeriod_set(HandleRef jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_RecordingSettings_SamplingPeriod_get")]
  public static extern double slsc_RecordingSettings_SamplingPeriod_get(HandleRef jarg1);

  /// <summary>
  /// A C# bool marshals by default as a 4-byte Win32 BOOL. false travels as 0 and true as 1, and on
  /// the way back any non-zero value reads as true.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_RecordingSettings_RingBufferModeEnabled_set")]
  public static extern void slsc_RecordingSettings_RingBufferModeEnabled_set(HandleRef jarg1, bool jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_RecordingSettings_RingBufferModeEnabled_get")]
  public static extern bool slsc_RecordingSettings_RingBufferModeEnabled_get(HandleRef jarg1);

  /// <summary>
  /// The native object is allocated here and released by delete_slsc_RecordingSettings just below.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_new_slsc_RecordingSettings")]
  public static extern IntPtr new_slsc_RecordingSettings();

  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_slsc_RecordingSettings")]
  public static extern void delete_slsc_RecordingSettings(HandleRef jarg1);

  /// <summary>
  /// Enum fields of native structs are read back here as int, unlike the getters that use an out
  /// enum. Callers cast in both directions, and the cast is not checked.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ShotOptions_Mode_set")]
  public static extern void slsc_ShotOptions_Mode_set(HandleRef jarg1, int jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ShotOptions_Mode_get")]
  public static extern int slsc_ShotOptions_Mode_get(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ShotOptions_PreShotDuration_set")]
  public static extern void slsc_ShotOptions_PreShotDuration_set(HandleRef jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_ShotOptions_PreShotDuration_get")]
  public static extern double slsc_ShotOptions_PreShotDuration_get(HandleRef jarg1);

  /// <summary>
  /// new_ and delete_ for ShotOptions form one allocate-and-release pair.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_new_slsc_ShotOptions")]
  public static extern IntPtr new_slsc_ShotOptions();

  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_slsc_ShotOptions")]
  public static extern void delete_slsc_ShotOptions(HandleRef jarg1);

  /// <summary>
  /// All three state fields are set and read as int. An int with no matching enum member is
  /// returned unchanged.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_SystemState_PlannerState_set")]
  public static extern void slsc_SystemState_PlannerState_set(HandleRef jarg1, int jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_SystemState_PlannerState_get")]
  public static extern int slsc_SystemState_PlannerState_get(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_SystemState_LoaderState_set")]
  public static extern void slsc_SystemState_LoaderState_set(HandleRef jarg1, int jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_SystemState_LoaderState_get")]
  public static extern int slsc_SystemState_LoaderState_get(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_SystemState_ExecState_set")]
  public static extern void slsc_SystemState_ExecState_set(HandleRef jarg1, int jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_SystemState_ExecState_get")]
  public static extern int slsc_SystemState_ExecState_get(HandleRef jarg1);

  /// <summary>
  /// The caller allocates a SystemState here. That object is what gets passed by pointer to
  /// slsc_ctrl_get_system_state.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_new_slsc_SystemState")]
  public static extern IntPtr new_slsc_SystemState();

  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_slsc_SystemState")]
  public static extern void delete_slsc_SystemState(HandleRef jarg1);

  /// <summary>
  /// The figure travels as an int, while the frequency and both amplitudes below travel as doubles.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_Wobbel_Figure_set")]
  public static extern void slsc_Wobbel_Figure_set(HandleRef jarg1, int jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_Wobbel_Figure_get")]
  public static extern int slsc_Wobbel_Figure_get(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_Wobbel_Frequency_set")]
  public static extern void slsc_Wobbel_Frequency_set(HandleRef jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_Wobbel_Frequency_get")]
  public static extern double slsc_Wobbel_Frequency_get(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_Wobbel_AmplitudeLongitudinal_set")]
  public static extern void slsc_Wobbel_AmplitudeLongitudinal_set(HandleRef jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_Wobbel_AmplitudeLongitudinal_get")]
  public static extern double slsc_Wobbel_AmplitudeLongitudinal_get(HandleRef jarg1);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_Wobbel_AmplitudeTransversal_set")]
  public static extern void slsc_Wobbel_AmplitudeTransversal_set(HandleRef jarg1, double jarg2);

  [DllImport("SCANmotionControl", EntryPoint="CSharp_slsc_Wobbel_AmplitudeTransversal_get")]
  public static extern double slsc_Wobbel_AmplitudeTransversal_get(HandleRef jarg1);

  /// <summary>
  /// Allocates a native Wobbel whose fields are then set through the accessors above before its
  /// pointer is passed to slsc_job_wobbel_enable.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_new_slsc_Wobbel")]
  public static extern IntPtr new_slsc_Wobbel();

  /// <summary>
  /// Releases the object from new_slsc_Wobbel. After this the pointer must not reach any accessor
  /// or enable call again.
  /// </summary>
  [DllImport("SCANmotionControl", EntryPoint="CSharp_delete_slsc_Wobbel")]
  public static extern void delete_slsc_Wobbel(HandleRef jarg1);
}
