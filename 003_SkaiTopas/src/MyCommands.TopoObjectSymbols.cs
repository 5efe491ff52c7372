/*
 * Registers a series of AutoCAD commands in the SkaiTopas group, one per four-digit code, grouped
 * here as 22xx, 23xx, 24xx and 25xx codes. Each command checks AppLicense.IsActive and, only when
 * it is true, passes its own code as a string to AppFunctions.Draw_TIO_entity, which does all
 * further work. The methods keep no state of their own and need no call order. The digits in each
 * command name and the string literal inside it are kept in step by hand, so adding or renaming a
 * command means changing both. Every command carries the UsePickSet flag, so a selection made
 * before the command starts can be read as the pickfirst set.
 */
using SkaiTopas;
using System;
using System.Dynamic;
using System.Net.NetworkInformation;

using Autodesk.AutoCAD.DatabaseServices;
using static SkaiTopas.MyCommands;
using static System.Net.Mime.MediaTypeNames;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;

namespace SkaiTopas
{
    public partial class MyCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// Registers STK2_2222 in the SkaiTopas command group; the second attribute argument is the
        /// global name typed at the command line, and the UsePickSet flag lets the command see
        /// objects selected before it was started.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2222", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2222()
        {
            // The license is checked on every run before anything is drawn; when the check fails
            // the method just returns, and this code shows no prompt or error.
            if (AppLicense.IsActive)
            {
                // The literal "2222" matches the digits after STK2_ in the command name;
                // Draw_TIO_entity gets only this string, so it alone decides what gets drawn for
                // this command.
                AppFunctions.Draw_TIO_entity("2222");
            }
        }
        /// <summary>
        /// Typing STK2_2223 with an active license calls Draw_TIO_entity("2223"); with an inactive
        /// license nothing is called.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2223", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2223()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2223");
            }
        }
        /// <summary>
        /// Command for code 2231; same license gate and single delegation call as the commands
        /// above.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2231", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2231()
        {
            if (AppLicense.IsActive)
            {
                // If this string and the method name drift apart, the command typed and the code
                // drawn no longer match, because nothing checks one against the other.
                AppFunctions.Draw_TIO_entity("2231");
            }
        }
        /// <summary>
        /// Command for code 2232, passing "2232" to the shared drawing routine.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2232", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2232()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2232");
            }
        }
        /// <summary>
        /// Command for code 2233; UsePickSet keeps any pre-selected objects available when it
        /// starts.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2233", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2233()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2233");
            }
        }
        /// <summary>
        /// Command for code 2234, gated on the license like every other command in this class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2234", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2234()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2234");
            }
        }
        /// <summary>
        /// Command for code 2235; the whole body is one conditional call, so it has no return value
        /// or local state.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2235", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2235()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2235");
            }
        }
        /// <summary>
        /// Command for code 2236, delegating "2236" after the license check.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2236", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2236()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2236");
            }
        }
        /// <summary>
        /// Command for code 2237; the group name argument is the same "SkaiTopas" for each command
        /// here.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2237", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2237()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2237");
            }
        }
        /// <summary>
        /// Command for code 2238, passing "2238" to Draw_TIO_entity.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2238", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2238()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2238");
            }
        }
        /// <summary>
        /// Command for code 2239; an exception thrown inside Draw_TIO_entity is not caught here, so
        /// it leaves this method unhandled by this code.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2239", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2239()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2239");
            }
        }
        /// <summary>
        /// Command for code 2240, with the same check-then-draw shape.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2240", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2240()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2240");
            }
        }
        /// <summary>
        /// Command for code 2241; the method takes no arguments, so the code is fixed at compile
        /// time by the literal below.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2241", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2241()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2241");
            }
        }
        /// <summary>
        /// Command for code 2242, delegating "2242".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2242", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2242()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2242");
            }
        }
        /// <summary>
        /// Command for code 2243, gated on AppLicense.IsActive.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2243", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2243()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2243");
            }
        }
        /// <summary>
        /// Command for code 2244, the last of the 22xx codes in this class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2244", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2244()
        {
            if (AppLicense.IsActive)
            {
                // "2244" is passed as a string, not a number, so it reaches Draw_TIO_entity
                // exactly as written here.
                AppFunctions.Draw_TIO_entity("2244");
            }
        }
        /// <summary>
        /// Command for code 2301, the first of the 23xx codes; the pattern stays the same for the
        /// rest of the class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2301", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2301()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2301");
            }
        }
        /// <summary>
        /// Command for code 2302, passing "2302" after the license check.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2302", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2302()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2302");
            }
        }
        /// <summary>
        /// Command for code 2303; with UsePickSet a selection made beforehand is still there when
        /// the command starts.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2303", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2303()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2303");
            }
        }
        /// <summary>
        /// Command for code 2304, delegating "2304".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2304", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2304()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2304");
            }
        }
        /// <summary>
        /// Command for code 2305, gated on the license.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2305", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2305()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2305");
            }
        }
        /// <summary>
        /// Command for code 2306, passing "2306" to the drawing routine.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2306", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2306()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2306");
            }
        }
        /// <summary>
        /// Command for code 2307; nothing happens when the license is inactive.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2307", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2307()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2307");
            }
        }
        /// <summary>
        /// Command for code 2308, delegating "2308".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2308", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2308()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2308");
            }
        }
        /// <summary>
        /// Command for code 2310; the code passed is exactly "2310", matching the command name.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2310", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2310()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2310");
            }
        }
        /// <summary>
        /// Command for code 2321, the start of the 232x run of codes.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2321", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2321()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2321");
            }
        }
        /// <summary>
        /// Command for code 2322, passing "2322".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2322", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2322()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2322");
            }
        }
        /// <summary>
        /// Command for code 2323, gated on AppLicense.IsActive.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2323", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2323()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2323");
            }
        }
        /// <summary>
        /// Command for code 2324, delegating "2324".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2324", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2324()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2324");
            }
        }
        /// <summary>
        /// Command for code 2325; same one-call body as its neighbours.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2325", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2325()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2325");
            }
        }
        /// <summary>
        /// Command for code 2331, the start of the 233x run.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2331", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2331()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2331");
            }
        }
        /// <summary>
        /// Command for code 2332, passing "2332".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2332", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2332()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2332");
            }
        }
        /// <summary>
        /// Command for code 2333; when active, the only effect of this method is the call below.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2333", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2333()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2333");
            }
        }
        /// <summary>
        /// Command for code 2334, delegating "2334".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2334", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2334()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2334");
            }
        }
        /// <summary>
        /// Command for code 2335, gated on the license.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2335", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2335()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2335");
            }
        }
        /// <summary>
        /// Command for code 2336, the last of the 23xx codes here.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2336", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2336()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2336");
            }
        }
        /// <summary>
        /// Command for code 2401, first of the 24xx codes; same registration arguments apart from
        /// the name.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2401", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2401()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2401");
            }
        }
        /// <summary>
        /// Command for code 2402, passing "2402".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2402", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2402()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2402");
            }
        }
        /// <summary>
        /// Command for code 2403, gated on AppLicense.IsActive.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2403", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2403()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2403");
            }
        }
        /// <summary>
        /// Command for code 2404, delegating "2404".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2404", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2404()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2404");
            }
        }
        /// <summary>
        /// Command for code 2405; UsePickSet applies to it as to every other command here.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2405", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2405()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2405");
            }
        }
        /// <summary>
        /// Command for code 2406, passing "2406".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2406", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2406()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2406");
            }
        }
        /// <summary>
        /// Command for code 2407, delegating after the license check.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2407", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2407()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2407");
            }
        }
        /// <summary>
        /// Command for code 2408, passing "2408".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2408", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2408()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2408");
            }
        }
        /// <summary>
        /// Command for code 2409, gated on the license.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2409", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2409()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2409");
            }
        }
        /// <summary>
        /// Command for code 2410, delegating "2410".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2410", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2410()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2410");
            }
        }
        /// <summary>
        /// Command for code 2411, passing "2411".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2411", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2411()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2411");
            }
        }
        /// <summary>
        /// Command for code 2412; the body is the same two steps: check, then delegate.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2412", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2412()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2412");
            }
        }
        /// <summary>
        /// Command for code 2413, delegating "2413".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2413", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2413()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2413");
            }
        }
        /// <summary>
        /// Command for code 2414, the last of the 240x–241x run.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2414", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2414()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2414");
            }
        }
        /// <summary>
        /// Command for code 2421, the start of the 242x run.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2421", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2421()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2421");
            }
        }
        /// <summary>
        /// Command for code 2422, passing "2422".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2422", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2422()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2422");
            }
        }
        /// <summary>
        /// Command for code 2423, gated on AppLicense.IsActive.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2423", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2423()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2423");
            }
        }
        /// <summary>
        /// Command for code 2424, delegating "2424".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2424", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2424()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2424");
            }
        }
        /// <summary>
        /// Command for code 2425, passing "2425".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2425", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2425()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2425");
            }
        }
        /// <summary>
        /// Command for code 2426; an inactive license makes it a no-op.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2426", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2426()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2426");
            }
        }
        /// <summary>
        /// Command for code 2427, delegating "2427".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2427", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2427()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2427");
            }
        }
        /// <summary>
        /// Command for code 2428, passing "2428".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2428", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2428()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2428");
            }
        }
        /// <summary>
        /// Command for code 2430; the string and the name suffix are both 2430.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2430", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2430()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2430");
            }
        }
        /// <summary>
        /// Command for code 2431, delegating "2431".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2431", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2431()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2431");
            }
        }
        /// <summary>
        /// Command for code 2432, gated on the license.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2432", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2432()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2432");
            }
        }
        /// <summary>
        /// Command for code 2433, passing "2433".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2433", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2433()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2433");
            }
        }
        /// <summary>
        /// Command for code 2434, delegating "2434".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2434", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2434()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2434");
            }
        }
        /// <summary>
        /// Command for code 2435; same shape as the rest.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2435", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2435()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2435");
            }
        }
        /// <summary>
        /// Command for code 2436, passing "2436".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2436", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2436()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2436");
            }
        }
        /// <summary>
        /// Command for code 2437, gated on AppLicense.IsActive.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2437", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2437()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2437");
            }
        }
        /// <summary>
        /// Command for code 2438, delegating "2438".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2438", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2438()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2438");
            }
        }
        /// <summary>
        /// Command for code 2439, passing "2439".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2439", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2439()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2439");
            }
        }
        /// <summary>
        /// Command for code 2440, delegating after the license check.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2440", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2440()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2440");
            }
        }
        /// <summary>
        /// Command for code 2441, the last of the 24xx codes.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2441", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2441()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2441");
            }
        }
        /// <summary>
        /// Command for code 2501, first of the 25xx codes.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2501", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2501()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2501");
            }
        }
        /// <summary>
        /// Command for code 2502, passing "2502".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2502", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2502()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2502");
            }
        }
        /// <summary>
        /// Command for code 2503, gated on the license.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2503", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2503()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2503");
            }
        }
        /// <summary>
        /// Command for code 2504, delegating "2504".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2504", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2504()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2504");
            }
        }
        /// <summary>
        /// Command for code 2511, the start of the 251x run.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2511", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2511()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2511");
            }
        }
        /// <summary>
        /// Command for code 2512, passing "2512".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2512", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2512()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2512");
            }
        }
        /// <summary>
        /// Command for code 2514; its literal is "2514", matching its name.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2514", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2514()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2514");
            }
        }
        /// <summary>
        /// Command for code 2515, delegating "2515".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2515", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2515()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2515");
            }
        }
        /// <summary>
        /// Command for code 2516, gated on AppLicense.IsActive.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2516", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2516()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2516");
            }
        }
        /// <summary>
        /// Command for code 2517, passing "2517".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2517", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2517()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2517");
            }
        }
        /// <summary>
        /// Command for code 2518, delegating "2518".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2518", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2518()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2518");
            }
        }
        /// <summary>
        /// Command for code 2519; nothing is drawn without an active license.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2519", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2519()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2519");
            }
        }
        /// <summary>
        /// Command for code 2520, passing "2520".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2520", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2520()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2520");
            }
        }
        /// <summary>
        /// Command for code 2521, delegating "2521".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2521", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2521()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2521");
            }
        }
        /// <summary>
        /// Command for code 2522, gated on the license.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2522", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2522()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2522");
            }
        }
        /// <summary>
        /// Command for code 2523, passing "2523".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2523", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2523()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2523");
            }
        }
        /// <summary>
        /// Command for code 2524, delegating "2524".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2524", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2524()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2524");
            }
        }
        /// <summary>
        /// Command for code 2525; the same one-call body.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2525", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2525()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2525");
            }
        }
        /// <summary>
        /// Command for code 2526, passing "2526".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2526", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2526()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2526");
            }
        }
        /// <summary>
        /// Command for code 2527, gated on AppLicense.IsActive.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2527", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2527()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2527");
            }
        }
        /// <summary>
        /// Command for code 2528, delegating "2528".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2528", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2528()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2528");
            }
        }
        /// <summary>
        /// Command for code 2529, passing "2529".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2529", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2529()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2529");
            }
        }
        /// <summary>
        /// Command for code 2530, delegating after the license check.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2530", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2530()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2530");
            }
        }
        /// <summary>
        /// Command for code 2531, passing "2531".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2531", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2531()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2531");
            }
        }
        /// <summary>
        /// Command for code 2532, gated on the license.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2532", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2532()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2532");
            }
        }
        /// <summary>
        /// Command for code 2533, delegating "2533".
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2533", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2533()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2533");
            }
        }
        /// <summary>
        /// Command for code 2534, the last command registered in this class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2534", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2534()
        {
            // The same license gate as every command above; a false result skips the call below.
            if (AppLicense.IsActive)
            {
                // Passes "2534", the final code in the class, to Draw_TIO_entity.
                AppFunctions.Draw_TIO_entity("2534");
            }
        }




    } //class
} //namespace
