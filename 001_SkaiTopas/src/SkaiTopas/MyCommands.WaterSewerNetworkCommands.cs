/*
 * Registers AutoCAD commands in the "SkaiTopas" group, one per numeric code, each named STK2_
 * followed by that code. Every command body follows the same two steps: it reads
 * AppLicense.IsActive and, only when that is true, passes the code as a string literal to
 * AppFunctions.Draw_TIO_entity, which does the drawing. These methods keep no state, and the only
 * data they pass on is that literal, so the attribute name, the method name and the argument have
 * to be kept in step by hand. The commands do not depend on each other and can be run in any
 * order.
 */
using System.Windows;
using System.Windows.Media;
using System.Net.Mail;
using System.Net.Http;
using System.IO.Compression;
using System.Windows.Forms;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices.Events;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Internal.PropertyInspector;


using _ACAD = Autodesk.AutoCAD.ApplicationServices.Application;
using _AcDb = Autodesk.AutoCAD.DatabaseServices;
using _AcGi = Autodesk.AutoCAD.GraphicsInterface;
using _AcGs = Autodesk.AutoCAD.GraphicsSystem;
using _AcEd = Autodesk.AutoCAD.EditorInput;
using _AcGe = Autodesk.AutoCAD.Geometry;

using System.Net.NetworkInformation;

using System.Management;

using System.Runtime.CompilerServices;


using Newtonsoft.Json;

namespace SkaiTopas
{
    public partial class MyCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// AutoCAD finds this method through the attribute, not through the method name.
        /// "SkaiTopas" is the command group and "STK2_3452" is the global name typed at the command
        /// line. Modal means the command cannot be started transparently while another command is
        /// active.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3452", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3452()
        {
            // The license flag is read on every invocation rather than once at load. A license
            // that turns inactive during a session therefore blocks the next call. When the flag
            // is false, the method returns without any prompt or message from this code, so the
            // command looks like it did nothing.
            if (AppLicense.IsActive)
            {
                // The code is passed as a string, not a number. "3452" has to match the digits in
                // the command name, because nothing here compares the two.
                AppFunctions.Draw_TIO_entity("3452");
            }
        }

        /// <summary>
        /// The method name repeats the command name, but AutoCAD registers the command under the
        /// string in the attribute. Renaming only the method changes nothing the user types, and
        /// renaming only the attribute string changes the command without touching this literal.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3453", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3453()
        {
            // Each command reads IsActive on its own and there is no shared wrapper in this class.
            // Changing how commands are gated means editing every method here one by one.
            if (AppLicense.IsActive)
            {
                // Only this literal separates STK2_3453 from its neighbours. If it is edited
                // without the attribute, the command silently draws a different code and raises no
                // error.
                AppFunctions.Draw_TIO_entity("3453");
            }
        }

