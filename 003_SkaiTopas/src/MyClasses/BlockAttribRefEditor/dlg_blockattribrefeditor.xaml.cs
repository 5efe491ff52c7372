/*
 * Shows a dialog that edits, in one go, the attributes that every selected block reference shares.
 * The constructor opens each selected block through the caller's transaction and keeps only the
 * tags found on all of them, collecting each tag's attribute ids across blocks. It then fills one
 * grid row per tag, showing a marker wherever the blocks disagree. The OK handler writes the
 * edited rows back through the same transaction, skipping fields still showing the marker. It
 * never commits, so the caller must keep the transaction open while the dialog is shown and commit
 * it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas.MyClasses.BlockAttribRefEditor;

/// <summary>
/// Interaction logic for Dlg_BlockAttribRefEditor.xaml
/// </summary>
public partial class Dlg_BlockAttribRefEditor : Window
{
    public class BlockAttribRefDataRowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Ids of this tag's attribute reference on every selected block, so one row edit reaches
        /// all of them.
        /// </summary>
        public ObjectIdCollection AttribRefsIds { get; set; }
        private string tag;
        public string Tag
        {
            get => tag;
            set
            {
                if (tag != value)
                {
                    tag = value;
                    NotifyPropertyChanged("Tag");
                }
            }
        }
        private string value;
        public string Value
        {
            get => this.value;
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }
        /// <summary>
        /// True means visible, false means invisible, and null means the selected attributes
        /// disagree.
        /// </summary>
        private bool? visible;
        public bool? Visible
        {
            get => visible;
            set
            {
                if (visible != value)
                {
                    visible = value;
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
    /// <summary>
    /// Marker shown for a block name, value or field that differs across the selection. On OK, a
    /// value equal to it means "leave unchanged", so typing this exact text also changes nothing.
    /// </summary>
    private readonly string m_DifferentValueString = "*Skiriasi*";
    private ObservableCollection<BlockAttribRefDataRowViewModel> m_data;

    /// <summary>
    /// Caller's transaction; every GetObject here goes through it, and the objects read in the
    /// constructor are reopened through it on OK.
    /// </summary>
    private Transaction m_acTrans;
    public Dlg_BlockAttribRefEditor(Autodesk.AutoCAD.EditorInput.SelectionSet BlockRefs, Transaction acTrans)
    {
        InitializeComponent();
        // Loads the window icon from the assembly's embedded resources through a WPF pack URI.
        var logo = new BitmapImage(new Uri($"pack://application:,,,/{MyCommands.MyAssemblyName};component/Resources/logo.ico"));
        Resources["Logo"] = logo;
        Quantity.Text = BlockRefs.Count.ToString();
        m_data = [];
        m_acTrans = acTrans;

        Dictionary<string, ObjectIdCollection> dict = [];

        string blkName = "";
        int i = 0;
        bool blkNameDifferent = false;
        foreach (Autodesk.AutoCAD.EditorInput.SelectedObject blkRefId in BlockRefs)
        {
            i++;
            // The cast assumes the selection holds only block references.
            BlockReference blkRef = (BlockReference)m_acTrans.GetObject(blkRefId.ObjectId, OpenMode.ForRead);
            if (i == 1)
            {
                // The first block seeds the tag-to-ids map that later blocks narrow down.
                dict = blkRef.GetAllAttribRefs(m_acTrans);
                blkName = blkRef.OriginName();
            }
            else
            {
                string blkNameTemp = blkRef.OriginName();
                if (!blkNameDifferent && blkName != blkNameTemp)
                {
                    blkName = m_DifferentValueString;
                    blkNameDifferent = true;
                }
                // Intersects tags: for three blocks with tags {A,B}, {A,C} and {A,B}, the second
                // block removes B, and A ends up holding three ids.
                if (dict.Count > 0)
                {
                    var tempDict = blkRef.GetAllAttribRefs(m_acTrans);
                    bool restart = true;
                    while (restart)
                    {
                        restart = false;
                        foreach (var key in dict.Keys)
                        {
                            if (tempDict.ContainsKey(key))
                            {
                                dict[key].AddObjectIdCollection(tempDict[key]);
                            }
                            else
                            {
                                // Removing a key while enumerating Keys would make the enumerator
                                // throw, so the loop breaks and restarts the scan over the
                                // remaining keys.
                                dict.Remove(key);
                                restart = true;
                                break;
                            }
                        }
                    }
                }
                // Once no tag is shared and the names already differ, later blocks cannot change
                // the result, so the scan stops.
                if (dict.Count == 0 & blkNameDifferent)
                    break;
                   
            }
        }
        foreach (var kvp in dict)
        {
            BlockAttribRefDataRowViewModel dataRow = new()
            {
                AttribRefsIds = kvp.Value,
                Tag = kvp.Key
            };
            string val = "";
            bool? vis = null;
            i = 0;
            bool attribValDifferent = false;
            bool attribVisibleDifferent = false;
            foreach (var id in dict[kvp.Key])
            {
                i++;
                AttributeReference attributeReference = (AttributeReference)m_acTrans.GetObject(id, OpenMode.ForRead);
                if (i == 1)
                {
                    val = attributeReference.TextString;
                    // Maps the Invisible flag onto the grid's "visible" sense.
                    vis = attributeReference.Invisible ? false : true;
                }
                else
                {
                    string tempText = attributeReference.TextString;
                    bool tempVis = attributeReference.Invisible ? false : true;
                    if (!attribValDifferent && (val != tempText))
                    {
                        val = m_DifferentValueString;
                        attribValDifferent = true;
                    }
                    // A mixed visibility becomes null, which the grid shows as an indeterminate
                    // state.
                    if (!attribVisibleDifferent && vis != tempVis)
                    {
                        vis = null;
                        attribVisibleDifferent= true;
                    }
                }
                // Once both value and visibility are known to differ, reading more attributes
                // cannot change the row.
                if (attribValDifferent & attribVisibleDifferent)
                    break;
            }
            dataRow.Visible = vis;
            dataRow.Value = val;
            m_data.Add(dataRow);
        }
        
        dataGrid.DataContext = m_data;
        BlockName.Text = blkName;
    }

    private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
    {
        bool vis = true;
        foreach (var dataRow in m_data)
        {
            foreach (ObjectId id in dataRow.AttribRefsIds)
            {
                AttributeReference attJig = (AttributeReference)m_acTrans.GetObject(id, OpenMode.ForRead);
                // The marker value is skipped, and matching text is not rewritten, so unchanged
                // attributes stay open only for read.
                if (dataRow.Value != m_DifferentValueString & attJig.TextString != dataRow.Value)
                {
                    attJig.UpgradeOpen();
                    attJig.TextString = dataRow.Value;
                }
                // Null visibility leaves each attribute's flag as it is.
                if (dataRow.Visible != null)
                {
                    if ((bool)dataRow.Visible)
                    {
                        // The local vis is always true here, so this only checks that the
                        // attribute is currently hidden.
                        if (vis == (bool)dataRow.Visible & attJig.Invisible)
                        {
                            // The value change above may already have upgraded the reference;
                            // upgrading again is avoided by checking IsWriteEnabled.
                            if (!attJig.IsWriteEnabled) attJig.UpgradeOpen();
                            attJig.Invisible = false;
                        }
                    }
                    else
                    {
                        if (!attJig.Invisible)
                        {
                            if (!attJig.IsWriteEnabled) attJig.UpgradeOpen();
                            attJig.Invisible = true;
                        }
                    }
                }
            }
        }
        // Closing does not commit; the written changes live in the caller's transaction.
        Close();
    }

    private void Window_Activated(object sender, EventArgs e)
    {
        // Restores the saved position each time the window is activated.
        this.Left = Properties.Settings.Default.DlgBlockAttribRefEditor_Left;
        this.Top = Properties.Settings.Default.DlgBlockAttribRefEditor_Top;
    }

    private void Window_Deactivated(object sender, EventArgs e)
    {
        // Stores the position in the settings object in memory; nothing here saves it to disk.
        Properties.Settings.Default.DlgBlockAttribRefEditor_Left = this.Left;
        Properties.Settings.Default.DlgBlockAttribRefEditor_Top = this.Top;
    }
}
