using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Selvinex.Common;
using Xunit;

namespace Selvinex.Tests
{
    public class TextReportTests
    {
        [Fact]
        public void ReportRunsOverPagesWithHeadersOnEach()
        {
            var report = new TextReport();
            report.AddHeader("Gripper test report", 0, unchecked((int)0xff000000), true, false);
            report.AddHeader(new TextReportItem("Step"), new TextReportItem("Result", 50));
            for (var i = 1; i <= 120; i++)
                report.AddNext(new TextReportItem("Step " + i), new TextReportItem("passed " + i, 50));

            var pages = Save(report);

            Assert.True(pages.Length > 1);
            for (var p = 0; p < pages.Length; p++)
            {
                var texts = pages[p].Select(i => i.Text).ToList();
                Assert.Equal(new[] { "Gripper test report", "Step", "Result" }, texts.Take(3));
                Assert.Contains(string.Format("{0}/{1}", p + 1, pages.Length), texts);
                // Body rows stay above the bottom rule at y = 50.
                Assert.All(pages[p].Where(i => i.Text.StartsWith("Step ")), i => Assert.True(i.Y > 50));
            }

            var rows = pages.SelectMany(p => p).Where(i => i.Text.StartsWith("Step ")).Select(i => i.Text);
            Assert.Equal(Enumerable.Range(1, 120).Select(i => "Step " + i), rows);
        }

        [Fact]
        public void FirstRowsOpenPagesAndTextIsFittedToTheFont()
        {
            var report = new TextReport();
            report.AddNext("one");
            report.AddNext(new TextReportItem(new string('W', 200)), new TextReportItem("next column", 50));
            report.AddFirst("Gr\u4E2Dfer");

            var pages = Save(report);

            Assert.Equal(2, pages.Length);
            var cut = pages[0][1].Text;
            Assert.EndsWith("W...", cut);
            Assert.InRange(cut.Length, 10, 60);
            Assert.Equal("next column", pages[0][2].Text);
            Assert.Equal("Gr fer", pages[1][0].Text);
        }

        // Saves the report and reads the file back through its cross-reference table: trailer, catalog,
        // page tree, then each page's content streams; gives each page's texts in drawing order.
        private static (string Text, double Y)[][] Save(TextReport report)
        {
            var file = Path.GetTempFileName();
            try
            {
                report.SaveToPdf(file);
                var pdf = File.ReadAllText(file, Encoding.ASCII);
                Assert.StartsWith("%PDF-", pdf);

                var xref = int.Parse(Regex.Match(pdf, @"startxref\s+(\d+)\s+%%EOF\s*$").Groups[1].Value);
                Assert.StartsWith("xref", pdf.Substring(xref));
                var count = int.Parse(Regex.Match(pdf.Substring(xref), @"^xref\s+0 (\d+)").Groups[1].Value);
                var table = pdf.IndexOf("0000000000 65535 f", xref);
                Func<string, string> obj = number =>
                {
                    var n = int.Parse(number);
                    Assert.InRange(n, 1, count - 1);
                    var start = int.Parse(pdf.Substring(table + 20 * n, 10));
                    Assert.StartsWith(n + " 0 obj", pdf.Substring(start));
                    return pdf.Substring(start, pdf.IndexOf("endobj", start) - start);
                };

                var root = obj(Regex.Match(pdf.Substring(xref), @"/Root (\d+) 0 R").Groups[1].Value);
                var tree = obj(Regex.Match(root, @"/Pages (\d+) 0 R").Groups[1].Value);
                var kids = Regex.Matches(Regex.Match(tree, @"/Kids \[([^\]]*)\]").Groups[1].Value, @"(\d+) 0 R").Cast<Match>().ToArray();
                Assert.Equal(kids.Length.ToString(), Regex.Match(tree, @"/Count (\d+)").Groups[1].Value);

                return kids.Select(kid =>
                {
                    var page = obj(kid.Groups[1].Value);
                    var contents = Regex.Matches(Regex.Match(page, @"/Contents \[([^\]]*)\]").Groups[1].Value, @"(\d+) 0 R").Cast<Match>();
                    var streams = string.Concat(contents.Select(c => Regex.Match(obj(c.Groups[1].Value), @"stream\n(.*)\nendstream", RegexOptions.Singleline).Groups[1].Value));
                    return Regex.Matches(streams, @"(\S+) Td \((.*?)\) Tj").Cast<Match>()
                        .Select(m => (m.Groups[2].Value, double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture))).ToArray();
                }).ToArray();
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
