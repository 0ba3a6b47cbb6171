/*
 * Checks DialogHelper's path comparison and its per-application length limits. It also checks that
 * errors logged through LogHelper reach the error log file together with their inner exception.
 */
using CynoNo.Domain.Enums;
using CynoNo.Helpers;
using System;
using System.IO;
using Xunit;

namespace CynoNo.Tests
{
    public class PathAndLogTests
    {
        [Fact]
        public void Paths_AreComparedWithoutCaseOrTrailingSeparator()
        {
            // Normalising resolves "." and "..", drops a trailing separator and upper-cases the
            // path, so neither case nor form affects equality.
            Assert.Equal("/TMP/DOCS/A.DOCX", DialogHelper.NormalizePath("/tmp/Docs/./A.docx/"));
            Assert.True(DialogHelper.EquatePathNames("/tmp/docs/a.docx", "/TMP/Docs/x/../A.DOCX/"));
            Assert.False(DialogHelper.EquatePathNames("/tmp/docs/a.docx", "/tmp/docs/b.docx"));
            Assert.True(DialogHelper.EquatePathComponent("Report.DOCX", "report.docx"));
            // Component comparison ignores case but not the kind of separator.
            Assert.False(DialogHelper.EquatePathComponent("docs/a", "docs\\a"));
        }

        [Fact]
        public void PathLength_IsLimitedPerApplication()
        {
            // A path of 5 + 237 = 242 characters passes unchanged for Word, and Excel passes 5 +
            // 213 = 218.
            string word = "/tmp/" + new string('w', 237);
            Assert.Equal(word, DialogHelper.OfficePath(word, ApplicationTypes.Word2010));
            string excel = "/tmp/" + new string('x', 213);
            Assert.Equal(excel, DialogHelper.OfficePath(excel, ApplicationTypes.Excel2007));
            DialogHelper.ValidatePathLength("/tmp/short.docx", ApplicationTypes.Word2010);

            Assert.Throws<PathTooLongException>(() => DialogHelper.ValidatePathLength("/tmp/" + new string('a', 255), ApplicationTypes.Word2010));
            // A path of 249 characters in all, 247 of them folder, is still expected to throw.
            Assert.Throws<PathTooLongException>(() => DialogHelper.ValidatePathLength("/tmp/" + new string('d', 242) + "/a", ApplicationTypes.Word2010));
        }

        [Fact]
        public void Errors_AreWrittenToTheLogFile()
        {
            // A fresh GUID ensures text from earlier runs can't satisfy the check.
            string mark = Guid.NewGuid().ToString();
            LogHelper.CurrentLog.WriteError(new InvalidOperationException(mark, new Exception("inner " + mark)));
            // Flushed so that buffered log writes reach the file before it is read.
            NLog.LogManager.Flush();

            string log = File.ReadAllText(ConfigHelper.LogsPath + "ErrorLogFile.txt");
            Assert.Contains(mark, log);
            Assert.Contains("Inner Exception: inner " + mark, log);
        }
    }
}
