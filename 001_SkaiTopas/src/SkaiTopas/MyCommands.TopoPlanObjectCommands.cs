/*
 * Registers AutoCAD commands in the SkaiTopas command group, each named STK2_ plus a four-digit
 * code, that all do the same two steps: read AppLicense.IsActive and, only when it is true, pass
 * their own code as a string to AppFunctions.Draw_TIO_entity. None takes parameters, returns a
 * value or uses instance fields, so the commands share only what AppLicense and AppFunctions hold.
 * Each carries CommandFlags.UsePickSet, which keeps any objects selected before the command
 * started available as the pickfirst set. The LKTD, MECH, ELECTRO and ENERGO regions only group
 * the source and change nothing at run time.
 */
using Autodesk.AutoCAD.Runtime;

namespace SkaiTopas
{
    public partial class MyCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        #region LKTD

        /// <summary>
        /// The first argument is the command group and the second is the global name typed at the
        /// command line. The short CommandMethod and CommandFlags names resolve through the using
        /// directive above, so this attribute means the same as the fully qualified form used from
        /// STK2_2537 onward.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2535", CommandFlags.UsePickSet)]
        public void STK2_2535()
        {
            // When the check is false the method simply returns. Nothing is printed and
            // Draw_TIO_entity is never reached, so the user sees the command end with no effect.
            if (AppLicense.IsActive)
            {
                // The code goes over as a string, so the callee receives it exactly as written,
                // and "2535" and "02535" would be different arguments. Any return value of the
                // call is discarded here.
                AppFunctions.Draw_TIO_entity("2535");
            }
        }

        /// <summary>
        /// Because this is an instance method, AutoCAD runs it on a MyCommands object that it
        /// creates for the current document. None of these commands reads instance members, so
        /// which object runs it makes no difference to the result.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2536", CommandFlags.UsePickSet)]
        public void STK2_2536()
        {
            // IsActive is read anew on every invocation. If its value changes during a session,
            // the next command run follows the new value without reloading the assembly.
            if (AppLicense.IsActive)
            {
                // No try or catch surrounds the call. An exception thrown by Draw_TIO_entity, or
                // by the IsActive read, passes straight out to AutoCAD's command dispatcher with
                // no handling in this class.
                AppFunctions.Draw_TIO_entity("2536");
            }
        }

