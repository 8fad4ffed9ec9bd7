/*
 * Stand-in for the vendor's native SCANmotionControl library (controller board, scan head and
 * their simulator), which can't be had here. It is not the vendor's code: it is written from the
 * project's callers (SmcInstance and the wrapper's P/Invoke declarations) and exports only the
 * CSharp_* entry points they reach. It keeps a plain 2-D galvo in memory: settings, outputs, jobs
 * and their motion at the set speeds, sampled every 10 us; in simulation mode an executed job, and
 * a module job as it loads, is written as a CSV, and module jobs are written to and played back
 * from plain text files.
 * Built with cc into libSCANmotionControl.so on non-Windows machines; on Windows the real DLL is used.
 */
#include <math.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

/* The status bits SmcCodes names. */
#define ERR_OCCURRED (1u << 1)
#define NOT_INITIALIZED (1u << 2)
#define IN_EXECUTING (1u << 3)
#define NOT_READY (1u << 5)
#define UNPLAUSIBLE (1u << 6)
#define JOB_STRUCTURE (1u << 7)
#define XML_LOAD_ERROR (1u << 14)
#define MAX_INSTANCES_REACHED (1u << 30)

enum { EXEC_IDLE, EXEC_READY, EXEC_EXECUTING, EXEC_ERROR, EXEC_STOPPED };
enum { SIM_SIMULATION, SIM_HARDWARE, SIM_DURATION };
enum { LEVEL_INFO, LEVEL_WARNING, LEVEL_ERROR };
enum { C_JUMP, C_LINE, C_ARC, C_JUMP_MIN, C_WAIT_OFF, C_WAIT_ON, C_MARK_SPEED, C_JUMP_SPEED,
       C_ROT_OFFSET, C_PULSES, C_ANALOG, C_RECORD_START, C_RECORD_STOP, C_KINDS };

static const char *command_names[C_KINDS] = {
  "jump", "line", "arc", "jump_min_time", "wait_with_laser_off", "wait_with_laser_on",
  "set_mark_speed", "set_jump_speed", "set_rot_and_offset_2d", "set_laser_pulses",
  "write_analog_x", "start_raw_record", "stop_record"
};

#define SAMPLE_PERIOD 1e-5
#define HEAD_STATUS_WORDS 256
#define MAX_INSTANCES 16
#define AXIS_VELOCITY 20000.0
#define AXIS_ACCELERATION 2.0e7
#define AXIS_JERK 1.0e12

typedef struct { int kind; double v[5]; } command;

typedef struct {
  long samples;
  int have, have_on, have_mark;
  double min[2], max[2], on_min[2], on_max[2], mark_min, mark_max;
} motion_stats;

typedef struct {
  unsigned id;
  int module, defined;
  char *module_path, *simulation_file;
  double start[2];
  command *commands;
  size_t count, capacity;
  motion_stats stats;
} job;

typedef struct { int level; unsigned long long code; char *message; } entry;
typedef struct { entry *items; size_t count, capacity; } entry_list;

typedef struct {
  unsigned handle;
  int simulation, exec, laser, stream;
  unsigned stream_exponent;
  char output_dir[4096];
  double position[2];
  double mark_speed, jump_speed, min_mark_speed, corner_tolerance, line_tolerance;
  int blend, order;
  double mark_dyn[2][2], jump_dyn[2][2];
  double pre_trigger, switch_offset, min_off, half_period, pulse_length;
  unsigned short digital[3];
  double analog[2];
  job *jobs;
  size_t job_count;
  job *open_job;
  unsigned next_job_id;
  entry_list errors, events;
} instance;

typedef struct { unsigned Major, Minor, Revision; } version_info;
typedef struct { int PlannerState, LoaderState, ExecState; } system_state;
typedef struct { double SamplingPeriod; int RingBufferModeEnabled; } recording_settings;

static pthread_mutex_t gate = PTHREAD_MUTEX_INITIALIZER;
static instance *instances[MAX_INSTANCES];
static unsigned next_handle = 1;

static char *copy_text(const char *text) {
  char *copy = malloc(strlen(text) + 1);
  strcpy(copy, text);
  return copy;
}

static void add_entry(entry_list *list, int level, unsigned long long code, const char *message) {
  if (list->count == list->capacity) {
    list->capacity = list->capacity ? list->capacity * 2 : 16;
    list->items = realloc(list->items, list->capacity * sizeof(entry));
  }
  list->items[list->count].level = level;
  list->items[list->count].code = code;
  list->items[list->count].message = copy_text(message);
  list->count++;
}

static void info(instance *in, const char *format, ...) {
  char text[512];
  va_list args;
  va_start(args, format);
  vsnprintf(text, sizeof text, format, args);
  va_end(args);
  add_entry(&in->events, LEVEL_INFO, 0, text);
}

/* A refused call: the error and an Error event are recorded, and the bit is returned. */
static unsigned refuse(instance *in, unsigned code, const char *format, ...) {
  char text[512];
  va_list args;
  va_start(args, format);
  vsnprintf(text, sizeof text, format, args);
  va_end(args);
  add_entry(&in->errors, LEVEL_ERROR, code, text);
  add_entry(&in->events, LEVEL_ERROR, code, text);
  return code;
}

