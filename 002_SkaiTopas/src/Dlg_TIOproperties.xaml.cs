/*
 * A WPF dialog for editing the properties of one drawing entity. The constructor reads the
 * property rows from the dataset row, fills them with the entity's stored values and visibility
 * flags, and binds them to the grid. It also measures the entity's length when one property row
 * has ID 306. The length and slope buttons write computed values into the rows with IDs 306 and
 * 312. The slope comes from two block references the user picks in the drawing. OK validates every
 * row and writes values, visibility and the slider scale back through the same transaction the
 * caller passed in.
 */
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

namespace SkaiTopas
{
  public partial class Dlg_TIOproperties : Window
	{
	#region Properties.

		/// <summary>
		/// Grid rows, in the same order as TIO_row.Savybes, so the stored length and slope indexes
		/// point into this list.
		/// </summary>
		private ObservableCollection<DataGridRowData> m_data;
		private Point3d m_EntPickPoint;
		/// <summary>
		/// Wraps the entity's stored values and attribute visibility; the constructor reads from
		/// it, and OK writes the edited rows back into it before updating the object.
		/// </summary>
		private TIOentity m_TIOattrib;
		private SkaiTopasDataSet.TIO_Row m_TIOrow;
		/// <summary>
		/// The caller's transaction; every object read and the scale save go through it, and
		/// nothing here commits or disposes it.
		/// </summary>
		private Transaction m_acTrans;
    private Database m_Database;
		/// <summary>
		/// Set only when a row has ID 306 and the entity is an LWPOLYLINE or MLINE; the slope
		/// calculation divides by it.
		/// </summary>
		private double TIO_lenght;
		/// <summary>
		/// Positions in m_data of the length row and the slope row; valid only when isIlgis or
		/// isNuolydis is set.
		/// </summary>
		private int TIO_lenght_index;
		private int TIO_slope_index;
		private bool isIlgis;
		private bool isNuolydis;

	#endregion

	#region Constructors.

		public Dlg_TIOproperties(ObjectId TIO_ID, SkaiTopasDataSet.TIO_Row TIO_row, Point3d EntityPickPoint, Transaction acTrans, ref IdPointsAnnotations IdPntAnn)
		{
			InitializeComponent();

			BitmapImage Logo = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
			this.Resources["Logo"] = Logo;

			m_acTrans = acTrans;
            m_Database = TIO_ID.Database;
			m_EntPickPoint = EntityPickPoint;
			m_TIOattrib = new TIOentity(TIO_ID, acTrans, ref IdPntAnn, TIO_row, true);
			m_TIOrow = TIO_row;
			Title = m_TIOattrib.Title;
			
			// Starts at the scale stored in the database; OK truncates it to an int and saves it
			// back.
			slider.Value = m_Database.GetIdBlockRefScale(acTrans);

			m_data = new ObservableCollection<DataGridRowData>();
			foreach (SkaiTopasDataSet.TIOS_Row rr in TIO_row.Savybes)
			{
				DataGridRowData data = new DataGridRowData();

				data.Pavadinimas = rr.Pavadinimas;
				data.Apibudinimas = rr.Apibudinimas;
				if (rr.TikSkaitymui)
				{
				  data.ReiksmesFonas = Colors.PaleGreen;
				}
				// Looks up the stored value by the property name, so each Savybes name is expected
				// to be a key of XDATAValueCollection.
				data.Reiksme = m_TIOattrib.XDATAValueCollection[rr.Pavadinimas];
				data.ReiksmeTikSkaitymui = rr.TikSkaitymui;

				// Classifier entries become the list of allowed values offered for this row.
				data.ReiksmiuSarasas = new List<Classifier>();
				foreach (SkaiTopasDataSet.Klasifikatoriai_Row rr2 in rr.Klasifikatoriai)
				{
					Classifier classif = new Classifier(rr2.Reiksme, rr2.Apibudinimas);
					data.ReiksmiuSarasas.Add(classif);
				}
				bool visibility = true;
				// When the entity's code is in IdPointNamesList but it has no IdPoints2020, the
				// stored visibility is ignored and the row's default Matoma is used.
				if (MyCommands.DataSet.TIO.IdPointNamesList.Contains(m_TIOrow.Kodas) && m_TIOattrib.IdPoints2020.Count == 0)
				{
					visibility = false;
				}
				if (visibility)
				{
				  data.Matomas = m_TIOattrib.AttributesVisibilityCollection[data.Pavadinimas];
				}
				else
				{
				  data.Matomas = rr.Matoma;
				}

				if (rr.ID == 306)
				{
					// Read before the Add below, so it is this row's own index; e.g. with three
					// rows already added it is 3.
					TIO_lenght_index = m_data.Count;
					isIlgis = true;
				}
				if (rr.ID == 312)
				{
					TIO_slope_index = m_data.Count;
					isNuolydis = true;
				}

				m_data.Add(data);
			}

			if (isIlgis)
			{
        // Only an LWPOLYLINE, or an MLINE turned into a polyline, gets a length; for other entity
        // types the length and slope buttons are not made visible here.
        Polyline ilgisPoliline = null;

				if (TIO_ID.ObjectClass.DxfName == "LWPOLYLINE")
				{
          ilgisPoliline = (Polyline)acTrans.GetObject(TIO_ID, OpenMode.ForRead);
				}
				else if (TIO_ID.ObjectClass.DxfName == "MLINE")
				{
				  ilgisPoliline = ((Mline)acTrans.GetObject(TIO_ID, OpenMode.ForRead)).ToPolyline();
				}

				if (ilgisPoliline != null)
				{
				  TIO_lenght = ilgisPoliline.Length;
					
					Ilgis.Visibility = System.Windows.Visibility.Visible;
					Ilgis.Content = "Ilgis = " + TIO_lenght.AsString(2);

					// The slope buttons appear only when a length was measured, which keeps
					// TIO_lenght from being unset when Nuolydis_Click divides by it.
					if (isNuolydis)
					{
						Nuolydis.Visibility = System.Windows.Visibility.Visible;
						Nuolydis_bv.Visibility = System.Windows.Visibility.Visible;
					}
				}
			}

			dataGrid.DataContext = m_data;
		}

