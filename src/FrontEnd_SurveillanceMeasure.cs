/*
 * Serves surveillance-measure rows from a caller-chosen database as delimited plain text on the
 * first GET. SurveillanceMeasure reads connection details and formatting options from the query
 * string, either as plain keys or from an enct value that is Base64 (type 1) or TDES-encrypted
 * (type 2), and stores them in the instance fields declared at the bottom. It then runs
 * stp_LoadSMBlocking, copies the columns named in colSeq into dtNew, and writes the text that
 * ProcessDataTable builds from that table to the response. MaskPassword keeps the DBPWD value out
 * of the logged parameters.
 */
using FT;
using FT.GenericBL;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Web;
using System.Web.UI;

public partial class FrontEnd_SurveillanceMeasure :System.Web.UI.Page
{
    /// <summary>
    /// Pipe-separated column names. Each one becomes a dtNew column and is also looked up by name
    /// in the procedure's first result table, so every name must exist there. This order is the
    /// output column order.
    /// </summary>
    string colSeq = "nMarketSegmentId|nIssueRate|sDescription|sDescriptionNew";
    /// <summary>
    /// Passed as the only stored-procedure argument. It stays "0" unless the query supplies
    /// Version.
    /// </summary>
    string strVersion = "0";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs only on the first request, not on postbacks.
        if (!Page.IsPostBack)
        {
            SurveillanceMeasure();
        }
    }

    public bool SurveillanceMeasure()
    {       
        // When a param key is present, nothing is done and the method still returns true.
        if (Request.QueryString["param"] == null)
        {
            try
            {
                string requestType = Request.QueryString["type"];
                if ((requestType == "1" || requestType == "2") && (Request.QueryString["enct"] != null))
                {
                    string encryptedParameter = Request.QueryString["enct"];
                    if (requestType == "1")
                    {
                        string queryString = string.Empty;
                        byte[] data = null;
                        try
                        {
                            // Invalid Base64 is swallowed. That leaves data null and queryString
                            // empty, so every parameter falls back to its field default.
                            data = Convert.FromBase64String(encryptedParameter);
                        }
                        catch
                        { }
                        if (data != null)
                        {
                            queryString = System.Text.Encoding.ASCII.GetString(data);
                        }
                        ErrorLog.WriteLog("SurveillanceMeasure.aspx", "3.SurveillanceMeasureParameter", MaskPassword(HttpUtility.ParseQueryString(queryString)));
                        nvQS = HttpUtility.ParseQueryString(queryString);
                    }
                    else if (requestType == "2")
                    {

                        nvQS = HttpUtility.ParseQueryString(FT.TradingBL.CommonMethods.DecryptTDES(encryptedParameter, ConfigManager.WAVE_API_KEY));
                        ErrorLog.WriteLog("SurveillanceMeasure.aspx", "2.SurveillanceMeasureParameter", MaskPassword(nvQS));
                    }
                }
                else
                {
                    // Any other type, or a missing enct, reads the parameters straight from the
                    // URL.
                    nvQS = Request.QueryString;
                    ErrorLog.WriteLog("SurveillanceMeasure.aspx", "1.Backworrd Compatible", MaskPassword(nvQS));
                }

                if (nvQS["DBIP"] != null)
                {
                    DBIP = nvQS["DBIP"].Trim();
                    // Exact, case-sensitive match against the comma-split DB_SERVERS list. Entries
                    // there are not trimmed, so spaces around the commas prevent a match. An
                    // absent DBIP skips this check and keeps the empty default.
                    if (Array.IndexOf(ConfigManager.DB_SERVERS.Split(','), DBIP) < 0)
                    {
                        throw new ArgumentException("DBIP is not in DB_SERVERS: " + DBIP);
                    }
                }

                if (nvQS["DBName"] != null)
                {
                    DBName = nvQS["DBName"].Trim();
                }

                if (nvQS["DBUID"] != null)
                {
                    DBUID = nvQS["DBUID"].Trim();
                }

                if (nvQS["DBPWD"] != null)
                {
                    DBPWD = nvQS["DBPWD"].Trim();
                }


                if (nvQS["DBDSNBit"] != null)
                {
                    DBDSNBit = nvQS["DBDSNBit"].Trim();
                }

                if (nvQS["colsep"] != null)
                {
                    colsep = nvQS["colsep"].Trim();
                }

                if (nvQS["rowsep"] != null)
                {
                    rowsep = nvQS["rowsep"].Trim();
                }

                if (nvQS["Version"] != null)
                {
                    strVersion = nvQS["Version"].Trim();
                }

                string[] columnNames = colSeq.Trim().Split('|');
                // A single name with no pipe adds no columns at all.
                if (columnNames.Length > 1)
                {
                    for (int i = 0; i < columnNames.Length; i++)
                    {
                        dtNew.Columns.Add(columnNames[i].Trim());
                    }
                }

                string connString = string.Empty;

                DbConnectionStringBuilder connBuilder = new DbConnectionStringBuilder();
                connBuilder["Server"] = DBIP;
                connBuilder["DataBase"] = DBName;
                connBuilder["Uid"] = DBUID;
                connBuilder["Pwd"] = DBPWD;
                connString = connBuilder.ConnectionString;
                Microsoft.Practices.EnterpriseLibrary.Data.Database FeedDB = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(connString, true);
                // The first argument is the procedure name, and strVersion is its parameter value.
                DataSet ds = FeedDB.ExecuteDataSet("stp_LoadSMBlocking", strVersion);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = dtNew.NewRow();
                        // The row is added before it is filled, so dtNew.Rows[i] refers to it.
                        // This relies on dtNew starting empty.
                        dtNew.Rows.Add(dr);
                        for (int j = 0; j < columnNames.Length; j++)
                        {
                            dtNew.Rows[i][columnNames[j].Trim()] = ds.Tables[0].Rows[i][columnNames[j].Trim()];
                        }
                    }

                    strRes = ProcessDataTable(dtNew, colsep, rowsep);
                    Page.Response.Write(strRes);
                    return true;
                }
                else
                {
                    // Only stored in strRes; the response gets no body on this path.
                    strRes = "No record found";
                }
            }
            catch (Exception ex)
            {
                // Failures, including a rejected DBIP, are logged, and the method still returns
                // true with nothing written.
                LogWriter.WriteLog("SurveillanceMeasure.aspx", "Page_Load", ex.ToString(), "FE");
            }
        }
        return true;
    }

    private static string MaskPassword(NameValueCollection values)
    {
        // ParseQueryString on an empty string yields a collection whose ToString produces
        // URL-encoded key=value pairs, which is the form that gets logged. Copying into it leaves
        // the caller's collection unchanged.
        NameValueCollection copy = HttpUtility.ParseQueryString(string.Empty);
        copy.Add(values);
        // Setting the indexer replaces every DBPWD value with a single mask.
        if (copy["DBPWD"] != null)
            copy["DBPWD"] = "****";
        return copy.ToString();
    }

    public static string ProcessDataTable(DataTable dt, string colsep, string rowsep)
    {
        string strResult = string.Empty;
        try
        {
            int colcount = dt.Columns.Count;
            StringBuilder sb = new StringBuilder();

            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // Row separators go only between rows, but every cell, including the last, is
                // followed by colsep. For example, rows A,B and C,D with "~" and CRLF give
                // "A~B~\r\nC~D~".
                if (sb.Length != 0)
                    sb.Append(rowsep);
                for (int i = 0; i < colcount; i++)
                {
                    sb.Append(dt.Rows[j][i].ToString()).Append(colsep);
                }
            }
            strResult = sb.ToString();
        }
        catch (Exception ex)
        {
            // On error the partial text is discarded and an empty string is returned.
            LogWriter.WriteLog("SurveillanceMeasure.aspx", "Page_Load", ex.ToString(), "FE");
        }
        return strResult;
    }

    private string DBIP = "";
    private string DBName = "";
    /// <summary>
    /// Defaults used when the query omits the matching key.
    /// </summary>
    private string DBUID = "odin";
    private string DBPWD = "<db-password>";
    private string DBDSNBit = "";
    private string colsep = "~";
    private string rowsep = "\r\n";
    private string strRes = string.Empty;
    DataTable dtNew = new DataTable();
    private NameValueCollection nvQS = new NameValueCollection();
}