static instance *find(unsigned handle) {
  for (int i = 0; i < MAX_INSTANCES; i++)
    if (instances[i] && instances[i]->handle == handle) return instances[i];
  return NULL;
}

static void set_exec(instance *in, int exec, const char *why) {
  static const char *names[] = { "Idle", "ReadyForExecution", "Executing", "NotInitOrError", "Stopped" };
  if (in->exec != exec) info(in, "exec state %s -> %s (%s)", names[in->exec], names[exec], why);
  in->exec = exec;
}

static job *find_job(instance *in, unsigned id) {
  for (size_t i = 0; i < in->job_count; i++)
    if (in->jobs[i].id == id && in->jobs[i].defined) return &in->jobs[i];
  return NULL;
}

static void free_job(job *j) {
  free(j->module_path);
  free(j->simulation_file);
  free(j->commands);
}

static void append(job *j, int kind, double a, double b, double c, double d, double e) {
  if (j->count == j->capacity) {
    j->capacity = j->capacity ? j->capacity * 2 : 64;
    j->commands = realloc(j->commands, j->capacity * sizeof(command));
  }
  command *cmd = &j->commands[j->count++];
  cmd->kind = kind;
  cmd->v[0] = a; cmd->v[1] = b; cmd->v[2] = c; cmd->v[3] = d; cmd->v[4] = e;
}

/* ---- configuration XML: only the few elements read here, by local name ---- */

static const char *find_element(const char *xml, const char *name, const char **content_end) {
  size_t length = strlen(name);
  for (const char *p = strchr(xml, '<'); p; p = strchr(p + 1, '<')) {
    const char *tag = p + 1;
    const char *colon = tag;
    while (*colon && *colon != ':' && *colon != '>' && *colon != ' ' && *colon != '/') colon++;
    if (*colon == ':') tag = colon + 1;
    if (strncmp(tag, name, length) != 0 || !strchr(" \t\r\n/>", tag[length])) continue;
    const char *close = strchr(tag, '>');
    if (!close) return NULL;
    if (close[-1] == '/') { *content_end = close + 1; return close + 1; }
    const char *end = strchr(close + 1, '<');
    *content_end = end ? end : close + 1;
    return close + 1;
  }
  return NULL;
}

static int element_text(const char *xml, const char *name, char *out, size_t size) {
  const char *end;
  const char *start = find_element(xml, name, &end);
  if (!start) return 0;
  while (start < end && strchr(" \t\r\n", *start)) start++;
  while (end > start && strchr(" \t\r\n", end[-1])) end--;
  size_t n = (size_t)(end - start) < size - 1 ? (size_t)(end - start) : size - 1;
  memcpy(out, start, n);
  out[n] = 0;
  return 1;
}

static char *read_file(const char *path) {
  FILE *file = fopen(path, "rb");
  if (!file) return NULL;
  fseek(file, 0, SEEK_END);
  long size = ftell(file);
  fseek(file, 0, SEEK_SET);
  char *text = malloc(size + 1);
  size_t got = fread(text, 1, size, file);
  text[got] = 0;
  fclose(file);
  return text;
}

static void make_dirs(const char *path) {
  char buffer[4096];
  snprintf(buffer, sizeof buffer, "%s", path);
  for (char *p = buffer + 1; *p; p++) {
    if (*p != '/') continue;
    *p = 0;
    mkdir(buffer, 0777);
    *p = '/';
  }
  mkdir(buffer, 0777);
}

/* ---- motion: every command walked at the set speeds, one sample per 10 us ---- */

typedef struct {
  FILE *out;
  double time, x, y, mark_speed, jump_speed, angle, offset[2];
  int command;
  motion_stats stats;
} walk;

static void sample(walk *w, double x, double y, int laser) {
  motion_stats *s = &w->stats;
  w->time += SAMPLE_PERIOD;
  w->x = x;
  w->y = y;
  s->samples++;
  double p[2] = { x, y };
  for (int a = 0; a < 2; a++) {
    if (!s->have || p[a] < s->min[a]) s->min[a] = p[a];
    if (!s->have || p[a] > s->max[a]) s->max[a] = p[a];
    if (laser && (!s->have_on || p[a] < s->on_min[a])) s->on_min[a] = p[a];
    if (laser && (!s->have_on || p[a] > s->on_max[a])) s->on_max[a] = p[a];
  }
  s->have = 1;
  if (laser) s->have_on = 1;
  if (w->out) fprintf(w->out, "%.5f;%.6f;%.6f;%d;%d\n", w->time, x, y, laser, w->command);
}

static void displace(walk *w, const double *p, double *out) {
  double c = cos(w->angle), s = sin(w->angle);
  out[0] = c * p[0] - s * p[1] + w->offset[0];
  out[1] = s * p[0] + c * p[1] + w->offset[1];
}

static void marking(walk *w, double speed) {
  motion_stats *s = &w->stats;
  if (!s->have_mark || speed < s->mark_min) s->mark_min = speed;
  if (!s->have_mark || speed > s->mark_max) s->mark_max = speed;
  s->have_mark = 1;
}

