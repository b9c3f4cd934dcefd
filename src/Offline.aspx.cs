using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Net.NetworkInformation;
using System.Globalization;
using System.IO;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Text;

namespace Melnora
{
    public partial class Offline : System.Web.UI.Page
    {
        /// <summary>
        /// Formats the Persian calendar date as yyyy/MM/dd with zero padding. For example, year
        /// 1403, month 1, day 5 gives "1403/01/05".
        /// </summary>
        public string MiladiToShamsi(DateTime date)
        {
            PersianCalendar pCalendar = new PersianCalendar();
            StringBuilder sb = new StringBuilder();

            sb.Append(pCalendar.GetYear(date).ToString("0000"));
            sb.Append("/");
            sb.Append(pCalendar.GetMonth(date).ToString("00"));
            sb.Append("/");
            sb.Append(pCalendar.GetDayOfMonth(date).ToString("00"));
            return (sb.ToString());
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Unlike NewUser, this reads the session value with ToString, so it only redirects
            // when the value is present but empty.
            if (String.IsNullOrEmpty(Session["LoginUserID"].ToString()))
                Response.Redirect("Login.aspx");
            if (!this.Page.IsPostBack)
            {
                // Drive names include the trailing separator, so appending "data.txt" later gives
                // a path such as "E:\data.txt".
                DriveInfo[] allDrives = DriveInfo.GetDrives();


                foreach (DriveInfo d in allDrives)
                {
                    DropDownList1.Items.Add(d.Name);
                }

                string[] ports = SerialPort.GetPortNames();
                foreach (string port in ports)
                {
                    DropDownList2.Items.Add(port);
                }
            }

        }

        protected void SaveAll_Checked(object sender, EventArgs e)
        {
            if (CheckBox1.Checked)
                Panel1.Visible = false;
            else
                Panel1.Visible = true;
        }

        protected void Radio1_Checked(object sender, EventArgs e)
        {
            Panel2.Visible = false;
            CheckBox1.Enabled = true;
            DropDownList2.Visible = false;
            DropDownList1.Visible = true;
            FileUpload1.Visible = false;
            Label1.Text = "";
        }

        /// <summary>
        /// This mode forces "save all" on and locks the checkbox. SaveAll_Checked is not raised by
        /// this assignment, so Panel1's visibility is not changed here.
        /// </summary>
        protected void Radio2_Checked(object sender, EventArgs e)
        {
            CheckBox1.Enabled = false;
            CheckBox1.Checked = true;
            DropDownList2.Visible = true;
            DropDownList1.Visible = false;
            Panel2.Visible = true;
            FileUpload1.Visible = false;
            Label1.Text = "";
        }

        protected void Radio3_Checked(object sender, EventArgs e)
        {
            CheckBox1.Enabled = true;
            DropDownList2.Visible = false;
            DropDownList1.Visible = false;
            Panel2.Visible = false;
            FileUpload1.Visible = true;
            Label1.Text = "";
        }

