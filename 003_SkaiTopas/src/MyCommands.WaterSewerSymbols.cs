/*
 * Registers ZwCAD commands in the SkaiTopas group, one per numeric code, and each one only passes
 * its code to AppFunctions.Draw_TIO_entity. Control goes from the user typing STK2_ plus a code,
 * through a check of AppLicense.IsActive, to the drawing routine, which gets the code as a string
 * and does all the drawing. The methods hold no state of their own and share only the static
 * license flag and that routine. Every command is flagged UsePickSet, so objects selected before
 * the command starts stay selected and the drawing routine can use them.
 */
using System;
using System.IO.Pipes;
using System.Windows;
using Newtonsoft.Json;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Windows;
using static System.Net.Mime.MediaTypeNames;
using Exception = System.Exception;

namespace SkaiTopas;

public partial class MyCommands : IExtensionApplication
{
    /// <summary>
    /// The host reads only the attribute. The first argument puts the command in the SkaiTopas
    /// group, and the second is the name typed at the command line. The user never sees the method
    /// name.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3424", CommandFlags.UsePickSet)]
    public void STK2_3424()
    {
        // If the license is inactive, the command returns without drawing and this method shows no
        // message. Otherwise the literal "3424", the numeric suffix of the command name, goes
        // unchanged to the drawing routine.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3424");
    }

    /// <summary>
    /// The codes are not contiguous: 3425 is followed by 3438 and then 3451, so codes in those gaps
    /// have no command in this group.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3425", CommandFlags.UsePickSet)]
    public void STK2_3425()
    {
        // The literal decides what gets drawn, not the command name. If the two disagree, typing
        // STK2_3425 draws whatever code the literal names.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3425");
    }

    /// <summary>
    /// Command methods take no arguments and return void because the host calls them without
    /// arguments. Any points or options have to be asked for inside the drawing routine.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3438", CommandFlags.UsePickSet)]
    public void STK2_3438()
    {
        // AppLicense.IsActive is read again on every run rather than cached, so a change in
        // license state takes effect the next time any of these commands runs.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3438");
    }

    /// <summary>
    /// 3451 starts a run of eight consecutive codes, up to 3458.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3451", CommandFlags.UsePickSet)]
    public void STK2_3451()
    {
        // Nothing here catches exceptions, so a failure inside Draw_TIO_entity leaves the command
        // and reaches the host's command handling.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3451");
    }

    [CommandMethod("SkaiTopas", "STK2_3452", CommandFlags.UsePickSet)]
    public void STK2_3452()
    {
        // Because of UsePickSet, objects picked before typing STK2_3452 stay selected when the
        // drawing routine starts and are not cleared by the command.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3452");
    }

    [CommandMethod("SkaiTopas", "STK2_3453", CommandFlags.UsePickSet)]
    public void STK2_3453()
    {
        // The code is passed as a string rather than a number, so the drawing routine sees exactly
        // the characters written here.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3453");
    }

    [CommandMethod("SkaiTopas", "STK2_3454", CommandFlags.UsePickSet)]
    public void STK2_3454()
    {
        // Each command is independent. None needs another to have run first, and they share only
        // the license flag and the drawing routine.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3454");
    }

    [CommandMethod("SkaiTopas", "STK2_3455", CommandFlags.UsePickSet)]
    public void STK2_3455()
    {
        // To add a code, copy one block and change the command name, the method name and the
        // literal together. The method name alone has no effect, but keeping all three equal makes
        // a mismatch easy to spot.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3455");
    }

    [CommandMethod("SkaiTopas", "STK2_3456", CommandFlags.UsePickSet)]
    public void STK2_3456()
    {
        // Global command names must stay unique among registered commands, so a copied block that
        // keeps an old name would clash with the original.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3456");
    }

