/*
 * Registers CAD commands that each check the application license and, when it is active, pass a
 * four-digit code string to the shared AppFunctions.Draw_TIO_entity routine. Every method has the
 * same shape: the host calls it by the name in its CommandMethod attribute, AppLicense.IsActive is
 * read, and the digits after STK2_ are passed on as a string literal. No method reads or writes a
 * field or returns a value, so all drawing and user interaction happen inside Draw_TIO_entity. To
 * add a command, copy one method and keep the name suffix and the literal identical.
 */
using Teigha.Runtime;

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// The attribute registers the method under the group SkaiTopas with the global name
        /// STK2_2634. UsePickSet keeps objects the user selected before starting the command
        /// available as the implied selection, instead of clearing it, so the drawing routine this
        /// calls can use them. This first block covers codes 2634 to 2637.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2634", CommandFlags.UsePickSet)]
        public void STK2_2634()
        {
            // The license flag is read at the start of each run, so its value at that moment
            // decides whether anything happens. When it is false the method returns at once, draws
            // nothing and shows no message, which can look to a user as if the command was
            // ignored.
            if (AppLicense.IsActive)
            {
                // The literal is the only thing that makes this command differ from its siblings.
                // Typing STK2_2634 arrives here and passes "2634". This method does no parsing,
                // lookup or validation of the code, so whatever Draw_TIO_entity does with an
                // unknown or mistyped code is what the user sees.
                AppFunctions.Draw_TIO_entity("2634");
            }
        }


        [CommandMethod("SkaiTopas", "STK2_2635", CommandFlags.UsePickSet)]
        public void STK2_2635()
        {
            if (AppLicense.IsActive)
            {
                // No try/catch surrounds the call, so an exception raised while handling code
                // "2635" propagates out of the command to the host unchanged. Nothing is cleaned
                // up at this level.
                AppFunctions.Draw_TIO_entity("2635");
            }
        }

        /// <summary>
        /// The command name and the literal are typed separately and must change together. If the
        /// attribute said STK2_2636 but the body passed "2637", typing STK2_2636 would draw code
        /// 2637, two commands would share a code, and "2636" would be unreachable.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2636", CommandFlags.UsePickSet)]
        public void STK2_2636()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2636");
            }
        }

        /// <summary>
        /// Last command of the 2634 to 2637 block; no method here registers codes 2638 to 2650, so
        /// the next name is STK2_2651.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2637", CommandFlags.UsePickSet)]
        public void STK2_2637()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2637");
            }
        }

        /// <summary>
        /// Ten consecutive commands, STK2_2651 through STK2_2660, follow the same pattern. Each
        /// exists so the host has a separate name to type, because a command method takes no
        /// parameters and cannot ask which code to draw.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2651", CommandFlags.UsePickSet)]
        public void STK2_2651()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2651");
            }
        }


        [CommandMethod("SkaiTopas", "STK2_2652", CommandFlags.UsePickSet)]
        public void STK2_2652()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2652");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2653", CommandFlags.UsePickSet)]
        public void STK2_2653()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2653");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2654", CommandFlags.UsePickSet)]
        public void STK2_2654()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2654");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2655", CommandFlags.UsePickSet)]
        public void STK2_2655()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2655");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2656", CommandFlags.UsePickSet)]
        public void STK2_2656()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2656");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2657", CommandFlags.UsePickSet)]
        public void STK2_2657()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2657");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2658", CommandFlags.UsePickSet)]
        public void STK2_2658()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2658");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2659", CommandFlags.UsePickSet)]
        public void STK2_2659()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2659");
            }
        }

        /// <summary>
        /// STK2_2660 closes the block opened by STK2_2651. With the license active it forwards
        /// "2660", exactly as each neighbour forwards its own digits.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2660", CommandFlags.UsePickSet)]
        public void STK2_2660()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2660");
            }
        }


        /// <summary>
        /// Codes 2671 to 2676 form the next block of six; no command here uses 2661 to 2670.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2671", CommandFlags.UsePickSet)]
        public void STK2_2671()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2671");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2672", CommandFlags.UsePickSet)]
        public void STK2_2672()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2672");
            }
        }

        /// <summary>
        /// No result of the Draw_TIO_entity call is used and the method returns void, so success or
        /// cancellation of the drawing is not reported back through this command.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2673", CommandFlags.UsePickSet)]
        public void STK2_2673()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2673");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2674", CommandFlags.UsePickSet)]
        public void STK2_2674()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2674");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2675", CommandFlags.UsePickSet)]
        public void STK2_2675()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2675");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2676", CommandFlags.UsePickSet)]
        public void STK2_2676()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2676");
            }
        }

        /// <summary>
        /// Block 2681 to 2685, five commands. Each re-reads the license flag itself because no
        /// shared guard wraps these methods; a command copied without the if statement would draw
        /// without any license check.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2681", CommandFlags.UsePickSet)]
        public void STK2_2681()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2681");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2682", CommandFlags.UsePickSet)]
        public void STK2_2682()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2682");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2683", CommandFlags.UsePickSet)]
        public void STK2_2683()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2683");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2684", CommandFlags.UsePickSet)]
        public void STK2_2684()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2684");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2685", CommandFlags.UsePickSet)]
        public void STK2_2685()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2685");
            }
        }

        /// <summary>
        /// Codes 2701 to 2712 form an unbroken run of twelve. The group, flags and guard are the
        /// same as above; only the name suffix and the literal change.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2701", CommandFlags.UsePickSet)]
        public void STK2_2701()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2701");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2702", CommandFlags.UsePickSet)]
        public void STK2_2702()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2702");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2703", CommandFlags.UsePickSet)]
        public void STK2_2703()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2703");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2704", CommandFlags.UsePickSet)]
        public void STK2_2704()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2704");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2705", CommandFlags.UsePickSet)]
        public void STK2_2705()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2705");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2706", CommandFlags.UsePickSet)]
        public void STK2_2706()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2706");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2707", CommandFlags.UsePickSet)]
        public void STK2_2707()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2707");
            }
        }

        /// <summary>
        /// Trace for STK2_2708: the host dispatches the typed name, IsActive is read, and if it is
        /// true the literal "2708" is handed to Draw_TIO_entity. If it is false, the command ends
        /// before any drawing call is made.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2708", CommandFlags.UsePickSet)]
        public void STK2_2708()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2708");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2709", CommandFlags.UsePickSet)]
        public void STK2_2709()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2709");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2710", CommandFlags.UsePickSet)]
        public void STK2_2710()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2710");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2711", CommandFlags.UsePickSet)]
        public void STK2_2711()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2711");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2712", CommandFlags.UsePickSet)]
        public void STK2_2712()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2712");
            }
        }

        /// <summary>
        /// Codes 2721 to 2739 are the longest unbroken run here, nineteen commands, each forwarding
        /// its own suffix.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2721", CommandFlags.UsePickSet)]
        public void STK2_2721()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2721");
            }
        }


        [CommandMethod("SkaiTopas", "STK2_2722", CommandFlags.UsePickSet)]
        public void STK2_2722()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2722");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2723", CommandFlags.UsePickSet)]
        public void STK2_2723()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2723");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2724", CommandFlags.UsePickSet)]
        public void STK2_2724()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2724");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2725", CommandFlags.UsePickSet)]
        public void STK2_2725()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2725");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2726", CommandFlags.UsePickSet)]
        public void STK2_2726()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2726");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2727", CommandFlags.UsePickSet)]
        public void STK2_2727()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2727");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2728", CommandFlags.UsePickSet)]
        public void STK2_2728()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2728");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2729", CommandFlags.UsePickSet)]
        public void STK2_2729()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2729");
            }
        }

        /// <summary>
        /// The code travels as a string, not a number, so it reaches Draw_TIO_entity as the four
        /// characters "2730" written here. No numeric conversion or range check happens on the way.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2730", CommandFlags.UsePickSet)]
        public void STK2_2730()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2730");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2731", CommandFlags.UsePickSet)]
        public void STK2_2731()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2731");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2732", CommandFlags.UsePickSet)]
        public void STK2_2732()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2732");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2733", CommandFlags.UsePickSet)]
        public void STK2_2733()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2733");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2734", CommandFlags.UsePickSet)]
        public void STK2_2734()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2734");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2735", CommandFlags.UsePickSet)]
        public void STK2_2735()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2735");
            }
        }


        [CommandMethod("SkaiTopas", "STK2_2736", CommandFlags.UsePickSet)]
        public void STK2_2736()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2736");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2737", CommandFlags.UsePickSet)]
        public void STK2_2737()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2737");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2738", CommandFlags.UsePickSet)]
        public void STK2_2738()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2738");
            }
        }

        /// <summary>
        /// STK2_2739 ends the 2721 block. The commands then jump to 2801 and 2810, two single codes
        /// with nothing registered between them here.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2739", CommandFlags.UsePickSet)]
        public void STK2_2739()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2739");
            }
        }

        /// <summary>
        /// First of the two isolated codes 2801 and 2810. They use the same group and flags as
        /// every other command here, so they behave identically apart from the string.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_2801", CommandFlags.UsePickSet)]
        public void STK2_2801()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2801");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_2810", CommandFlags.UsePickSet)]
        public void STK2_2810()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2810");
            }
        }

        /// <summary>
        /// A second numeric range starts at 3101. Codes 3101 to 3110 form a block of ten under the
        /// same check-then-forward pattern.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3101", CommandFlags.UsePickSet)]
        public void STK2_3101()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3101");
            }
        }


        [CommandMethod("SkaiTopas", "STK2_3102", CommandFlags.UsePickSet)]
        public void STK2_3102()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3102");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3103", CommandFlags.UsePickSet)]
        public void STK2_3103()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3103");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3104", CommandFlags.UsePickSet)]
        public void STK2_3104()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3104");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3105", CommandFlags.UsePickSet)]
        public void STK2_3105()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3105");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3106", CommandFlags.UsePickSet)]
        public void STK2_3106()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3106");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3107", CommandFlags.UsePickSet)]
        public void STK2_3107()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3107");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3108", CommandFlags.UsePickSet)]
        public void STK2_3108()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3108");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3109", CommandFlags.UsePickSet)]
        public void STK2_3109()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3109");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3110", CommandFlags.UsePickSet)]
        public void STK2_3110()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3110");
            }
        }

        /// <summary>
        /// Block 3121 to 3125, five commands; no command here uses 3111 to 3120.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3121", CommandFlags.UsePickSet)]
        public void STK2_3121()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3121");
            }
        }


        [CommandMethod("SkaiTopas", "STK2_3122", CommandFlags.UsePickSet)]
        public void STK2_3122()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3122");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3123", CommandFlags.UsePickSet)]
        public void STK2_3123()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3123");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3124", CommandFlags.UsePickSet)]
        public void STK2_3124()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3124");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3125", CommandFlags.UsePickSet)]
        public void STK2_3125()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3125");
            }
        }

        /// <summary>
        /// Codes 3130 to 3136, seven commands; STK2_3130 forwards "3130", and each of the others
        /// forwards its own suffix the same way.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3130", CommandFlags.UsePickSet)]
        public void STK2_3130()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3130");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3131", CommandFlags.UsePickSet)]
        public void STK2_3131()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3131");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3132", CommandFlags.UsePickSet)]
        public void STK2_3132()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3132");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3133", CommandFlags.UsePickSet)]
        public void STK2_3133()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3133");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3134", CommandFlags.UsePickSet)]
        public void STK2_3134()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3134");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3135", CommandFlags.UsePickSet)]
        public void STK2_3135()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3135");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3136", CommandFlags.UsePickSet)]
        public void STK2_3136()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3136");
            }
        }

        /// <summary>
        /// Codes 3151 to 3158, eight consecutive commands; none is registered here for 3137 to
        /// 3150.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3151", CommandFlags.UsePickSet)]
        public void STK2_3151()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3151");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3152", CommandFlags.UsePickSet)]
        public void STK2_3152()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3152");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3153", CommandFlags.UsePickSet)]
        public void STK2_3153()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3153");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3154", CommandFlags.UsePickSet)]
        public void STK2_3154()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3154");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3155", CommandFlags.UsePickSet)]
        public void STK2_3155()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3155");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3156", CommandFlags.UsePickSet)]
        public void STK2_3156()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3156");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3157", CommandFlags.UsePickSet)]
        public void STK2_3157()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3157");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3158", CommandFlags.UsePickSet)]
        public void STK2_3158()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3158");
            }
        }

        /// <summary>
        /// Code 3163 stands alone between the 3158 block and the 3181 block.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3163", CommandFlags.UsePickSet)]
        public void STK2_3163()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3163");
            }
        }

        /// <summary>
        /// Codes 3181 to 3185, five commands, each gated by the same license read before its call.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3181", CommandFlags.UsePickSet)]
        public void STK2_3181()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3181");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3182", CommandFlags.UsePickSet)]
        public void STK2_3182()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3182");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3183", CommandFlags.UsePickSet)]
        public void STK2_3183()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3183");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3184", CommandFlags.UsePickSet)]
        public void STK2_3184()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3184");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3185", CommandFlags.UsePickSet)]
        public void STK2_3185()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3185");
            }
        }

        /// <summary>
        /// Codes 3190 to 3193 follow, then 3198 and 3199 as a pair.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3190", CommandFlags.UsePickSet)]
        public void STK2_3190()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3190");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3191", CommandFlags.UsePickSet)]
        public void STK2_3191()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3191");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3192", CommandFlags.UsePickSet)]
        public void STK2_3192()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3192");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3193", CommandFlags.UsePickSet)]
        public void STK2_3193()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3193");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3198", CommandFlags.UsePickSet)]
        public void STK2_3198()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3198");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3199", CommandFlags.UsePickSet)]
        public void STK2_3199()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3199");
            }
        }

        /// <summary>
        /// Codes 3201 to 3204 follow, then 3209 and 3210 as a pair.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3201", CommandFlags.UsePickSet)]
        public void STK2_3201()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3201");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3202", CommandFlags.UsePickSet)]
        public void STK2_3202()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3202");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3203", CommandFlags.UsePickSet)]
        public void STK2_3203()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3203");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3204", CommandFlags.UsePickSet)]
        public void STK2_3204()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3204");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3209", CommandFlags.UsePickSet)]
        public void STK2_3209()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3209");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3210", CommandFlags.UsePickSet)]
        public void STK2_3210()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3210");
            }
        }

        /// <summary>
        /// Codes 3221 to 3225, five commands, each with the same guard and a literal equal to its
        /// name suffix.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3221", CommandFlags.UsePickSet)]
        public void STK2_3221()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3221");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3222", CommandFlags.UsePickSet)]
        public void STK2_3222()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3222");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3223", CommandFlags.UsePickSet)]
        public void STK2_3223()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3223");
            }
        }

        [CommandMethod("SkaiTopas", "STK2_3224", CommandFlags.UsePickSet)]
        public void STK2_3224()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3224");
            }
        }


        [CommandMethod("SkaiTopas", "STK2_3225", CommandFlags.UsePickSet)]
        public void STK2_3225()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3225");
            }
        }

        /// <summary>
        /// STK2_3230 is the highest code here. The methods are listed in ascending order of their
        /// digits; nothing in these bodies depends on that order, so it only helps a reader find a
        /// code or spot a duplicate.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3230", CommandFlags.UsePickSet)]
        public void STK2_3230()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3230");
            }
        }
    }
}