        /// <summary>
        /// Every value is bound as a string parameter, so any conversion to the column types
        /// happens in SQL Server.
        /// </summary>
        private static void InsertLog(SqlConnection connection, string localDate, string date, string time, string code, string temp, string damp)
        {
            SqlCommand command = new SqlCommand("insert into tbllogs(LocalDate,Date,Time,Code,Temp,Damp) values (@LocalDate,@Date,@Time,@Code,@Temp,@Damp)", connection);
            command.Parameters.AddWithValue("@LocalDate", localDate);
            command.Parameters.AddWithValue("@Date", date);
            command.Parameters.AddWithValue("@Time", time);
            command.Parameters.AddWithValue("@Code", code);
            command.Parameters.AddWithValue("@Temp", temp);
            command.Parameters.AddWithValue("@Damp", damp);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Records are cut from the text at every '&amp;'. New loggers use 47-character windows
        /// holding a code and four temperatures. Older loggers use 40-character windows holding one
        /// temperature and one humidity. Each window is split on its marker characters, and element
        /// [1] is the text after the first marker.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            string path = "";
            string oldtime = "";
            string olddate = "";
            // Fallback code for records whose own code fails validation. It is used until a valid
            // code has been seen.
            string lastCode = "Ralvirio1";
            string txtData = "";

            if (RadioButton1.Checked)
            {
                // Memory-card mode reads data.txt from the root of the chosen drive. Any read
                // error aborts before the database is touched.
                path = DropDownList1.SelectedItem.ToString() + @"data.txt";
                try
                {
                    txtData = File.ReadAllText(path);

                }
                catch
                {
                    Label1.Text = "اطلاعات کارت حافظه در دسترس نیست. لطفا مجددا تلاش فرمایید";
                    return;
                }
            }
            else if (RadioButton3.Checked)
            {
                try
                {
                    // Upload mode keeps only the client file name in path, for the status message.
                    // The content is read from the posted stream.
                    path = FileUpload1.FileName;
                    Stream fileContent = FileUpload1.FileContent;
                    StreamReader data = new StreamReader(fileContent);

                    txtData = data.ReadToEnd();
                }
                catch
                {
                    Label1.Text = "اطلاعات کارت حافظه در دسترس نیست. لطفا مجددا تلاش فرمایید";
                    return;
                }
            }



            try
            {
                int count = 0;
                int failed = 0;


                Label1.Text = txtData.Length.ToString();
                DataBaseClass db = new DataBaseClass();
                ListBox1.Items.Clear();
                if(chkNewLogger.Checked)
                {
                  
                for (int j = 0; j < txtData.Length; j++)
                {
                    if (txtData[j] == '&')
                    {
                        count++;
                        try
                        {
                            // An '&' closer to the end than the window length makes Substring
                            // throw. That record is counted as failed and never reaches the list.
                            ListBox1.Items.Add(txtData.Substring(j, 47) + "  ");
                        }
                        catch 
                        {
                            failed++;
                        }
                    }
                }


                SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                connection.Open();
                for (int i = 0; i < ListBox1.Items.Count; i++)
                {
                    // On an exception the loop advances i itself and retries with the next item,
                    // so one bad record skips only itself. When the last item fails, i equals
                    // Count, the indexer throws, and the check below ends the loop.
                    while (true)
                    {
                        try
                        {
                            string date = "";
                            string time = "";
                            string damp = "0";
                            string tempDate = "";
                            string code = "";
                            string code1 = "";
                            string code2 = "";
                            string code3 = "";
                            string code4 = "";
                            string temp1 = "";
                            string temp2 = "";
                            string temp3 = "";
                            string temp4 = "";
                            string[] RE = ListBox1.Items[i].Text.Split('&');
                            string[] DE = ListBox1.Items[i].Text.Split('$');
                            string[] TE = ListBox1.Items[i].Text.Split('!');
                            string[] EE = ListBox1.Items[i].Text.Split('@');
                            string[] FE = ListBox1.Items[i].Text.Split('#');
                            string[] HE = ListBox1.Items[i].Text.Split('^');
                            string[] GE = ListBox1.Items[i].Text.Split('*');
                            // The date is the 10 characters after '$'. If the tenth is '!', the
                            // date was only 9 characters and ran into the time marker. It is
                            // rebuilt as its first 2 characters, then "1", then the next 7, giving
                            // 10 characters without the '!'.
                            tempDate = DE[1].Substring(0, 10);
                            if (tempDate.Substring(9,1)=="!")
                                tempDate = tempDate.Substring(0, 2) + "1" + tempDate.Substring(2, 7);
                            time = TE[1].Substring(0, 5);
                            // The code is the 6 characters after '&'. Each of the four channels
                            // gets its own code with a suffix from -1 to -4.
                            code = RE[1].Substring(0, 6);
                            code1 = RE[1].Substring(0, 6) + "-1";
                            code2 = RE[1].Substring(0, 6) + "-2";
                            code3 = RE[1].Substring(0, 6) + "-3";
                            code4 = RE[1].Substring(0, 6) + "-4";
                            temp1 = EE[1].Substring(0, 5);
                            temp2 = FE[1].Substring(0, 5);
                            temp3 = HE[1].Substring(0, 5);
                            temp4 = GE[1].Substring(0, 5);
                            // Convert.ToDateTime parses with the server's current culture.
                            // LocalDate keeps the raw device date, while Date gets the Persian
                            // form after DateToString adjusts it.
                            date = MiladiToShamsi(Convert.ToDateTime(tempDate));
                            db.DateToString(ref date);

                            //validateCode
                            if (!System.Text.RegularExpressions.Regex.IsMatch(code, "^[a-zA-Z0-9_]+$"))
                            {
                                // An invalid code inherits the previous record's code, and so do
                                // its channel suffixes.
                                code = lastCode;
                                code1 = code + "-1";
                                code2 = code + "-2";
                                code3 = code + "-3";
                                code4 = code + "-4";
                            }
                            lastCode = code;
                            //validate temp damp
                            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^-?\d+(?:\.\d+)?");

                            System.Text.RegularExpressions.Match match1 = rx.Match(temp1);
                            System.Text.RegularExpressions.Match match2 = rx.Match(temp2);
                            System.Text.RegularExpressions.Match match3 = rx.Match(temp3);
                            System.Text.RegularExpressions.Match match4 = rx.Match(temp4);
                            temp1 = match1.ToString();
                            temp2 = match2.ToString();
                            temp3 = match3.ToString();
                            temp4 = match4.ToString();

                            // Replaces the last minute digit with 0, so "14:37" becomes "14:30".
                            // Together with the check below, only the first reading in each
                            // 10-minute slot is stored.
                            if (chkTimeFormat.Checked)
                                time = time.Substring(0, 4) + "0";

                            // olddate and oldtime change only when a record is inserted. A record
                            // is stored when its date differs from the last stored one, or the
                            // date matches and the time differs. A repeat of the last stored
                            // timestamp is dropped.
                            if (oldtime != time && olddate == tempDate)
                            {

                                olddate = tempDate;
                                oldtime = time;
                                InsertLog(connection, tempDate, date, time, code1, temp1, damp);
                                InsertLog(connection, tempDate, date, time, code2, temp2, damp);
                                InsertLog(connection, tempDate, date, time, code3, temp3, damp);
                                InsertLog(connection, tempDate, date, time, code4, temp4, damp);



                            }

                            else if (olddate != tempDate)
                            {

                                olddate = tempDate;
                                oldtime = time;
                                InsertLog(connection, tempDate, date, time, code1, temp1, damp);
                                InsertLog(connection, tempDate, date, time, code2, temp2, damp);
                                InsertLog(connection, tempDate, date, time, code3, temp3, damp);
                                InsertLog(connection, tempDate, date, time, code4, temp4, damp);

                            }
                            break;
                        }
                        catch 
                        {
                            if (i != ListBox1.Items.Count)
                            {
                                failed++;
                                i++;
                                continue;
                            }
                            break;
                        }
                    }
                }
                connection.Close();
                }
                else
                {
                    // Older-logger format: one code with no channel suffix, a 6-character
                    // temperature after '@', and a 7-character humidity after '#'.
                    for (int j = 0; j < txtData.Length; j++)
                    {
                        if (txtData[j] == '&')
                        {
                            count++;
                            try
                            {
                                ListBox1.Items.Add(txtData.Substring(j, 40) + "  ");
                            }
                            catch 
                            {
                                failed++;
                            }
                        }
                    }


                    SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                    connection.Open();
                    for (int i = 0; i < ListBox1.Items.Count; i++)
                    {
                        while (true)
                        {
                            try
                            {
                                string date = "";
                                string time = "";
                                string tempDate = "";
                                string code = "";
                                string tempTemp = "";
                                string tempDamp = "";
                                string[] RE = ListBox1.Items[i].Text.Split('&');
                                string[] DE = ListBox1.Items[i].Text.Split('$');
                                string[] TE = ListBox1.Items[i].Text.Split('!');
                                string[] EE = ListBox1.Items[i].Text.Split('@');
                                string[] FE = ListBox1.Items[i].Text.Split('#');

                                tempDate = DE[1].Substring(0, 10);
                                if (tempDate.Substring(9, 1) == "!")
                                    tempDate = tempDate.Substring(0, 2) + "1" + tempDate.Substring(2, 7);
                                time = TE[1].Substring(0, 5);
                                code = RE[1].Substring(0, 6);
                                tempTemp = EE[1].Substring(0, 6);
                                tempDamp = FE[1].Substring(0, 7);
                                date = MiladiToShamsi(Convert.ToDateTime(tempDate));
                                db.DateToString(ref date);

                                //validateCode
                                if (!System.Text.RegularExpressions.Regex.IsMatch(code, "^[a-zA-Z0-9_]+$"))
                                    code = lastCode;

                                lastCode = code;


                                //validate temp damp
                                System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^-?\d+(?:\.\d+)?");

                                System.Text.RegularExpressions.Match tempMatch = rx.Match(tempTemp);
                                System.Text.RegularExpressions.Match dampMatch = rx.Match(tempDamp);

                                tempTemp = tempMatch.ToString();
                                tempDamp = dampMatch.ToString();

                                if (chkTimeFormat.Checked)
                                    time = time.Substring(0, 4) + "0";

                                if (oldtime != time && olddate == tempDate)
                                {

                                    olddate = tempDate;
                                    oldtime = time;
                                    InsertLog(connection, tempDate, date, time, code, tempTemp, tempDamp);



                                }

                                else if (olddate != tempDate)
                                {

                                    olddate = tempDate;
                                    oldtime = time;
                                    InsertLog(connection, tempDate, date, time, code, tempTemp, tempDamp);

                                }
                                break;
                            }
                            catch 
                            {
                                if (i != ListBox1.Items.Count)
                                {
                                    failed++;
                                    i++;
                                    continue;
                                }
                                break;
                            }
                        }
                    }
                    connection.Close();
                
                }
                // The source file is deleted only when no record failed and the data did not come
                // from an upload. Any failure keeps it so it can be imported again.
                Label1.Text = path + " &nbsp; > &nbsp; اطلاعات کارت حافظه به سرور انتقال پیدا کرد";
                if (failed > 0)
                    Label1.Text += " &nbsp; (" + failed + " رکورد ثبت نشد و فایل حذف نشد)";
                else if (!RadioButton3.Checked)
                    File.Delete(path);
            }
            catch 
            {
                // Any error outside the per-record handling lands here, including a failed
                // connection open. Rows already inserted before the error are kept.
                Label1.Text = "اطلاعات دریافت نشد. لطفا مسیر درست را انتخاب کنید";
            }
        }
    }
}
