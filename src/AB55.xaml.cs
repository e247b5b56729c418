/*
 * Lists order rows, queries one order by its keys and exports the result to Excel. SetUp pulls the
 * Oracle connection, parameter set and service proxy out of the shared dictionary, so it must run
 * before any button is used. Get Data fills setUI with an unfiltered query and binds it. Picking a
 * grid row copies its keys, factory and staff into the text boxes and fields. Query runs
 * AB55Data.BuildABPOS with those keys into setUI1, and Print hands the keys through dicParamater
 * to AB55Report, which writes setUI1 into a workbook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.SqlClient;
using Excel=Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using System.Drawing.Printing;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Text;



using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Helpers;



using System.Data.OracleClient;
namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for AB55.xaml
    /// </summary>
    public partial class AB55 : ReflectionStudio.Components.UserControls.DocumentBase
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        private Dictionary<string, Object> dicParamater;
        public DataSet dsResult;
        /// <summary>
        /// Replaced by a fresh command from OracleDB in SetUp and again on every Get Data click.
        /// </summary>
        public OracleCommand orlReadCommand = new OracleCommand();
        /// <summary>
        /// Serves both Get Data and Query; m_DataX is built anew on each Print so the report gets
        /// an exAgent.
        /// </summary>
        private AB55Data m_Data;
        private AB55Data m_DataX;

        /// <summary>
        /// setUI holds the unfiltered Get Data list; setUI1 holds the keyed Query result, which is
        /// what Print exports.
        /// </summary>
        public DataSet setUI = new DataSet();
        public DataSet setUI1 = new DataSet();
        public DataSet dsParamaters;
        public DataRow dwABPOS;
        /// <summary>
        /// Supplies only the KRS/LFD schema for the detached key row passed to BuildABPOS; no rows
        /// are ever added to it.
        /// </summary>
        private DataTable tableUI;
        public DataSet setResult;
        private DataRow dwUI;
        private AB55Report m_rpt;
        /// <summary>
        /// Set from the selected grid row and sent to the report header by Print; both stay empty
        /// until a row is selected.
        /// </summary>
        private string FACTORY = "";
        private string STAFF = "";
        public AB55()
        {
            InitializeComponent();
            this.Name = "询货期单";
            this.Title = "询货期单";
        }
        
        /// <summary>
        /// The keys OracleDB, dsParamaters and proxy must be in the dictionary, or the lookups
        /// throw KeyNotFoundException. The dictionary itself is kept so that Print can add its keys
        /// to the same instance the report constructor reads.
        /// </summary>
        public override void SetUp(Dictionary<string, Object> dicParamater)
        {
            base.SetUp(dicParamater);
            InitializeComponent();
            this.dicParamater = dicParamater;
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            dsParamaters = (DataSet)dicParamater["dsParamaters"];
            proxy = (IntexReptServBLClient)dicParamater["proxy"];
            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";
            m_Data = new AB55Data();
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
            tableUI = new DataTable("UIData");
            tableUI.Columns.Add("KRS", typeof(string));
            tableUI.Columns.Add("LFD", typeof(string));

        }

        /// <summary>
        /// Loads every finished subcontract order with no key filter. Each click empties setUI
        /// before it merges the new rows, so repeated clicks don't add the same rows again.
        /// </summary>
        private void InitDataBinding()
        {
            try
            {


                orlReadCommand = OracleDB.CreateCommand();
                // Joins each A position (type 'VW', status not 'SP') to an E position (type 'DI',
                // status 'SP') through ABAUFM rows whose ABAVKAUF columns point at E, keeping
                // ABAAPOS above '0001' as a string comparison. The DISTINCT subqueries take
                // LIEFDAT names for non-blank supplier numbers. SMTR is pieces times length times
                // 0.001, e.g. 4 × 25000 × 0.001 = 100.
                orlReadCommand.CommandText = "SELECT TRIM(E1.LSNAME1) WFACTORY,TRIM(E1.LSAPNA1) AS STAFF,E.ABPANRKR,E.ABPALFDNR,"
                                         + "  E.ABPAUFKRS||'-'||TO_NUMBER(E.ABPAUFLFD)||'-'||TO_NUMBER(E.ABPAUFPOS) AS WORDERNO,"
                                        + "  TRIM(E.ABPART)||'-'||TRIM(E.ABPFARBE)||'-'||E.ABPVAR AS ARTICLE,"
                                        + "  A.ABPAUFKRS||'-'||TO_NUMBER(A.ABPAUFLFD)||'-'||TO_NUMBER(A.ABPAUFPOS) AS SORDERNO,"
                                        + "  TRIM(B.LSNAME1) AS SFACTORY,D.ABASANZSTK*D.ABASSTKLG*0.001 AS SMTR,"
                                        + "  D.ABASANZSTK AS SPCNUM,D.ABASSTKLG*0.001 AS SQTY,A.ABPENDDAT,G.WAKEAFAKTR*0.001 AS RATE,"
                                        + "ARWERT*0.001 AS PRICE "
                                         + " FROM ABPOS A,(SELECT DISTINCT ABFMANDANT,ABFAUFKRS,ABFAUFLFD,ABFAUFPOS,ABFLIEFNR,C.LSNAME1 "
                                         + " FROM ABFOLGE B,LIEFDAT C WHERE B.ABFMANDANT = C.LSMANDANT AND B.ABFLIEFNR = C.LSLIEFNR "
                                         + "  AND TRIM(ABFLIEFNR) IS NOT NULL) B,"
                                         + "  ABAUFM D,"
                                         + "ABPOS E,(SELECT DISTINCT ABFMANDANT,ABFAUFKRS,ABFAUFLFD,ABFAUFPOS, "
                                         + " ABFLIEFNR,LSNAME1,LSAPNA1 "
                                         + " FROM ABFOLGE E1,LIEFDAT E2 WHERE E1.ABFMANDANT = E2.LSMANDANT AND E1.ABFLIEFNR = E2.LSLIEFNR "
                                         + "  AND TRIM(ABFLIEFNR) IS NOT NULL) E1,ABPR F,WASTKE G "
                                         + " WHERE A.ABPMANDANT = B.ABFMANDANT AND A.ABPAUFKRS = B.ABFAUFKRS "
                                         + " AND A.ABPAUFLFD = B.ABFAUFLFD AND A.ABPAUFPOS = B.ABFAUFPOS "
                                         + " AND A.ABPMANDANT = D.ABAMANDANT AND A.ABPAUFKRS = D.ABAAUFKRS "
                                         + " AND A.ABPAUFLFD = D.ABAAUFLFD AND A.ABPAUFPOS = D.ABAAUFPOS "
                                         + " AND D.ABAAPOS >'0001' AND D.ABAMANDANT = E.ABPMANDANT "
                                         + " AND D.ABAVKAUFKRS = E.ABPAUFKRS AND D.ABAVKAUFLFD = E.ABPAUFLFD "
                                         + " AND D.ABAVKAUFPOS = E.ABPAUFPOS "
                                         + " AND E.ABPMANDANT = E1.ABFMANDANT AND E.ABPAUFKRS = E1.ABFAUFKRS "
                                         + " AND E.ABPAUFLFD = E1.ABFAUFLFD AND E.ABPAUFPOS = E1.ABFAUFPOS "
                                         + " AND E.ABPMANDANT = F.ARMANDANT AND E.ABPAUFKRS = F.ARAUFKRS "
                                         + " AND E.ABPAUFLFD = F.ARAUFLFD AND E.ABPAUFPOS = F.ARAUFPOS "
                                         + " AND F.ARAFOLGE ='000'"
                                         + " AND E.ABPMANDANT = G.WAKMANDANT AND E.ABPART = G.WAKART "
                                         + " AND TRIM(E.ABPVAR) = G.WAKVAR AND E.ABPFARBE = G.WAKWCOL AND G.WAKPOS = '01' "
                                         + " AND A.ABPAUFART = 'VW' AND A.ABPGESSTA <> 'SP' "
                                         + " AND E.ABPAUFART = 'DI' AND E.ABPGESSTA = 'SP' " ;
                // When no table comes back the re-decoding is skipped, and setUI is cleared and
                // merged with an empty set.
                dsResult = m_Data.Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "ABPOS";
                    Byte[] bytes;
                    string value, col;
                    foreach (DataRow row in dsResult.Tables["ABPOS"].Rows)
                    {

                        col = "WFACTORY";
                        // Each trimmed name is turned back into bytes at one byte per character
                        // with ISO-8859-1, and those bytes are then read as GB2312. Two characters
                        // in the range U+00A1–U+00FE thus become one Chinese character.
                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(row[col].ToString().Trim());
                        value = Encoding.GetEncoding("gb2312").GetString(bytes);
                        row[col] = value;

                        col = "STAFF";
                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(row[col].ToString().Trim());
                        value = Encoding.GetEncoding("gb2312").GetString(bytes);
                        row[col] = value;

                        col = "SFACTORY";
                        bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(row[col].ToString().Trim());
                        value = Encoding.GetEncoding("gb2312").GetString(bytes);
                        row[col] = value;



                    }
                }

                // Clear drops the rows but keeps the ABPOS schema, so the Merge refills that same
                // table.
                setUI.Clear();
                setUI.Merge(dsResult);
                // Rebinding makes this list visible even when the Query result was bound before.
                this.DataContext = this.setUI;

            }
            catch (Exception ex)
            {
                // An error raised before the Clear leaves setUI and the binding as they were; the
                // message goes to the status bar.
                Tracer.Error(ex.StackTrace, ex);
                EventDispatcher.Instance.RaiseStatus("查询失败:" + ex.Message, StatusEventType.Message);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void MainDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {   

            try
            {
                // Deselection alone raises the event with no added items, so nothing changes then.
                if (e.AddedItems.Count == 0) return;

                // Only the first added item is read. If it is not a DataRowView, the as cast gives
                // null and the resulting exception is caught and traced.
                DataRowView selDataRowView = e.AddedItems[0] as DataRowView;
                this.dwABPOS = selDataRowView.Row;
                // The E order's ABPANRKR and ABPALFDNR become the KRS and LFD keys that Query and
                // Print use.
                this.txtABPAUFKRS.Text = this.dwABPOS["ABPANRKR"].ToString();
                this.txtABPAUFLFD.Text = this.dwABPOS["ABPALFDNR"].ToString();
                this.FACTORY = this.dwABPOS["WFACTORY"].ToString();
                this.STAFF = this.dwABPOS["STAFF"].ToString();

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Print runs no query. The file name uses the text boxes at click time, while the rows
        /// come from setUI1 as left by the last Query.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            string strABPAUFKRS = txtABPAUFKRS.Text.Trim();
            string strABPAUFLFD = txtABPAUFLFD.Text.Trim();
 
            setUI.Clear();
            // AB55Report's constructor reads these four keys plus Company and ExcelFile from this
            // dictionary, so those two must already be present.
            dicParamater["KRS"] = strABPAUFKRS;
            dicParamater["LFD"] = strABPAUFLFD;
            dicParamater["FACTORY"] = FACTORY;
            dicParamater["STAFF"] = STAFF;

            string strPrintType = "JustExcel";
            using (LongOperation op = new LongOperation(this, "读取符合条件的记录"))
            {
                m_DataX = new AB55Data(dicParamater);
                // The report borrows this exAgent, so data object and report work on one Excel
                // instance that is kept hidden.
                m_DataX.exAgent._app.Visible = false;
                m_DataX.OracleDB = OracleDB;
                m_DataX.proxy = proxy;
                m_rpt = new AB55Report(dicParamater);
                m_rpt.dsSource = setUI1;
                m_rpt.PrintType = strPrintType;
                m_rpt.exAgent = m_DataX.exAgent;
                // If no Query has run, setUI1 has no ABPOS table; the report writes its header
                // cells, then the row fill fails and is traced.
                m_rpt.WriteExcelReport("EXCEL");
            }

        }

        private void btnGetData_Click(object sender, RoutedEventArgs e)
        {
            using (LongOperation op = new LongOperation(this, "数据查询中"))
            {
                InitDataBinding();
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // KRS is taken untrimmed while LFD is trimmed; both go into a detached tableUI row
            // that serves as the query key.
            string strKRS = txtABPAUFKRS.Text;
            string strLFD = txtABPAUFLFD.Text.Trim();
 
            // Removing the tables, not just their rows, lets Merge rebuild ABPOS with the new
            // result's columns, such as FDISM.
            setUI1.Tables.Clear();
            setUI1.AcceptChanges();
            dwUI = tableUI.NewRow();

            dwUI["KRS"] = strKRS;
            dwUI["LFD"] = strLFD;


            using (LongOperation op = new LongOperation(this, "读取符合条件的记录"))
            {
                // BuildABPOS returns an empty DataSet on failure, so the grid is then rebound to
                // an empty set.
                this.setResult = m_Data.BuildABPOS(dwUI);
                setUI1.Merge(setResult);
                this.DataContext = this.setUI1;
            }
        }

    }
}
