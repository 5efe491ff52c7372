/*
 * Registers the AutoCAD commands, wires up double-click editing and sets up shared state when the
 * extension loads. Initialize sets the static HTTP client address, creates the license, opens two
 * template drawings from the assembly folder, creates the data sets and settings objects, and
 * hooks the double-click and system-variable events. Each command method is a thin wrapper: it
 * checks the license and then hands off to one method on the shared AppFunctions object. The
 * double-click handler reads the pickfirst selection and passes each object that has a matching
 * data row on to AppFunctions for editing. Terminate saves the settings and disposes some of the
 * shared objects.
 */
using System;
using System.Data;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Security.Principal;
using System.Reflection;
using static SkaiTopas.ActivityDetails.Constants;
using System.Windows.Forms;
using System.Net.Http;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using ed = System.Windows.Forms.Application;
using INTERSECTIONMODES = Autodesk.AutoCAD.DatabaseServices.Intersect;
using MimeKit;
using Autodesk.AutoCAD.PlottingServices;





namespace SkaiTopas
{
    public partial class MyCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        #region Globaly accessible properties
        /// <summary>
        /// A single HttpClient shared for the whole AutoCAD session. Its BaseAddress must be set
        /// before the first request is sent, because HttpClient throws InvalidOperationException if
        /// it is changed after that; Initialize sets it first.
        /// </summary>
        public static readonly HttpClient SkaiTopasHttpClient = new HttpClient();
        public static bool DrawingMode = true;
        #endregion

        #region Global Commands
        /// <summary>
        /// Every command in this region except STK2_POLI_POLI3D follows the same pattern. It tests
        /// AppLicense.IsActive and, when that is false, returns without calling anything.
        /// AppLicense is created in Initialize, so commands depend on Initialize having got at
        /// least that far.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_WWW_REGIA", CommandFlags.Modal)]
        public void STK2_WWW_REGIA()
        {
            if (AppLicense.IsActive) 
            { 
                AppFunctions.BrowseRegia();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_ORT10LT", CommandFlags.Modal)]
        public void STK2_ORT10LT()
        {
            if (AppLicense.IsActive)
            { 
                AppFunctions.InsertORT10LT();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_TASKU_IMPORTAS", CommandFlags.Modal)]
        public void STK2_TASKU_IMPORTAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.PointImport();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_SHP_IMPORTAS", CommandFlags.Modal)]
        public void STK2_SHP_IMPORTAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.SHP_Import();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_XDATA_MTEXT", CommandFlags.Modal)]
        public void STK2_XDATA_MTEXT()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Xdata_MText();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_PATIKRA", CommandFlags.Modal)]
        public void STK2_PATIKRA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CheckData();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_PIKETAI_AUKSCIU_TASKAI", CommandFlags.Modal)]
        public void STK2_PIKETAI_AUKSCIU_TASKAI()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.PiketaiAuksciuTaskai();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_ITLEO_PASTORINTAI", CommandFlags.Modal)]
        public void STK2_ITLEO_PASTORINTAI()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.SetNetworksLineWeight();
            }
        }

        /// <summary>
        /// The Session flag runs the command in the application context rather than a document
        /// context. Any drawing changes made from here need their own document lock, unlike the
        /// Modal commands.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_ITLEO_ATASKAITA", CommandFlags.Session)]
        public void STK2_ITLEO_ATASKAITA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.BoldNetworkLinesReport();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_PLOTU_MATOMUMAS", CommandFlags.Modal)]
        public void STK2_PLOTU_MATOMUMAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.ShowHideHatch();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_MATAVIMO_TASKU_DATA_LAIKAS", CommandFlags.Modal)]
        public void STK2_MATAVIMO_TASKU_DATA_LAIKAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.MeasurePointDateTimeReport();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_EDR_GM", CommandFlags.Modal)]
        public void STK2_EDR_GM()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CreateEDRbyGMtemplate();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_EDR_ST", CommandFlags.Modal)]
        public void STK2_EDR_ST()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CreateEDRbySTtemplate();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_EDR_3X09", CommandFlags.Modal)]
        public void STK2_EDR_3X09()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Create3x09File();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_TOPOLOGIJOS_PATIKRA", CommandFlags.Modal)]
        public void STK2_TOPOLOGIJOS_PATIKRA()
        {
            if (AppLicense.IsActive)
            {
                // The erase step runs before the check, so this command does what
                // STK2_TRINT_PATIKROS_OBJ does and then runs CheckTopology2.
                AppFunctions.EraseTopologyCheckObjects();
                AppFunctions.CheckTopology2();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_TRINT_PATIKROS_OBJ", CommandFlags.Modal)]
        public void STK2_TRINT_PATIKROS_OBJ()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.EraseTopologyCheckObjects();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_BREZINIO_STRUKTURA", CommandFlags.Modal)]
        public void STK2_BREZINIO_STRUKTURA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.DrawingStructure();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_PAVEIKSLELIAI_I_APACIA", CommandFlags.Modal)]
        public void STK2_PAVEIKSLELIAI_I_APACIA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.SendImagesBack();
            }
        }

        /// <summary>
        /// Redraws several connected polygon into one irregular shaped polygon
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_PLOTU_SUJUNGIMAS", CommandFlags.Modal)]
        public void STK2_PLOTU_SUJUNGIMAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.JoinHatch();
            }
        }
                
