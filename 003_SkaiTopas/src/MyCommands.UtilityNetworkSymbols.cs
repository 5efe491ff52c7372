/*
 * Registers a catalog of ZwCAD commands. Each is named STK2_ followed by a four-digit code from
 * 3125 to 3423, and each does one thing: it passes that same code as a string to
 * AppFunctions.Draw_TIO_entity. Every command first reads AppLicense.IsActive and makes the call
 * only when it is true, so the license check sits in front of all drawing. The commands hold no
 * state of their own and do not depend on one another, so they can be run in any order. The host
 * finds them through their CommandMethod attributes on this partial class, which also implements
 * IExtensionApplication.
 */
using Zw = ZwSoft.ZwCAD;
using ZwApp = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwDb = ZwSoft.ZwCAD.DatabaseServices;
using ZwEd = ZwSoft.ZwCAD.EditorInput;
using ZwGe = ZwSoft.ZwCAD.Geometry;
using ZwGi = ZwSoft.ZwCAD.GraphicsInterface;
using ZwGs = ZwSoft.ZwCAD.GraphicsSystem;
using ZwPe = ZwSoft.ZwCAD.PlottingServices;
using ZwRt = ZwSoft.ZwCAD.Runtime;
using ZwWi = ZwSoft.ZwCAD.Windows;
namespace SkaiTopas
{
public partial class MyCommands : ZwRt.IExtensionApplication
{
#region SkaiToposKatal0gas_3125z3423
 /* SkaiTopas komandų katalogas nuo 3125 iki 3423 */
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3125", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3125()
 {
  // When IsActive is false the method returns at once with no prompt or message, so the command
  // appears to do nothing. Draw_TIO_entity is reached only while the license is active.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3125"); }
 }
 /// <summary>
 /// The three attribute arguments are the command group, the global command name users type, and
 /// the flags. The host registers the command under this global name, not under the method name.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3130", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3130()
 {
  // The literal is written by hand to match the command suffix, and nothing ties the two together.
  // A mismatch would make STK2_3130 draw a different code without raising any error.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3130"); }
 }
 /// <summary>
 /// UsePickSet keeps the objects the user selected before starting the command available as the
 /// implied selection. Whether they are used depends on the drawing code that is called.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3131", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3131()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3131"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3132", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3132()
 {
  // The code travels as a string, so "3132" is passed exactly as written, with no parsing or range
  // check at this level.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3132"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3133", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3133()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3133"); }
 }
 /// <summary>
 /// The Transparent flag is not set, so this command cannot be started while another command is in
 /// progress.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3134", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3134()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3134"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3135", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3135()
 {
  // The Session flag is not set, so the command runs in the context of the active document and
  // whatever Draw_TIO_entity does applies to that drawing.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3135"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3136", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3136()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3136"); }
 }
 /// <summary>
 /// The codes are not contiguous: after 3136 the list jumps to 3151, so a name such as STK2_3140
 /// has no handler in this catalog.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3151", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3151()
 {
  // Example: typing STK2_3151 with an active license calls Draw_TIO_entity("3151"); with an
  // inactive license nothing happens.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3151"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3152", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3152()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3152"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3153", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3153()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3153"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3154", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3154()
 {
  // There is no try/catch here, so any exception thrown by Draw_TIO_entity propagates out of the
  // command to the host's command dispatcher.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3154"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3155", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3155()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3155"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3156", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3156()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3156"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3157", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3157()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3157"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3158", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3158()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3158"); }
 }
 /// <summary>
 /// 3163 stands alone between 3158 and 3181, yet it follows the same check-then-call pattern as
 /// every other entry.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3163", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3163()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3163"); }
 }
 /// <summary>
 /// The license property is read on every invocation and is not cached in this class. A change in
 /// its value therefore affects the very next command run.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3181", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3181()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3181"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3182", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3182()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3182"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3183", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3183()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3183"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3184", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3184()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3184"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3185", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3185()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3185"); }
 }
 /// <summary>
 /// The method returns void and stores nothing, so the only outcome of the command is whatever
 /// Draw_TIO_entity changes in the drawing.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3190", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3190()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3190"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3191", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3191()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3191"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3192", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3192()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3192"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3193", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3193()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3193"); }
 }
 /// <summary>
 /// Adding a new code means adding one attribute-and-method pair and keeping three spellings
 /// aligned: the global name, the method name and the string literal.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3198", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3198()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3198"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3199", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3199()
 {
  // Each global name in this catalog appears once, so each typed name maps to exactly one method
  // here.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3199"); }
 }
 /// <summary>
 /// Entries stay in ascending code order, which makes gaps such as 3199 to 3201 easy to spot
 /// against the range named in the region comment.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3201", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3201()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3201"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3202", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3202()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3202"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3203", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3203()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3203"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3204", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3204()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3204"); }
 }
 /// <summary>
 /// The host can invoke the method only because it is public and takes no parameters. Any input has
 /// to be gathered inside the called code rather than passed in.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3209", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3209()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3209"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3210", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3210()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3210"); }
 }
 /// <summary>
 /// The check and the call sit in one statement, so within these commands there is no path into
 /// Draw_TIO_entity that skips IsActive.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3221", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3221()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3221"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3222", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3222()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3222"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3223", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3223()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3223"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3224", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3224()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3224"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3225", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3225()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3225"); }
 }
 /// <summary>
 /// Example: STK2_3230 leads to the IsActive check and then to Draw_TIO_entity("3230"). The method
 /// name STK2_3230 itself plays no part in that lookup.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3230", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3230()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3230"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3231", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3231()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3231"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3232", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3232()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3232"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3233", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3233()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3233"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3234", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3234()
 {
  // Every command here uses the group name "SkaiTopas", so the host can address all of them
  // together as one group.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3234"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3235", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3235()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3235"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3236", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3236()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3236"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3237", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3237()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3237"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3238", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3238()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3238"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3239", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3239()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3239"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3240", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3240()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3240"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3241", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3241()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3241"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3242", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3242()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3242"); }
 }
 /// <summary>
 /// The numbering jumps from 3242 to 3251. The block from 3251 to 3258 follows, and then the list
 /// resumes at 3286.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3251", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3251()
 {
  // The call is synchronous: the command finishes only after Draw_TIO_entity returns, so any user
  // input that function asks for happens inside this command.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3251"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3252", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3252()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3252"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3253", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3253()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3253"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3254", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3254()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3254"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3255", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3255()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3255"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3256", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3256()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3256"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3257", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3257()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3257"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3258", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3258()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3258"); }
 }
 /// <summary>
 /// Like every entry, this one reads only AppLicense and AppFunctions. No field declared in this
 /// part of MyCommands is touched.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3286", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3286()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3286"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3287", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3287()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3287"); }
 }
 /// <summary>
 /// 3288 is absent between 3287 and 3289, so STK2_3288 has no handler here.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3289", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3289()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3289"); }
 }
 /// <summary>
 /// Removing an entry removes its typed name once the assembly is loaded again. Any menu or script
 /// that still calls that name would then get an unknown-command response.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3298", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3298()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3298"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3299", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3299()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3299"); }
 }
 /// <summary>
 /// The flags argument holds only UsePickSet. Adding flags changes how the host starts the command,
 /// not which code is drawn.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3301", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3301()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3301"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3302", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3302()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3302"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3309", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3309()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3309"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3310", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3310()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3310"); }
 }
 /// <summary>
 /// Example: STK2_3321 run without an active license leaves the drawing unchanged, because the
 /// single if has no else branch.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3321", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3321()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3321"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3322", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3322()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3322"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3323", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3323()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3323"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3324", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3324()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3324"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3325", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3325()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3325"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3330", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3330()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3330"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3331", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3331()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3331"); }
 }
 /// <summary>
 /// 3338 sits alone before 3340 and 3341, and 3339 is absent.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3338", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3338()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3338"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3340", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3340()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3340"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3341", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3341()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3341"); }
 }
 /// <summary>
 /// The run from 3351 to 3358 has the same shape as the run from 3251 to 3258: eight consecutive
 /// codes, each registered as its own command.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3351", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3351()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3351"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3352", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3352()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3352"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3353", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3353()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3353"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3354", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3354()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3354"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3355", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3355()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3355"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3356", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3356()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3356"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3357", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3357()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3357"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3358", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3358()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3358"); }
 }
 /// <summary>
 /// Here the list jumps from 3358 to 3389, the widest gap in the catalog.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3389", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3389()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3389"); }
 }
 /// <summary>
 /// The string is not compared to anything in this class; interpreting "3398" is left entirely to
 /// Draw_TIO_entity.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3398", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3398()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3398"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3399", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3399()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3399"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3401", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3401()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3401"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3402", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3402()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3402"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3409", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3409()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3409"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3410", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3410()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3410"); }
 }
 /// <summary>
 /// The last three codes, 3421 to 3423, end the catalog at the upper bound named in the region
 /// comment.
 /// </summary>
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3421", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3421()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3421"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3422", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3422()
 {
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3422"); }
 }
 [ZwRt.CommandMethod("SkaiTopas", "STK2_3423", ZwRt.CommandFlags.UsePickSet)]
 public void STK2_3423()
 {
  // Example: STK2_3423 with an active license passes "3423", the highest code handled in this
  // region; no code above it has a command here.
  if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3423"); }
 }
#endregion

}
}
