/*
 * Keeps an online-session count in application state, applies a session timeout read from
 * cs_system, and starts three recurring timers when the application starts. Application_Start
 * stores the site root path in Application["serverpath"], which every timer handler later reads.
 * One timer calls ff_Timer_cs every 30 seconds, another prunes cs_online hourly, and the third
 * calls ff_datacopy hourly. Each handler catches any exception and passes a fixed tag to writelog.
 * Every use of MyClass builds a new DbClass instance.
 */
using System;
using System.Web;
using System.Timers;

namespace ASP
{
    public class global_asax : HttpApplication
    {
        DbClass MyClass => new DbClass();

        private void Application_Start(object sender, EventArgs e)
        {
            Application.Lock();
            // The count must be initialised here, because Session_Start and Session_End cast it to
            // int.
            Application["count"] = 0; // 在线人数
            Application["serverpath"] = Server.MapPath("~");

            Application.UnLock();

            //计时器开始
            runtimer();
        }

        private void Application_End(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only the most recent unhandled error is kept, because each one overwrites the last.
        /// </summary>
        private void Application_Error(object sender, EventArgs e)
        {
            // 在出现未处理的错误时运行的代码
            Application["error"] = Server.GetLastError();
        }

        private void Session_Start(object sender, EventArgs e)
        {
            // 在新会话启动时运行的代码

            Application.Lock();
            //检测会话多久超时
            int i = 0;
            // contype 1 selects the TOP 1 form of the query, and any other value selects LIMIT 0,
            // 1. If the query fails, the exception is swallowed and i stays 0.
            try { i = MyClass.getid(MyClass.contype == 1 ? "select top 1 Timeout from cs_system" : "select Timeout from cs_system limit 0, 1", null); }
            catch { }
            // A zero or negative result leaves the default session timeout in place.
            if (i > 0) { Session.Timeout = i; }

            Application["count"] = (int)Application["count"] + 1;//在线人数加1
            Session["recount"] = 0;
            Session["Ajaxsend"] = 0;
            Session["ip"] = Request.ServerVariables["REMOTE_ADDR"];
            Application.UnLock();


        }

        private void Session_End(object sender, EventArgs e)
        {
            Application.Lock();
            Session.Abandon();
            // The decrement runs under the same lock as the increment in Session_Start, so
            // concurrent updates cannot lose a change.
            Application["count"] = (int)Application["count"] - 1;
            Application.UnLock();
        }

        #region "运行计时器"
        //启动计时器
        private void runtimer()
        {
            //定义计时器1，按30秒执行1次
            Timer01(30);


            //定义计时器2，按1小时执行1次
            Timer02(3600);

            //定义计时器3，按1小时执行1次
            Timer03(3600);

        }

        private void Timer01(int period)
        {
            // The interval is given in milliseconds, so a period of 30 becomes 30000 ms and 3600
            // becomes 3600000 ms.
            System.Timers.Timer myTimer = new System.Timers.Timer(period * 1000);
            myTimer.Elapsed += new ElapsedEventHandler(Timer_Tick01);
            myTimer.Enabled = true;
        }

        private void Timer02(int period)
        {
            System.Timers.Timer myTimer = new System.Timers.Timer(period * 1000);
            myTimer.Elapsed += new ElapsedEventHandler(Timer_Tick02);
            myTimer.Enabled = true;
        }

        private void Timer03(int period)
        {
            System.Timers.Timer myTimer = new System.Timers.Timer(period * 1000);
            myTimer.Elapsed += new ElapsedEventHandler(Timer_Tick03);
            myTimer.Enabled = true;
        }

        #region "定时器执行过程"
        /// <summary>
        ///定义计时器1，执行内容
        /// </summary>
        private void Timer_Tick01(object source, ElapsedEventArgs e)
        {
            try
            {
                //执行代码
                MyClass.ff_Timer_cs();



            }
            catch
            {
                MyClass.writelog("Error01", 1, Application["serverpath"].ToString());
            }

        }

        //定义计时器2，执行内容
        private void Timer_Tick02(object source, ElapsedEventArgs e)
        {
            try
            {
                //执行代码
                onlinechk();

            }
            catch
            {
                MyClass.writelog("Error02", 1, Application["serverpath"].ToString());
            }

        }

        //定义计时器3，执行内容
        private void Timer_Tick03(object source, ElapsedEventArgs e)
        {
            try
            {
                //执行代码
                MyClass.ff_datacopy(Application["serverpath"].ToString(), 0);



            }
            catch
            {
                MyClass.writelog("Error03", 1, Application["serverpath"].ToString());
            }

        }



        #endregion

        /// <summary>
        /// 用于在线检测
        /// </summary>
        private void onlinechk()
        {
            Application.Lock();
            // The query deletes rows with a null ip or a positive DateDiff between logindate and
            // now. contype picks the argument form that DateDiff takes.
            MyClass.runsql("delete from cs_online where ip is null or DateDiff(" + (MyClass.contype == 1 ? "'d',logindate,Now()" : "Now(),logindate") + ")>0", null);

            Application.UnLock();
        }
        #endregion



    }
}