        [CommandMethod("SkaiTopas", "STK2_PLOTO_SKAIDYMAS", CommandFlags.Modal)]
        public void STK2_PLOTO_SKAIDYMAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.SplitHatch();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_LAUZTE_BLOKAIS", CommandFlags.Modal)]
        public void STK2_LAUZTE_BLOKAIS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.DrawPolylineByBlockRefPositions();
            }
        }

        /// <summary>
        /// Session context, like STK2_ITLEO_ATASKAITA, so locking the document is left to the
        /// called method.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_SUKURT_TERITORIJA", CommandFlags.Session)]
        public void STK2_SUKURT_TERITORIJA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.InflatePolylines();
            }
        }
        
        [CommandMethod("SkaiTopas", "STK2_AUKSCIU_TASKAI_INTERPOLIUOJANT", CommandFlags.Modal)]
        public void STK2_AUKSCIU_TASKAI_INTERPOLIUOJANT()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.InterpolateByPath();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_PERSKAICIUOT_VV_VA", CommandFlags.Modal)]
        public void STK2_PERSKAICIUOT_VV_VA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.ReverseAltitudeReading();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_TERITORIJOS_SANKIRTOS_DUOMENYS", CommandFlags.Modal)]
        public void STK2_TERITORIJOS_SANKIRTOS_DUOMENYS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.GetAreaIntersectionsData();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_EL_DOK_NUORASAS", CommandFlags.Modal)]
        public void STK2_EL_DOK_NUORASAS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.CreateText_ElektroninioDokumentoNuorasas();
            }
        }

        [CommandMethod("SkaiTopas", "STK2_PARINK_POZ_EO", CommandFlags.Modal)]
        public void STK2_PARINK_POZ_EO()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.ParinkPozeminiusObjektus();
            }
        }

        [CommandMethod("SkaiTopas", "SKADA_3x09_DUOM", CommandFlags.Modal)]
        public void SKADA_3x09_DUOM()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.SKADA_3x09_Duomenys();
            }
        }

        [CommandMethod("SkaiTopas", "SKADA_VAMZDYNO_GYLIS", CommandFlags.Modal)]
        public void SKADA_VAMZDYNO_GYLIS()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.SKADA_VamzdynoGylis();
            }
        }

        [CommandMethod("SkaiTopas", "SKADA_VAMZDYNO_DUOM", CommandFlags.Modal)]
        public void SKADA_VAMZDYNO_DUOM()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.SKADA_NuotekuTinklo_Duomenys();
            }
        }

        /// <summary>
        /// Runs in Session context and, unlike the other commands, calls its method without testing
        /// AppLicense.IsActive.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK2_POLI_POLI3D", CommandFlags.Session)]
        public void STK2_POLI_POLI3D()
        {
            AppFunctions.PolylineTo3Dpolyline();
        }

        #endregion

        #region AutocadDwgDoubleClickHandling
        /// <summary>
        /// Handles BeginDoubleClick only while it is subscribed, which depends on the DBLCLKEDIT
        /// value (see appSysVarChanged and Initialize). It works on the objects already selected
        /// when the double-click starts. For each one that has a TIO row, it passes the click
        /// location and the open transaction on to CreateEditObjectData.
        /// </summary>
        private void AppDoubleClicked(object sender, BeginDoubleClickEventArgs e)
        {            
            Document acDoc = Acad.DocumentManager.MdiActiveDocument;
            Editor acDocEd = acDoc.Editor;
            Database acCurDb = acDoc.Database;
            // SelectImplied returns the pickfirst set. When nothing is preselected, the status is
            // not OK and the handler does nothing.
            PromptSelectionResult prSelRes = acDocEd.SelectImplied();
            if (prSelRes.Status == PromptStatus.OK)
            {
                // The event fires outside any command, so the document has to be locked before a
                // transaction can change it.
                using (acDoc.LockDocument())
                {
                    using (
                        Transaction acTrans =
                            acCurDb.TransactionManager.StartTransaction())
                    
                    {
                        foreach (SelectedObject selObj in prSelRes.Value)
                        {
                            ObjectId tioId = selObj.ObjectId;

                            // Objects without a TIO row (GetTIOrow returns null) are skipped, so a
                            // mixed selection only edits the objects that carry this data.
                            SkaiTopasDataSet.TIO_Row tioRow = tioId.GetTIOrow(acTrans);
                            if (tioRow != null)
                            {
                                AppFunctions.CreateEditObjectData(tioId, e.Location, acTrans, tioRow);
                            }
                        }

                        // One commit covers every selected object. An exception partway through
                        // leaves the transaction uncommitted, and disposing it rolls back the
                        // edits to the earlier objects too.
                        acTrans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the BeginDoubleClick subscription in step with DBLCLKEDIT. A value of 0 attaches
        /// AppDoubleClicked and any other value detaches it. Detaching with a new delegate instance
        /// works because delegates with the same target and method compare equal, and removing a
        /// handler that is not attached does nothing.
        /// </summary>
        private void appSysVarChanged(object senderObj, SystemVariableChangedEventArgs sysVarChEvtArgs)
        {
            // Check for a change to "DBLCLKEDIT"
            if (sysVarChEvtArgs.Name == "DBLCLKEDIT")
            {
                // Retrieve the new value
                short flagVal = (short)Acad.GetSystemVariable(sysVarChEvtArgs.Name);
                // Check whether double-click editing should be disabled
                if (flagVal == 0)
                {
                    // Enable editing of my data on double-click
                    Acad.BeginDoubleClick += new BeginDoubleClickEventHandler(AppDoubleClicked);
                }
                else
                {
                    // Else disable my data double-click editing functionality
                    Acad.BeginDoubleClick -= new BeginDoubleClickEventHandler(AppDoubleClicked);
                }
            }
        }

        #endregion

        #region Startup/Shutdown
        /// <summary>
        /// Startup runs its steps in a fixed order inside one try block. If a step throws, the
        /// steps after it never run and the objects they would create stay unset.
        /// </summary>
        void IExtensionApplication.Initialize()
        {
            try
            {
                
                // Set first, before any code that could send a request through the shared client.
                SkaiTopasHttpClient.BaseAddress = new Uri("https://www.cad-plugin-site.example");
                MyAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                MyAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                // The license is created and initialized before the templates and data sets, since
                // every licensed command reads AppLicense.IsActive.
                AppLicense = new Dravirio_License();
                AppLicense.InitializeLicense();

                //LOAD EXTERNAL DRAWING TEMPLATES
                TemplateDatabase = new Database(false, true);
                string templatePath = MyAssemblyPath + "\\SkaiTopas2_GKTR_3.01.2023.dwg";
                // The database was built with no default drawing and no document, so it only holds
                // what ReadDwgFile loads. FileShare.Read lets other processes read the file while
                // it is open. Passing true allows code-page conversion, and null means no
                // password.
                TemplateDatabase.ReadDwgFile(templatePath, FileShare.Read, true, null);
                // CloseInput(true) reads all objects into memory and releases the file, so the
                // template stays usable after the .dwg is closed.
                TemplateDatabase.CloseInput(true);
                
                // A second template database, loaded the same way as the first.
                SKadaTemplateDatabase = new Database(false, true);
                templatePath = MyAssemblyPath + "\\SkaiTopas2_SKada.dwg";
                SKadaTemplateDatabase.ReadDwgFile(templatePath, FileShare.Read, true, null);
                SKadaTemplateDatabase.CloseInput(true);


                // The data sets, AppFunctions and the settings objects are created only after both
                // templates have loaded. A failed template read leaves AppFunctions unset.
                DataSet = new SkaiTopasDataSet();
                TEDRdataSet = new TEDR_DataSet();
                AppFunctions = new MyDwgFunctions();
                CoordExSettings = new CoordExSettingsData();
                // The settings file path comes from the saved user settings. Whatever file was
                // current in the last session is reopened here.
                CoordExSettings.Open(Properties.Settings.Default.CoordEx_CurrentSettingsFile);
                MyActivityDetails = new ActivityDetails.ActivityDetails();
                MyActivityDetails.InitializeDefaultSpecialistai();
                // The default specialists are filled in first and the saved data file is opened
                // after them.
                MyActivityDetails.Open(Properties.Settings.Default.ActivityDetails_CurrentDataFile);

                // Check whether to enable my data double-click editing functionality on startup
                short flagVal = (short)Acad.GetSystemVariable("DBLCLKEDIT");
                // The SystemVariableChanged handler only reacts to later changes. This check
                // subscribes the handler at startup when DBLCLKEDIT is already 0.
                if (flagVal == 0)
                {
                    Acad.BeginDoubleClick += new BeginDoubleClickEventHandler(AppDoubleClicked);
                }

                // Attach to SystemVariableChanged event
                Acad.SystemVariableChanged += new SystemVariableChangedEventHandler(appSysVarChanged);

                // Copies the saved line-weight setting into the shared property that the network
                // line-weight commands use.
                NetworksLineWeightBold = Properties.Settings.Default.NetworksLineWeightBold;

            }
            catch (Exception ex)
            {
                // Any startup failure is shown to the user with the full exception text instead of
                // being rethrown, so AutoCAD keeps running with the extension partly initialized.
                System.Windows.Forms.MessageBox.Show("Programos „SkaiTopas“ užkrovimo klaida:" + Environment.NewLine + ex.ToString());
            }
        }

        /// <summary>
        /// Settings are saved before anything is disposed. That writes the current values of
        /// Properties.Settings.Default, including the settings file paths read in Initialize.
        /// </summary>
        void IExtensionApplication.Terminate()
        {
            Properties.Settings.Default.Save();
            TemplateDatabase.Dispose();
            SkaiTopasHttpClient.Dispose();
        }
        #endregion

    }

    
    
}