    [CommandMethod("SkaiTopas", "STK2_3457", CommandFlags.UsePickSet)]
    public void STK2_3457()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3457");
    }

    [CommandMethod("SkaiTopas", "STK2_3458", CommandFlags.UsePickSet)]
    public void STK2_3458()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3458");
    }

    /// <summary>
    /// After 3458 the list jumps to 3498. The pattern of two codes before and two after a round
    /// hundred (3498, 3499, 3501, 3502) comes back around 3600, 3700 and 3800.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3498", CommandFlags.UsePickSet)]
    public void STK2_3498()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3498");
    }

    [CommandMethod("SkaiTopas", "STK2_3499", CommandFlags.UsePickSet)]
    public void STK2_3499()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3499");
    }

    /// <summary>
    /// No command is registered for 3500, so the sequence steps from 3499 straight to 3501.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3501", CommandFlags.UsePickSet)]
    public void STK2_3501()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3501");
    }

    [CommandMethod("SkaiTopas", "STK2_3502", CommandFlags.UsePickSet)]
    public void STK2_3502()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3502");
    }

    [CommandMethod("SkaiTopas", "STK2_3506", CommandFlags.UsePickSet)]
    public void STK2_3506()
    {
        // 3506 stands alone before 3509 and 3510. Those two endings come back as 3609 and 3610,
        // 3709 and 3710, and 3809 and 3810.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3506");
    }

    [CommandMethod("SkaiTopas", "STK2_3509", CommandFlags.UsePickSet)]
    public void STK2_3509()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3509");
    }

    [CommandMethod("SkaiTopas", "STK2_3510", CommandFlags.UsePickSet)]
    public void STK2_3510()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3510");
    }

    /// <summary>
    /// 3521 to 3525 are five consecutive codes. The same run of endings comes back as 3621 to 3625
    /// and 3721 to 3725.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3521", CommandFlags.UsePickSet)]
    public void STK2_3521()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3521");
    }

    [CommandMethod("SkaiTopas", "STK2_3522", CommandFlags.UsePickSet)]
    public void STK2_3522()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3522");
    }

    [CommandMethod("SkaiTopas", "STK2_3523", CommandFlags.UsePickSet)]
    public void STK2_3523()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3523");
    }

    [CommandMethod("SkaiTopas", "STK2_3524", CommandFlags.UsePickSet)]
    public void STK2_3524()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3524");
    }

    [CommandMethod("SkaiTopas", "STK2_3525", CommandFlags.UsePickSet)]
    public void STK2_3525()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3525");
    }

    /// <summary>
    /// 3531 to 3534 are consecutive and are followed by two single codes, 3538 and 3542.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3531", CommandFlags.UsePickSet)]
    public void STK2_3531()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3531");
    }

    [CommandMethod("SkaiTopas", "STK2_3532", CommandFlags.UsePickSet)]
    public void STK2_3532()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3532");
    }

    [CommandMethod("SkaiTopas", "STK2_3533", CommandFlags.UsePickSet)]
    public void STK2_3533()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3533");
    }

    [CommandMethod("SkaiTopas", "STK2_3534", CommandFlags.UsePickSet)]
    public void STK2_3534()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3534");
    }

    /// <summary>
    /// Each command checks the license itself rather than relying on a shared guard. Removing the
    /// check from one block would leave only that code usable without a license.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3538", CommandFlags.UsePickSet)]
    public void STK2_3538()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3538");
    }

    [CommandMethod("SkaiTopas", "STK2_3542", CommandFlags.UsePickSet)]
    public void STK2_3542()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3542");
    }

    /// <summary>
    /// 3551 to 3558 is a run of eight. Similar runs follow at 3651 to 3659 (nine codes) and 3751 to
    /// 3757 (seven).
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3551", CommandFlags.UsePickSet)]
    public void STK2_3551()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3551");
    }

    [CommandMethod("SkaiTopas", "STK2_3552", CommandFlags.UsePickSet)]
    public void STK2_3552()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3552");
    }

    [CommandMethod("SkaiTopas", "STK2_3553", CommandFlags.UsePickSet)]
    public void STK2_3553()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3553");
    }

    [CommandMethod("SkaiTopas", "STK2_3554", CommandFlags.UsePickSet)]
    public void STK2_3554()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3554");
    }

    /// <summary>
    /// The command name carries the STK2_ prefix, but the literal holds only the digits. The prefix
    /// is never passed to the drawing routine.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3555", CommandFlags.UsePickSet)]
    public void STK2_3555()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3555");
    }

    [CommandMethod("SkaiTopas", "STK2_3556", CommandFlags.UsePickSet)]
    public void STK2_3556()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3556");
    }

    [CommandMethod("SkaiTopas", "STK2_3557", CommandFlags.UsePickSet)]
    public void STK2_3557()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3557");
    }

    [CommandMethod("SkaiTopas", "STK2_3558", CommandFlags.UsePickSet)]
    public void STK2_3558()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3558");
    }

    /// <summary>
    /// 3586 stands alone, with no neighbouring code registered.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3586", CommandFlags.UsePickSet)]
    public void STK2_3586()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3586");
    }

    /// <summary>
    /// The block around 3600 runs 3598, 3599 and then 3601 to 3606, wider than the one around 3500.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3598", CommandFlags.UsePickSet)]
    public void STK2_3598()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3598");
    }

    [CommandMethod("SkaiTopas", "STK2_3599", CommandFlags.UsePickSet)]
    public void STK2_3599()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3599");
    }

    [CommandMethod("SkaiTopas", "STK2_3601", CommandFlags.UsePickSet)]
    public void STK2_3601()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3601");
    }

    [CommandMethod("SkaiTopas", "STK2_3602", CommandFlags.UsePickSet)]
    public void STK2_3602()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3602");
    }

    /// <summary>
    /// Where a block sits in the class has no effect on how its command behaves, so blocks can be
    /// reordered freely.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3603", CommandFlags.UsePickSet)]
    public void STK2_3603()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3603");
    }

    [CommandMethod("SkaiTopas", "STK2_3604", CommandFlags.UsePickSet)]
    public void STK2_3604()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3604");
    }

    [CommandMethod("SkaiTopas", "STK2_3605", CommandFlags.UsePickSet)]
    public void STK2_3605()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3605");
    }

    [CommandMethod("SkaiTopas", "STK2_3606", CommandFlags.UsePickSet)]
    public void STK2_3606()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3606");
    }

    [CommandMethod("SkaiTopas", "STK2_3609", CommandFlags.UsePickSet)]
    public void STK2_3609()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3609");
    }

    [CommandMethod("SkaiTopas", "STK2_3610", CommandFlags.UsePickSet)]
    public void STK2_3610()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3610");
    }

    [CommandMethod("SkaiTopas", "STK2_3621", CommandFlags.UsePickSet)]
    public void STK2_3621()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3621");
    }

    [CommandMethod("SkaiTopas", "STK2_3622", CommandFlags.UsePickSet)]
    public void STK2_3622()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3622");
    }

    [CommandMethod("SkaiTopas", "STK2_3623", CommandFlags.UsePickSet)]
    public void STK2_3623()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3623");
    }

    [CommandMethod("SkaiTopas", "STK2_3624", CommandFlags.UsePickSet)]
    public void STK2_3624()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3624");
    }

    [CommandMethod("SkaiTopas", "STK2_3625", CommandFlags.UsePickSet)]
    public void STK2_3625()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3625");
    }

    /// <summary>
    /// 3630 and 3631 form a pair. Of the two endings, only 30 appears again, as 3730.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3630", CommandFlags.UsePickSet)]
    public void STK2_3630()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3630");
    }

    [CommandMethod("SkaiTopas", "STK2_3631", CommandFlags.UsePickSet)]
    public void STK2_3631()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3631");
    }

    /// <summary>
    /// 3642 shares its ending with 3542 and 3742, and each of the three is a single code with no
    /// neighbours.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3642", CommandFlags.UsePickSet)]
    public void STK2_3642()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3642");
    }

    [CommandMethod("SkaiTopas", "STK2_3651", CommandFlags.UsePickSet)]
    public void STK2_3651()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3651");
    }

    [CommandMethod("SkaiTopas", "STK2_3652", CommandFlags.UsePickSet)]
    public void STK2_3652()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3652");
    }

    [CommandMethod("SkaiTopas", "STK2_3653", CommandFlags.UsePickSet)]
    public void STK2_3653()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3653");
    }

    [CommandMethod("SkaiTopas", "STK2_3654", CommandFlags.UsePickSet)]
    public void STK2_3654()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3654");
    }

    [CommandMethod("SkaiTopas", "STK2_3655", CommandFlags.UsePickSet)]
    public void STK2_3655()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3655");
    }

    [CommandMethod("SkaiTopas", "STK2_3656", CommandFlags.UsePickSet)]
    public void STK2_3656()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3656");
    }

    [CommandMethod("SkaiTopas", "STK2_3657", CommandFlags.UsePickSet)]
    public void STK2_3657()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3657");
    }

    [CommandMethod("SkaiTopas", "STK2_3658", CommandFlags.UsePickSet)]
    public void STK2_3658()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3658");
    }

    [CommandMethod("SkaiTopas", "STK2_3659", CommandFlags.UsePickSet)]
    public void STK2_3659()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3659");
    }

    /// <summary>
    /// The block around 3700 runs 3698, 3699 and then 3701 to 3703.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3698", CommandFlags.UsePickSet)]
    public void STK2_3698()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3698");
    }

    [CommandMethod("SkaiTopas", "STK2_3699", CommandFlags.UsePickSet)]
    public void STK2_3699()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3699");
    }

    [CommandMethod("SkaiTopas", "STK2_3701", CommandFlags.UsePickSet)]
    public void STK2_3701()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3701");
    }

    [CommandMethod("SkaiTopas", "STK2_3702", CommandFlags.UsePickSet)]
    public void STK2_3702()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3702");
    }

    [CommandMethod("SkaiTopas", "STK2_3703", CommandFlags.UsePickSet)]
    public void STK2_3703()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3703");
    }

    [CommandMethod("SkaiTopas", "STK2_3709", CommandFlags.UsePickSet)]
    public void STK2_3709()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3709");
    }

    [CommandMethod("SkaiTopas", "STK2_3710", CommandFlags.UsePickSet)]
    public void STK2_3710()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3710");
    }

    [CommandMethod("SkaiTopas", "STK2_3721", CommandFlags.UsePickSet)]
    public void STK2_3721()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3721");
    }

    [CommandMethod("SkaiTopas", "STK2_3722", CommandFlags.UsePickSet)]
    public void STK2_3722()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3722");
    }

    [CommandMethod("SkaiTopas", "STK2_3723", CommandFlags.UsePickSet)]
    public void STK2_3723()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3723");
    }

    [CommandMethod("SkaiTopas", "STK2_3724", CommandFlags.UsePickSet)]
    public void STK2_3724()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3724");
    }

    [CommandMethod("SkaiTopas", "STK2_3725", CommandFlags.UsePickSet)]
    public void STK2_3725()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3725");
    }

    [CommandMethod("SkaiTopas", "STK2_3730", CommandFlags.UsePickSet)]
    public void STK2_3730()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3730");
    }

    [CommandMethod("SkaiTopas", "STK2_3742", CommandFlags.UsePickSet)]
    public void STK2_3742()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3742");
    }

    [CommandMethod("SkaiTopas", "STK2_3751", CommandFlags.UsePickSet)]
    public void STK2_3751()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3751");
    }

    [CommandMethod("SkaiTopas", "STK2_3752", CommandFlags.UsePickSet)]
    public void STK2_3752()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3752");
    }

    [CommandMethod("SkaiTopas", "STK2_3753", CommandFlags.UsePickSet)]
    public void STK2_3753()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3753");
    }

    [CommandMethod("SkaiTopas", "STK2_3754", CommandFlags.UsePickSet)]
    public void STK2_3754()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3754");
    }

    [CommandMethod("SkaiTopas", "STK2_3755", CommandFlags.UsePickSet)]
    public void STK2_3755()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3755");
    }

    [CommandMethod("SkaiTopas", "STK2_3756", CommandFlags.UsePickSet)]
    public void STK2_3756()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3756");
    }

    [CommandMethod("SkaiTopas", "STK2_3757", CommandFlags.UsePickSet)]
    public void STK2_3757()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3757");
    }

    /// <summary>
    /// 3770 to 3773 is a run of four, and no other hundred here has codes with these endings.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3770", CommandFlags.UsePickSet)]
    public void STK2_3770()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3770");
    }

    [CommandMethod("SkaiTopas", "STK2_3771", CommandFlags.UsePickSet)]
    public void STK2_3771()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3771");
    }

    [CommandMethod("SkaiTopas", "STK2_3772", CommandFlags.UsePickSet)]
    public void STK2_3772()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3772");
    }

    [CommandMethod("SkaiTopas", "STK2_3773", CommandFlags.UsePickSet)]
    public void STK2_3773()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3773");
    }

    /// <summary>
    /// The block around 3800 matches the one around 3700: 3798, 3799 and 3801 to 3803, then 3809
    /// and 3810.
    /// </summary>
    [CommandMethod("SkaiTopas", "STK2_3798", CommandFlags.UsePickSet)]
    public void STK2_3798()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3798");
    }

    [CommandMethod("SkaiTopas", "STK2_3799", CommandFlags.UsePickSet)]
    public void STK2_3799()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3799");
    }

    [CommandMethod("SkaiTopas", "STK2_3801", CommandFlags.UsePickSet)]
    public void STK2_3801()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3801");
    }

    [CommandMethod("SkaiTopas", "STK2_3802", CommandFlags.UsePickSet)]
    public void STK2_3802()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3802");
    }

    [CommandMethod("SkaiTopas", "STK2_3803", CommandFlags.UsePickSet)]
    public void STK2_3803()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3803");
    }

    [CommandMethod("SkaiTopas", "STK2_3809", CommandFlags.UsePickSet)]
    public void STK2_3809()
    {
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3809");
    }

    [CommandMethod("SkaiTopas", "STK2_3810", CommandFlags.UsePickSet)]
    public void STK2_3810()
    {
        // 3810 is the highest code registered, and the class body ends after it, so no command
        // exists here for any higher code.
        if (AppLicense.IsActive) AppFunctions.Draw_TIO_entity("3810");
    }
}
