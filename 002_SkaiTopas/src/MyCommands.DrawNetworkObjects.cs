/*
 * Registers 112 drawing commands in the SkaiTopas command group. Each one is typed as STK2_
 * followed by a four-digit code, and its attribute binds it to a method of the same name. Every
 * method takes the same path: it reads AppLicense.IsActive when the command runs and, only if that
 * is true, passes its own code as a string to AppFunctions.Draw_TIO_entity, which does all of the
 * drawing work. The methods share no fields and never call one another, so they may run in any
 * order and any number of times. A false license check ends the command at once, with no message
 * or result from this code.
 */
using Teigha.Runtime;


namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        
/// <summary>
/// The three attribute arguments are the command group, the global command name the user types, and
/// the flags. UsePickSet keeps the objects the user had already selected before typing STK2_3231
/// (the pickfirst set) available to the running command, so Draw_TIO_entity can read that selection
/// if it queries the editor.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3231", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3231()
        {
            // The flag is read on each invocation and is not cached in this class, so the outcome
            // follows whatever IsActive returns at that moment. When it is false, control skips
            // the block and the method returns without drawing or reporting anything.
            if (AppLicense.IsActive)
            {
                // The literal must match the digits in the command name, so STK2_3231 passes
                // "3231". A string is passed rather than a number, so the exact four characters
                // reach Draw_TIO_entity. Editing only the attribute or only the literal would make
                // a command draw a code different from its name.
                AppFunctions.Draw_TIO_entity("3231");
            }
        }

/// <summary>
/// The name the user types comes from this attribute string, not from the C# method name. Renaming
/// the method leaves the command STK2_3232 unchanged, while editing the string renames the command.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3232", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3232()
        {
            if (AppLicense.IsActive)
            {
                // No try or catch surrounds the call, so any exception thrown inside
                // Draw_TIO_entity for "3232" passes straight back to the host's command dispatch.
                // The same holds for every command in this class.
                AppFunctions.Draw_TIO_entity("3232");
            }
        }

/// <summary>
/// Codes 3231 through 3242 form an unbroken run of twelve commands, and each step of the suffix
/// raises the passed code by one; STK2_3233 passes "3233".
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3233", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3233()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3233");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3234", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3234()
        {
            if (AppLicense.IsActive)
            {
                // Nothing here checks that the code is known or valid. Draw_TIO_entity receives
                // "3234" as given, and any handling of an unrecognised code rests with it.
                AppFunctions.Draw_TIO_entity("3234");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3235", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3235()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3235");
            }
        }

/// <summary>
/// The method returns void, so the command gives the caller no status. Whether an entity was drawn
/// for "3236" shows only in the drawing itself.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3236", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3236()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3236");
            }
        }

/// <summary>
/// The fully qualified Teigha.Runtime names in the attribute compile the same as the short names
/// the using directive allows, so either form registers STK2_3237 identically.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3237", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3237()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3237");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3238", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3238()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3238");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3239", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3239()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3239");
            }
        }

/// <summary>
/// Adding a command means copying one whole block. The attribute name, the method name and the
/// literal must all carry the same new code, as STK2_3240 does with "3240".
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3240", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3240()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3240");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3241", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3241()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3241");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3242", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3242()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3242");
            }
        }

/// <summary>
/// After 3242 the codes resume at 3251 and run to 3258, a block of eight. The same endings 51
/// through 58 reappear later at 3351, 3451 and 3551.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3251", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3251()
        {
            // The license check sits inside each method rather than in a shared helper, so every
            // command, STK2_3251 included, carries its own copy of the guard, and a copied block
            // must keep it.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3251");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3252", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3252()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3252");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3253", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3253()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3253");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3254", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3254()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3254");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3255", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3255()
        {
            if (AppLicense.IsActive)
            {
                // Draw_TIO_entity is called as a static member of AppFunctions, so no instance
                // state of MyCommands travels with the call. Only the code string "3255"
                // distinguishes this command from its neighbours.
                AppFunctions.Draw_TIO_entity("3255");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3256", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3256()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3256");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3257", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3257()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3257");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3258", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3258()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3258");
            }
        }

