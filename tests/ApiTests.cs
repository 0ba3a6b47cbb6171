/*
 * Checks ApiHelper's calls against a service that answers with fixed data. It covers sign-in,
 * restoring a user, request signing, the notebook tree, page listings filtered per application,
 * search, entry download and upload, and the region list. Each test first signs in through
 * Stub.SignIn, which returns user u100. Failures from the service arrive as WebException and are
 * read through StatusOf.
 */
using CynoNo.Base;
using CynoNo.Domain.Enums;
using CynoNo.Domain.Xml;
using CynoNo.Helpers;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace CynoNo.Tests
{
    public class ApiTests
    {
        private static HttpStatusCode StatusOf(WebException ex)
        {
            // Assumes the exception carries an HTTP response; a connection failure without one
            // would throw here instead.
            return ((HttpWebResponse)ex.Response).StatusCode;
        }

        [Fact]
        public void Login_ByLoginOrEmail_AndWrongPasswordGivesNull()
        {
            UserInfo user = Stub.SignIn();
            Assert.Equal("u100", user.Id);
            Assert.Equal("Alice Archer", user.FullName);
            Assert.Equal(new[] { "Projects", "Archive" }, user.Notebooks.Select(n => n.Name));
            Assert.Equal(new[] { true, false }, user.Notebooks.Select(n => n.IsDefault));

            // The e-mail is matched without regard to case.
            Assert.Equal("u100", ApiHelper.Login(Stub.Server, "ALICE@example.com", "alice-secret").Id);
            // A wrong password gives null, not an exception.
            Assert.Null(ApiHelper.Login(Stub.Server, "alice", "bob-secret"));
        }

        [Fact]
        public void CheckUserId_RestoresStoredUser_UnknownOrEmptyGivesNull()
        {
            Assert.Equal("Bob Baker", ApiHelper.CheckUserId("u200").FullName);
            Assert.Equal("nb3", ApiHelper.CheckUserId("u200").Notebooks.Single().Id);
            Assert.Null(ApiHelper.CheckUserId("u999"));
            // An empty id, like an unknown one, gives null.
            Assert.Null(ApiHelper.CheckUserId(string.Empty));
        }

        [Fact]
        public void Requests_AreSignedOnTheServiceClock_OnlyAfterTheSync()
        {
            Stub.SignIn();
            // Zeroing the clock difference makes requests sign with the local clock, which the
            // service refuses with 401. Signing in again restores the difference, in line with
            // BaseApi's note that ApiHelper syncs the clocks before sign-in.
            BaseApi._localEpochDifference = 0;
            var ex = Assert.Throws<WebException>(() => ApiHelper.GetTreeNodes("u100", "nb1", ""));
            Assert.Equal(HttpStatusCode.Unauthorized, StatusOf(ex));

            Stub.SignIn();
            Assert.Equal(2, ApiHelper.GetTreeNodes("u100", "nb1", "").Count);
        }

        [Fact]
        public void TreeLevels_FoldersGetAPlaceholderChild_AndGetNodeReadsTheNode()
        {
            Stub.SignIn();
            var top = ApiHelper.GetTreeNodes("u100", "nb1", "");
            Assert.Equal(new[] { "Reports", "Team" }, top.Select(n => n.Text));
            Assert.All(top, n => Assert.Equal("Folder", n.ImageKey));
            // Every folder carries exactly one child, the placeholder the test name refers to,
            // while the pages below have none.
            Assert.All(top, n => Assert.Single(n.Nodes.Cast<TreeNode>()));

            var pages = ApiHelper.GetTreeNodes("u100", "nb1", "t10");
            Assert.Equal(new[] { "t11", "t12" }, pages.Select(n => ((LevelNode)n.Tag).TreeId));
            Assert.All(pages, n => Assert.Equal("Page", n.SelectedImageKey));
            Assert.All(pages, n => Assert.Empty(n.Nodes));

            LevelNode node = ApiHelper.GetNode("u100", "t11", "nb1");
            Assert.Equal("Quarterly", node.DisplayText);
            Assert.True(node.IsPage);
            // The notebook id can be left out. t14 is a folder, so IsPage is false.
            Assert.False(ApiHelper.GetNode("u100", "t14").IsPage);
            Assert.Equal(HttpStatusCode.NotFound, StatusOf(Assert.Throws<WebException>(() => ApiHelper.GetNode("u100", "t31"))));
        }

        [Fact]
        public void PageEntries_AreFilteredByTheApplicationsFileTypes()
        {
            Stub.SignIn();
            var word = ApiHelper.GetListItems("u100", "t11", "nb1", ApplicationTypes.Word2010, "/Reports/Quarterly", "Projects");
            // Word takes both .docx and .doc, and each item's ImageKey is its extension.
            Assert.Equal(new[] { "Budget 2026.docx", "Budget 2025.doc" }, word.Select(i => i.Text));
            Assert.Equal(new[] { ".docx", ".doc" }, word.Select(i => i.ImageKey));
            // The columns are the file name, the path passed in, then the notebook name.
            Assert.Equal(new[] { "Budget 2025.doc", "/Reports/Quarterly", "Projects" }, word[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Entry readOnly = (Entry)word[1].Tag;
            Assert.True(readOnly.UserAccess.CanRead);
            Assert.False(readOnly.UserAccess.CanWrite);

            var excel = ApiHelper.GetListItems("u100", "t11", "nb1", ApplicationTypes.Excel2007, "", "");
            // Excel also takes .csv.
            Assert.Equal(new[] { "Figures.xlsx", "Figures old.xls", "Export.csv" }, excel.Select(i => i.Text));
            var powerPoint = ApiHelper.GetListItems("u100", "t12", "nb1", ApplicationTypes.PowerPoint2010, "", "");
            Assert.Equal(new[] { "Kick-off.pptx", "Review.ppt" }, powerPoint.Select(i => i.Text));
            // None applies no filter, giving six entries: more than the two Word and three Excel
            // ones.
            Assert.Equal(6, ApiHelper.GetListItems("u100", "t11", "nb1", ApplicationTypes.None, "", "").Count);
        }

        [Fact]
        public void Search_FindsTheUsersEntries_StripsSchemes_AndNoMatchGivesEmptyList()
        {
            UserInfo user = Stub.SignIn();
            var found = ApiHelper.GetSearchItems(user.Id, "budget", ApplicationTypes.Word2007, user);
            Assert.Equal(new[] { "Budget 2026.docx", "Budget 2025.doc", "Budget 2019.docx" }, found.Select(i => i.Text));
            // After the name come the entry's own path and notebook, here Archive, rather than
            // values passed in as with a listing.
            Assert.Equal(new[] { "Old/2019", "Archive" }, found[2].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text));

            // The scheme is stripped from the term, and the trailing notebook id limits the search
            // to nb2.
            Assert.Equal(new[] { "Budget 2019.docx" }, ApiHelper.GetSearchItems(user.Id, "https://budget", ApplicationTypes.Word2010, user, "nb2").Select(i => i.Text));
            Assert.Equal(new[] { "Figures.xlsx", "Figures old.xls" }, ApiHelper.GetSearchItems(user.Id, "figures", ApplicationTypes.Excel2010, user).Select(i => i.Text));
            // No match gives an empty list rather than null.
            Assert.Empty(ApiHelper.GetSearchItems(user.Id, "budget", ApplicationTypes.PowerPoint2007, user));
        }

        [Fact]
        public void Entry_InfoAttachmentAndThumbnail()
        {
            Stub.SignIn();
            Entry entry = ApiHelper.GetEntryInfo("u100", "e3");
            Assert.Equal("Figures.xlsx", entry.AttachFileName);
            Assert.Equal(2, entry.Version);
            // TreePathIds joins the ids from the top level down to the entry's page with slashes.
            Assert.Equal("t10/t11", entry.TreePathIds);
            Assert.Equal("Q1;Q2;Q3;Q4", Encoding.UTF8.GetString(ApiHelper.GetEntryAttachment("u100", "e3").ToArray()));
            // The thumbnail starts with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, ApiHelper.GetEntryThumb("u100", "e3").ToArray().Take(4));
            Assert.Equal(HttpStatusCode.NotFound, StatusOf(Assert.Throws<WebException>(() => ApiHelper.GetEntryInfo("u100", "e11"))));
        }

        [Fact]
        public void Attachment_AddThenUpdateRaisesVersion_ReadOnlyEntryRefusesUpdate()
        {
            Stub.SignIn();
            byte[] bytes = Encoding.UTF8.GetBytes("minutes");
            Entry added = ApiHelper.AddAttachment("u100", "Minutes.docx", "t15", "nb1", bytes);
            Assert.Equal(1, added.Version);
            // TreePath is built from names and has no leading slash, unlike the path Program
            // builds.
            Assert.Equal("Team/Minutes/2026", added.TreePath);
            Assert.True(added.UserAccess.CanWrite);

            // Updating renames the attachment, replaces its content and raises the version from 1
            // to 2.
            Entry updated = ApiHelper.UpdateAttachment("u100", "Minutes v2.docx", added.EId, Encoding.UTF8.GetBytes("minutes, v2"));
            Assert.Equal(2, updated.Version);
            Assert.Equal("Minutes v2.docx", updated.AttachFileName);
            Assert.Equal("minutes, v2", Encoding.UTF8.GetString(ApiHelper.GetEntryAttachment("u100", added.EId).ToArray()));

            // e2 is the entry listed earlier as readable but not writable, so the service answers
            // 403.
            var ex = Assert.Throws<WebException>(() => ApiHelper.UpdateAttachment("u100", "Budget 2025.doc", "e2", bytes));
            Assert.Equal(HttpStatusCode.Forbidden, StatusOf(ex));
        }

        [Fact]
        public void RegionList_ComesFromTheSetServer_FilteredToTheKnownRegion()
        {
            Stub.SignIn();
            // Exactly one region is expected from the set server's list.
            LAServerInfo region = Assert.Single(ApiHelper.GetServerInfoList());
            Assert.Equal("https://notebook.example", region.ServerURL);
            Assert.Equal("FentaVik Europe", region.ServierDescription);
        }
    }
}