static void move(walk *w, const double *target, double speed, double min_time, int laser) {
  double to[2];
  displace(w, target, to);
  double x0 = w->x, y0 = w->y, length = hypot(to[0] - x0, to[1] - y0);
  long n = (long)ceil(length / speed / SAMPLE_PERIOD - 1e-9);
  long at_least = (long)ceil(min_time / SAMPLE_PERIOD - 1e-9);
  if (n < at_least) n = at_least;
  if (laser && length > 0) marking(w, speed);
  for (long i = 1; i <= n; i++)
    sample(w, x0 + (to[0] - x0) * i / n, y0 + (to[1] - y0) * i / n, laser);
  w->x = to[0];
  w->y = to[1];
}

static void arc(walk *w, const double *mid_in, const double *target_in, double speed) {
  double mid[2], to[2], x0 = w->x, y0 = w->y;
  displace(w, mid_in, mid);
  displace(w, target_in, to);
  /* The circle through the current point, the mid point and the target. */
  double ax = mid[0] - x0, ay = mid[1] - y0, bx = to[0] - x0, by = to[1] - y0;
  double d = 2 * (ax * by - ay * bx);
  if (fabs(d) < 1e-12) { move(w, target_in, speed, 0, 1); return; }
  double cx = x0 + (by * (ax * ax + ay * ay) - ay * (bx * bx + by * by)) / d;
  double cy = y0 + (ax * (bx * bx + by * by) - bx * (ax * ax + ay * ay)) / d;
  double r = hypot(x0 - cx, y0 - cy);
  double a0 = atan2(y0 - cy, x0 - cx), am = atan2(mid[1] - cy, mid[0] - cx), a1 = atan2(to[1] - cy, to[0] - cx);
  double ccw = fmod(a1 - a0 + 4 * M_PI, 2 * M_PI), ccw_mid = fmod(am - a0 + 4 * M_PI, 2 * M_PI);
  if (ccw == 0) ccw = 2 * M_PI;
  double sweep = ccw_mid <= ccw ? ccw : ccw - 2 * M_PI;
  long n = (long)ceil(r * fabs(sweep) / speed / SAMPLE_PERIOD - 1e-9);
  marking(w, speed);
  for (long i = 1; i < n; i++) {
    double a = a0 + sweep * i / n;
    sample(w, cx + r * cos(a), cy + r * sin(a), 1);
  }
  if (n > 0) sample(w, to[0], to[1], 1);
  w->x = to[0];
  w->y = to[1];
}

static void wait_in_place(walk *w, double seconds, int laser) {
  long n = (long)llround(seconds / SAMPLE_PERIOD);
  for (long i = 0; i < n; i++) sample(w, w->x, w->y, laser);
}

static void run(instance *in, job *j, double x, double y, FILE *out) {
  walk w;
  memset(&w, 0, sizeof w);
  w.out = out;
  w.x = x;
  w.y = y;
  w.mark_speed = in->mark_speed;
  w.jump_speed = in->jump_speed;
  for (size_t i = 0; i < j->count; i++) {
    command *c = &j->commands[i];
    w.command = (int)i + 1;
    switch (c->kind) {
      case C_JUMP: move(&w, c->v, w.jump_speed, 0, 0); break;
      case C_JUMP_MIN: move(&w, c->v, w.jump_speed, c->v[2], 0); break;
      case C_LINE: move(&w, c->v, w.mark_speed, 0, 1); break;
      case C_ARC: arc(&w, c->v, c->v + 2, w.mark_speed); break;
      case C_WAIT_OFF: wait_in_place(&w, c->v[0], 0); break;
      case C_WAIT_ON: wait_in_place(&w, c->v[0], 1); break;
      case C_MARK_SPEED: w.mark_speed = c->v[0]; break;
      case C_JUMP_SPEED: w.jump_speed = c->v[0]; break;
      case C_ROT_OFFSET: w.angle = c->v[0]; w.offset[0] = c->v[1]; w.offset[1] = c->v[2]; break;
      default: break;
    }
  }
  j->stats = w.stats;
  in->position[0] = w.x;
  in->position[1] = w.y;
}

/* ---- modules: one plain text line per command ---- */

static int write_module(job *j) {
  FILE *file = fopen(j->module_path, "w");
  if (!file) return 0;
  for (size_t i = 0; i < j->count; i++) {
    command *c = &j->commands[i];
    fprintf(file, "%s %.17g %.17g %.17g %.17g %.17g\n", command_names[c->kind],
            c->v[0], c->v[1], c->v[2], c->v[3], c->v[4]);
  }
  return fclose(file) == 0;
}

static int play_module(job *into, const char *path) {
  FILE *file = fopen(path, "r");
  if (!file) return 0;
  char name[64];
  double v[5];
  while (fscanf(file, "%63s %lf %lf %lf %lf %lf", name, v, v + 1, v + 2, v + 3, v + 4) == 6)
    for (int k = 0; k < C_KINDS; k++)
      if (strcmp(name, command_names[k]) == 0) append(into, k, v[0], v[1], v[2], v[3], v[4]);
  fclose(file);
  return 1;
}

/* ---- entry points ---- */