	#endregion

		#region Events.

		private void btnDialogOk_Click(object sender, RoutedEventArgs e)
		{
			if (CheckObjectData())
			{
				// Sets DialogResult before the writes, but the window closes only after this
				// handler returns, so the writes below still run. When validation fails, the
				// dialog stays open.
				DialogResult = true; // Kad sais po ShowDialog() butu = true, ir uzsipildytu Optional parametrai

				int idBlockRefScale = (int)slider.Value;

				foreach (DataGridRowData row in m_data)
				{
					m_TIOattrib.XDATAValueCollection[row.Pavadinimas] = row.Reiksme;
					m_TIOattrib.AttributesVisibilityCollection[row.Pavadinimas] = row.Matomas;
				}

				// Passes the pick point from the constructor and the truncated slider scale to the
				// entity update. The same scale is then stored in the database.
				m_TIOattrib.UpdateCreateObjectData(m_EntPickPoint, idBlockRefScale, false);

        m_Database.SaveIdBlockRefScale(m_acTrans, idBlockRefScale);
			}
		}

		/// <summary>
		/// Checks every row against its dataset definition and does not stop at the first error.
		/// Each failing row gets a salmon background and the validator's message, and the method
		/// returns false if any row failed.
		/// </summary>
		private bool CheckObjectData()
		{
			bool allcorrect = true;
			foreach (DataGridRowData row in m_data)
			{
				SkaiTopasDataSet.TIOS_Row row2 = m_TIOrow.FindTIOSrowByPavadinimas(row.Pavadinimas);
				string msg;
				bool correct = row2.ReiksmeYraTeisinga(row.Reiksme, out msg);
				if (!correct)
				{
					row.ReiksmesFonas = (Color)ColorConverter.ConvertFromString("#EBA28F");
					row.KlaidosInfo = msg;
					allcorrect = false;
				}
			}
			return allcorrect;
		}

		/// <summary>
		/// Copies the measured length, passed to AsString with 2, into the length row; the setter's
		/// change notification refreshes the grid cell.
		/// </summary>
		private void Ilgis_Click(object sender, RoutedEventArgs e)
		{
			m_data[TIO_lenght_index].Reiksme = TIO_lenght.AsString(2);
		}

