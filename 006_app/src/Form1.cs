/*
 * Runs as a hidden form that keeps rotating backup copies of the application folder's .mdb files
 * and fires scheduled updates to cs_cs. On load it does one backup pass, then reads cs_timer into
 * the shared dt field and arms the start and end timers for each row. It then starts an hourly
 * timer that repeats the backup pass. A pass reads the target folder and last copy date from
 * cs_system and does nothing more when that date already equals today, so at most one rotation
 * happens per day. Timer_Tick depends on dt staying as loaded, because each timer's Tag holds a
 * row index into it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Data.OleDb;

namespace WindowsFormsApplication1
{
    public class Form1 : Form
    {
        protected string msgstr;
        protected OleDbDataAdapter da;
        protected DataTable dt, dt1;
        protected OleDbDataReader dr, dr0, dr1, dr2;
        protected Object obj;
        protected Boolean timeryn=false;
        private System.ComponentModel.IContainer components = null;
        public Form1()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(285, 178);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The form only hosts timers, so it hides itself and drops its taskbar button.
            this.Hide();
            ShowInTaskbar = false;
            // Runs a backup pass at once instead of waiting an hour for the first tick; the
            // handler ignores its sender and args, so nulls are fine.
            datacopy_Tick(null, null);
            Timer_cs();
            // 3600 seconds becomes an interval of 3,600,000 ms in Timer_copy.
            Timer_copy(3600);
        }
        private void Timer_copy(int period)
        {
            Timer timer = new Timer();
            timer.Interval = period * 1000;
            timer.Enabled = true;
            timer.Tick += new EventHandler(datacopy_Tick);
        }
        private void datacopy_Tick(object sender, EventArgs e)
        { 
            string source, target, Fdatenow, fname, fnamesource,fnamesourcenew,fnametarget;
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|\\ffzxdata.mdb");
            conn.Open();
            OleDbCommand cmd = new OleDbCommand("select top 1 copypath,copydate from cs_system", conn);
            // Read is called without checking its result, so cs_system needs at least one row.
            OleDbDataReader dr = cmd.ExecuteReader(); dr.Read();
            target = dr[0].ToString();
            string copydate = dr[1].ToString();
            dr.Close();
            // copydate is compared as text, so the stored value must use this same yyyy-MM-dd form
            // for the same-day skip to match.
            Fdatenow = DateTime.Now.ToString("yyyy-MM-dd");
            // The target folder is created even when no copy is due.
            if (!Directory.Exists(target)) Directory.CreateDirectory(target);            
            if (copydate!=Fdatenow)
            {
                source = AppDomain.CurrentDomain.BaseDirectory;                
                DirectoryInfo dinf = new DirectoryInfo(source);
                FileInfo[] finf=dinf.GetFiles();
                // Each file rotates oldest generation first, so each copy is taken before it is
                // overwritten: yeark01 from month01 on 1 January, month01 from week01 on day 1,
                // week01 from day02 on Monday, day02 from day01, and finally day01 from the live
                // file. For example, on a Monday data(day02).mdb is copied to data(week01).mdb
                // before data(day01).mdb replaces it.
                foreach (FileInfo f in finf)
                {
                    // The comparison is case-sensitive, so a file ending in ".MDB" is not copied.
                    if (f.Extension == ".mdb")
                    {
                        fnamesource = f.FullName;
                        fname = f.Name;
                        if (DateTime.Now.Month == 1 && DateTime.Now.Day == 1)
                        {
                            fnamesourcenew = fname.Replace(".mdb", "(month01).mdb");
                            fnamesourcenew = target + "\\" + fnamesourcenew;
                            fnametarget = fname.Replace(".mdb", "(yeark01).mdb");
                            fnametarget = target + "\\" + fnametarget;
                            if (File.Exists(fnamesourcenew))
                            {
                                File.Copy(fnamesourcenew, fnametarget, true);
                            }
                        }
                        if (DateTime.Now.Day == 1)
                        {
                            fnamesourcenew = fname.Replace(".mdb", "(week01).mdb");
                            fnamesourcenew = target + "\\" + fnamesourcenew;
                            fnametarget = fname.Replace(".mdb", "(month01).mdb");
                            fnametarget = target + "\\" + fnametarget;
                            if (File.Exists(fnamesourcenew))
                            {
                                File.Copy(fnamesourcenew, fnametarget, true);
                            }
                        }
                        // DayOfWeek numbers Sunday as 0, so 1 means Monday.
                        if (Convert.ToInt16(DateTime.Now.DayOfWeek) == 1)
                        {
                            fnamesourcenew = fname.Replace(".mdb", "(day02).mdb");
                            fnamesourcenew = target + "\\" + fnamesourcenew;
                            fnametarget = fname.Replace(".mdb", "(week01).mdb");
                            fnametarget = target + "\\" + fnametarget;
                            if (File.Exists(fnamesourcenew))
                            {
                                File.Copy(fnamesourcenew, fnametarget, true);
                            }
                        }
                        fnamesourcenew = fname.Replace(".mdb", "(day01).mdb");
                        fnamesourcenew = target + "\\" + fnamesourcenew;
                        fnametarget = fname.Replace(".mdb", "(day02).mdb");
                        fnametarget = target + "\\" + fnametarget;
                        if (File.Exists(fnamesourcenew))
                        {
                            File.Copy(fnamesourcenew, fnametarget, true);
                        }


                        fnametarget = fname.Replace(".mdb", "(day01).mdb");
                        fnametarget = target + "\\" + fnametarget;
                        if (File.Exists(fnamesource))
                        {
                            File.Copy(fnamesource, fnametarget, true);
                        }
                    }
                }   
            
            
                // The date is written only after every copy succeeds, so an exception partway
                // through leaves it unchanged and the next hourly tick retries the whole rotation.
                runsql("update cs_system set copydate='"+Fdatenow+"'",conn);
            }
            conn.Dispose();
        }
        /// <summary>
        /// Loads every cs_timer row into dt. For each row whose yn is true, it creates up to two
        /// one-shot timers: tm[n,0], tagged "n_2", for stdate, and tm[n,1], tagged "n_3", for
        /// stdate plus period minutes. A moment already in the past gets no timer, so after a
        /// restart it is never fired.
        /// </summary>
        private void Timer_cs()
        {
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|\\ffzxdata.mdb");
            conn.Open();
            da = new OleDbDataAdapter("select * from cs_timer", conn);
            dt = new DataTable(); da.Fill(dt);
            conn.Dispose();
            int i = dt.Rows.Count;
            Timer[,] tm = new Timer[i,2];
            for (int n = 0; n < i; n++)
            {
                if ((bool)dt.Rows[n]["yn"] == false) { continue; }//不允许

                DateTime Fstarttime = Convert.ToDateTime(dt.Rows[n]["stdate"]);
                double diff1 = (Fstarttime - DateTime.Now).TotalSeconds;
                if (diff1 > 0)
                {
                    tm[n, 0]= new Timer();
                    // Timer_Tick splits the Tag at '_' into the row index and the csjd value it
                    // writes.
                    tm[n,0].Tag=n + "_2";
                    tm[n, 0].Interval = Convert.ToInt32(Math.Min(diff1 * 1000, int.MaxValue));//超过24.8天的，到时再定一次
                    tm[n, 0].Enabled = true;
                    tm[n, 0].Tick += new EventHandler(Timer_Tick);
                    msgstr = msgstr + "剩余开始时间" + n + ":" + diff1 + "\n";
                }
                if (dt.Rows[n]["period"] != DBNull.Value)
                { 
                    // Convert.ToInt16 throws above 32767, which limits the period in minutes; for
                    // example, stdate 08:00 with period 90 gives an end time of 09:30.
                    double period = Convert.ToInt16(dt.Rows[n]["period"]);
                    DateTime Fendtime = Fstarttime.AddMinutes(period);
                    double diff = (Fendtime - DateTime.Now).TotalSeconds;
                    if (diff > 0)
                    {
                        tm[n,1]=new Timer();
                        tm[n,1].Tag = n + "_3";
                        tm[n, 1].Interval = Convert.ToInt32(Math.Min(diff * 1000, int.MaxValue));
                        tm[n, 1].Enabled = true;
                        tm[n, 1].Tick += new EventHandler(Timer_Tick);
                        msgstr = msgstr + "剩余结束时间" + n + ":" + diff + "\n";
                    }
                }                           
            }
        }
        private void Timer_Tick(object sender,EventArgs e)
        {
            ((Timer)sender).Stop();
            string tag=((Timer)sender).Tag.ToString();
            int n = int.Parse(tag.Split('_')[0]);
            int csjd = int.Parse(tag.Split('_')[1]);
            // The due time is rebuilt from dt instead of trusting the Interval: csjd 2 uses
            // stdate, and 3 adds period. A timer clamped at about 24.8 days for an event 30 days
            // away finds due still ahead and is re-armed for the rest of the wait plus 1 ms.
            DateTime due = Convert.ToDateTime(dt.Rows[n]["stdate"]).AddMinutes(csjd == 2 ? 0 : Convert.ToInt16(dt.Rows[n]["period"]));
            if (due > DateTime.Now)//还没到时间: 再定时
            {
                ((Timer)sender).Interval = Convert.ToInt32(Math.Min((due - DateTime.Now).TotalMilliseconds + 1, int.MaxValue));
                ((Timer)sender).Start();
                return;
            }
            string xmbm = dt.Rows[n]["xmbm"].ToString();
            OleDbConnection conn2 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|\\ffzxdata.mdb");
            conn2.Open();
            // The same update runs three times, one second apart, so the stored now() ends about
            // two seconds after the first write, and the handler holds the UI thread for about
            // three seconds.
            for (int s = 0; s < 3; s++)
            {
                // csjd 2 sets bdate and 3 sets edate; csjd itself is also stored. The row is
                // matched by bm through the positional parameter.
                OleDbCommand cmd = new OleDbCommand("update cs_cs set " + (csjd == 2 ? "bdate" : "edate") + "=now(),csjd=" + csjd + " where bm=?", conn2);
                cmd.Parameters.AddWithValue("?", xmbm);
                cmd.ExecuteNonQuery();
                System.Threading.Thread.Sleep(1000);
            }
            // The timer stays stopped, so each event fires once per program run.
            conn2.Dispose();
        }
        /// <summary>
        /// Runs the statement on the caller's already open connection and returns the number of
        /// rows affected.
        /// </summary>
        public int runsql(string sql, OleDbConnection con)
        {
            OleDbCommand cmd = new OleDbCommand(sql, con);
            return cmd.ExecuteNonQuery();
        }
    }
}