        /// <summary>
        /// The flags do not include Session, so the command runs in the active document's context.
        /// AutoCAD locks that document while the command runs, which lets the draw call change the
        /// drawing without taking a lock itself.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3454", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3454()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3454");
            }
        }

        /// <summary>
        /// These are instance methods, not static ones. AutoCAD therefore creates an instance of
        /// MyCommands for each document the first time one of its commands runs there, and any
        /// instance fields are kept per document, not shared across documents.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3455", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3455()
        {
            if (AppLicense.IsActive)
            {
                // No code after the call checks its outcome, and there is no try/catch. The method
                // ends as soon as Draw_TIO_entity returns, and any exception it throws goes
                // straight up to AutoCAD's command handling.
                AppFunctions.Draw_TIO_entity("3455");
            }
        }
        /// <summary>
        /// Command names are not case-sensitive at the AutoCAD command line, so typing stk2_3456
        /// runs this same method.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3456", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3456()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3456");
            }
        }
        /// <summary>
        /// 3457 is the second-to-last code in the run from 3452 to 3458.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3457", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3457()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3457");
            }
        }
        /// <summary>
        /// 3458 ends the run of seven consecutive codes that began at 3452. The next code
        /// registered in this class is 3498.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3458", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3458()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3458");
            }
        }
        /// <summary>
        /// Codes 3498 and 3499 come just before 3501, and the class registers no command for 3500.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3498", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3498()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3498");
            }
        }
        /// <summary>
        /// Like its neighbour, this command differs from every other one only in its attribute
        /// name, method name and literal. Any change to the shared pattern has to be repeated here.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3499", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3499()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3499");
            }
        }
        /// <summary>
        /// Among the codes from 3501 to 3510, this class registers only 3501, 3502, 3506, 3509 and
        /// 3510. A code with no method here is an unknown command to AutoCAD.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3501", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3501()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3501");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3502", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3502()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3502");
            }
        }
        /// <summary>
        /// 3506 is the only code between 3503 and 3508 that has a command in this class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3506", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3506()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3506");
            }
        }
        /// <summary>
        /// 3509 and 3510 form a pair, and the same last two digits come back later as 3609/3610,
        /// 3709/3710 and 3809/3810.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3509", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3509()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3509");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3510", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3510()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3510");
            }
        }
        /// <summary>
        /// Codes 3521 through 3525 form an unbroken run of five. The same final digits recur as
        /// 3621–3625, 3721–3725 and 3821–3825.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3521", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3521()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3521");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3522", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3522()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3522");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3523", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3523()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3523");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3524", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3524()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3524");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3525", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3525()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3525");
            }
        }
        /// <summary>
        /// 3531 through 3534 is the only run of four in the 35xx range here. The 36xx and 37xx
        /// blocks have just 3630/3631 and 3730 near this position.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3531", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3531()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3531");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3532", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3532()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3532");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3533", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3533()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3533");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3534", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3534()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3534");
            }
        }
        /// <summary>
        /// 3538 stands alone, with no command for 3535–3537 or 3539–3541.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3538", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3538()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3538");
            }
        }
        /// <summary>
        /// 3542 is another single code. Its final digits return as 3642 and 3742.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3542", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3542()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3542");
            }
        }
        /// <summary>
        /// 3551 starts an unbroken run of eight that ends at 3558.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3551", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3551()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3551");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3552", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3552()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3552");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3553", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3553()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3553");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3554", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3554()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3554");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3555", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3555()
        {
            if (AppLicense.IsActive)
            {
                // 3555 sits in the middle of the 3551–3558 run. Its argument differs from 3554 and
                // 3556 by one digit, so a single wrong keystroke here would quietly draw a
                // neighbouring code.
                AppFunctions.Draw_TIO_entity("3555");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3556", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3556()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3556");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3557", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3557()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3557");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3558", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3558()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3558");
            }
        }
        /// <summary>
        /// 3586 is the only code registered between 3559 and 3597.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3586", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3586()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3586");
            }
        }
        /// <summary>
        /// As with 3498/3499 before 3501, the codes 3598 and 3599 are registered just before 3601.
        /// The same step recurs at 3698/3699 and 3798/3799.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3598", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3598()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3598");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3599", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3599()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3599");
            }
        }
        /// <summary>
        /// 3601 through 3606 is six consecutive codes. The matching run in the 35xx block has only
        /// 3501, 3502 and 3506.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3601", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3601()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3601");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3602", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3602()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3602");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3603", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3603()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3603");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3604", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3604()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3604");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3605", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3605()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3605");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3606", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3606()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3606");
            }
        }
        /// <summary>
        /// 3609 and 3610 mirror the 3509/3510 pair.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3609", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3609()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3609");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3610", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3610()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3610");
            }
        }
        /// <summary>
        /// 3621 starts the five-code run 3621–3625.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3621", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3621()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3621");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3622", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3622()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3622");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3623", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3623()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3623");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3624", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3624()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3624");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3625", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3625()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3625");
            }
        }
        /// <summary>
        /// 3630 and 3631 are adjacent codes, each with its own command.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3630", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3630()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3630");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3631", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3631()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3631");
            }
        }
        /// <summary>
        /// 3642 is a single code with no registered neighbours on either side.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3642", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3642()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3642");
            }
        }
        /// <summary>
        /// 3651 through 3659 is nine consecutive codes, the longest unbroken run in this class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3651", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3651()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3651");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3652", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3652()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3652");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3653", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3653()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3653");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3654", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3654()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3654");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3655", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3655()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3655");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3656", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3656()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3656");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3657", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3657()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3657");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3658", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3658()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3658");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3659", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3659()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3659");
            }
        }
        /// <summary>
        /// 3698 and 3699 close the 36xx-ending pattern before the 37xx block starts at 3701.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3698", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3698()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3698");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3699", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3699()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3699");
            }
        }
        /// <summary>
        /// 3701 through 3703 is a run of three, shorter than the 3601–3606 run.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3701", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3701()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3701");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3702", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3702()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3702");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3703", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3703()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3703");
            }
        }
        /// <summary>
        /// 3709 and 3710 form the pair that matches 3509/3510 and 3609/3610.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3709", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3709()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3709");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3710", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3710()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3710");
            }
        }
        /// <summary>
        /// 3721 through 3725 repeats the five-code shape seen at 3521 and 3621.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3721", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3721()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3721");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3722", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3722()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3722");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3723", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3723()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3723");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3724", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3724()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3724");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3725", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3725()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3725");
            }
        }
        /// <summary>
        /// 3730 has no partner at 3731, unlike 3630/3631.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3730", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3730()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3730");
            }
        }
        /// <summary>
        /// 3742 is a single code, like 3542 and 3642.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3742", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3742()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3742");
            }
        }
        /// <summary>
        /// 3751 through 3757 is seven consecutive codes, one fewer than 3551–3558 and two fewer
        /// than 3651–3659.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3751", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3751()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3751");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3752", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3752()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3752");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3753", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3753()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3753");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3754", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3754()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3754");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3755", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3755()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3755");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3756", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3756()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3756");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3757", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3757()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3757");
            }
        }
        /// <summary>
        /// 3770 through 3773 is the only run here whose final digits fall between 70 and 73.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3770", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3770()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3770");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3771", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3771()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3771");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3772", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3772()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3772");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3773", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3773()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3773");
            }
        }
        /// <summary>
        /// 3798 and 3799 come just before the 38xx block.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3798", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3798()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3798");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3799", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3799()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3799");
            }
        }
        /// <summary>
        /// 3801 through 3803 matches the three-code run at 3701–3703.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3801", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3801()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3801");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3802", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3802()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3802");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3803", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3803()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3803");
            }
        }
        /// <summary>
        /// 3809 and 3810 form the pair matching 3509/3510, 3609/3610 and 3709/3710.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3809", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3809()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3809");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3810", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3810()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3810");
            }
        }
        /// <summary>
        /// 3821 starts the last run in this class, 3821–3825.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3821", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3821()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3821");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3822", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3822()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3822");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3823", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3823()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3823");
            }
        }
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3824", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3824()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3824");
            }
        }
        /// <summary>
        /// 3825 is the highest code registered in this class.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("SkaiTopas", "STK2_3825", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void STK2_3825()
        {
            // The order in which these methods are declared has no effect on which commands
            // AutoCAD registers or how they run.
            if (AppLicense.IsActive)
            {
                // A new code here needs a new method with a matching attribute name, method name
                // and literal, all three kept in step.
                AppFunctions.Draw_TIO_entity("3825");
            }
        }
    }
}
