/*
 * Registration check for the program. Every load asks DbClass for a machine word and derives a
 * registration word from it. The submit handler compares the five entered code boxes with the
 * first 25 characters of a word derived once more from that registration word. On a match, the
 * registration word is stored in the ff_listxm row whose purview is '000'. Success also sets the
 * session day count to 61.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Management;
using System.Security.Cryptography;

public partial class admin_register : System.Web.UI.Page
{
    protected DbClass MyClass = new DbClass();
    protected string pcword, regword;

    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on every request, postbacks included, so regword is already set when
        // pcword_Click compares the entered code.
        pcword = MyClass.Getpcword();
        regword = MyClass.Getregword(pcword);

        string regword2 = MyClass.Getregword(regword);

    }



    protected void pcword_Click(object sender, EventArgs e)
    {

        string str1 = reg_word0.Text + reg_word1.Text + reg_word2.Text + reg_word3.Text + reg_word4.Text;
        // The five boxes joined must equal exactly those 25 characters. Substring(0, 25) throws if
        // the derived word is shorter than 25 characters.
        if (str1 == MyClass.Getregword(regword).Substring(0, 25))
        {
            // The return of runsql is read as an affected-row count, so zero rows updated is
            // reported as a failure.
            int jg = MyClass.runsql("update ff_listxm set tword='" + regword + "' where purview='000'");
            if (jg > 0)
            {
                lblerror.Text = "注册成功！"; Session["userdays"] = 61; 
            }
            else
            {
                lblerror.Text = "注册失败！";
            }
        }
        else
        {
            lblerror.Text = "注册码错误！";

        }
    }
    protected void re_Click(object sender, EventArgs e)
    {
        lblerror.Text = "";
    }

    /// <summary>
    /// Each loop pass overwrites HDid, so the Model of the last drive enumerated is returned. Any
    /// WMI exception yields "unknow".
    /// </summary>
    private string GetDiskID()
    {
        try
        {
            String HDid = "";
            ManagementClass cimobject = new ManagementClass("Win32_DiskDrive");
            ManagementObjectCollection moc = cimobject.GetInstances();
            foreach (ManagementObject mo in moc)
            {

                HDid = (string)mo.Properties["Model"].Value;
            }
            moc = null;
            cimobject = null;
            return HDid;
        }
        catch
        {
            return "unknow";
        }

    }
    /// <summary>
    /// Like GetDiskID, the last processor enumerated wins. A null ProcessorId throws inside the try
    /// and also ends in "unknow".
    /// </summary>
    private string GetCpuID()
    {
        try
        {
            String cpuID = "";

            ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {
                cpuID = mo.Properties["ProcessorId"].Value.ToString();
            }
            moc = null;
            mc = null;
            return cpuID;
        }
        catch
        {
            return "unknow";
        }

    }


    /// <summary>
    /// The forms authentication helper returns the MD5 digest of the input as uppercase hexadecimal
    /// text.
    /// </summary>
    public string getmd5(string input)

    {

        return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(input, "md5");


    }
}
