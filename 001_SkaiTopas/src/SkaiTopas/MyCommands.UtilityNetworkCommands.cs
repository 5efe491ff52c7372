/*
 * Registers AutoCAD commands in the SkaiTopas group. Each command is named STK2_ followed by a
 * four-digit code and draws the entity for that code. Every command takes the same path: it reads
 * AppLicense.IsActive and, only when that is true, passes its code as a string to
 * AppFunctions.Draw_TIO_entity, which does all the drawing. The commands keep no state and return
 * nothing, so they can run in any order and any number of times. The codes run in ascending order
 * from 3132 to 3451, with gaps. Some groups of last two digits repeat across the 32xx, 33xx and
 * 34xx ranges.
 */
using Autodesk.AutoCAD.Runtime;

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// The attribute registers the method in group SkaiTopas under the global name STK2_3132,
        /// and that name is what the user types. Renaming the method does not change the command.
        /// UsePickSet keeps any objects the user selected before starting the command (the
        /// pickfirst set) instead of clearing them. Whether that selection is used is decided
        /// inside Draw_TIO_entity. No other flag is given, and Modal is the zero value, so the
        /// command is modal and cannot be started transparently inside another command.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3132", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3132()
        {
            // The license is checked on every call, not once at load, so if it stops being active
            // while AutoCAD is running, the next command is blocked. Comparing with true means any
            // value other than true skips drawing, including null if the property is nullable. No
            // message is shown from here when drawing is skipped.
            if (AppLicense.IsActive == true)
            {
                // The string must match the digits after STK2_ in the command name.
                // Draw_TIO_entity receives only this code, so a mismatch would draw another code's
                // entity with no error. The code is passed as a string, not a number, so
                // Draw_TIO_entity gets exactly these four characters.
                AppFunctions.Draw_TIO_entity("3132");
            }
        }

        /// <summary>
        /// Worked trace: typing STK2_3133 runs this method. With an active license it calls
        /// Draw_TIO_entity("3133"); with an inactive one it returns at once and the drawing is
        /// unchanged.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3133", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3133()
        {
            if (AppLicense.IsActive == true)
            {
                // No try/catch surrounds the call, so any exception thrown by Draw_TIO_entity
                // leaves the command method and reaches AutoCAD's command handling.
                AppFunctions.Draw_TIO_entity("3133");
            }
        }

        /// <summary>
        /// These are instance methods, so AutoCAD creates an instance of MyCommands for each
        /// document in which one of them first runs. No instance fields are read here, so that
        /// per-document instance does not affect what these commands draw.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3134", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3134()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3134");
            }
        }

        /// <summary>
        /// To add a code, copy one of these blocks and keep three things equal: the global name in
        /// the attribute, the method name, and the string passed to Draw_TIO_entity. Only the
        /// attribute name and the string affect behaviour.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3135", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3135()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3135");
            }
        }

        /// <summary>
        /// This is the last command in the 313x run. The run covers 3132 to 3136 without a break.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3136", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3136()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3136");
            }
        }

        /// <summary>
        /// No commands exist here for codes 3137 to 3150; the list jumps from 3136 to 3151. Typing
        /// a name such as STK2_3140 finds no command in this group. This starts the 315x run of
        /// 3151 to 3158, which has the same last digits as the 3251 to 3258 and 3351 to 3358 runs
        /// further down.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3151", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3151()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3151");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3152", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3152()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3152");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3153", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3153()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3153");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3154", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3154()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3154");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3155", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3155()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3155");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3156", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3156()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3156");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3157", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3157()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3157");
            }
        }

        /// <summary>
        /// This is the last command of the 315x run of eight codes.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3158", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3158()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3158");
            }
        }

        /// <summary>
        /// Codes 3159 to 3162 have no command. 3163 stands alone between the 315x and 318x runs.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3163", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3163()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3163");
            }
        }

        /// <summary>
        /// Codes 3164 to 3180 are skipped. This opens the 318x run of 3181 to 3185.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3181", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3181()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3181");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3182", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3182()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3182");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3183", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3183()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3183");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3184", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3184()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3184");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3185", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3185()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3185");
            }
        }

        /// <summary>
        /// Codes 3186 to 3189 are skipped. This opens the 319x run of 3190 to 3193.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3190", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3190()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3190");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3191", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3191()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3191");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3192", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3192()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3192");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3193", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3193()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3193");
            }
        }

        /// <summary>
        /// Codes 3194 to 3197 are skipped. 3198 and 3199 form a pair whose last two digits also
        /// appear as 3298 and 3299 and as 3398 and 3399.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3198", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3198()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3198");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3199", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3199()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3199");
            }
        }

        /// <summary>
        /// Only 3200 is skipped before this. 3201 and 3202 start a group with 3209 and 3210, and
        /// the same last digits appear in the 33xx and 34xx ranges.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3201", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3201()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3201");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3202", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3202()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3202");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3203", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3203()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3203");
            }
        }

        /// <summary>
        /// 3204 ends the 3201 to 3204 run. The next code here is 3209.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3204", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3204()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3204");
            }
        }

        /// <summary>
        /// Codes 3205 to 3208 are skipped. 3209 and 3210 match 3309 and 3310 and 3409 and 3410 in
        /// their last digits.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3209", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3209()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3209");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3210", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3210()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3210");
            }
        }

        /// <summary>
        /// Codes 3211 to 3220 are skipped. This opens the run 3221 to 3225; the same last digits
        /// appear as 3321 to 3325 and 3421 to 3425.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3221", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3221()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3221");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3222", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3222()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3222");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3223", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3223()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3223");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3224", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3224()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3224");
            }
        }

        /// <summary>
        /// 3225 closes the 3221 to 3225 run. Its counterparts are 3325 and 3425.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3225", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3225()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3225");
            }
        }

        /// <summary>
        /// Codes 3226 to 3229 are skipped. This opens 3230 to 3242, the longest unbroken run in
        /// this list at thirteen codes.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3230", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3230()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3230");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3231", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3231()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3231");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3232", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3232()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3232");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3233", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3233()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3233");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3234", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3234()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3234");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3235", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3235()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3235");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3236", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3236()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3236");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3237", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3237()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3237");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3238", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3238()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3238");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3239", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3239()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3239");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3240", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3240()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3240");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3241", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3241()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3241");
            }
        }

        /// <summary>
        /// 3242 ends the thirteen-code run. The next command jumps to 3251.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3242", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3242()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3242");
            }
        }

        /// <summary>
        /// Codes 3243 to 3250 are skipped. This opens the 3251 to 3258 run, which lines up with
        /// 3151 to 3158 and 3351 to 3358.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3251", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3251()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3251");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3252", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3252()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3252");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3253", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3253()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3253");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3254", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3254()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3254");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3255", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3255()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3255");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3256", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3256()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3256");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3257", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3257()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3257");
            }
        }

        /// <summary>
        /// 3258 ends the 325x run. The list then jumps to 3286, past the gap of 3259 to 3285.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3258", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3258()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3258");
            }
        }

        /// <summary>
        /// Codes 3259 to 3285 have no command. 3286 and 3287 are the only codes in 328x before
        /// 3289.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3286", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3286()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3286");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3287", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3287()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3287");
            }
        }

        /// <summary>
        /// Only 3288 is skipped. 3289 shares its last digits with 3389, the only other code ending
        /// in 89 here.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3289", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3289()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3289");
            }
        }

        /// <summary>
        /// Codes 3290 to 3297 are skipped. 3298 and 3299 line up with 3198 and 3199 and with 3398
        /// and 3399.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3298", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3298()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3298");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3299", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3299()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3299");
            }
        }

        /// <summary>
        /// Only 3300 is skipped. This opens the 33xx range with 3301 and 3302, matching 3201 and
        /// 3202 and 3401 and 3402.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3301", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3301()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3301");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3302", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3302()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3302");
            }
        }

        /// <summary>
        /// Codes 3303 to 3308 are skipped. 3309 and 3310 line up with 3209 and 3210 and with 3409
        /// and 3410.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3309", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3309()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3309");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3310", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3310()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3310");
            }
        }

        /// <summary>
        /// Codes 3311 to 3320 are skipped. This opens 3321 to 3325, the middle one of the three
        /// runs ending in 21 to 25.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3321", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3321()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3321");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3322", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3322()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3322");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3323", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3323()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3323");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3324", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3324()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3324");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3325", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3325()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3325");
            }
        }

        /// <summary>
        /// Codes 3326 to 3329 are skipped. 3330 and 3331 are a short pair with no 34xx counterpart
        /// in this list.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3330", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3330()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3330");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3331", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3331()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3331");
            }
        }

        /// <summary>
        /// Codes 3332 to 3337 are skipped. 3338 shares its last digits with 3438.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3338", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3338()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3338");
            }
        }

        /// <summary>
        /// Only 3339 is skipped. 3340 and 3341 form a pair before the next gap.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3340", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3340()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3340");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3341", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3341()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3341");
            }
        }

        /// <summary>
        /// Codes 3342 to 3350 are skipped. This opens 3351 to 3358, the last of the runs ending in
        /// 51 to 58 in this list.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3351", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3351()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3351");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3352", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3352()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3352");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3353", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3353()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3353");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3354", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3354()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3354");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3355", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3355()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3355");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3356", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3356()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3356");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3357", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3357()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3357");
            }
        }

        /// <summary>
        /// 3358 closes the 335x run. The next code jumps across 3359 to 3388.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3358", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3358()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3358");
            }
        }

        /// <summary>
        /// Codes 3359 to 3388 have no command. 3389 stands alone and matches 3289 in its last
        /// digits.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3389", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3389()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3389");
            }
        }

        /// <summary>
        /// Codes 3390 to 3397 are skipped. 3398 and 3399 complete the three pairs ending in 98 and
        /// 99.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3398", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3398()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3398");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3399", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3399()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3399");
            }
        }

        /// <summary>
        /// Only 3400 is skipped. This opens the 34xx range with 3401 and 3402.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3401", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3401()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3401");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3402", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3402()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3402");
            }
        }

        /// <summary>
        /// Codes 3403 to 3408 are skipped. 3409 and 3410 complete the three pairs ending in 09 and
        /// 10.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3409", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3409()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3409");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3410", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3410()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3410");
            }
        }

        /// <summary>
        /// Codes 3411 to 3420 are skipped. This opens 3421 to 3425, the last of the three runs
        /// ending in 21 to 25.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3421", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3421()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3421");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3422", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3422()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3422");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3423", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3423()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3423");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3424", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3424()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3424");
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3425", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3425()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3425");
            }
        }

        /// <summary>
        /// Codes 3426 to 3437 are skipped. 3438 stands alone, matching 3338.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3438", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3438()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3438");
            }
        }

        /// <summary>
        /// Codes 3439 to 3450 are skipped. 3451 is the final command and the only 345x code here,
        /// unlike the eight-code 325x and 335x runs. Typing any other STK2_345x name finds no
        /// command in this group.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("SkaiTopas", "STK2_3451", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3451()
        {
            if (AppLicense.IsActive == true)
            {
                AppFunctions.Draw_TIO_entity("3451");
            }
        }
    }
}
