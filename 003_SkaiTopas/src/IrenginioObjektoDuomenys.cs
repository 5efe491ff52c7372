/*
 * Keeps a card's object data as an ordered list of strings under the key SKAITOP2_IRENGINIO_OD,
 * read and written through MyExtensions.ReadDataFromNOD and WriteDataToNOD. The constructor reads
 * the list and sets yraDuomenysBrezinyje by whether it holds anything. Open copies entries 0 to 12
 * into the KorteleData, IkeltPastabas copies entries 13 to 18, and Save rebuilds the list from the
 * KorteleData and writes it back. Each entry's meaning is its position, so the order in
 * kortDataToList and the indexes read back must stay in step.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    public class IrenginioObjektoDuomenys
    {
        private KorteleData m_kortData;
        private Transaction m_acTrans;
        private Database m_acCurDb;
        private List<string> m_dataList;
        public bool yraDuomenysBrezinyje { get; set; }

        public IrenginioObjektoDuomenys(ref KorteleData kortData, Transaction acTrans, Database acCurDb)
        {
            m_kortData = kortData;
            m_acTrans = acTrans;
            m_acCurDb = acCurDb;
            // The list read here is the same one that Save later clears and refills.
            m_dataList = MyExtensions.ReadDataFromNOD(m_acCurDb, m_acTrans, "SKAITOP2_IRENGINIO_OD");
            if (m_dataList.Count == 0)
            {
                yraDuomenysBrezinyje = false;
            }
            else
            {
                yraDuomenysBrezinyje = true;
            }
        }

        public void Save()
        {
            kortDataToList();
            MyExtensions.WriteDataToNOD(m_acCurDb, m_acTrans, "SKAITOP2_IRENGINIO_OD", m_dataList);
        }

        public void Open()
        {
            listToKortData();
        }

        public void IkeltPastabas()
        {
            // Starts at 13 and skips missing entries. With 15 entries only Pastaba2 and Pastaba3
            // are set, and the other remarks keep their values. Entries past 18 are ignored.
            for (int i = 13; i < m_dataList.Count; i++)
            {
                switch (i)
                {
                    case 13:
                        m_kortData.Pastaba2 = m_dataList[i];
                        continue;
                    case 14:
                        m_kortData.Pastaba3 = m_dataList[i];
                        continue;
                    case 15:
                        m_kortData.Pastaba4 = m_dataList[i];
                        continue;
                    case 16:
                        m_kortData.Pastaba5 = m_dataList[i];
                        continue;
                    case 17:
                        m_kortData.Pastaba6 = m_dataList[i];
                        continue;
                    case 18:
                        m_kortData.Pastaba7 = m_dataList[i];
                        continue;
                }
            }
        }

        private void kortDataToList()
        {
            // Clearing first makes the saved list exactly 19 entries, whatever was read. Saving
            // does not change yraDuomenysBrezinyje.
            m_dataList.Clear();
            // Index 0 is Adresas, 1–3 are Objektas, 4–6 Kv_paz, 7–9 VP, 10–12 Data and 13–18
            // Pastaba2 to Pastaba7, matching listToKortData and IkeltPastabas.
            m_dataList.Add(m_kortData.Adresas);
            m_dataList.Add(m_kortData.Objektas1);
            m_dataList.Add(m_kortData.Objektas2);
            m_dataList.Add(m_kortData.Objektas3);
            m_dataList.Add(m_kortData.Kv_paz1);
            m_dataList.Add(m_kortData.Kv_paz2);
            m_dataList.Add(m_kortData.Kv_paz3);
            m_dataList.Add(m_kortData.VP1);
            m_dataList.Add(m_kortData.VP2);
            m_dataList.Add(m_kortData.VP3);
            m_dataList.Add(m_kortData.Data1);
            m_dataList.Add(m_kortData.Data2);
            m_dataList.Add(m_kortData.Data3);
            m_dataList.Add(m_kortData.Pastaba2);
            m_dataList.Add(m_kortData.Pastaba3);
            m_dataList.Add(m_kortData.Pastaba4);
            m_dataList.Add(m_kortData.Pastaba5);
            m_dataList.Add(m_kortData.Pastaba6);
            m_dataList.Add(m_kortData.Pastaba7);
        }

        private void listToKortData()
        {
            // A shorter list sets only the fields it has; for example, 10 entries fill Adresas to
            // VP3 and leave Data1 to Data3 untouched. Entries from index 13 on match no case here.
            for (int i = 0; i < m_dataList.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        m_kortData.Adresas = m_dataList[i];
                        continue;
                    case 1:
                        m_kortData.Objektas1 = m_dataList[i];
                        continue;
                    case 2:
                        m_kortData.Objektas2 = m_dataList[i];
                        continue;
                    case 3:
                        m_kortData.Objektas3 = m_dataList[i];
                        continue;
                    case 4:
                        m_kortData.Kv_paz1 = m_dataList[i];
                        continue;
                    case 5:
                        m_kortData.Kv_paz2 = m_dataList[i];
                        continue;
                    case 6:
                        m_kortData.Kv_paz3 = m_dataList[i];
                        continue;
                    case 7:
                        m_kortData.VP1 = m_dataList[i];
                        continue;
                    case 8:
                        m_kortData.VP2 = m_dataList[i];
                        continue;
                    case 9:
                        m_kortData.VP3 = m_dataList[i];
                        continue;
                    case 10:
                        m_kortData.Data1 = m_dataList[i];
                        continue;
                    case 11:
                        m_kortData.Data2 = m_dataList[i];
                        continue;
                    case 12:
                        m_kortData.Data3 = m_dataList[i];
                        continue;
                }
            }
        }
    }
}