#define ENTER(h) \
  pthread_mutex_lock(&gate); \
  instance *in = find(h); \
  if (!in) { pthread_mutex_unlock(&gate); return NOT_INITIALIZED; }
#define LEAVE(code) do { unsigned left_ = (code); pthread_mutex_unlock(&gate); return left_; } while (0)

EXPORT void *CSharp_slsc_cfg_get_scanmotioncontrol_version(void) {
  version_info *v = malloc(sizeof *v);
  v->Major = 0; v->Minor = 1; v->Revision = 0;
  return v;
}
EXPORT unsigned CSharp_VersionInfo_Major_get(version_info *v) { return v->Major; }
EXPORT unsigned CSharp_VersionInfo_Minor_get(version_info *v) { return v->Minor; }
EXPORT unsigned CSharp_VersionInfo_Revision_get(version_info *v) { return v->Revision; }
EXPORT void CSharp_delete_VersionInfo(version_info *v) { free(v); }

EXPORT void *CSharp_new_slsc_SystemState(void) { return calloc(1, sizeof(system_state)); }
EXPORT void CSharp_delete_slsc_SystemState(system_state *s) { free(s); }
EXPORT int CSharp_slsc_SystemState_PlannerState_get(system_state *s) { return s->PlannerState; }
EXPORT int CSharp_slsc_SystemState_LoaderState_get(system_state *s) { return s->LoaderState; }
EXPORT int CSharp_slsc_SystemState_ExecState_get(system_state *s) { return s->ExecState; }

EXPORT void *CSharp_new_slsc_RecordingSettings(void) { return calloc(1, sizeof(recording_settings)); }
EXPORT void CSharp_delete_slsc_RecordingSettings(recording_settings *s) { free(s); }
EXPORT void CSharp_slsc_RecordingSettings_SamplingPeriod_set(recording_settings *s, double v) { s->SamplingPeriod = v; }
EXPORT void CSharp_slsc_RecordingSettings_RingBufferModeEnabled_set(recording_settings *s, int v) { s->RingBufferModeEnabled = v; }

EXPORT unsigned CSharp_slsc_cfg_initialize_from_file(unsigned *handle, const char *path) {
  *handle = 0;
  char *xml = read_file(path);
  if (!xml) return XML_LOAD_ERROR;
  const char *end;
  if (!find_element(xml, "GeneralConfig", &end)) { free(xml); return XML_LOAD_ERROR; }
  pthread_mutex_lock(&gate);
  int slot = -1;
  for (int i = 0; i < MAX_INSTANCES && slot < 0; i++) if (!instances[i]) slot = i;
  if (slot < 0) { pthread_mutex_unlock(&gate); free(xml); return MAX_INSTANCES_REACHED; }
  instance *in = calloc(1, sizeof *in);
  char text[4096];
  in->simulation = SIM_HARDWARE;
  if (element_text(xml, "SimulationMode", text, sizeof text)) {
    if (strcmp(text, "Simulation") == 0) in->simulation = SIM_SIMULATION;
    else if (strcmp(text, "DurationEstimator") == 0) in->simulation = SIM_DURATION;
  }
  /* A relative output folder is taken from the configuration file's own folder. */
  if (!element_text(xml, "SimOutputFileDirectory", text, sizeof text) || !text[0]) strcpy(text, ".");
  if (text[0] == '/') snprintf(in->output_dir, sizeof in->output_dir, "%s", text);
  else {
    const char *slash = strrchr(path, '/');
    int folder = slash ? (int)(slash - path) : 1;
    snprintf(in->output_dir, sizeof in->output_dir, "%.*s/%s", folder, slash ? path : ".", text);
  }
  free(xml);
  for (size_t n = strlen(in->output_dir); n > 1 && in->output_dir[n - 1] == '/'; n--) in->output_dir[n - 1] = 0;
  in->mark_speed = 1000;
  in->jump_speed = 5000;
  in->min_mark_speed = 10;
  in->corner_tolerance = 0.01;
  in->line_tolerance = 0.01;
  for (int a = 0; a < 2; a++) in->mark_dyn[a][0] = in->mark_dyn[a][1] = in->jump_dyn[a][0] = in->jump_dyn[a][1] = 1;
  in->next_job_id = 1;
  in->handle = next_handle++;
  instances[slot] = in;
  info(in, "initialized from %s", path);
  *handle = in->handle;
  pthread_mutex_unlock(&gate);
  return 0;
}

EXPORT unsigned CSharp_slsc_cfg_delete(unsigned h) {
  ENTER(h);
  for (int i = 0; i < MAX_INSTANCES; i++) if (instances[i] == in) instances[i] = NULL;
  for (size_t i = 0; i < in->job_count; i++) free_job(&in->jobs[i]);
  for (size_t i = 0; i < in->errors.count; i++) free(in->errors.items[i].message);
  for (size_t i = 0; i < in->events.count; i++) free(in->events.items[i].message);
  free(in->errors.items);
  free(in->events.items);
  free(in->jobs);
  free(in);
  LEAVE(0);
}

/* ---- identity and state ---- */