        /// <summary>
        /// From here the attribute is written with fully qualified names.
        /// Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet is the same enum value as the short
        /// form above, so registration behaves identically.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2537", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2537()
        {
            // The license check is the only gate. Moving the call outside the if block would run
            // it for unlicensed users as well.
            if (AppLicense.IsActive)
            {
                // For STK2_2537 the argument is "2537", matching the digits of the method and
                // command name, as in every command here.
                AppFunctions.Draw_TIO_entity("2537");
            }
        }
        /// <summary>
        /// Commands appear in ascending code order, but AutoCAD finds them by the attribute alone,
        /// so source order has no effect on which command runs.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2538", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2538()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2538");
            }
        }
        /// <summary>
        /// After 2538 the codes jump to 2601; from here to 2618 they rise by one with no gaps.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2601", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2601()
        {
            if (AppLicense.IsActive)
            {
                // UsePickSet matters here as for the others. Without it, AutoCAD clears the
                // pickfirst selection when the command starts, so an implied selection read during
                // this call would come back empty.
                AppFunctions.Draw_TIO_entity("2601");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2602", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2602()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2602");
            }
        }
        /// <summary>
        /// No Session flag is given, so the command runs in the document context, where AutoCAD
        /// locks the active document while the command runs. No lock has to be taken in this method
        /// before the call.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2603", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2603()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2603");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2604", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2604()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2604");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2605", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2605()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2605");
            }
        }
        /// <summary>
        /// Every command in the 2601 to 2618 run is identical except for its code. The pattern is
        /// written out in each method rather than in one shared wrapper, so a change to the license
        /// check or call has to be repeated in each of them.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2606", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2606()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2606");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2607", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2607()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2607");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2608", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2608()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2608");
            }
        }
        /// <summary>
        /// Typing the global name, here STK2_2609, at the AutoCAD command line starts this method.
        /// The method name is only the .NET member that carries the attribute.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2609", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2609()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2609");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2610", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2610()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2610");
            }
        }
        /// <summary>
        /// This method issues no prompts and reads no input itself, so any prompting the user sees
        /// while STK2_2611 runs comes from the callee.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2611", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2611()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2611");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2612", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2612()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2612");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2613", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2613()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2613");
            }
        }
        /// <summary>
        /// The license gate sits inside each command rather than at load time. The commands
        /// therefore stay registered and can be typed even while IsActive is false; they just do
        /// nothing.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2614", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2614()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2614");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2615", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2615()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2615");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2616", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2616()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2616");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2617", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2617()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2617");
            }
        }
        /// <summary>
        /// 2618 closes this run. The next command starts at 2631, so 2619 to 2630 have no command
        /// in this block.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2618", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2618()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2618");
            }
        }
        /// <summary>
        /// From 2631 the codes again rise by one, through 2637.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2631", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2631()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2631");
            }
        }
        /// <summary>
        /// The Transparent flag is not set, so STK2_2632 cannot be run transparently in the middle
        /// of another command; it runs only as a modal command.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2632", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2632()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2632");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2633", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2633()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2633");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2634", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2634()
        {
            // If reading IsActive throws instead of returning, the exception leaves this method
            // before the call, so no request is made for "2634".
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2634");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2635", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2635()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2635");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2636", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2636()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2636");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2637", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2637()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2637");
            }
        }
        /// <summary>
        /// 2651 starts the last run of the LKTD region, which continues without gaps to 2660.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2651", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2651()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2651");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2652", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2652()
        {
            if (AppLicense.IsActive)
            {
                // For STK2_2652 the string is "2652". Being a literal, it is fixed at compile time
                // and no setting can change it at run time.
                AppFunctions.Draw_TIO_entity("2652");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2653", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2653()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2653");
            }
        }
        /// <summary>
        /// The command returns void and sets no result, so a script or macro invoking STK2_2654
        /// cannot tell from here whether the license gate let the call through.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2654", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2654()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2654");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2655", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2655()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2655");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2656", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2656()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2656");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2657", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2657()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2657");
            }
        }
        /// <summary>
        /// The pickfirst set kept by UsePickSet is still the user's selection when Draw_TIO_entity
        /// runs, because nothing in this method prompts, selects or clears the selection before the
        /// call.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2658", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2658()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2658");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2659", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2659()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2659");
            }
        }
        /// <summary>
        /// 2660 is the last code in the LKTD region.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2660", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2660()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2660");
            }
        }
        #endregion


        #region MECH

        /// <summary>
        /// MECH starts at 2671. Its commands are built exactly like those in LKTD, so the region
        /// name is the only thing that separates the groups in the source.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2671", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2671()
        {
            if (AppLicense.IsActive)
            {
                // The string "2671" is the only value that tells this command apart from its
                // neighbours; everything else in the body is shared text.
                AppFunctions.Draw_TIO_entity("2671");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2672", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2672()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2672");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2673", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2673()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2673");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2674", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2674()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2674");
            }
        }
        /// <summary>
        /// 2675 and 2676 finish the first MECH run. The next code is 2681, so 2677 to 2680 have no
        /// command in this region.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2675", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2675()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2675");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2676", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2676()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2676");
            }
        }
        /// <summary>
        /// The second MECH run goes from 2681 to 2685 without gaps.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2681", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2681()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2681");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2682", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2682()
        {
            if (AppLicense.IsActive)
            {
                // As with every command here, the code string is passed unchanged, with no
                // trimming, padding or prefix added.
                AppFunctions.Draw_TIO_entity("2682");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2683", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2683()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2683");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2684", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2684()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2684");
            }
        }
        /// <summary>
        /// 2685 is the last MECH code; the region ends after this method.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2685", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2685()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2685");
            }
        }


        #endregion

        /// <summary>
        /// The commands from 2701 to 2712 sit outside any region, between MECH and ELECTRO. Regions
        /// are only an editor feature, so this has no effect on how the commands register or run.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2701", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2701()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2701");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2702", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2702()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2702");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2703", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2703()
        {
            if (AppLicense.IsActive)
            {
                // With the license inactive, the string "2703" never reaches AppFunctions.
                AppFunctions.Draw_TIO_entity("2703");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2704", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2704()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2704");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2705", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2705()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2705");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2706", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2706()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2706");
            }
        }
        /// <summary>
        /// Only UsePickSet is given, so NoUndoMarker is off. AutoCAD wraps the command in its usual
        /// undo marker, letting a single UNDO step back over whatever happens during it.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2707", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2707()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2707");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2708", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2708()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2708");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2709", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2709()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2709");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2710", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2710()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2710");
            }
        }
        /// <summary>
        /// 2711 and 2712 close the run that began at 2701; the next code is 2721 in ELECTRO.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2711", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2711()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2711");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2712", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2712()
        {
            // The if holds a single statement, so there is no partial work to undo when the check
            // fails.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2712");
            }
        }
        #region ELECTRO

        /// <summary>
        /// ELECTRO holds the run from 2721 to 2739 without gaps. It is the longest unbroken run of
        /// codes in this class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2721", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2721()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2721");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2722", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2722()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2722");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2723", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2723()
        {
            if (AppLicense.IsActive)
            {
                // For STK2_2723 the argument is "2723". A typo such as "2732" would still compile
                // and would request the code of STK2_2732 instead.
                AppFunctions.Draw_TIO_entity("2723");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2724", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2724()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2724");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2725", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2725()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2725");
            }
        }
        /// <summary>
        /// Each command name carries the STK2_ prefix while the argument carries only the digits,
        /// so the prefix is never part of what Draw_TIO_entity receives.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2726", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2726()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2726");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2727", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2727()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2727");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2728", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2728()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2728");
            }
        }
        /// <summary>
        /// The methods are public and parameterless, so other code could call STK2_2729 directly.
        /// Such a direct call skips AutoCAD's command dispatch, so the command flags do not apply,
        /// though the license check still does.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2729", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2729()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2729");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2730", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2730()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2730");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2731", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2731()
        {
            // The result of IsActive is tested once and not stored, so two quick runs of the
            // command can see different values.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2731");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2732", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2732()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2732");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2733", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2733()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2733");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2734", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2734()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2734");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2735", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2735()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2735");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2736", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2736()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2736");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2737", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2737()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2737");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2738", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2738()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2738");
            }
        }
        /// <summary>
        /// 2739 ends ELECTRO; ENERGO follows with only two codes.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2739", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2739()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2739");
            }
        }

        #endregion


        #region ENERGO
        /// <summary>
        /// ENERGO has two commands whose codes are not adjacent: 2801 and 2810.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2801", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2801()
        {
            if (AppLicense.IsActive)
            {
                // With the license inactive, "2801" is never passed on, exactly as in the other
                // regions.
                AppFunctions.Draw_TIO_entity("2801");
            }
        }
        /// <summary>
        /// 2810 is the second and last ENERGO code; 2802 to 2809 have no command here.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_2810", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_2810()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2810");
            }
        }
        #endregion

        /// <summary>
        /// The 3101 to 3110 run and the two later runs sit outside any region, at the end of the
        /// class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3101", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3101()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3101");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3102", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3102()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3102");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3103", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3103()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3103");
            }
        }
        /// <summary>
        /// For STK2_3104 the string is "3104". The 31xx codes follow the same naming rule as the
        /// 25xx to 28xx ones.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3104", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3104()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3104");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3105", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3105()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3105");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3106", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3106()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3106");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3107", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3107()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3107");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3108", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3108()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3108");
            }
        }
        /// <summary>
        /// 3109 and 3110 end the first 31xx run; the codes resume at 3121.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3109", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3109()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3109");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3110", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3110()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3110");
            }
        }
        /// <summary>
        /// 3121 to 3125 form the second 31xx run.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3121", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3121()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3121");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3122", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3122()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3122");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3123", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3123()
        {
            // Like all the others, this check has no else branch, so an inactive license makes the
            // method return without calling anything.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3123");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3124", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3124()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3124");
            }
        }
        /// <summary>
        /// 3125 ends this run; the next code is 3130.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3125", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3125()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3125");
            }
        }
        /// <summary>
        /// 3130 and 3131 are the last two commands in the class. Adding a code after them means
        /// repeating the attribute, the method and the string together, all carrying the same
        /// digits.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3130", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3130()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3130");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3131", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3131()
        {
            if (AppLicense.IsActive)
            {
                // The final call passes "3131". Like every call here, it runs only after
                // AppLicense.IsActive has been read as true.
                AppFunctions.Draw_TIO_entity("3131");
            }
        }
    }
}