    /// <summary>
    /// Shared by both slope buttons. The plain button multiplies the altitude difference by 100 and
    /// passes 1 to AsString. The button named Nuolydis_bv multiplies by 1 and passes 3. Example:
    /// bottom altitudes 10.50 and 10.30 with length 40 give 0.20 × 100 / 40 = 0.5, or 0.20 / 40 =
    /// 0.005 for Nuolydis_bv.
    /// </summary>
    private void Nuolydis_Click(object sender, RoutedEventArgs e)
    {
      int TIO_SlopeToPromile = 1;
      int TIO_promile = 100;

      string mygetname = (sender as Button).Name;
      if(mygetname == "Nuolydis_bv")
      {
      	TIO_SlopeToPromile = 3;
      	TIO_promile = 1;
      }

      double TIO_slope = 0;

      Editor ed = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

      // Takes the first two characters of the entity code, so the code must have at least two
      // characters.
      string TIO_type = m_TIOrow.Kodas.Substring(0,2);

	  // The filter keeps only block references (INSERT) whose block name is one of the listed
	  // names. For example, a code starting "AB" allows AB22, AB23, AB55, AB56, AB42, plus the
	  // fixed name 2241.
	  TypedValue[] filterlist_Entety = new TypedValue[11];
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"),0);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"),1);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"),			 2);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.BlockName, TIO_type + "22"),3);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.BlockName, TIO_type + "23"),4);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.BlockName, TIO_type + "55"),5);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.BlockName, TIO_type + "56"),6);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.BlockName, TIO_type + "42"),7);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.BlockName, "2241"),8);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"),			 9);
	  filterlist_Entety.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"),		    10);

      SelectionFilter filter_Entety = new SelectionFilter(filterlist_Entety);
      PromptSelectionOptions pso_Entety = new PromptSelectionOptions();
      pso_Entety.MessageForAdding = "\nParink vamzdžio pradžioje esantį jungties, akligalio arba aukščio tašką:";
      pso_Entety.AllowDuplicates = false;
      pso_Entety.SingleOnly = true;

      string errMsg = "";

	  // Diameters are taken from the grid's current values, including unsaved edits, and stay
	  // empty if no row has that name.
	  string proc_diam_isor = "";
	  string proc_diam_vid = "";
      foreach (DataGridRowData r in m_data
		)
	  {
	      if(r.Pavadinimas == "Diam_isor")
		  {
		      proc_diam_isor = r.Reiksme;
		  }
		  else if(r.Pavadinimas == "Diam_vid")
		  {
		  	  proc_diam_vid = r.Reiksme;
		  }
	  }

	  // Lets the user pick in the drawing while this modal dialog is open; disposing the
	  // interaction returns control to the dialog.
	  using(var l = ed.StartUserInteraction(this))
	  {
		// (4.1) Vamzdžio pradžios taško selektavimas ------------------------------------------

		PromptSelectionResult psr_Entety = ed.GetSelection(pso_Entety, filter_Entety);

		if(psr_Entety.Status == PromptStatus.OK)
		// (4.2) Vamzdžio pradžios taško apdorojimas
		{
		  BlockReference proc_Entety = (BlockReference)m_acTrans.GetObject(psr_Entety.Value[0].ObjectId, OpenMode.ForRead);

		    // Both picked blocks must carry the Altitude and Atskaita attributes;
		    // PipeBottomAltitude combines them with the two diameters and reports success through
		    // its out flag.
		    var proc_Entety_att = proc_Entety.GetAllAttribRefValues(m_acTrans);
		    if(proc_Entety_att.ContainsKey("Altitude") &&
		       proc_Entety_att.ContainsKey("Atskaita"))
		    {
		      string proc_Entety_alt = proc_Entety_att["Altitude"];
		      string proc_Entety_ats = proc_Entety_att["Atskaita"];

		      bool PipeBA_correct;
		      double PipeBA1 = MyFunctions.PipeBottomAltitude(proc_Entety_alt, proc_Entety_ats, proc_diam_isor, proc_diam_vid, out PipeBA_correct);
		      if(PipeBA_correct) // Apdorojau pradžios taško informaciją
		      {
		        // (4.3) Vamzdžio pabaigos taško selektavimas --------------------------------------

		        pso_Entety.MessageForAdding = "\nParink vamzdžio gale esantį jungties, akligalio arba aukščio tašką:";
		        PromptSelectionResult psr_Entety2 = ed.GetSelection(pso_Entety, filter_Entety);
		        // Cancelling the second pick is reported, and the slope cell keeps its value.
		        if(psr_Entety2.Status == PromptStatus.OK)
		  		// (4.4) Vamzdžio pabaigos taško apdorojimas
		        {
		          BlockReference proc_Entety2 = (BlockReference)m_acTrans.GetObject(psr_Entety2.Value[0].ObjectId, OpenMode.ForRead);

		            var proc_Entety2_att = proc_Entety2.GetAllAttribRefValues(m_acTrans);
		            if(proc_Entety2_att.ContainsKey("Altitude") &&
		               proc_Entety2_att.ContainsKey("Atskaita"))
		            {
		              string proc_Entety2_alt = proc_Entety2_att["Altitude"];
		              string proc_Entety2_ats = proc_Entety2_att["Atskaita"];

		              bool PipeBA_correct2;
		              double PipeBA2 = MyFunctions.PipeBottomAltitude(proc_Entety2_alt, proc_Entety2_ats, proc_diam_isor, proc_diam_vid, out PipeBA_correct2);
		              if(PipeBA_correct2) // Apdorojau pabaigos taško informaciją
		              {
				        // Positive when the start point is higher than the end point, so a pipe
				        // falling toward its end gets a positive slope.
				        double difPipeBA = PipeBA1 - PipeBA2;

				        TIO_slope = (difPipeBA * TIO_promile) / TIO_lenght; // TIO_lenght - Vamzdžio ilgis, jau apskaičiuotas anksčiau
		              }
				      else
				      {
				        errMsg = "Vamzdžio gale nurodyta altitudė nėra skaičius arba atskaita nėra „va“ arba \u0098„vv“, arba vamzdžio išorinis arba vidinis diametras nėra skaičius!";
				      }
		            }
		            else
		            {
		              errMsg = "Vamzdžio gale nurodytas blokas neturi atributo „Altitude“ arba „Atskaita“!";
		            }
		        }
		        else
		        {
		          errMsg = "Nurodyto bloko linijos tipas neatitinka vamzdžio kodą!";
		        }
		      }
		      else
		      {
		        errMsg = "Vamzdžio pradžioje nurodyta altitudė nėra skaičius arba atskaita nėra „va“ arba \u0098„vv“, arba vamzdžio išorinis arba vidinis diametras nėra skaičius!";
		      }
		    }
		    else
		    {
		      errMsg = "Vamzdžio pradžioje nurodytas blokas neturi atributo „Altitude“ arba „Atskaita“!";
		    }
		}
		else
		{
		  errMsg = "Nurodyto bloko linijos tipas neatitinka vamzdžio kodą!";
		}
	 }

     // An empty errMsg means both points were processed.
     if(errMsg.Length == 0)
     {
       // Writes the slope only after both picks succeed; any error leaves the slope row unchanged
       // and shows a message box instead.
       m_data[TIO_slope_index].Reiksme = TIO_slope.AsString(TIO_SlopeToPromile);
     }
     else
     {
			MessageBoxResult result = MessageBox.Show(errMsg, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
     }
   }

	  #region Fix TextBox/ComboBox Tab key moving focus to next element.

	  /// <summary>
	  /// Enter moves focus to the next element only when the key came from a TextBox. Enter is
	  /// marked handled in every case, so it never reaches the grid or the ComboBox.
	  /// </summary>
	  private void ComboBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
	  {
		if (e.Key == System.Windows.Input.Key.Return)
		  {
			TextBox textBoxSender = e.Source as TextBox;

			if (textBoxSender != null)
			{
			textBoxSender.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
			}

			e.Handled = true;
		  }
	   }

	  #endregion

	  private void ContextMenuVisiMatomi_Click(object sender, RoutedEventArgs e)
	  {
      foreach (DataGridRowData row in m_data)
      {
        // The KODAS row is never switched on by this command, while the opposite command below
        // hides it along with all the others.
        if(row.Pavadinimas != "KODAS")
        {
          row.Matomas = true;
        }
      }
	  }

	  private void ContextMenuVisiNematomi_Click(object sender, RoutedEventArgs e)
	  {
	    foreach (DataGridRowData row in m_data)
        {
          row.Matomas = false;
        }
	  }

	  /// <summary>
	  /// Activated fires each time the window regains focus. Each time, it restores the position
	  /// that Deactivated saved when focus was last lost.
	  /// </summary>
	  private void Window_Activated(object sender, EventArgs e)
	{
	  Left = SkaiTopas.Properties.Settings.Default.DlgTIOproperties_Left;
	  Top = SkaiTopas.Properties.Settings.Default.DlgTIOproperties_Top;
	}

	private void Window_Deactivated(object sender, EventArgs e)
	{
	  SkaiTopas.Properties.Settings.Default.DlgTIOproperties_Left = Left;
	  SkaiTopas.Properties.Settings.Default.DlgTIOproperties_Top = Top;
	}
	#endregion
	}

	/// <summary>
	/// One editable grid row. Each setter raises PropertyChanged only when the value actually
	/// changes, so bound cells refresh when code sets Reiksme, ReiksmesFonas or KlaidosInfo after
	/// the grid is shown.
	/// </summary>
	public class DataGridRowData : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged/NotifyPropertyChanged methods and events.

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copies the handler into no local, so it reads the event field twice between the check
		/// and the call.
		/// </summary>
		public void NotifyPropertyChanged(String propName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
		#endregion

		private string pavadinimas;
		private string apibudinimas;
		private string reiksme;
		private string klaidosinfo;
		private Color reiksmesfonas;
		private List<Classifier> reiksmiusarasas;
		private bool reiksmetikskaitymui;
		private bool matomas;

		public string Pavadinimas
		{
			get { return pavadinimas; }
			set
			{
				if (this.pavadinimas != value)
				{
					this.pavadinimas = value;
					this.NotifyPropertyChanged("Pavadinimas");
				}
			}
		}
		public string Apibudinimas
		{
			get { return apibudinimas; }
			set
			{
				if (this.apibudinimas != value)
				{
					this.apibudinimas = value;
					this.NotifyPropertyChanged("Apibudinimas");
				}
			}
		}
		public string Reiksme
		{
			get { return reiksme; }
			set
			{
				if (this.reiksme != value)
				{
					this.reiksme = value;
					this.NotifyPropertyChanged("Reiksme");
				}
			}
		}
		public string KlaidosInfo
		{
			get { return klaidosinfo; }
			set
			{
				if (this.klaidosinfo != value)
				{
					this.klaidosinfo = value;
					this.NotifyPropertyChanged("KlaidosInfo");
				}
			}
		}
		public Color ReiksmesFonas
		{
			get { return reiksmesfonas; }
			set
			{
				if (this.reiksmesfonas != value)
				{
					this.reiksmesfonas = value;
					this.NotifyPropertyChanged("ReiksmesFonas");
				}
			}
		}

		/// <summary>
		/// Compared by reference, so replacing the list with a different instance raises a
		/// notification while changes to the same list's contents do not.
		/// </summary>
		public List<Classifier> ReiksmiuSarasas
		{
			get { return reiksmiusarasas; }
			set
			{
				if (this.reiksmiusarasas != value)
				{
					this.reiksmiusarasas = value;
					this.NotifyPropertyChanged("ReiksmiuSarasas");
				}
			}
		}
		public bool ReiksmeTikSkaitymui
		{
			get { return reiksmetikskaitymui; }
			set
			{
				if (this.reiksmetikskaitymui != value)
				{
					this.reiksmetikskaitymui = value;
					this.NotifyPropertyChanged("ReiksmeTikSkaitymui");
				}
			}
		}
		public bool Matomas
		{
			get { return matomas; }
			set
			{
				if (this.matomas != value)
				{
					this.matomas = value;
					this.NotifyPropertyChanged("Matomas");
				}
			}
		}
	}
}
