/*
 * Saves and loads eleven main device properties of a card as a JSON file chosen in a file dialog,
 * serialized with Newtonsoft.Json. Save copies the values from the KorteleData into this object's
 * public properties, proposes a file name built from them, and serializes the object. Open
 * deserializes a file into a new instance and copies its properties into the KorteleData. Both
 * dialogs start in the folder held in the IrenginioDuomenys_Path setting, and both replace that
 * setting with the folder of the chosen file.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace SkaiTopas
{
    public class IrenginioPagrindiniaiDuomenys
    {
        private string m_DefaultPath;
        private KorteleData m_kortData;

        public string Medz_dan { get; set; }
        public string Matm_dan { get; set; }
        public string Medz_zem { get; set; }
        public string Medziaga { get; set; }
        public string Medz_lub { get; set; }
        public string Matm_lub { get; set; }
        public string Medz_dug { get; set; }
        public string Matm_dug { get; set; }
        public string Lipynes { get; set; }
        public string Yra_vand { get; set; }
        public string Yra_duju { get; set; }

        public IrenginioPagrindiniaiDuomenys(ref KorteleData kortData)
        {
            m_kortData = kortData;
            // Read once per instance, so a folder stored by an earlier Open or Save is picked up
            // here.
            m_DefaultPath = Properties.Settings.Default.IrenginioDuomenys_Path;
        }

        private string GetFileName()
        {
            // Null properties concatenate as empty strings. With every property "a", the name is
            // "aa(dan-aa,lub-aa,dug-a,zem-a,lip-a,vand-a,duj-a)".
            string fileName =
                Medziaga + Matm_dug
                + "" + "(dan-" + Medz_dan + Matm_dan + ",lub-" + Medz_lub + Matm_lub + ",dug-" + Medz_dug
                + ",zem-" + Medz_zem + ",lip-" + Lipynes + ",vand-" + Yra_vand + ",duj-" + Yra_duju + ")";

            // Spaces become underscores first, then each character that is invalid in a file name,
            // such as a slash in a value, is dropped.
            fileName = fileName.Replace(@" ", @"_");

            // Remove invalid characters
            char[] invalids = Path.GetInvalidFileNameChars();
            foreach (char ch in invalids)
                fileName = fileName.Replace(ch.ToString(), "");

            return fileName;
        }

        public void Open()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.Multiselect = false;
            dlg.Filter = "Įrenginio duomenys|*.json";
            dlg.Title = "Įkelti pagrindinius įrenginio duomenis";
            // A missing stored folder leaves the dialog at its own starting folder.
            if (Directory.Exists(m_DefaultPath))
                dlg.InitialDirectory = m_DefaultPath;

            // ShowDialog returns a nullable bool, so only an explicit true counts as a chosen
            // file.
            if (dlg.ShowDialog() == true)
            {
                using (StreamReader reader = new StreamReader(dlg.FileName, System.Text.Encoding.UTF8))
                {
                    string json = reader.ReadToEnd();
                    // The file is read into a separate instance, and only its eleven properties
                    // are copied on; this object's own properties stay unchanged.
                    IrenginioPagrindiniaiDuomenys pradDuom = JsonConvert.DeserializeObject<IrenginioPagrindiniaiDuomenys>(json);

                    m_kortData.Lipynes = pradDuom.Lipynes;
                    m_kortData.Matm_dan = pradDuom.Matm_dan;
                    m_kortData.Matm_dug = pradDuom.Matm_dug;
                    m_kortData.Matm_lub = pradDuom.Matm_lub;
                    m_kortData.Medziaga = pradDuom.Medziaga;
                    m_kortData.Medz_dan = pradDuom.Medz_dan;
                    m_kortData.Medz_dug = pradDuom.Medz_dug;
                    m_kortData.Medz_lub = pradDuom.Medz_lub;
                    m_kortData.Medz_zem = pradDuom.Medz_zem;
                    m_kortData.Yra_duju = pradDuom.Yra_duju;
                    m_kortData.Yra_vand = pradDuom.Yra_vand;
                }

                Properties.Settings.Default.IrenginioDuomenys_Path = Path.GetDirectoryName(dlg.FileName);
            }
        }

        public void Save()
        {
            // Copying first makes both the proposed file name and the JSON reflect the current
            // card.
            Lipynes = m_kortData.Lipynes;
            Matm_dan = m_kortData.Matm_dan;
            Matm_dug = m_kortData.Matm_dug;
            Matm_lub = m_kortData.Matm_lub;
            Medziaga = m_kortData.Medziaga;
            Medz_dan = m_kortData.Medz_dan;
            Medz_dug = m_kortData.Medz_dug;
            Medz_lub = m_kortData.Medz_lub;
            Medz_zem = m_kortData.Medz_zem;
            Yra_duju = m_kortData.Yra_duju;
            Yra_vand = m_kortData.Yra_vand;

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Įrenginio duomenys|*.json";
            dlg.Title = "Išsaugoti pagrindinius įrenginio duomenis";
            dlg.FileName = GetFileName();

            if (Directory.Exists(m_DefaultPath))
                dlg.InitialDirectory = m_DefaultPath;

            if (dlg.ShowDialog() == true)
            {
                // Newtonsoft.Json writes only public members by default, so the JSON holds the
                // eleven properties and not the private fields.
                string json = JsonConvert.SerializeObject(this);
                File.WriteAllText(dlg.FileName, json, System.Text.Encoding.UTF8);
                Properties.Settings.Default.IrenginioDuomenys_Path = Path.GetDirectoryName(dlg.FileName);
            }
        }
    }
}
