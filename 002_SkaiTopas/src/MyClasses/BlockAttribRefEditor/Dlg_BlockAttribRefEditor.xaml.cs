/*
 * Shows the attributes shared by every selected block reference and writes the user's edits back
 * to them on OK. The constructor reads each block reference through the caller's transaction and
 * keeps only the tags that every block has. For each tag it merges the attribute reference ids
 * into one row, which shows a combined value and visibility. A value or block name that varies
 * across the selection is shown as a marker string, and mixed visibility is shown as null. The OK
 * handler uses the same transaction, so it must stay open until the dialog closes; this code never
 * commits it. Window position is restored from application settings on activation and saved back
 * on deactivation.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace SkaiTopas.MyClasses.BlockAttribRefEditor
{
	public partial class Dlg_BlockAttribRefEditor
	{
		/// <summary>
		/// Marker for a value that varies across the selection. On OK, a row holding this exact
		/// text leaves its attributes' values untouched.
		/// </summary>
		readonly string m_DifferentValueString = "*Skiriasi*";

		ObservableCollection<BlockAttribRefDataRowViewModel> m_data;
		/// <summary>
		/// Transaction supplied by the caller and used both when loading rows and when writing
		/// edits.
		/// </summary>
		Transaction m_acTrans;

		/// <summary>
		/// One grid row per attribute tag. Visible is null when the attributes under this tag
		/// disagree on visibility.
		/// </summary>
		public class BlockAttribRefDataRowViewModel : System.ComponentModel.INotifyPropertyChanged
		{
			public ObjectIdCollection AttribRefsIds { get; set; }

			private string tag;
			public string Tag
			{
				get
				{
					return this.tag;
				}
				set
				{
					if (this.tag != value)
					{
						this.tag = value;
						this.NotifyPropertyChanged("Tag");
					}
				}
			}

			private string value;
			public string Value
			{
				get
				{
					return this.value;
				}
				set
				{
					if (this.value != value)
					{
						this.value = value;
						this.NotifyPropertyChanged("Value");
					}
				}
			}

			private bool? visible;
			public bool? Visible
			{
				get
				{
					return this.visible;
				}
				set
				{
					if (this.visible != value)
					{
						this.visible = value;
						this.NotifyPropertyChanged("Visible");
					}
				}
			}

			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

			public void NotifyPropertyChanged(String propName)
			{
				if (this.PropertyChanged != null)
					this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
			}
		}

		public Dlg_BlockAttribRefEditor(SelectionSet BlockRefs, Transaction acTrans)
		{
			this.InitializeComponent();
			BitmapImage iconlogo = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/Resources/{1}", MyCommands.MyAssemblyName, "logo.ico")));
			this.Resources["Logo"] = iconlogo;
			Quantity.Text = BlockRefs.Count.ToString();

			this.m_data = new ObservableCollection<BlockAttribRefDataRowViewModel>();
			this.m_acTrans = acTrans;
			
			Dictionary<string, ObjectIdCollection> AttribRefNames_AttribRefsIds = new Dictionary<string, ObjectIdCollection>();
			string BlockName = "";

			// Counts blocks read so far; the first block seeds the tag set and block name.
			int i = 0; // number of selectet items
			bool BlockNameDiffers = false;
			foreach (SelectedObject blockReference in BlockRefs)
			{
				i = i + 1;
				BlockReference blkRef = (BlockReference)this.m_acTrans.GetObject(blockReference.ObjectId, OpenMode.ForRead);

				if (i == 1)
				{
					// Maps each tag to its attribute reference ids, judging by how the dictionary
					// is used below.
					AttribRefNames_AttribRefsIds = blkRef.GetAllAttribRefs(this.m_acTrans);
					BlockName = blkRef.OriginName();
				}
				else
				{
					var _BlockName = blkRef.OriginName();
					if (!BlockNameDiffers && BlockName != _BlockName)
					{
						BlockName = m_DifferentValueString;
						BlockNameDiffers = true;
					}

					if (AttribRefNames_AttribRefsIds.Count > 0)
					{
						var _AttribRefNames_AttribRefsIds = blkRef.GetAllAttribRefs(this.m_acTrans);
						// Removing a key while enumerating Keys would break the enumerator. So the
						// loop stops after each removal and scans again, until a full pass removes
						// nothing.
						bool rescan = true;
						while (rescan)
						{
							rescan = false;
							foreach (string key in AttribRefNames_AttribRefsIds.Keys)
							{
								if (_AttribRefNames_AttribRefsIds.ContainsKey(key))
								{
									AttribRefNames_AttribRefsIds[key].AddObjectIdCollection(_AttribRefNames_AttribRefsIds[key]);
								}
								else
								{
									AttribRefNames_AttribRefsIds.Remove(key);
									rescan = true;
									break;
								}
							}
						}
					}

					//nutraukiam kai nebera daugiau ką tikrinti skirtingone iš pažymėtj blokų, ir nieko nebuvo surasta iš jų
					if (AttribRefNames_AttribRefsIds.Count == 0 && BlockNameDiffers) break;
				}
			}

			// After the intersection, only the tags present on every block that was scanned
			// remain, each with ids gathered from those blocks.
			foreach (string attrName in AttribRefNames_AttribRefsIds.Keys)
			{
				BlockAttribRefDataRowViewModel data = new BlockAttribRefDataRowViewModel()
				{
					AttribRefsIds = AttribRefNames_AttribRefsIds[attrName],
					Tag = attrName
				};

				string val = "";
				bool? visible = null;

				i = 0;
				bool valueDiffers = false;
				bool visibleDiffers = false;
				foreach (ObjectId attribRefId in AttribRefNames_AttribRefsIds[attrName])
				{
					i = i + 1;
					AttributeReference attrRef = (AttributeReference)this.m_acTrans.GetObject(attribRefId, OpenMode.ForRead);

					if (i == 1)
					{
						val = attrRef.TextString;
						// The grid's Visible is the inverse of the attribute's Invisible flag.
						visible = !attrRef.Invisible;
					}
					else
					{
						var _val = attrRef.TextString;
						var _visible = !attrRef.Invisible;

						if (!valueDiffers && val != _val)
						{
							val = m_DifferentValueString;
							valueDiffers = true;
						}

						// Null means visibility is mixed; the OK handler leaves attributes with
						// null visibility unchanged.
						if (!visibleDiffers && visible != _visible) { visible = null; visibleDiffers = true; }
					}

					if (valueDiffers && visibleDiffers) break; //nutraukiam kai nebera ką tikrinti
				}

				data.Visible = visible;
				data.Value = val;

				this.m_data.Add(data);
			}

			this.dataGrid.DataContext = this.m_data;
			this.BlockName.Text = BlockName;
		}

		private void BtnDialogOk_Click(object sender, RoutedEventArgs e)//Function approves dialog interface and closes it
		{
			// This flag is always true, so the true case below depends only on the attribute's
			// current Invisible flag.
			bool visibilityNULLisVisible = true;

			foreach (BlockAttribRefDataRowViewModel vm in this.m_data)
			{
				foreach (ObjectId attribRefId in vm.AttribRefsIds)
				{
					AttributeReference attrRef = (AttributeReference)m_acTrans.GetObject(attribRefId, OpenMode.ForRead);

					// An attribute is opened for write only when its text actually changes.
					// Unchanged attributes stay read-only.
					if (vm.Value != m_DifferentValueString && attrRef.TextString != vm.Value)
					{
						attrRef.UpgradeOpen();
						attrRef.TextString = vm.Value;
					}
					
					switch (vm.Visible)
					{
						case false:
							if (!attrRef.Invisible)
							{
								// The value branch above may already have opened this attribute
								// for write. The IsWriteEnabled check avoids upgrading it a second
								// time.
								if (!attrRef.IsWriteEnabled) attrRef.UpgradeOpen();
								attrRef.Invisible = true;
							}
							break;
						case true:
							if (visibilityNULLisVisible == true && attrRef.Invisible)
							{
								if (!attrRef.IsWriteEnabled) attrRef.UpgradeOpen();
								attrRef.Invisible = false;
							}
							break;
						// Mixed visibility: each attribute keeps its own flag.
						case null:
							break;
					}
				}
			}

			this.Close();
		}

		private void Window_Activated(object sender, EventArgs e)
		{
			// Moves the window to the stored position each time it is activated.
			this.Left = SkaiTopas.Properties.Settings.Default.DlgBlockAttribRefEditor_Left;
			this.Top = SkaiTopas.Properties.Settings.Default.DlgBlockAttribRefEditor_Top;
		}

		private void Window_Deactivated(object sender, EventArgs e)
		{
			// Stores the current position in settings, so the next activation restores it.
			SkaiTopas.Properties.Settings.Default.DlgBlockAttribRefEditor_Left = this.Left;
			SkaiTopas.Properties.Settings.Default.DlgBlockAttribRefEditor_Top = this.Top;
		}
	}
}
