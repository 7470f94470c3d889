using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

// The running site (FFZX_URL) and its databases, as a user and an operator reach them.
public class Site
{
    public static readonly string Url = Environment.GetEnvironmentVariable("FFZX_URL") ?? "http://127.0.0.1:8080/";
    public static readonly string Run = Environment.GetEnvironmentVariable("FFZX_RUN") ?? "";
    public readonly HttpClient Http;

    public Site(string url = null)
    {
        // Each Site has its own cookies, so its own session. Redirects are followed, so a
        // response's RequestUri is the page finally reached.
        Http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(url ?? Url), Timeout = TimeSpan.FromMinutes(5) };
    }

    public string Get(string path) => Http.GetStringAsync(path).Result;

    public HttpResponseMessage GetResponse(string path) => Http.GetAsync(path).Result;

    // Posts a Web Forms page back: its hidden fields, then the given fields.
    public string PostBack(string path, Dictionary<string, string> fields, string page = null)
    {
        page = page ?? Get(path);
        var form = new Dictionary<string, string>();
        // Only hidden inputs written with attributes in exactly this order (type, name, id, value)
        // are carried over.
        foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        // The given fields replace hidden ones of the same name.
        foreach (var f in fields) form[f.Key] = f.Value;
        return Http.PostAsync(path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    // Logs in through index.aspx; the first login of a fresh install starts the trial, which rewrites
    // Web.config and restarts the application once: then the session is gone and the login is repeated.
    public string Login(string usersfh, string pass, int usersf)
    {
        string page = "";
        // At most three tries; stops at once on the main frame or an error message.
        for (int i = 0; i < 3; i++)
        {
            page = PostBack("index.aspx", new Dictionary<string, string> { ["txt_usersfh"] = usersfh, ["txt_userpass"] = pass, ["radl_usersf"] = usersf.ToString(), ["btn_login"] = "登录" });
            if (page.Contains("mainiframe")) return page;
            if (page.Contains("错误")) return page;
        }
        return page;
    }

    /// <summary>
    /// -N -B gives rows without a header, columns split by tabs; double quotes are escaped so the
    /// SQL stays one shell argument.
    /// </summary>
    public static string Sql(string sql, string db = "ffzxdata") => Shell("mariadb", $"-uroot -N -B {db} -e \"{sql.Replace("\"", "\\\"")}\"");

    public static string SysSql(string sql) => Lite(Run + "/site/App_Data/ffsys.mdb", sql);

    // the repository's root, where run/start and site/ are
    public static string Top()
    {
        string top = AppContext.BaseDirectory;
        while (!System.IO.File.Exists(System.IO.Path.Combine(top, "ffzxdata.csproj"))) top = System.IO.Path.GetDirectoryName(top.TrimEnd('/'));
        return top;
    }

    // an .mdb file here is an SQLite file: read and write it as the Jet stand-in stores it
    public static string Lite(string file, string sql)
    {
        var psi = new ProcessStartInfo("sqlite3") { RedirectStandardOutput = true, RedirectStandardError = true };
        // ArgumentList passes the SQL unquoted; .timeout waits up to 5 s while another process
        // holds the file.
        foreach (var a in new[] { "-cmd", ".timeout 5000", file, sql }) psi.ArgumentList.Add(a);
        var p = Process.Start(psi);
        string o = p.StandardOutput.ReadToEnd(), e = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new Exception("sqlite3: " + e);
        return o.Trim();
    }

    public static string Shell(string file, string args)
    {
        var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true });
        string o = p.StandardOutput.ReadToEnd(), e = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new Exception(file + ": " + e);
        return o.Trim();
    }
}
