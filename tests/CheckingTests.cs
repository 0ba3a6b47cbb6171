/*
 * Checks the helpers that enable or refuse actions. It covers the read-only check, the open and
 * save guards on buttons, signed-in state from an app context or the stored id, and the
 * open-window check. It also covers the mapping of application types to families, extensions,
 * content types and image keys.
 */
using CynoNo.Domain.Enums;
using CynoNo.Domain.Office;
using CynoNo.Domain.Xml;
using CynoNo.Helpers;
using System.Windows.Forms;
using Xunit;

namespace CynoNo.Tests
{
    public class CheckingTests
    {
        /// <summary>
        /// Builds an entry with id e1 and the given rights.
        /// </summary>
        private static Entry EntryWith(bool canRead, bool canWrite)
        {
            return new Entry { EId = "e1", UserAccess = new UserAccess { CanRead = canRead, CanWrite = canWrite } };
        }

        [Fact]
        public void AccessGuards_FollowTheEntryAndSelection()
        {
            // Read-only means readable but not writable; a null entry is not read-only.
            Assert.True(CheckingHelper.IsReadOnly(EntryWith(true, false)));
            Assert.False(CheckingHelper.IsReadOnly(EntryWith(true, true)));
            Assert.False(CheckingHelper.IsReadOnly(null));
            Assert.True(CheckingHelper.Equals(EntryWith(true, true), "e1"));
            Assert.False(CheckingHelper.Equals(null, "e1"));

            var button = new Button();
            // Any entry, even a read-only one, enables the button; null disables it.
            CheckingHelper.CheckIfCanOpen(EntryWith(true, false), button);
            Assert.True(button.Enabled);
            CheckingHelper.CheckIfCanOpen(null, button);
            Assert.False(button.Enabled);

            var page = new LevelNode { IsPage = true };
            // Saving needs a page node and a non-blank file name. A whitespace name or a non-page
            // node disables the button.
            CheckingHelper.CheckIfCanSave(page, button, "Report.docx");
            Assert.True(button.Enabled);
            CheckingHelper.CheckIfCanSave(page, button, "  ");
            Assert.False(button.Enabled);
            CheckingHelper.CheckIfCanSave(new LevelNode(), button, "Report.docx");
            Assert.False(button.Enabled);
        }

        [Fact]
        public void SignedInState_AndOpenWindows()
        {
            // The stored user id is a shared setting, so it is saved here and put back in finally.
            string userId = ConfigHelper.ConfigUserId;
            try
            {
                ConfigHelper.ConfigUserId = "";
                Assert.False(CheckingHelper.Islogged(new LA_AppContext()));
                // A context user with an Id counts as signed in even when the stored id is empty.
                Assert.True(CheckingHelper.Islogged(new LA_AppContext { UserInfo = new UserInfo { Id = "u100" } }));
                ConfigHelper.ConfigUserId = "u200";
                // A context user without an Id falls back to the stored id.
                Assert.Equal("u200", new LA_AppContext { UserInfo = new UserInfo() }.GetUserId());
            }
            finally
            {
                ConfigHelper.ConfigUserId = userId;
            }

            var application = new Stubs.Office.Application();
            Assert.False(CheckingHelper.IsHaveWindows(application));
            application.Windows.Count = 1;
            Assert.True(CheckingHelper.IsHaveWindows(application));
            // A null application counts as having no windows.
            Assert.False(CheckingHelper.IsHaveWindows(null));
        }

        [Fact]
        public void ApplicationFamilies_AndTheirFileTypes()
        {
            Assert.True(CheckingHelper.IsWord(ApplicationTypes.Word2007));
            Assert.False(CheckingHelper.IsExcel(ApplicationTypes.PowerPoint2010));
            Assert.True(CheckingHelper.Is2010(ApplicationTypes.PowerPoint2010));
            Assert.False(CheckingHelper.Is2007(ApplicationTypes.Excel2010));

            Assert.Equal(".xlsx", FileTypesHelper.GetExtension(ApplicationTypes.Excel2007));
            Assert.Equal(".pptx", FileTypesHelper.GetExtension(ApplicationTypes.PowerPoint2010));
            // None maps to empty strings, not null.
            Assert.Equal("", FileTypesHelper.GetExtension(ApplicationTypes.None));
            Assert.Equal("application/vnd.openxmlformats-officedocument.wordprocessingml.document", FileTypesHelper.GetContentType(ApplicationTypes.Word2007));
            Assert.Equal("", FileTypesHelper.GetContentType(ApplicationTypes.None));
            // Only the last extension counts, and a name without one gives an empty key.
            Assert.Equal(".xlsx", FileTypesHelper.GetFileImageKey("report.v2.xlsx"));
            Assert.Equal("", FileTypesHelper.GetFileImageKey("README"));
            // The low word is 100 (0x64) and the high word is 80 (0x50), so 0x0050 << 16 | 0x0064
            // = 0x00500064.
            Assert.Equal(0x00500064, ListViewItemHelper.MakeLong(100, 80));
        }
    }
}