EXPORT unsigned CSharp_slsc_cfg_get_simulation_setting(unsigned h, int *value) { ENTER(h); *value = in->simulation; LEAVE(0); }
EXPORT unsigned CSharp_slsc_cfg_get_current_kinematic__SWIG_0(unsigned h, char **name) { ENTER(h); *name = copy_text("Galvo2D"); LEAVE(0); }
EXPORT unsigned CSharp_slsc_cfg_get_current_kinematic__SWIG_1(unsigned h, char *name, unsigned size) { ENTER(h); snprintf(name, size, "Galvo2D"); LEAVE(0); }
EXPORT unsigned CSharp_slsc_cfg_get_kinematic_names(unsigned h, char **names) { ENTER(h); *names = copy_text("Galvo2D"); LEAVE(0); }
EXPORT unsigned CSharp_slsc_cfg_get_current_axis_names(unsigned h, char **names) { ENTER(h); *names = copy_text("X,Y"); LEAVE(0); }
EXPORT unsigned CSharp_slsc_cfg_get_current_controlled_axes_types(unsigned h, int *types) { ENTER(h); *types = 0; LEAVE(0); }

EXPORT unsigned CSharp_slsc_cfg_get_axis_dynamic_limits(unsigned h, const char *axis, double *velocity, double *acceleration, double *jerk) {
  ENTER(h);
  if (strcmp(axis, "X") != 0 && strcmp(axis, "Y") != 0) LEAVE(refuse(in, UNPLAUSIBLE, "unknown axis %s", axis));
  *velocity = AXIS_VELOCITY;
  *acceleration = AXIS_ACCELERATION;
  *jerk = AXIS_JERK;
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_cfg_get_operation_status(unsigned h, int *status) {
  ENTER(h);
  *status = in->exec == EXEC_STOPPED || in->exec == EXEC_ERROR ? 2 : in->exec == EXEC_EXECUTING ? 1 : 0;
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_get_exec_state(unsigned h, int *state) { ENTER(h); *state = in->exec; LEAVE(0); }

EXPORT unsigned CSharp_slsc_ctrl_get_system_state(unsigned h, system_state *state) {
  ENTER(h);
  int proc = in->exec == EXEC_STOPPED ? 4 : in->open_job ? 1 : 0;
  state->ExecState = in->exec;
  state->PlannerState = proc;
  state->LoaderState = proc;
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_cfg_get_positions_size(unsigned h, int step, unsigned *size) {
  ENTER(h);
  if (step < 0 || step > 3) LEAVE(refuse(in, UNPLAUSIBLE, "unknown transformation step %d", step));
  *size = 2;
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_get_positions(unsigned h, int type, int step, double *positions) {
  ENTER(h);
  if (type < 0 || type > 1 || step < 0 || step > 3) LEAVE(refuse(in, UNPLAUSIBLE, "unknown position type %d or step %d", type, step));
  positions[0] = in->position[0];
  positions[1] = in->position[1];
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_get_extended_head_status_block(unsigned h, const char *axis, unsigned *block, unsigned size) {
  ENTER(h);
  (void)axis;
  for (unsigned i = 0; i < size && i < HEAD_STATUS_WORDS; i++) block[i] = 0;
  LEAVE(0);
}

/* ---- settings ---- */

#define SETTING(name, field, lowest) \
  EXPORT unsigned CSharp_slsc_cfg_get_##name(unsigned h, double *value) { ENTER(h); *value = in->field; LEAVE(0); } \
  EXPORT unsigned CSharp_slsc_cfg_set_##name(unsigned h, double value) { \
    ENTER(h); \
    if (!(value >= lowest)) LEAVE(refuse(in, UNPLAUSIBLE, "slsc_cfg_set_" #name ": %g is out of range", value)); \
    in->field = value; \
    LEAVE(0); \
  }

SETTING(mark_speed, mark_speed, 1e-9)
SETTING(jump_speed, jump_speed, 1e-9)
SETTING(min_mark_speed, min_mark_speed, 0)
SETTING(corner_tolerance, corner_tolerance, 0)
SETTING(line_tolerance, line_tolerance, 0)
SETTING(laser_pre_trigger_time, pre_trigger, 0)
SETTING(laser_switch_offset_time, switch_offset, 0)
SETTING(laser_min_off_time, min_off, 0)

EXPORT unsigned CSharp_slsc_cfg_get_blend_mode(unsigned h, int *mode) { ENTER(h); *mode = in->blend; LEAVE(0); }
EXPORT unsigned CSharp_slsc_cfg_set_blend_mode(unsigned h, int mode) {
  ENTER(h);
  if (mode < 0 || mode > 2) LEAVE(refuse(in, UNPLAUSIBLE, "unknown blend mode %d", mode));
  in->blend = mode;
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_cfg_get_trajectory_order(unsigned h, int *order) { ENTER(h); *order = in->order; LEAVE(0); }
EXPORT unsigned CSharp_slsc_cfg_set_trajectory_order(unsigned h, int order) {
  ENTER(h);
  if (order < 0 || order > 1) LEAVE(refuse(in, UNPLAUSIBLE, "unknown trajectory order %d", order));
  in->order = order;
  LEAVE(0);
}

#define DYNAMICS(name, field) \
  EXPORT unsigned CSharp_slsc_cfg_get_calculation_dynamics_##name(unsigned h, int dof, double *acc, double *jerk) { \
    ENTER(h); \
    if (dof < 0 || dof > 1) LEAVE(refuse(in, UNPLAUSIBLE, "unknown degree of freedom %d", dof)); \
    *acc = in->field[dof][0]; \
    *jerk = in->field[dof][1]; \
    LEAVE(0); \
  } \
  EXPORT unsigned CSharp_slsc_cfg_set_calculation_dynamics_##name(unsigned h, int dof, double acc, double jerk) { \
    ENTER(h); \
    if (dof < 0 || dof > 1) LEAVE(refuse(in, UNPLAUSIBLE, "unknown degree of freedom %d", dof)); \
    if (!(acc >= 0) || !(jerk >= 0)) LEAVE(refuse(in, UNPLAUSIBLE, "negative dynamics factor")); \
    in->field[dof][0] = acc; \
    in->field[dof][1] = jerk; \
    LEAVE(0); \
  }

DYNAMICS(mark, mark_dyn)
DYNAMICS(jump, jump_dyn)

/* ---- laser, outputs, inputs, data stream ---- */

EXPORT unsigned CSharp_slsc_ctrl_enable_laser(unsigned h) { ENTER(h); in->laser = 1; info(in, "laser enabled"); LEAVE(0); }
EXPORT unsigned CSharp_slsc_ctrl_disable_laser(unsigned h) { ENTER(h); in->laser = 0; info(in, "laser disabled"); LEAVE(0); }

EXPORT unsigned CSharp_slsc_ctrl_set_laser_pulses(unsigned h, double half_period, double pulse_length) {
  ENTER(h);
  if (!(half_period >= 0) || !(pulse_length >= 0)) LEAVE(refuse(in, UNPLAUSIBLE, "negative laser pulse time"));
  in->half_period = half_period;
  in->pulse_length = pulse_length;
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_write_digital_x(unsigned h, int channel, unsigned short value) {
  ENTER(h);
  if (channel < 0 || channel > 2) LEAVE(refuse(in, UNPLAUSIBLE, "unknown digital output %d", channel));
  in->digital[channel] = value;
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_write_digital_mask_x(unsigned h, int channel, unsigned short value, unsigned short mask) {
  ENTER(h);
  if (channel < 0 || channel > 2) LEAVE(refuse(in, UNPLAUSIBLE, "unknown digital output %d", channel));
  in->digital[channel] = (unsigned short)((in->digital[channel] & ~mask) | (value & mask));
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_write_analog_x(unsigned h, int channel, double value) {
  ENTER(h);
  if (channel < 0 || channel > 1) LEAVE(refuse(in, UNPLAUSIBLE, "unknown analog output %d", channel));
  in->analog[channel] = value;
  LEAVE(0);
}

/* Output signals read back what was written; the inputs have nothing wired and read 0. */
EXPORT unsigned CSharp_slsc_ctrl_read_signal(unsigned h, int signal, double *value) {
  ENTER(h);
  switch (signal) {
    case 2: *value = in->analog[0]; break;
    case 3: *value = in->analog[1]; break;
    case 4: *value = in->digital[0]; break;
    case 5: *value = in->digital[1]; break;
    case 6: case 7: case 8: case 9: *value = 0; break;
    default: LEAVE(refuse(in, UNPLAUSIBLE, "unknown measurement signal %d", signal));
  }
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_enable_data_stream(unsigned h, unsigned exponent) {
  ENTER(h);
  in->stream = 1;
  in->stream_exponent = exponent;
  LEAVE(0);
}
EXPORT unsigned CSharp_slsc_ctrl_disable_data_stream(unsigned h) { ENTER(h); in->stream = 0; LEAVE(0); }

/* ---- events and errors ---- */

EXPORT unsigned CSharp_slsc_ctrl_get_error_count(unsigned h, unsigned *count) { ENTER(h); *count = (unsigned)in->errors.count; LEAVE(0); }
EXPORT unsigned CSharp_slsc_ctrl_get_event_count(unsigned h, unsigned *count) { ENTER(h); *count = (unsigned)in->events.count; LEAVE(0); }

EXPORT unsigned CSharp_slsc_ctrl_get_error(unsigned h, unsigned index, unsigned long long *code, char **message) {
  ENTER(h);
  if (index >= in->errors.count) LEAVE(UNPLAUSIBLE);
  *code = in->errors.items[index].code;
  *message = copy_text(in->errors.items[index].message);
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_get_event(unsigned h, unsigned index, int *level, unsigned long long *code, char **message) {
  ENTER(h);
  if (index >= in->events.count) LEAVE(UNPLAUSIBLE);
  *level = in->events.items[index].level;
  *code = in->events.items[index].code;
  *message = copy_text(in->events.items[index].message);
  LEAVE(0);
}

static unsigned simulate(instance *in, job *j, double x, double y);

/* ---- jobs ---- */

static unsigned begin(instance *in, unsigned *id, int module, const double *start, const char *path) {
  if (in->exec != EXEC_IDLE) return refuse(in, IN_EXECUTING, "slsc_job_begin: the controller is not idle");
  if (in->open_job) return refuse(in, JOB_STRUCTURE, "slsc_job_begin: job %u is still open", in->open_job->id);
  in->jobs = realloc(in->jobs, (in->job_count + 1) * sizeof(job));
  job *j = &in->jobs[in->job_count++];
  memset(j, 0, sizeof *j);
  j->id = in->next_job_id++;
  j->module = module;
  j->start[0] = start ? start[0] : in->position[0];
  j->start[1] = start ? start[1] : in->position[1];
  if (path) j->module_path = copy_text(path);
  in->open_job = j;
  *id = j->id;
  info(in, "job %u begun", j->id);
  return 0;
}

EXPORT unsigned CSharp_slsc_job_begin(unsigned h, unsigned *id) { ENTER(h); *id = 0; LEAVE(begin(in, id, 0, NULL, NULL)); }

EXPORT unsigned CSharp_slsc_job_begin_module(unsigned h, unsigned *id, double *start, const char *path) {
  ENTER(h);
  *id = 0;
  LEAVE(begin(in, id, 1, start, path));
}

EXPORT unsigned CSharp_slsc_job_end(unsigned h) {
  ENTER(h);
  job *j = in->open_job;
  if (!j) LEAVE(refuse(in, JOB_STRUCTURE, "slsc_job_end: no job is being defined"));
  in->open_job = NULL;
  double position[2] = { in->position[0], in->position[1] };
  /* A module is simulated as it loads, from its start point; a job's characteristics are worked
     out as it ends. Neither moves the head. */
  unsigned code = 0;
  if (j->module) code = simulate(in, j, j->start[0], j->start[1]);
  else run(in, j, j->start[0], j->start[1], NULL);
  in->position[0] = position[0];
  in->position[1] = position[1];
  j->defined = 1;
  if (j->module) {
    if (!write_module(j)) LEAVE(refuse(in, UNPLAUSIBLE, "slsc_job_end: cannot write module %s", j->module_path));
    info(in, "module job %u written to %s", j->id, j->module_path);
    LEAVE(code);
  }
  set_exec(in, EXEC_READY, "job ended");
  LEAVE(0);
}

#define JOB_COMMAND(name, kind, check, a, b, c, d) \
  pthread_mutex_lock(&gate); \
  instance *in = find(h); \
  if (!in) { pthread_mutex_unlock(&gate); return NOT_INITIALIZED; } \
  if (!in->open_job) LEAVE(refuse(in, JOB_STRUCTURE, "slsc_job_" name ": no job is being defined")); \
  if (!(check)) LEAVE(refuse(in, UNPLAUSIBLE, "slsc_job_" name ": value out of range")); \
  append(in->open_job, kind, a, b, c, d, 0); \
  LEAVE(0)

EXPORT unsigned CSharp_slsc_job_jump(unsigned h, double *t) { JOB_COMMAND("jump", C_JUMP, 1, t[0], t[1], 0, 0); }
EXPORT unsigned CSharp_slsc_job_line(unsigned h, double *t) { JOB_COMMAND("line", C_LINE, 1, t[0], t[1], 0, 0); }
EXPORT unsigned CSharp_slsc_job_arc(unsigned h, double *m, double *t) { JOB_COMMAND("arc", C_ARC, 1, m[0], m[1], t[0], t[1]); }
EXPORT unsigned CSharp_slsc_job_jump_min_time(unsigned h, double *t, double s) { JOB_COMMAND("jump_min_time", C_JUMP_MIN, s >= 0, t[0], t[1], s, 0); }
EXPORT unsigned CSharp_slsc_job_wait_with_laser_off(unsigned h, double s) { JOB_COMMAND("wait_with_laser_off", C_WAIT_OFF, s >= 0, s, 0, 0, 0); }
EXPORT unsigned CSharp_slsc_job_wait_with_laser_on(unsigned h, double s) { JOB_COMMAND("wait_with_laser_on", C_WAIT_ON, s >= 0, s, 0, 0, 0); }
EXPORT unsigned CSharp_slsc_job_set_mark_speed(unsigned h, double v) { JOB_COMMAND("set_mark_speed", C_MARK_SPEED, v > 0, v, 0, 0, 0); }
EXPORT unsigned CSharp_slsc_job_set_jump_speed(unsigned h, double v) { JOB_COMMAND("set_jump_speed", C_JUMP_SPEED, v > 0, v, 0, 0, 0); }
EXPORT unsigned CSharp_slsc_job_set_rot_and_offset_2d(unsigned h, double angle, double *o) { JOB_COMMAND("set_rot_and_offset_2d", C_ROT_OFFSET, 1, angle, o[0], o[1], 0); }
EXPORT unsigned CSharp_slsc_job_set_laser_pulses(unsigned h, double half, double pulse, double delay) {
  JOB_COMMAND("set_laser_pulses", C_PULSES, half >= 0 && pulse >= 0 && delay >= 0, half, pulse, delay, 0);
}
EXPORT unsigned CSharp_slsc_job_write_analog_x(unsigned h, int channel, double value, double delay) {
  JOB_COMMAND("write_analog_x", C_ANALOG, channel >= 0 && channel <= 1 && delay >= 0, channel, value, delay, 0);
}
EXPORT unsigned CSharp_slsc_job_start_raw_record(unsigned h, recording_settings *settings, int *signals, unsigned count) {
  (void)signals;
  JOB_COMMAND("start_raw_record", C_RECORD_START, count > 0 && settings->SamplingPeriod >= 0,
              settings->SamplingPeriod, settings->RingBufferModeEnabled, count, 0);
}
EXPORT unsigned CSharp_slsc_job_stop_record(unsigned h) { JOB_COMMAND("stop_record", C_RECORD_STOP, 1, 0, 0, 0, 0); }

EXPORT unsigned CSharp_slsc_job_playback_module(unsigned h, const char *path) {
  ENTER(h);
  if (!in->open_job) LEAVE(refuse(in, JOB_STRUCTURE, "slsc_job_playback_module: no job is being defined"));
  if (!play_module(in->open_job, path)) LEAVE(refuse(in, UNPLAUSIBLE, "slsc_job_playback_module: cannot read %s", path));
  LEAVE(0);
}

/* ---- execution ---- */

/* In simulation mode the motion is written as a CSV, whose name the job keeps. */
static unsigned simulate(instance *in, job *j, double x, double y) {
  FILE *out = NULL;
  char path[8192];
  if (in->simulation == SIM_SIMULATION) {
    char stamp[32];
    time_t now = time(NULL);
    strftime(stamp, sizeof stamp, "%Y%m%d_%H%M%S", localtime(&now));
    make_dirs(in->output_dir);
    snprintf(path, sizeof path, "%s/Simulation_ID_%u_TS_%s.csv", in->output_dir, j->id, stamp);
    out = fopen(path, "w");
    if (!out) return refuse(in, UNPLAUSIBLE, "cannot write the simulation file %s", path);
    fprintf(out, "# Monitoring Limit Velocity: %g;%g\n", AXIS_VELOCITY, AXIS_VELOCITY);
    fprintf(out, "# Monitoring Limit Acceleration: %g;%g\n", AXIS_ACCELERATION, AXIS_ACCELERATION);
    fprintf(out, "# Time;Displaced X Position;Displaced Y Position;LaserSignal;CommandCount\n");
  }
  run(in, j, x, y, out);
  if (out) {
    fclose(out);
    free(j->simulation_file);
    j->simulation_file = copy_text(path);
  }
  return 0;
}

EXPORT unsigned CSharp_slsc_ctrl_start_execution(unsigned h) {
  ENTER(h);
  if (in->exec != EXEC_READY) LEAVE(refuse(in, NOT_READY, "slsc_ctrl_start_execution: no job is ready"));
  job *last = NULL;
  for (size_t i = 0; i < in->job_count; i++)
    if (in->jobs[i].defined && !in->jobs[i].module) last = &in->jobs[i];
  set_exec(in, EXEC_EXECUTING, "execution started");
  unsigned code = simulate(in, last, in->position[0], in->position[1]);
  /* The job's analog writes take effect as it runs. */
  for (size_t i = 0; !code && i < last->count; i++)
    if (last->commands[i].kind == C_ANALOG) in->analog[(int)last->commands[i].v[0]] = last->commands[i].v[1];
  set_exec(in, code ? EXEC_ERROR : EXEC_IDLE, code ? "execution failed" : "job executed");
  LEAVE(code);
}

EXPORT unsigned CSharp_slsc_ctrl_stop(unsigned h) { ENTER(h); set_exec(in, EXEC_STOPPED, "stopped"); LEAVE(0); }
EXPORT unsigned CSharp_slsc_ctrl_stop_controlled(unsigned h) { ENTER(h); set_exec(in, EXEC_STOPPED, "stopped controlled"); LEAVE(0); }
EXPORT unsigned CSharp_slsc_cfg_reset_after_stop(unsigned h) { ENTER(h); set_exec(in, EXEC_IDLE, "reset after stop"); LEAVE(0); }

EXPORT unsigned CSharp_slsc_ctrl_get_simulation_filename(unsigned h, unsigned id, char **name) {
  ENTER(h);
  job *j = find_job(in, id);
  if (!j || !j->simulation_file) LEAVE(refuse(in, UNPLAUSIBLE, "job %u wrote no simulation file", id));
  *name = copy_text(j->simulation_file);
  LEAVE(0);
}

EXPORT unsigned CSharp_slsc_ctrl_get_job_characteristic(unsigned h, unsigned id, int key, double *value) {
  ENTER(h);
  job *j = find_job(in, id);
  if (!j) LEAVE(refuse(in, UNPLAUSIBLE, "unknown job %u", id));
  motion_stats *s = &j->stats;
  switch (key) {
    case 181: *value = (double)s->samples; break;
    case 100: case 101: *value = s->max[key - 100]; break;
    case 110: case 111: *value = s->min[key - 110]; break;
    case 120: case 121: *value = s->on_max[key - 120]; break;
    case 130: case 131: *value = s->on_min[key - 130]; break;
    case 182: *value = s->mark_min; break;
    case 183: *value = s->mark_max; break;
    default: LEAVE(refuse(in, UNPLAUSIBLE, "job characteristic %d is not computed", key));
  }
  LEAVE(0);
}
