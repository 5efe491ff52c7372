/*
 * Registers the AutoCAD commands and LISP functions on this part of the MyCommands class, and
 * almost every command hands its work to an AppFunctions method. Each command first checks
 * AppLicense.IsActive and silently does nothing when it is false; STK2_PRENUMERATA is the one
 * command that skips this check. The numeric STK2_3xxx commands all call Draw_TIO_entity, passing
 * their own number as a string code. The LISP side lets a routine turn a code into a selection set
 * of boundary polylines. It does this by looking the code up with DataSet.TIO.FindByKodas, reading
 * the row's '/'-separated layer list and filtering the whole drawing with it. Other LISP functions
 * return the current hatch code, a fixed text style name and a text height derived from LTSCALE.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;


namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// The string passed to Draw_TIO_entity must stay equal to the numeric suffix of the global
        /// command name, so adding a code means adding a matching attribute and method pair.
        /// UsePickSet keeps the pickfirst set, so objects the user selected before starting the
        /// command stay available.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3831", CommandFlags.UsePickSet)]
        public void STK2_3831()
        {
            // With an inactive license the command ends without any message; nothing is drawn.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3831"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3832", CommandFlags.UsePickSet)]
        public void STK2_3832()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3832"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3834", CommandFlags.UsePickSet)]
        public void STK2_3834()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3834"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3851", CommandFlags.UsePickSet)]
        public void STK2_3851()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3851"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3852", CommandFlags.UsePickSet)]
        public void STK2_3852()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3852"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3853", CommandFlags.UsePickSet)]
        public void STK2_3853()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3853"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3854", CommandFlags.UsePickSet)]
        public void STK2_3854()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3854"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3855", CommandFlags.UsePickSet)]
        public void STK2_3855()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3855"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3856", CommandFlags.UsePickSet)]
        public void STK2_3856()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3856"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3857", CommandFlags.UsePickSet)]
        public void STK2_3857()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3857"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3858", CommandFlags.UsePickSet)]
        public void STK2_3858()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3858"); }
        }
        /// <summary>
        /// The registered codes are not a continuous range: each number in this list is registered
        /// only because it has its own method here.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3863", CommandFlags.UsePickSet)]
        public void STK2_3863()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3863"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3881", CommandFlags.UsePickSet)]
        public void STK2_3881()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3881"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3882", CommandFlags.UsePickSet)]
        public void STK2_3882()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3882"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3883", CommandFlags.UsePickSet)]
        public void STK2_3883()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3883"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3884", CommandFlags.UsePickSet)]
        public void STK2_3884()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3884"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3890", CommandFlags.UsePickSet)]
        public void STK2_3890()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3890"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3891", CommandFlags.UsePickSet)]
        public void STK2_3891()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3891"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3892", CommandFlags.UsePickSet)]
        public void STK2_3892()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3892"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3893", CommandFlags.UsePickSet)]
        public void STK2_3893()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3893"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3898", CommandFlags.UsePickSet)]
        public void STK2_3898()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3898"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3899", CommandFlags.UsePickSet)]
        public void STK2_3899()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3899"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3901", CommandFlags.UsePickSet)]
        public void STK2_3901()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3901"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3902", CommandFlags.UsePickSet)]
        public void STK2_3902()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3902"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3903", CommandFlags.UsePickSet)]
        public void STK2_3903()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3903"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3904", CommandFlags.UsePickSet)]
        public void STK2_3904()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3904"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3909", CommandFlags.UsePickSet)]
        public void STK2_3909()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3909"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3910", CommandFlags.UsePickSet)]
        public void STK2_3910()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3910"); }
        }
        /// <summary>
        /// Like the others, this command carries no logic of its own, so behaviour differences
        /// between codes come only from how Draw_TIO_entity treats the code string.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_3921", CommandFlags.UsePickSet)]
        public void STK2_3921()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3921"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3922", CommandFlags.UsePickSet)]
        public void STK2_3922()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3922"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3924", CommandFlags.UsePickSet)]
        public void STK2_3924()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3924"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3930", CommandFlags.UsePickSet)]
        public void STK2_3930()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3930"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3951", CommandFlags.UsePickSet)]
        public void STK2_3951()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3951"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3952", CommandFlags.UsePickSet)]
        public void STK2_3952()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3952"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3953", CommandFlags.UsePickSet)]
        public void STK2_3953()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3953"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3954", CommandFlags.UsePickSet)]
        public void STK2_3954()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3954"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3955", CommandFlags.UsePickSet)]
        public void STK2_3955()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3955"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3956", CommandFlags.UsePickSet)]
        public void STK2_3956()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3956"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3957", CommandFlags.UsePickSet)]
        public void STK2_3957()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3957"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3959", CommandFlags.UsePickSet)]
        public void STK2_3959()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3959"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3960", CommandFlags.UsePickSet)]
        public void STK2_3960()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3960"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3961", CommandFlags.UsePickSet)]
        public void STK2_3961()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3961"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3962", CommandFlags.UsePickSet)]
        public void STK2_3962()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3962"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3991", CommandFlags.UsePickSet)]
        public void STK2_3991()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3991"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3992", CommandFlags.UsePickSet)]
        public void STK2_3992()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3992"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3993", CommandFlags.UsePickSet)]
        public void STK2_3993()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3993"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3994", CommandFlags.UsePickSet)]
        public void STK2_3994()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3994"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3995", CommandFlags.UsePickSet)]
        public void STK2_3995()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3995"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3998", CommandFlags.UsePickSet)]
        public void STK2_3998()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3998"); }
        }
        [CommandMethod("SkaiTopas", "STK2_3999", CommandFlags.UsePickSet)]
        public void STK2_3999()
        {
            // This is the last numeric command; a code missing from this list cannot be drawn
            // through a typed command even if the data lookup would accept it.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3999"); }
        }

        /// <summary>
        /// Builds a filtered selection of every LWPOLYLINE in the drawing that is visible and lies
        /// on one of the layers named in TIO_IDs, then selects them without prompting. Returns null
        /// when TIO_IDs is empty or when SelectAll does not report OK, for example when nothing
        /// matches. A null TIO_IDs would throw at the Length check. The Editor is passed by ref but
        /// never reassigned here.
        /// </summary>
        private SelectionSet GetHatchBoundarySet(string TIO_IDs, ref Editor acDocEd)
        {
            SelectionSet retVal = null;

            // An empty list skips filtering entirely, so the caller gets null rather than an empty
            // selection set.
            if (TIO_IDs.Length > 0)
            {
                // Layers are separated by '/'; a doubled or trailing separator such as "A//B"
                // yields an empty string that still becomes a layer condition in the filter.
                string[] strArray = TIO_IDs.Split(new char[] { '/' });
                int Ksk = strArray.Length;

                // Three leading entries, one per layer and the closing operator give exactly Ksk +
                // 4 slots. For "A/B", Ksk is 2 and the array holds type, visibility, "<OR", A, B
                // and "OR>" at indices 0 to 5.
                TypedValue[] acTypValAr = new TypedValue[Ksk + 4];
                acTypValAr.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Start), "LWPOLYLINE"), 0);
                // Group code 60 with value 0 limits the selection to visible entities, so
                // invisible polylines on the listed layers are ignored.
                acTypValAr.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Visibility), 0), 1);
                // The "<OR" and "OR>" pair groups the layer conditions so that a match on any one
                // layer suffices. The type and visibility conditions outside the group must all
                // hold as well.
                acTypValAr.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Operator), "<OR"), 2);

                for (int i = 0; i < Ksk; i++)
                {
                    // Layer names go into the filter as given, and AutoCAD treats selection filter
                    // strings as wildcard patterns, so characters such as * or # in a layer name
                    // widen the match.
                    acTypValAr.SetValue(new TypedValue(Convert.ToInt32(DxfCode.LayerName), strArray[i]), 3 + i);
                }

                acTypValAr.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Operator), "OR>"), 3 + Ksk);

                SelectionFilter filter = new SelectionFilter(acTypValAr);

                // SelectAll applies the filter to the whole drawing database rather than asking
                // the user to pick.
                PromptSelectionResult Sel_Res = acDocEd.SelectAll(filter);

                if (Sel_Res.Status == PromptStatus.OK)
                {
                    // Only a successful selection replaces the null default.
                    retVal = Sel_Res.Value;
                }



            }

            return retVal;
        }
        /// <summary>
        /// Extracts a code from LISP arguments by scanning every item and keeping the string form
        /// of the last text, 32-bit integer or 16-bit integer value. For example ("3831") gives
        /// "3831", a short integer 3831 gives "3831", and ("A" 5) gives "5". Reals, lists and other
        /// types are skipped. Returns an empty string for a null buffer or when no item qualifies.
        /// </summary>
        private string GetCode(ResultBuffer rbArgs)
        {
            string retVal = "";

            if (rbArgs != null)
            {
                ResultBufferEnumerator arg_enumerator = rbArgs.GetEnumerator();

                while (arg_enumerator.MoveNext())
                {
                    TypedValue param = arg_enumerator.Current;

                    // The non-short-circuit | evaluates all three comparisons, but the outcome is
                    // the same as with ||.
                    if ((param.TypeCode == (int)LispDataType.Text) | (param.TypeCode == (int)LispDataType.Int32) | (param.TypeCode == (int)LispDataType.Int16))
                    {
                        // Later qualifying arguments overwrite earlier ones, so only the final one
                        // counts.
                        retVal = param.Value.ToString();
                    }
                }
            }
            return retVal;
        }


        /// <summary>
        /// LISP entry point, called as (STLF2_GetHatchBoundarySelectionSet code). It returns the
        /// boundary polylines for that code's layers, or a null result when the argument buffer is
        /// null, the code has no row, or the row's layer list selects nothing.
        /// </summary>
        [LispFunction("STLF2_GetHatchBoundarySelectionSet")]
        public SelectionSet STLF2_GetHatchBoundarySelectionSet(ResultBuffer rbArgs)
        {
            SelectionSet retVal = null;

            if (rbArgs != null)
            {
                // When no usable argument is found, kodas is an empty string and is still used for
                // the lookup.
                string kodas = GetCode(rbArgs);

                SkaiTopasDataSet.TIO_Row objectRow;
                // A null row means the code is not in the TIO table, and the function then returns
                // null without touching the drawing.
                objectRow = DataSet.TIO.FindByKodas(kodas);

                if (objectRow != null)
                {
                    // The selection runs against whichever document is active when LISP calls
                    // this, not a document tied to the code.
                    Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                    // Bruksniuote_riboja supplies the '/'-separated layer list that
                    // GetHatchBoundarySet turns into the OR group; an empty value there also
                    // produces null.
                    retVal = GetHatchBoundarySet(objectRow.Bruksniuote_riboja, ref acDocEd);
                }
            }

            return retVal;
        }
        /// <summary>
        /// Ignores its arguments and returns the current value of AppFunctions.HatchCode, so the
        /// result depends on whatever last set that field.
        /// </summary>
        [LispFunction("STLF2_GetHatchCode")]
        public string STLF2_GetHatchCode(ResultBuffer rbArgs)
        {
            return AppFunctions.HatchCode;
        }
        /// <summary>
        /// Always returns the same style name regardless of the drawing or the arguments.
        /// </summary>
        [LispFunction("STLF2_TextStyleName")]
        public string STLF2_TextStyleName(ResultBuffer rbArgs)
        {
            return "Times New Roman";
        }
        /// <summary>
        /// Text height is twice the active drawing's LTSCALE value; with LTSCALE 0.5 the height is
        /// 1.0, and with 250 it is 500. The value is read fresh on every call, so changing the
        /// scale changes later results.
        /// </summary>
        [LispFunction("STLF2_TextHeight")]
        public double STLF2_TextHeight(ResultBuffer rbArgs)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            return db.Ltscale*2;
        }
        /// <summary>
        /// Modal commands cannot be started while another command is in progress, unlike the
        /// Transparent interpolation commands below.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_MASTELIS", CommandFlags.Modal)]
        public void STK2_MASTELIS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.SetDrawingScale();
            }
        }
        /// <summary>
        /// No license check here, so the subscription dialog stays reachable while the license is
        /// inactive.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_PRENUMERATA", CommandFlags.Modal)]
        public void STK2_PRENUMERATA()
        {
            AppLicense.ShowSubscriptionDialog();
        }
        [CommandMethod("SkaiTopas", "STK2_IKELT_SABLONO_MAKETA", CommandFlags.Modal)]
        public void STK2_IKELT_SABLONO_MAKETA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.LayoutFromTemplate();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_SLUOKSNIAI_KODAIS", CommandFlags.Modal)]
        public void STK2_SLUOKSNIAI_KODAIS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.AssignLayerAndLinetypeByCode();
            }
        }
        /// <summary>
        /// The registered global name ends in POKLASIAIS while the method name ends in GRUPEMIS;
        /// users type the attribute name, and the method name is not exposed as a command.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_SLUOKSNIAI_POKLASIAIS", CommandFlags.Modal)]
        public void STK2_SLUOKSNIAI_GRUPEMIS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.AssignLayerByGroupAndLinetypeByCode();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_EO_SAVYBES", CommandFlags.Modal)]
        public void STK2_EO_SAVYBES()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CreateEditObjectData();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_ATNAUJINT_SUTVARKYT", CommandFlags.Modal)]
        public void STK2_ATNAUJINT_SUTVARKYT()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.RenewDrawing();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_BRAIZYMO_REZIMAS", CommandFlags.Modal)]
        public void STK2_BRAIZYMO_REZIMAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.DrawingMode_Draw();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_KEITIMO_REZIMAS", CommandFlags.Modal)]
        public void STK2_KEITIMO_REZIMAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.DrawingMode_Change();
            }
        }
        /// <summary>
        /// Transparent lets this run inside another command, typed with an apostrophe prefix, for
        /// example during a point prompt.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_INTERPOLIUOT05", CommandFlags.Transparent)]
        public void STK2_INTERPOL05()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Interpolate05();
            }
        }
        /// <summary>
        /// Shares the transparent behaviour of the command above but calls Interpolate025 instead
        /// of Interpolate05.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_INTERPOLIUOT025", CommandFlags.Transparent)]
        public void STK2_INTERPOL025()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Interpolate025();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_GLUDINT_LANKAIS", CommandFlags.Modal)]
        public void STK2_GLUDINT_LANKAIS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.FitPolyline();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_LANKAI_LAUZTEM", CommandFlags.Modal)]
        public void STK2_POLILIN_LANKAI_LAUZTEM()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.PolylinesRemoveBulges();
            }
        }
        /// <summary>
        /// UsePickSet lets Polyline2dToPolyline see objects that were already selected before the
        /// command started.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_POLI2D_POLI", CommandFlags.UsePickSet)]
        public void STK2_POLY2D_POLY()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Polyline2dToPolyline();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_PLOTU_FONO_SPALVA", CommandFlags.Modal)]
        public void STK2_PLOTU_FONO_SPALVA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.HatchBackgroundColor();
            }
        }
        /// <summary>
        /// Together with STK2_DUKART_SPRAGT_NERODYT this switches the DBLCLKEDIT system variable
        /// between 0 and 1, and each command reports its change on the command line.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_DUKART_SPRAGT_RODYT", CommandFlags.Modal)]
        public void STK2_DUKART_SPRAGT_RODYT()
        {
            if (AppLicense.IsActive)
            {

                // The integer is passed as an object; DBLCLKEDIT takes integer values, so the
                // value is set directly with no transaction or document lock.
                Application.SetSystemVariable("DBLCLKEDIT", 0);
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nDukart spragtelėjimas aktyvuotas.");
            }

        }
        [CommandMethod("SkaiTopas", "STK2_DUKART_SPRAGT_NERODYT", CommandFlags.Modal)]
        public void STK2_DUKART_SPRAGT_NERODYT()
        {
            if (AppLicense.IsActive)
            {
                // Writes 1, the opposite of the value set by STK2_DUKART_SPRAGT_RODYT.
                Application.SetSystemVariable("DBLCLKEDIT", 1);
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nDukart spragtelėjimas deaktyvuotas.");
            }
        }
        [CommandMethod("SkaiTopas", "STK2_PASUKT180", CommandFlags.Modal)]
        public void STK2_PASUKT180()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Rotate180();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_ATRIB_PASUKIMAS0", CommandFlags.Modal)]
        public void STK2_ATRIB_PASUKIMAS0()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.AttribRefRotation0();
            }
        }
        /// <summary>
        /// Uses the pickfirst set like the numeric commands, so preselected blocks are kept for
        /// BlockAttribRefEditor.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_BLOKU_ATRIB_RED", CommandFlags.UsePickSet)]
        public void STK2_BLOKU_ATRIB_RED()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.BlockAttribRefEditor();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_KOPIJUOT_BLOKO_ATRIBUTUS", CommandFlags.Modal)]
        public void STK2_KOPIJUOT_BLOKO_ATRIBUTUS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CopyBlockAttributes();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_KOPIJUOT_ID", CommandFlags.Modal)]
        public void STK2_KOPIJUOT_ID()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CopyIDpoint();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_KOPIJUOT_SAVYBES", CommandFlags.Modal)]
        public void STK2_KOPIJUOT_SAVYBES()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CopyProperties();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_SKAIDYT_LINIJA", CommandFlags.Modal)]
        public void STK2_SKAIDYT_LINIJA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.DivideLinearObject();
            }
        }
        /// <summary>
        /// Like the other editing commands, this only guards the license and delegates; any
        /// prompting happens inside CreatePoints3d.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_TASKAI3D", CommandFlags.Modal)]
        public void STK2_TASKAI3D()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CreatePoints3d();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_ALTITUDZIU_PRIEAUGIS", CommandFlags.Modal)]
        public void STK2_ALTITUDZIU_PRIEAUGIS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.DH();
            }
        }
        [CommandMethod("SkaiTopas", "STK2_ATKARPU_ILGIAI", CommandFlags.Modal)]
        public void STK2_ATKARPU_ILGIAI()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.DrawDistAnnotationsAlongPoyline();
            }
        }
        /// <summary>
        /// The browse commands also require an active license even though they do not edit the
        /// drawing.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_WWW_GOOGLE_EARTH", CommandFlags.Modal)]
        public void STK2_WWW_GOOGLE_EARTH()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.BrowseGoogleEarth();
            }
        }
        /// <summary>
        /// Last registered command; like the others it is registered in the "SkaiTopas" command
        /// group.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_WWW_GEOPORTAL", CommandFlags.Modal)]
        public void STK2_WWW_GEOPORTAL()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.BrowseGeoportal();
            }
        }




    }
}
