/*
 * Registers one host CAD command per four-digit code in the SkaiTopas command group, each named
 * STK2_ followed by that code. Every command body reads AppLicense.IsActive when it runs and, only
 * when that is true, passes the code as a string to AppFunctions.Draw_TIO_entity, which does all
 * of the drawing. This part of the class keeps no state and has no logic beyond that gate. Each
 * command is declared with CommandFlags.UsePickSet, so a selection made before the command is
 * typed stays available to the host when the command starts. Adding a code means copying one
 * method and changing the code in three places: the global command name, the method name and the
 * string argument.
 */
using System.Windows;
using Teigha.Runtime;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using Teigha.DatabaseServices;
using SkaiTopas;
using System.Timers;
using System.Net.Http;
using MailKit.Net.Smtp;
using MimeKit;
using System.Windows.Interop;
using Teigha.GraphicsSystem;
using Brush = System.Windows.Media.Brush;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Runtime.ConstrainedExecution;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Management.Instrumentation;
using SkaiTopas.Common.External_communication;
using System.Security.Cryptography;
using Punch.Covers;
using TopasSkaiTopasas;
using Punch.Thermal;
using Punch.Disconnectors;
using Punch.Box;
using Punch.Coax;
using Punch.Supports;

namespace SkaiTopas
{
    public partial class MyCommands:IExtensionApplication
    {
        /// <summary>
        /// The first attribute argument is the command group and the second is the global name the
        /// user types. The host reads both from the attribute, so a typo in the name silently
        /// changes what users must type and gives no compile error.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2239", CommandFlags.UsePickSet)]
        public void STK2_2239()
        {
            // The license is read on every invocation rather than once. A license that becomes
            // active or lapses during a session therefore affects the very next command. When the
            // value is false the method returns, and nothing is drawn or shown from here.
            if (AppLicense.IsActive)
            {
                // The code is passed as text, exactly the four digits after "STK2_" in the command
                // name. This method gives Draw_TIO_entity no other input, so the code alone tells
                // it what to draw.
                AppFunctions.Draw_TIO_entity("2239");
            }
        }

        /// <summary>
        /// Typing STK2_2240 runs this method, which follows the same pattern as STK2_2239: with an
        /// active license it calls Draw_TIO_entity with "2240".
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2240", CommandFlags.UsePickSet)]
        public void STK2_2240()
        {
            if (AppLicense.IsActive)
            {
                // No try/catch surrounds the call, so any exception thrown while drawing "2240"
                // leaves this command unhandled here.
                AppFunctions.Draw_TIO_entity("2240");
            }
        }
        
        /// <summary>
        /// The codes from 2239 to 2244 form a consecutive run, and each has its own command. Any
        /// one of them can therefore be invoked by name from the command line, a script or a menu
        /// macro.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2241", CommandFlags.UsePickSet)]
        public void STK2_2241()
        {
            if (AppLicense.IsActive)
            {
                // This literal must match the suffix in the attribute above. If the two drift
                // apart, STK2_2241 would draw another code's entity while its name still says
                // 2241.
                AppFunctions.Draw_TIO_entity("2241");
            }
        }
        /// <summary>
        /// The method takes no parameters and returns void because the host calls commands without
        /// arguments. Anything beyond the code comes from inside Draw_TIO_entity.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2242", CommandFlags.UsePickSet)]
        public void STK2_2242()
        {
            // The call must stay inside this if block. Moving it out would let the command draw
            // without an active license.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2242");
            }
        }

        /// <summary>
        /// The command is a public instance method. The host finds it through the CommandMethod
        /// attribute, not through the method's name.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2243", CommandFlags.UsePickSet)]
        public void STK2_2243()
        {
            if (AppLicense.IsActive)
            {
                // With the license active, typing STK2_2243 reaches this line with "2243". With it
                // inactive, control skips the block and the command ends at once.
                AppFunctions.Draw_TIO_entity("2243");
            }
        }

