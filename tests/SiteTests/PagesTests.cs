using System.IO;
using System.Linq;
using Xunit;

public class PagesTests
{
    // Every page of the site compiles and answers: its markup, a redirect to the login, or a data error; never a compilation error.
    [Fact]
    public void EveryPageCompilesAndAnswers()
    {
        var site = new Site();
        var pages = Directory.GetFiles(Site.Run + "/site", "*.aspx", SearchOption.AllDirectories)
            .Select(p => Path.GetRelativePath(Site.Run + "/site", p).Replace('\\', '/')).ToList();
        // Fails when FFZX_RUN points nowhere, instead of passing with no pages.
        Assert.True(pages.Count > 30, "pages: " + pages.Count);
        foreach (var page in pages)
        {
            var res = site.GetResponse(page);
            string body = res.Content.ReadAsStringAsync().Result;
            // Only compilation and parser errors fail a page; the message keeps at most 2000
            // characters of the body.
            Assert.False(body.Contains("Compilation Error") || body.Contains("Parser Error"), page + ": " + body.Substring(0, System.Math.Min(body.Length, 2000)));
        }
    }
}
