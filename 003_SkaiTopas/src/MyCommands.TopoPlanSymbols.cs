/*
 * Registers 97 ZwCAD commands, named STK2_ followed by a four-digit code, that all behave the same
 * way. Each command first reads AppLicense.IsActive when it is invoked. If that is false, the
 * command returns without doing anything and shows no message. If it is true, it calls
 * AppFunctions.Draw_TIO_entity with its own code as a string, and that call does all the work.
 * None of the commands keeps state or needs to run in any order, so each one can be run, added or
 * removed on its own. The codes come in separate runs with gaps between them.
 */
using MimeKit;
using Newtonsoft.Json.Linq;
using System.Diagnostics.Eventing.Reader;
using System.IO.Compression;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.XPath;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using AppZW = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// The first argument, "SkaiTopas", is the command group, and the second is the global name
        /// typed at the ZwCAD prompt. UsePickSet lets the command see objects the user selected
        /// before starting it. Any use of that selection happens inside Draw_TIO_entity, because
        /// this method never reads it. The license check runs on every call, not once at load, so a
        /// change in license state takes effect on the next command. This run covers codes 2535 to
        /// 2538, four commands.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2535", CommandFlags.UsePickSet)]
        public void STK2_2535() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2535"); } }
        /// <summary>
        /// Nothing checks that the string passed in matches the name, so a copy-pasted method can
        /// register STK2_2536 and still draw 2535 without any warning. Keep the command name, the
        /// method name and the literal identical when adding or editing entries.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2536", CommandFlags.UsePickSet)]
        public void STK2_2536() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2536"); } }
        [CommandMethod("SkaiTopas", "STK2_2537", CommandFlags.UsePickSet)]
        public void STK2_2537() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2537"); } }
        [CommandMethod("SkaiTopas", "STK2_2538", CommandFlags.UsePickSet)]
        public void STK2_2538() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2538"); } }
        /// <summary>
        /// This run covers codes 2601 to 2618 without a gap, eighteen commands. A code is passed as
        /// text, not as a number, so "2601" keeps its exact four characters. A value such as "0601"
        /// would keep its leading zero.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2601", CommandFlags.UsePickSet)]
        public void STK2_2601() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2601"); } }
        [CommandMethod("SkaiTopas", "STK2_2602", CommandFlags.UsePickSet)]
        public void STK2_2602() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2602"); } }
        [CommandMethod("SkaiTopas", "STK2_2603", CommandFlags.UsePickSet)]
        public void STK2_2603() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2603"); } }
        [CommandMethod("SkaiTopas", "STK2_2604", CommandFlags.UsePickSet)]
        public void STK2_2604() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2604"); } }
        [CommandMethod("SkaiTopas", "STK2_2605", CommandFlags.UsePickSet)]
        public void STK2_2605() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2605"); } }
        [CommandMethod("SkaiTopas", "STK2_2606", CommandFlags.UsePickSet)]
        public void STK2_2606() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2606"); } }
        /// <summary>
        /// A new code inside this run needs only one new attribute-and-method pair. The method name
        /// must differ from every other member of MyCommands across all parts of this partial
        /// class, or the project will not compile.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2607", CommandFlags.UsePickSet)]
        public void STK2_2607() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2607"); } }
        [CommandMethod("SkaiTopas", "STK2_2608", CommandFlags.UsePickSet)]
        public void STK2_2608() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2608"); } }
        [CommandMethod("SkaiTopas", "STK2_2609", CommandFlags.UsePickSet)]
        public void STK2_2609() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2609"); } }
        [CommandMethod("SkaiTopas", "STK2_2610", CommandFlags.UsePickSet)]
        public void STK2_2610() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2610"); } }
        [CommandMethod("SkaiTopas", "STK2_2611", CommandFlags.UsePickSet)]
        public void STK2_2611() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2611"); } }
        [CommandMethod("SkaiTopas", "STK2_2612", CommandFlags.UsePickSet)]
        public void STK2_2612() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2612"); } }
        [CommandMethod("SkaiTopas", "STK2_2613", CommandFlags.UsePickSet)]
        public void STK2_2613() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2613"); } }
        [CommandMethod("SkaiTopas", "STK2_2614", CommandFlags.UsePickSet)]
        public void STK2_2614() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2614"); } }
        [CommandMethod("SkaiTopas", "STK2_2615", CommandFlags.UsePickSet)]
        public void STK2_2615() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2615"); } }
        [CommandMethod("SkaiTopas", "STK2_2616", CommandFlags.UsePickSet)]
        public void STK2_2616() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2616"); } }
        [CommandMethod("SkaiTopas", "STK2_2617", CommandFlags.UsePickSet)]
        public void STK2_2617() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2617"); } }
        [CommandMethod("SkaiTopas", "STK2_2618", CommandFlags.UsePickSet)]
        public void STK2_2618() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2618"); } }
        /// <summary>
        /// This run covers codes 2631 to 2637, seven commands. After 2618 the codes jump to 2631,
        /// so codes 2619 to 2630 have no command here. Typing STK2_2620 gives the usual
        /// unknown-command response, not a call to Draw_TIO_entity.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2631", CommandFlags.UsePickSet)]
        public void STK2_2631() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2631"); } }
        [CommandMethod("SkaiTopas", "STK2_2632", CommandFlags.UsePickSet)]
        public void STK2_2632() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2632"); } }
        [CommandMethod("SkaiTopas", "STK2_2633", CommandFlags.UsePickSet)]
        public void STK2_2633() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2633"); } }
        [CommandMethod("SkaiTopas", "STK2_2634", CommandFlags.UsePickSet)]
        public void STK2_2634() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2634"); } }
        [CommandMethod("SkaiTopas", "STK2_2635", CommandFlags.UsePickSet)]
        public void STK2_2635() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2635"); } }
        [CommandMethod("SkaiTopas", "STK2_2636", CommandFlags.UsePickSet)]
        public void STK2_2636() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2636"); } }
        [CommandMethod("SkaiTopas", "STK2_2637", CommandFlags.UsePickSet)]
        public void STK2_2637() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2637"); } }
        /// <summary>
        /// This run covers codes 2651 to 2660, ten commands. It follows 2637 with 2638 to 2650
        /// skipped. Each method is an instance method with no parameters and no return value, which
        /// is the shape ZwCAD expects for a command handler.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2651", CommandFlags.UsePickSet)]
        public void STK2_2651() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2651"); } }
        [CommandMethod("SkaiTopas", "STK2_2652", CommandFlags.UsePickSet)]
        public void STK2_2652() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2652"); } }
        [CommandMethod("SkaiTopas", "STK2_2653", CommandFlags.UsePickSet)]
        public void STK2_2653() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2653"); } }
        [CommandMethod("SkaiTopas", "STK2_2654", CommandFlags.UsePickSet)]
        public void STK2_2654() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2654"); } }
        [CommandMethod("SkaiTopas", "STK2_2655", CommandFlags.UsePickSet)]
        public void STK2_2655() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2655"); } }
        [CommandMethod("SkaiTopas", "STK2_2656", CommandFlags.UsePickSet)]
        public void STK2_2656() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2656"); } }
        [CommandMethod("SkaiTopas", "STK2_2657", CommandFlags.UsePickSet)]
        public void STK2_2657() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2657"); } }
        [CommandMethod("SkaiTopas", "STK2_2658", CommandFlags.UsePickSet)]
        public void STK2_2658() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2658"); } }
        [CommandMethod("SkaiTopas", "STK2_2659", CommandFlags.UsePickSet)]
        public void STK2_2659() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2659"); } }
        /// <summary>
        /// 2660 is the last code in this run. The next run starts at 2671.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2660", CommandFlags.UsePickSet)]
        public void STK2_2660() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2660"); } }
        

        /// <summary>
        /// This run covers codes 2671 to 2676, six commands. Like every command here, failures
        /// inside Draw_TIO_entity are not caught at this level and pass up to ZwCAD's command
        /// handling.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2671", CommandFlags.UsePickSet)]
        public void STK2_2671() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2671"); } }
        [CommandMethod("SkaiTopas", "STK2_2672", CommandFlags.UsePickSet)]
        public void STK2_2672() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2672"); } }
        [CommandMethod("SkaiTopas", "STK2_2673", CommandFlags.UsePickSet)]
        public void STK2_2673() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2673"); } }
        [CommandMethod("SkaiTopas", "STK2_2674", CommandFlags.UsePickSet)]
        public void STK2_2674() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2674"); } }
        [CommandMethod("SkaiTopas", "STK2_2675", CommandFlags.UsePickSet)]
        public void STK2_2675() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2675"); } }
        [CommandMethod("SkaiTopas", "STK2_2676", CommandFlags.UsePickSet)]
        public void STK2_2676() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2676"); } }
        /// <summary>
        /// This run covers codes 2681 to 2685, five commands, after 2677 to 2680 are skipped. It is
        /// the shortest run in the 26xx range.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2681", CommandFlags.UsePickSet)]
        public void STK2_2681() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2681"); } }
        [CommandMethod("SkaiTopas", "STK2_2682", CommandFlags.UsePickSet)]
        public void STK2_2682() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2682"); } }
        [CommandMethod("SkaiTopas", "STK2_2683", CommandFlags.UsePickSet)]
        public void STK2_2683() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2683"); } }
        [CommandMethod("SkaiTopas", "STK2_2684", CommandFlags.UsePickSet)]
        public void STK2_2684() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2684"); } }
        [CommandMethod("SkaiTopas", "STK2_2685", CommandFlags.UsePickSet)]
        public void STK2_2685() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2685"); } }


        /// <summary>
        /// This run covers codes 2701 to 2712, twelve commands. It opens the 27xx series, which has
        /// two runs: this one and 2721 to 2739.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2701", CommandFlags.UsePickSet)]
        public void STK2_2701() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2701"); } }
        [CommandMethod("SkaiTopas", "STK2_2702", CommandFlags.UsePickSet)]
        public void STK2_2702() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2702"); } }
        [CommandMethod("SkaiTopas", "STK2_2703", CommandFlags.UsePickSet)]
        public void STK2_2703() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2703"); } }
        [CommandMethod("SkaiTopas", "STK2_2704", CommandFlags.UsePickSet)]
        public void STK2_2704() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2704"); } }
        [CommandMethod("SkaiTopas", "STK2_2705", CommandFlags.UsePickSet)]
        public void STK2_2705() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2705"); } }
        [CommandMethod("SkaiTopas", "STK2_2706", CommandFlags.UsePickSet)]
        public void STK2_2706() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2706"); } }
        [CommandMethod("SkaiTopas", "STK2_2707", CommandFlags.UsePickSet)]
        public void STK2_2707() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2707"); } }
        [CommandMethod("SkaiTopas", "STK2_2708", CommandFlags.UsePickSet)]
        public void STK2_2708() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2708"); } }
        [CommandMethod("SkaiTopas", "STK2_2709", CommandFlags.UsePickSet)]
        public void STK2_2709() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2709"); } }
        [CommandMethod("SkaiTopas", "STK2_2710", CommandFlags.UsePickSet)]
        public void STK2_2710() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2710"); } }
        [CommandMethod("SkaiTopas", "STK2_2711", CommandFlags.UsePickSet)]
        public void STK2_2711() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2711"); } }
        [CommandMethod("SkaiTopas", "STK2_2712", CommandFlags.UsePickSet)]
        public void STK2_2712() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2712"); } }

        /// <summary>
        /// This run covers codes 2721 to 2739, nineteen commands, the longest run in the file. It
        /// starts after the gap from 2713 to 2720.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2721", CommandFlags.UsePickSet)]
        public void STK2_2721() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2721"); } }
        [CommandMethod("SkaiTopas", "STK2_2722", CommandFlags.UsePickSet)]
        public void STK2_2722() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2722"); } }
        [CommandMethod("SkaiTopas", "STK2_2723", CommandFlags.UsePickSet)]
        public void STK2_2723() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2723"); } }
        [CommandMethod("SkaiTopas", "STK2_2724", CommandFlags.UsePickSet)]
        public void STK2_2724() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2724"); } }
        [CommandMethod("SkaiTopas", "STK2_2725", CommandFlags.UsePickSet)]
        public void STK2_2725() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2725"); } }
        [CommandMethod("SkaiTopas", "STK2_2726", CommandFlags.UsePickSet)]
        public void STK2_2726() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2726"); } }
        [CommandMethod("SkaiTopas", "STK2_2727", CommandFlags.UsePickSet)]
        public void STK2_2727() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2727"); } }
        [CommandMethod("SkaiTopas", "STK2_2728", CommandFlags.UsePickSet)]
        public void STK2_2728() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2728"); } }
        [CommandMethod("SkaiTopas", "STK2_2729", CommandFlags.UsePickSet)]
        public void STK2_2729() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2729"); } }
        [CommandMethod("SkaiTopas", "STK2_2730", CommandFlags.UsePickSet)]
        public void STK2_2730() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2730"); } }
        [CommandMethod("SkaiTopas", "STK2_2731", CommandFlags.UsePickSet)]
        public void STK2_2731() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2731"); } }
        [CommandMethod("SkaiTopas", "STK2_2732", CommandFlags.UsePickSet)]
        public void STK2_2732() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2732"); } }
        [CommandMethod("SkaiTopas", "STK2_2733", CommandFlags.UsePickSet)]
        public void STK2_2733() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2733"); } }
        [CommandMethod("SkaiTopas", "STK2_2734", CommandFlags.UsePickSet)]
        public void STK2_2734() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2734"); } }
        [CommandMethod("SkaiTopas", "STK2_2735", CommandFlags.UsePickSet)]
        public void STK2_2735() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2735"); } }
        [CommandMethod("SkaiTopas", "STK2_2736", CommandFlags.UsePickSet)]
        public void STK2_2736() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2736"); } }
        [CommandMethod("SkaiTopas", "STK2_2737", CommandFlags.UsePickSet)]
        public void STK2_2737() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2737"); } }
        [CommandMethod("SkaiTopas", "STK2_2738", CommandFlags.UsePickSet)]
        public void STK2_2738() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2738"); } }
        /// <summary>
        /// 2739 ends the 27xx series. The next command code is 2801.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2739", CommandFlags.UsePickSet)]
        public void STK2_2739() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2739"); } }

        /// <summary>
        /// The 28xx series has only two commands, 2801 and 2810. Nothing is registered for 2802 to
        /// 2809.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2801", CommandFlags.UsePickSet)]
        public void STK2_2801() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2801"); } }
        /// <summary>
        /// 2810 is the only command in the 28xx series whose code is not 2801. It follows the same
        /// license-gated pattern as all the others.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2810", CommandFlags.UsePickSet)]
        public void STK2_2810() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2810"); } }

        /// <summary>
        /// This run covers codes 3101 to 3110, ten commands. The codes jump from 2810 straight to
        /// the 31xx series, with no 29xx or 30xx commands registered here.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3101", CommandFlags.UsePickSet)]
        public void STK2_3101() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3101"); } }
        [CommandMethod("SkaiTopas", "STK2_3102", CommandFlags.UsePickSet)]
        public void STK2_3102() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3102"); } }
        [CommandMethod("SkaiTopas", "STK2_3103", CommandFlags.UsePickSet)]
        public void STK2_3103() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3103"); } }
        [CommandMethod("SkaiTopas", "STK2_3104", CommandFlags.UsePickSet)]
        public void STK2_3104() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3104"); } }
        [CommandMethod("SkaiTopas", "STK2_3105", CommandFlags.UsePickSet)]
        public void STK2_3105() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3105"); } }
        [CommandMethod("SkaiTopas", "STK2_3106", CommandFlags.UsePickSet)]
        public void STK2_3106() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3106"); } }
        [CommandMethod("SkaiTopas", "STK2_3107", CommandFlags.UsePickSet)]
        public void STK2_3107() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3107"); } }
        [CommandMethod("SkaiTopas", "STK2_3108", CommandFlags.UsePickSet)]
        public void STK2_3108() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3108"); } }
        [CommandMethod("SkaiTopas", "STK2_3109", CommandFlags.UsePickSet)]
        public void STK2_3109() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3109"); } }
        [CommandMethod("SkaiTopas", "STK2_3110", CommandFlags.UsePickSet)]
        public void STK2_3110() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3110"); } }

        /// <summary>
        /// This run covers codes 3121 to 3124, four commands, after 3111 to 3120 are skipped.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3121", CommandFlags.UsePickSet)]
        public void STK2_3121() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3121"); } }
        [CommandMethod("SkaiTopas", "STK2_3122", CommandFlags.UsePickSet)]
        public void STK2_3122() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3122"); } }
        [CommandMethod("SkaiTopas", "STK2_3123", CommandFlags.UsePickSet)]
        public void STK2_3123() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3123"); } }
        /// <summary>
        /// 3124 is the highest code registered here. Like the other 96 commands, it does nothing
        /// unless AppLicense.IsActive is true when it is invoked.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3124", CommandFlags.UsePickSet)]
        public void STK2_3124() { if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3124"); } }
    }
}
