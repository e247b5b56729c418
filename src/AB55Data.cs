/*
 * Fetches one order's rows for the screen and the report. BuildABPOS is the entry point: it raises
 * status messages around GetRawData. GetRawData builds a keyed Oracle query, runs it through
 * Connect2Proxy, names the first table ABPOS and re-decodes three name columns as GB2312. OracleDB
 * must be set on the instance before either method runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ReflectionStudio.Core.Events;


namespace WPFExcelReport
{
   public class AB55Data:BaseFunction
    {
       /// <summary>
       /// The parameterless form serves queries, with OracleDB and proxy assigned afterwards; the
       /// dictionary form is the one Print uses to obtain exAgent.
       /// </summary>
       public  AB55Data() : base()
        { }
        public AB55Data(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        { }

       /// <summary>
       /// Returns an empty DataSet when the query yields no table, so callers never get null
       /// back. A failed query is traced and thrown on to BuildABPOS.
       /// </summary>
       public DataSet GetRawData(DataRow dwABPOS)
       {

           DataSet dsResult = new DataSet();
           DataSet setRawData = new DataSet();
           DataTable tableResult = null;
           // KRS is used exactly as passed while LFD is trimmed; both end up as string literals in
           // the SQL.
           string KRS = dwABPOS["KRS"].ToString();
           string LFD = dwABPOS["LFD"].ToString().Trim();

           try
           {

               System.Data.OracleClient.OracleCommand orlReadCommand = OracleDB.CreateCommand();
               #region
               // Same joins as the screen's unfiltered list plus WTGEW, matched on six E columns
               // including article and trimmed variant. Rows with no WTGEW match drop out. FDISM
               // is WTGFDISM × 0.01, e.g. 250 gives 2.5. Quotes in the keys are doubled, so O'K
               // becomes 'O''K' and stays one literal.
               orlReadCommand.CommandText = "SELECT TRIM(E1.LSNAME1) WFACTORY,TRIM(E1.LSAPNA1) AS STAFF,E.ABPANRKR,E.ABPALFDNR,"
                                       + "  E.ABPAUFKRS||'-'||TO_NUMBER(E.ABPAUFLFD)||'-'||TO_NUMBER(E.ABPAUFPOS) AS WORDERNO,"
                                      + "  TRIM(E.ABPART)||'-'||TRIM(E.ABPFARBE)||'-'||E.ABPVAR AS ARTICLE," 
                                      + "  A.ABPAUFKRS||'-'||TO_NUMBER(A.ABPAUFLFD)||'-'||TO_NUMBER(A.ABPAUFPOS) AS SORDERNO,"
                                      + "  TRIM(B.LSNAME1) AS SFACTORY,D.ABASANZSTK*D.ABASSTKLG*0.001 AS SMTR,"
                                      + "  D.ABASANZSTK AS SPCNUM,D.ABASSTKLG*0.001 AS SQTY,A.ABPENDDAT,G.WAKEAFAKTR*0.001 AS RATE,"
                                      + "  ARWERT*0.001 AS PRICE,T.WTGFDISM*0.01 AS FDISM  "
                                       + " FROM ABPOS A,(SELECT DISTINCT ABFMANDANT,ABFAUFKRS,ABFAUFLFD,ABFAUFPOS,ABFLIEFNR,C.LSNAME1 "
                                       + " FROM ABFOLGE B,LIEFDAT C WHERE B.ABFMANDANT = C.LSMANDANT AND B.ABFLIEFNR = C.LSLIEFNR "
                                       + "  AND TRIM(ABFLIEFNR) IS NOT NULL) B,"
                                       + "  ABAUFM D,"
                                       + "ABPOS E,(SELECT DISTINCT ABFMANDANT,ABFAUFKRS,ABFAUFLFD,ABFAUFPOS, "
                                       + " ABFLIEFNR,LSNAME1,LSAPNA1 "
                                       + " FROM ABFOLGE E1,LIEFDAT E2 WHERE E1.ABFMANDANT = E2.LSMANDANT AND E1.ABFLIEFNR = E2.LSLIEFNR "
                                       + "  AND TRIM(ABFLIEFNR) IS NOT NULL) E1,ABPR F,WASTKE G,WTGEW T "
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
                                       + " AND E.ABPMANDANT = T.WTGMANDANT AND E.ABPKUNDNR = T.WTGKUNDNR "
                                       + " AND E.ABPWERK = T.WTGWERK AND E.ABPABT = T.WTGABT  " 
                                       + " AND E.ABPART = T.WTGART AND TRIM(E.ABPVAR) = T.WTGVAR " 
                                       + " AND A.ABPAUFART = 'VW' AND A.ABPGESSTA <> 'SP' "
                                       + " AND E.ABPAUFART = 'DI' AND E.ABPGESSTA = 'SP' "
                                       + " AND E.ABPANRKR = '"+KRS.Replace("'", "''")+"'"
                                       + " AND E.ABPALFDNR = '"+LFD.Replace("'", "''")+"' ";
               #endregion
               // When no table is returned, setRawData is returned with no tables.
               dsResult = Connect2Proxy(orlReadCommand);
               if (dsResult.Tables.Count > 0)
               {
                   tableResult = dsResult.Tables[0];
                   tableResult.TableName = "ABPOS";
                   SetDefault(tableResult);

                   Byte[] bytes;
                   string value, col;
                   foreach (DataRow row in dsResult.Tables["ABPOS"].Rows)
                   {
                       col = "WFACTORY";
                       // Same ISO-8859-1 to GB2312 round trip as the screen's list, applied to
                       // WFACTORY, STAFF and SFACTORY.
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
                   // setRawData gets a table only on this path, which is what makes the empty-set
                   // return on no result hold.
                   setRawData.Merge(dsResult);
               }
             
           }
           catch (Exception ex)
           {
               Tracer.Error(ex.StackTrace, ex);
               // Rethrowing after tracing is what lets BuildABPOS raise the failure status instead
               // of completion.
               throw;
           }
           return setRawData;
       }

       /// <summary>
       /// Wraps GetRawData with status messages. "查询完成" is raised only when the query
       /// succeeds; a failed query raises "查询失败" and returns an empty DataSet.
       /// </summary>
       public DataSet BuildABPOS(DataRow dwUI)
       {
           // dsReport stays empty when GetRawData throws, and the screen binds it as is.
           DataSet dsReport = new DataSet();
           DataSet setData = new DataSet();
           try
           {
               EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.Message);
               setData = GetRawData(dwUI);
               dsReport.Merge(setData);
               EventDispatcher.Instance.RaiseStatus("查询完成", StatusEventType.Completed );

           }
           catch (Exception ex)
           {
               Tracer.Error(ABPOS + ex.StackTrace, ex);
               EventDispatcher.Instance.RaiseStatus("查询失败:" + ex.Message, StatusEventType.Message);
           }

           return dsReport;
       }

    }
}