/// <summary>
/// From 3286 onward the codes listed here are sparse: 3286, 3287, 3289, 3298 and 3299 each get a
/// command, and the values between them do not.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3286", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3286()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3286");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3287", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3287()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3287");
            }
        }

/// <summary>
/// STK2_3289 follows STK2_3287 directly. The order of the blocks in the class has no effect on
/// dispatch, because each command is reached by its registered name.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3289", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3289()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3289");
            }
        }

/// <summary>
/// The endings 98 and 99 recur in each hundred: 3298 and 3299 here, then 3398, 3399, 3498, 3499,
/// 3598 and 3599 further down.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3298", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3298()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3298");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3299", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3299()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3299");
            }
        }

/// <summary>
/// The group 3301, 3302, 3309 and 3310 repeats its endings in the 34xx, 35xx and 36xx hundreds.
/// Each counterpart is its own method, so editing one leaves the others as they are.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3301", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3301()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3301");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3302", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3302()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3302");
            }
        }

/// <summary>
/// UsePickSet applies to each command separately, so STK2_3309 sees pre-selected objects only if
/// the user selected them before typing it. With no prior selection, there are no pickfirst objects
/// for the call to find.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3309", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3309()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3309");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3310", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3310()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3310");
            }
        }

/// <summary>
/// 3321 through 3325 is a run of five, and the same run appears at 3421 to 3425, 3521 to 3525 and
/// 3621 to 3625.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3321", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3321()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3321");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3322", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3322()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3322");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3323", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3323()
        {
            // When the license is inactive, typing STK2_3323 still runs this method and only the
            // body is skipped. The command name therefore stays registered and recognised by the
            // host.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3323");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3324", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3324()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3324");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3325", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3325()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3325");
            }
        }

/// <summary>
/// 3330 and 3331 are consecutive, then the run breaks to 3338 and resumes at 3340 and 3341. Each of
/// these five codes has its own method.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3330", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3330()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3330");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3331", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3331()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3331");
            }
        }

/// <summary>
/// For STK2_3338, the attribute names the command and the literal "3338" names the entity code.
/// Both are plain text, and the compiler does not check that they agree.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3338", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3338()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3338");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3340", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3340()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3340");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3341", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3341()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3341");
            }
        }

/// <summary>
/// The block 3351 to 3358 mirrors the earlier block 3251 to 3258 one hundred higher and is also
/// eight commands long.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3351", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3351()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3351");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3352", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3352()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3352");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3353", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3353()
        {
            if (AppLicense.IsActive)
            {
                // Every call in the class passes a constant literal, so the code reaching
                // Draw_TIO_entity never depends on user input; here it is always "3353".
                AppFunctions.Draw_TIO_entity("3353");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3354", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3354()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3354");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3355", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3355()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3355");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3356", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3356()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3356");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3357", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3357()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3357");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3358", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3358()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3358");
            }
        }

/// <summary>
/// 3389 stands alone before the pair 3398 and 3399, and it matches 3289 one hundred lower.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3389", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3389()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3389");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3398", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3398()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3398");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3399", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3399()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3399");
            }
        }

/// <summary>
/// 3401, 3402, 3409 and 3410 reproduce the 33xx pattern of two low codes plus the endings 09 and
/// 10.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3401", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3401()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3401");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3402", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3402()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3402");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3409", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3409()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3409");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3410", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3410()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3410");
            }
        }

/// <summary>
/// The run 3421 to 3425 has five commands, one per code, matching the length of the run 3321 to
/// 3325.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3421", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3421()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3421");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3422", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3422()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3422");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3423", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3423()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3423");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3424", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3424()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3424");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3425", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3425()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3425");
            }
        }

/// <summary>
/// 3438 is the only 34xx code between 3425 and 3451. It lines up with 3338 and 3538, while the 34xx
/// hundred has no codes ending in 30, 31, 40 or 41.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3438", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3438()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3438");
            }
        }