        /// <summary>
        /// This is the last code of the 22xx run. The next command begins the 23xx codes.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2244", CommandFlags.UsePickSet)]
        public void STK2_2244()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2244");
            }
        }

        /// <summary>
        /// This starts the 23xx codes, which keep the same gate-then-draw shape. This method does
        /// not parse the leading digits; they are simply part of the string passed on.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2301", CommandFlags.UsePickSet)]
        public void STK2_2301()
        {
            if (AppLicense.IsActive)
            {
                // A trace: STK2_2301 runs, IsActive is read, and if it is true
                // Draw_TIO_entity("2301") is called. No other branch exists.
                AppFunctions.Draw_TIO_entity("2301");
            }
        }

        /// <summary>
        /// UsePickSet applies to each command separately. Removing it from one attribute changes
        /// only how that command treats an existing selection.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2302", CommandFlags.UsePickSet)]
        public void STK2_2302()
        {
            if (AppLicense.IsActive)
            {
                // The string is a compile-time literal, so this command always requests code 2302,
                // whatever the drawing state.
                AppFunctions.Draw_TIO_entity("2302");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2303", CommandFlags.UsePickSet)]
        public void STK2_2303()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2303");
            }
        }

        /// <summary>
        /// Commands in the same group share the group name "SkaiTopas". Renaming the group in one
        /// attribute would move only that command to a different group.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2304", CommandFlags.UsePickSet)]
        public void STK2_2304()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2304");
            }
        }

        /// <summary>
        /// Codes 2301 to 2308 are consecutive, and the run continues with 2310 below.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2305", CommandFlags.UsePickSet)]
        public void STK2_2305()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2305");
            }
        }

        /// <summary>
        /// An inactive license makes this command a no-op with no prompt or message from this
        /// method. Any user feedback would have to come from elsewhere.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2306", CommandFlags.UsePickSet)]
        public void STK2_2306()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2306");
            }
        }

        /// <summary>
        /// Like its neighbours, this command differs from the others only in the four digits that
        /// appear in the attribute, the method name and the argument.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2307", CommandFlags.UsePickSet)]
        public void STK2_2307()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2307");
            }
        }

        /// <summary>
        /// The method name repeats the command name, but only the attribute's second argument
        /// decides what the user types.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2308", CommandFlags.UsePickSet)]
        public void STK2_2308()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2308");
            }
        }

        /// <summary>
        /// This code comes right after 2308 and is the last of this 23xx run.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2310", CommandFlags.UsePickSet)]
        public void STK2_2310()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2310");
            }
        }

        /// <summary>
        /// This starts another 23xx run, 2321 to 2325.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2321", CommandFlags.UsePickSet)]
        public void STK2_2321()
        {
            if (AppLicense.IsActive)
            {
                // A trace: with the license active, STK2_2321 passes "2321". Draw_TIO_entity
                // receives exactly these four characters and no prefix.
                AppFunctions.Draw_TIO_entity("2321");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2322", CommandFlags.UsePickSet)]
        public void STK2_2322()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2322");
            }
        }

        /// <summary>
        /// Each method in this run reads the license itself, so the gate cannot be bypassed by
        /// calling one command from another.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2323", CommandFlags.UsePickSet)]
        public void STK2_2323()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2323");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2324", CommandFlags.UsePickSet)]
        public void STK2_2324()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2324");
            }
        }

        /// <summary>
        /// This is the last code of the 2321 to 2325 run.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2325", CommandFlags.UsePickSet)]
        public void STK2_2325()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2325");
            }
        }

        /// <summary>
        /// Another 23xx run begins here, 2331 to 2336, built the same way.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2331", CommandFlags.UsePickSet)]
        public void STK2_2331()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2331");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2332", CommandFlags.UsePickSet)]
        public void STK2_2332()
        {
            if (AppLicense.IsActive)
            {
                // The argument carries no "STK2_" prefix, so the called method receives only
                // "2332".
                AppFunctions.Draw_TIO_entity("2332");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2333", CommandFlags.UsePickSet)]
        public void STK2_2333()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2333");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2334", CommandFlags.UsePickSet)]
        public void STK2_2334()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2334");
            }
        }

        /// <summary>
        /// When two codes are swapped between neighbouring commands, nothing fails at runtime. The
        /// wrong entity is simply drawn, so check the literal against the attribute after copying.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2335", CommandFlags.UsePickSet)]
        public void STK2_2335()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2335");
            }
        }

        /// <summary>
        /// This closes the 23xx codes. The 24xx codes follow.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2336", CommandFlags.UsePickSet)]
        public void STK2_2336()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2336");
            }
        }

        /// <summary>
        /// This starts the 24xx codes. Codes 2401 to 2414 run consecutively through the next
        /// fourteen commands.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2401", CommandFlags.UsePickSet)]
        public void STK2_2401()
        {
            if (AppLicense.IsActive)
            {
                // With the license active, STK2_2401 produces the call Draw_TIO_entity("2401").
                // With it inactive, the call is never reached.
                AppFunctions.Draw_TIO_entity("2401");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2402", CommandFlags.UsePickSet)]
        public void STK2_2402()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2402");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2403", CommandFlags.UsePickSet)]
        public void STK2_2403()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2403");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2404", CommandFlags.UsePickSet)]
        public void STK2_2404()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2404");
            }
        }

        /// <summary>
        /// The check and the call are two separate reads of static members. Nothing is stored
        /// between them or carried over to the next command.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2405", CommandFlags.UsePickSet)]
        public void STK2_2405()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2405");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2406", CommandFlags.UsePickSet)]
        public void STK2_2406()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2406");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2407", CommandFlags.UsePickSet)]
        public void STK2_2407()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2407");
            }
        }

        /// <summary>
        /// Here the method name, the command name and the literal all carry 2408, which is the
        /// invariant every command in this file keeps.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2408", CommandFlags.UsePickSet)]
        public void STK2_2408()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2408");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2409", CommandFlags.UsePickSet)]
        public void STK2_2409()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2409");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2410", CommandFlags.UsePickSet)]
        public void STK2_2410()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2410");
            }
        }
        /// <summary>
        /// Typing STK2_2411 with a selection already made keeps that selection as the pickfirst set
        /// because of UsePickSet. Whether it is used is up to Draw_TIO_entity.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2411", CommandFlags.UsePickSet)]
        public void STK2_2411()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2411");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2412", CommandFlags.UsePickSet)]
        public void STK2_2412()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2412");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2413", CommandFlags.UsePickSet)]
        public void STK2_2413()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2413");
            }
        }
        /// <summary>
        /// This is the last of the 2401 to 2414 run.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2414", CommandFlags.UsePickSet)]
        public void STK2_2414()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2414");
            }
        }

        /// <summary>
        /// A second 24xx run, 2421 to 2428, begins here.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2421", CommandFlags.UsePickSet)]
        public void STK2_2421()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2421");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2422", CommandFlags.UsePickSet)]
        public void STK2_2422()
        {
            if (AppLicense.IsActive)
            {
                // The same literal-equals-suffix rule holds: "2422" here, STK2_2422 above.
                AppFunctions.Draw_TIO_entity("2422");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2423", CommandFlags.UsePickSet)]
        public void STK2_2423()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2423");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2424", CommandFlags.UsePickSet)]
        public void STK2_2424()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2424");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2425", CommandFlags.UsePickSet)]
        public void STK2_2425()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2425");
            }
        }
        /// <summary>
        /// A failing license check and a successful draw look the same to the caller, since the
        /// method returns void in both cases.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2426", CommandFlags.UsePickSet)]
        public void STK2_2426()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2426");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2427", CommandFlags.UsePickSet)]
        public void STK2_2427()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2427");
            }
        }

        /// <summary>
        /// This is the last code of the 2421 to 2428 run. The 2430 run follows.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2428", CommandFlags.UsePickSet)]
        public void STK2_2428()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2428");
            }
        }

        /// <summary>
        /// This starts a run of codes from 2430 to 2441, each again a separate command.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2430", CommandFlags.UsePickSet)]
        public void STK2_2430()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2430");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2431", CommandFlags.UsePickSet)]
        public void STK2_2431()
        {
            if (AppLicense.IsActive)
            {
                // A trace: STK2_2431 with the license active calls Draw_TIO_entity("2431") once,
                // and then the command ends.
                AppFunctions.Draw_TIO_entity("2431");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2432", CommandFlags.UsePickSet)]
        public void STK2_2432()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2432");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2433", CommandFlags.UsePickSet)]
        public void STK2_2433()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2433");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2434", CommandFlags.UsePickSet)]
        public void STK2_2434()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2434");
            }
        }

        /// <summary>
        /// Because every command gates on the same property, one license change enables or disables
        /// all of these commands together.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2435", CommandFlags.UsePickSet)]
        public void STK2_2435()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2435");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2436", CommandFlags.UsePickSet)]
        public void STK2_2436()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2436");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2437", CommandFlags.UsePickSet)]
        public void STK2_2437()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2437");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2438", CommandFlags.UsePickSet)]
        public void STK2_2438()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2438");
            }
        }

        /// <summary>
        /// The command name is case-sensitive only as the host defines it. This code simply
        /// registers the exact text "STK2_2439".
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2439", CommandFlags.UsePickSet)]
        public void STK2_2439()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2439");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2440", CommandFlags.UsePickSet)]
        public void STK2_2440()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2440");
            }
        }

        /// <summary>
        /// This closes the 24xx codes. The next commands start the 25xx codes.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2441", CommandFlags.UsePickSet)]
        public void STK2_2441()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2441");
            }
        }

        /// <summary>
        /// This starts the 25xx codes, with 2501 to 2504 first.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2501", CommandFlags.UsePickSet)]
        public void STK2_2501()
        {
            if (AppLicense.IsActive)
            {
                // With the license active, "2501" is handed on unchanged. The method does no
                // formatting or padding.
                AppFunctions.Draw_TIO_entity("2501");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2502", CommandFlags.UsePickSet)]
        public void STK2_2502()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2502");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2503", CommandFlags.UsePickSet)]
        public void STK2_2503()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2503");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2504", CommandFlags.UsePickSet)]
        public void STK2_2504()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2504");
            }
        }

        /// <summary>
        /// This begins the 25xx run that starts at 2511 and continues through 2538, one command per
        /// code.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2511", CommandFlags.UsePickSet)]
        public void STK2_2511()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2511");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2512", CommandFlags.UsePickSet)]
        public void STK2_2512()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2512");
            }
        }
        /// <summary>
        /// The run goes straight from 2512 to 2514 here. Each command is independent, so the
        /// sequence of codes has no effect on behaviour.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2514", CommandFlags.UsePickSet)]
        public void STK2_2514()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2514");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2515", CommandFlags.UsePickSet)]
        public void STK2_2515()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2515");
            }
        }

        /// <summary>
        /// Copying this block for a new code means keeping the attribute, the method name and the
        /// string in step, as here with 2516 in all three.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2516", CommandFlags.UsePickSet)]
        public void STK2_2516()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2516");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2517", CommandFlags.UsePickSet)]
        public void STK2_2517()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2517");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2518", CommandFlags.UsePickSet)]
        public void STK2_2518()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2518");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2519", CommandFlags.UsePickSet)]
        public void STK2_2519()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2519");
            }
        }

        /// <summary>
        /// The license check runs before anything else, so an inactive license does no drawing work
        /// at all for 2520.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2520", CommandFlags.UsePickSet)]
        public void STK2_2520()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2520");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2521", CommandFlags.UsePickSet)]
        public void STK2_2521()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2521");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2522", CommandFlags.UsePickSet)]
        public void STK2_2522()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2522");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2523", CommandFlags.UsePickSet)]
        public void STK2_2523()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2523");
            }
        }

        /// <summary>
        /// Every one of these commands is independent, so one command's result, such as an
        /// exception while drawing 2524, does not affect the later ones.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2524", CommandFlags.UsePickSet)]
        public void STK2_2524()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2524");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2525", CommandFlags.UsePickSet)]
        public void STK2_2525()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2525");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2526", CommandFlags.UsePickSet)]
        public void STK2_2526()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2526");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2527", CommandFlags.UsePickSet)]
        public void STK2_2527()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2527");
            }
        }

        /// <summary>
        /// A trace: STK2_2528 checks IsActive once and, if it is true, calls
        /// Draw_TIO_entity("2528") exactly once.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2528", CommandFlags.UsePickSet)]
        public void STK2_2528()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2528");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2529", CommandFlags.UsePickSet)]
        public void STK2_2529()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2529");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2530", CommandFlags.UsePickSet)]
        public void STK2_2530()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2530");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2531", CommandFlags.UsePickSet)]
        public void STK2_2531()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2531");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2532", CommandFlags.UsePickSet)]
        public void STK2_2532()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2532");
            }
        }

        /// <summary>
        /// The codes in this 25xx run are passed as literals; none of them is computed from a base
        /// value plus an offset.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2533", CommandFlags.UsePickSet)]
        public void STK2_2533()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2533");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2534", CommandFlags.UsePickSet)]
        public void STK2_2534()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2534");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2535", CommandFlags.UsePickSet)]
        public void STK2_2535()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2535");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2536", CommandFlags.UsePickSet)]
        public void STK2_2536()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2536");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2537", CommandFlags.UsePickSet)]
        public void STK2_2537()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2537");
            }
        }
        /// <summary>
        /// This is the last 25xx code. The 26xx codes follow.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2538", CommandFlags.UsePickSet)]
        public void STK2_2538()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2538");
            }
        }

        /// <summary>
        /// This starts the 26xx codes. Codes 2601 to 2618 run consecutively.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2601", CommandFlags.UsePickSet)]
        public void STK2_2601()
        {
            if (AppLicense.IsActive)
            {
                // With the license active, STK2_2601 passes "2601". An inactive license ends the
                // command without drawing.
                AppFunctions.Draw_TIO_entity("2601");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2602", CommandFlags.UsePickSet)]
        public void STK2_2602()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2602");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2603", CommandFlags.UsePickSet)]
        public void STK2_2603()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2603");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2604", CommandFlags.UsePickSet)]
        public void STK2_2604()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2604");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2605", CommandFlags.UsePickSet)]
        public void STK2_2605()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2605");
            }
        }
        /// <summary>
        /// The same structure repeats: the group, the name and the pickfirst flag are unchanged,
        /// and only the code differs.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2606", CommandFlags.UsePickSet)]
        public void STK2_2606()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2606");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2607", CommandFlags.UsePickSet)]
        public void STK2_2607()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2607");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2608", CommandFlags.UsePickSet)]
        public void STK2_2608()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2608");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2609", CommandFlags.UsePickSet)]
        public void STK2_2609()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2609");
            }
        }
        /// <summary>
        /// The method name and the literal must both read 2610 to match the attribute. The compiler
        /// checks none of these against each other.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2610", CommandFlags.UsePickSet)]
        public void STK2_2610()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2610");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2611", CommandFlags.UsePickSet)]
        public void STK2_2611()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2611");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2612", CommandFlags.UsePickSet)]
        public void STK2_2612()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2612");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2613", CommandFlags.UsePickSet)]
        public void STK2_2613()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2613");
            }
        }
        /// <summary>
        /// Each command reads the license anew, so this check costs one property read per
        /// invocation.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2614", CommandFlags.UsePickSet)]
        public void STK2_2614()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2614");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2615", CommandFlags.UsePickSet)]
        public void STK2_2615()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2615");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2616", CommandFlags.UsePickSet)]
        public void STK2_2616()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2616");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_2617", CommandFlags.UsePickSet)]
        public void STK2_2617()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2617");
            }
        }
        /// <summary>
        /// This is the last code of the 2601 to 2618 run.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2618", CommandFlags.UsePickSet)]
        public void STK2_2618()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2618");
            }
        }

        /// <summary>
        /// The final run, 2631 to 2633, uses the same gate-then-draw body.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2631", CommandFlags.UsePickSet)]
        public void STK2_2631()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2631");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2632", CommandFlags.UsePickSet)]
        public void STK2_2632()
        {
            if (AppLicense.IsActive)
            {
                // A trace: with the license active, STK2_2632 calls Draw_TIO_entity("2632").
                // Otherwise nothing happens.
                AppFunctions.Draw_TIO_entity("2632");
            }
        }

        /// <summary>
        /// This is the last command in this part of the class and follows the same three-place code
        /// rule as every other one.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2633", CommandFlags.UsePickSet)]
        public void STK2_2633()
        {
            if (AppLicense.IsActive)
            {
                // As with every command here, nothing follows the call, so any result or failure
                // from drawing "2633" is left to Draw_TIO_entity and the host.
                AppFunctions.Draw_TIO_entity("2633");
            }
        }
    }
}