/// <summary>
/// 3451 to 3458 is the third block of eight with endings 51 to 58, after the 32xx and 33xx blocks.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3451", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3451()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3451");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3452", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3452()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3452");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3453", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3453()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3453");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3454", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3454()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3454");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3455", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3455()
        {
            // Every guard reads the same AppLicense.IsActive member, so all 112 commands share one
            // condition. None of them, STK2_3455 included, has a separate licensing rule.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3455");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3456", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3456()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3456");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3457", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3457()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3457");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3458", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3458()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3458");
            }
        }

/// <summary>
/// 3498 and 3499 close the 34xx hundred, and the next command, STK2_3501, opens the 35xx codes.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3498", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3498()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3498");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3499", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3499()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3499");
            }
        }

/// <summary>
/// The 35xx hundred adds 3506 to the 01, 02, 09, 10 pattern, so this group has five commands where
/// 33xx and 34xx have four.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3501", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3501()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3501");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3502", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3502()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3502");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3506", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3506()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3506");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3509", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3509()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3509");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3510", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3510()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3510");
            }
        }

/// <summary>
/// The run 3521 to 3525 follows. STK2_3521 passes "3521", the first of five consecutive codes.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3521", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3521()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3521");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3522", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3522()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3522");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3523", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3523()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3523");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3524", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3524()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3524");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3525", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3525()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3525");
            }
        }

/// <summary>
/// 3531 through 3534 is a run of four consecutive codes. No other hundred listed here has codes
/// ending 32 to 34.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3531", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3531()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3531");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3532", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3532()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3532");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3533", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3533()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3533");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3534", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3534()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3534");
            }
        }

/// <summary>
/// 3538 and 3542 each stand alone between the run 3531 to 3534 and the block 3551 to 3558.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3538", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3538()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3538");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3542", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3542()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3542");
            }
        }

/// <summary>
/// 3551 to 3558 is the fourth and last block of eight with endings 51 to 58.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3551", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3551()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3551");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3552", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3552()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3552");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3553", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3553()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3553");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3554", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3554()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3554");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3555", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3555()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3555");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3556", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3556()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3556");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3557", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3557()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3557");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3558", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3558()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3558");
            }
        }

/// <summary>
/// 3586 is the only 35xx code in the eighties. Its neighbours 3598 and 3599 continue the endings 98
/// and 99 seen in each earlier hundred.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3586", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3586()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3586");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3598", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3598()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3598");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3599", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3599()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3599");
            }
        }

/// <summary>
/// The 36xx hundred starts with 3601 through 3606, a run of six, which is longer than the pairs
/// ending 01 and 02 in the earlier hundreds.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3601", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3601()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3601");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3602", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3602()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3602");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3603", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3603()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3603");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3604", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3604()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3604");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3605", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3605()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3605");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3606", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3606()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3606");
            }
        }

/// <summary>
/// 3609 and 3610 carry the endings 09 and 10 that appear in every hundred from 33xx on.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3609", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3609()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3609");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3610", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3610()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3610");
            }
        }

/// <summary>
/// 3621 to 3625 is the last run of five, and its codes pass through the same guard and call as the
/// rest.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3621", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3621()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3621");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3622", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3622()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3622");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3623", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3623()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3623");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3624", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3624()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3624");
            }
        }

[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3625", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3625()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3625");
            }
        }

/// <summary>
/// 3630 and 3631 end the list, mirroring 3330 and 3331 three hundred lower.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3630", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3630()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3630");
            }
        }

/// <summary>
/// STK2_3631 is the highest code listed. No loop or lookup table generates these commands, so any
/// new command needs its own attribute, method and literal.
/// </summary>
[Teigha.Runtime.CommandMethod("SkaiTopas", "STK2_3631", Teigha.Runtime.CommandFlags.UsePickSet)]
        public void STK2_3631()
        {
            if (AppLicense.IsActive)
            {
                // After the call returns, the method ends. Nothing here reads back what
                // Draw_TIO_entity produced for "3631", so any result or failure stays with that
                // method or the host.
                AppFunctions.Draw_TIO_entity("3631");
            }
        }
    }
}
