/*
 * Drives the library end to end against one server. It sets the server, signs in, browses the
 * default notebook down to a page, and lists, searches and downloads Word documents. It then
 * writes and removes the open document's record and uploads a local file. The user id, notebook id
 * and page tree id found early on are passed to every later call. The exit code is 2 for a wrong
 * argument count, 1 for a failed sign-in and 0 after all steps.
 */
using System;
using System.IO;
using System.Linq;
using CynoNo.Domain.Enums;
using CynoNo.Domain.Office;
using CynoNo.Domain.Xml;
using CynoNo.Helpers;
using CynoNo.Stubs.Office;

namespace CynoNo.Example
{
    /// <summary>
    /// Runs the library's jobs in the order the add-in does: server, sign-in, browsing, download,
    /// the open document's record, and upload.
    /// Usage: CynoNo.Example.exe SERVER LOGIN_OR_EMAIL PASSWORD LOCAL_FILE
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: CynoNo.Example.exe SERVER LOGIN_OR_EMAIL PASSWORD LOCAL_FILE");
                return 2;
            }

            // 1. The server and its regions.
            ConfigHelper.SetServer(args[0]);
            // The server is read back instead of using args[0], because the stored form drops
            // trailing slashes: a trailing "//" is removed.
            string server = ConfigHelper.GetServer();
            Console.WriteLine($"Server: {server}, reachable: {ConfigHelper.CheckServer(server)}");
            foreach (LAServerInfo region in ApiHelper.GetServerInfoList())
            {
                Console.WriteLine($"Region: {region.ServerURL} ({region.ServierDescription})");
            }

            // 2. Sign-in, and the user restored from the stored id.
            UserInfo user = ApiHelper.Login(server, args[1], args[2]);
            // A wrong login or password gives null, not an exception.
            if (user == null)
            {
                Console.WriteLine("Sign-in failed: wrong login, e-mail or password.");
                return 1;
            }
            Console.WriteLine($"Signed in: {user.FullName} <{user.Email}>, id {user.Id}, notebooks: {string.Join(", ", user.Notebooks)}");
            ConfigHelper.ConfigUserId = user.Id;
            ConfigHelper.RememberMe = true;
            // CheckUserId gives null for an unknown or empty id, so the line below reads the name
            // with null-conditional access.
            UserInfo restored = ApiHelper.CheckUserId(ConfigHelper.ConfigUserId);
            Console.WriteLine($"Restored from stored id {ConfigHelper.ConfigUserId}: {restored?.FullName}, remember me: {ConfigHelper.RememberMe}");
            Console.WriteLine($"Signed in per context: {CheckingHelper.Islogged(new LA_AppContext { UserInfo = restored })}");

            // 3. Browse the default notebook down to its first page.
            Notebook notebook = user.Notebooks.First(n => n.IsDefault);
            LevelNode page = null;
            string parentId = string.Empty, path = string.Empty;
            // Each pass lists one level and takes the first page there, or else the first node. It
            // appends that node's name to path and descends through its TreeId. For example, a top
            // level of Reports and Team gives "/Reports"; a level below whose first page is
            // Quarterly then gives "/Reports/Quarterly" and ends the loop. An empty level makes
            // First throw.
            while (page == null)
            {
                // Each tree node carries its LevelNode in Tag.
                var nodes = ApiHelper.GetTreeNodes(user.Id, notebook.Id, parentId).Select(n => (LevelNode)n.Tag).ToList();
                Console.WriteLine($"Level '{path}': {string.Join(", ", nodes.Select(n => n.DisplayText + (n.IsPage ? " (page)" : "")))}");
                LevelNode next = nodes.FirstOrDefault(n => n.IsPage) ?? nodes.First();
                path += "/" + next.DisplayText;
                parentId = next.TreeId;
                if (next.IsPage) page = next;
            }
            LevelNode node = ApiHelper.GetNode(user.Id, page.TreeId, notebook.Id);
            Console.WriteLine($"Node {node.TreeId}: {node.DisplayText}, page: {node.IsPage}");

            // Only the page's Word file types are listed. The path and notebook name passed here
            // fill each item's extra columns.
            var items = ApiHelper.GetListItems(user.Id, page.TreeId, notebook.Id, ApplicationTypes.Word2010, path, notebook.Name);
            Console.WriteLine($"Word documents on {path}: {string.Join(", ", items.Select(i => i.Text))}");
            foreach (string term in new[] { "budget", "no-such-document" })
            {
                var found = ApiHelper.GetSearchItems(user.Id, term, ApplicationTypes.Word2010, user);
                // In search results, SubItems[1] is the entry's path column, which comes after the
                // name.
                Console.WriteLine($"Search '{term}': {found.Count} found {string.Join(", ", found.Select(i => i.Text + " in " + i.SubItems[1].Text))}");
            }

            // 4. The first entry: its details, attachment and thumbnail.
            Entry entry = ApiHelper.GetEntryInfo(user.Id, ((Entry)items.First().Tag).EId);
            Console.WriteLine($"Entry {entry.EId}: {entry.AttachFileName}, version {entry.Version}, updated {entry.UpdatedAt}, read-only: {CheckingHelper.IsReadOnly(entry)}");
            // The file name is joined to the temp folder by plain concatenation, so the folder
            // path is taken to end with a separator.
            string saved = ConfigHelper.TempDocumentsPath + entry.AttachFileName;
            using (MemoryStream attachment = ApiHelper.GetEntryAttachment(user.Id, entry.EId))
            {
                File.WriteAllBytes(saved, attachment.ToArray());
            }
            Console.WriteLine($"Attachment saved to {saved}, {new FileInfo(saved).Length} bytes");
            Console.WriteLine($"Thumbnail: {ApiHelper.GetEntryThumb(user.Id, entry.EId).Length} bytes");

            // 5. The open document's record in its custom XML parts.
            var document = new Document();
            // Adds the record as a custom XML part, or replaces one already present, then reads it
            // back from the document to show the round trip.
            XmlHelper.AddOrUpdateFentaVik(document.CustomXMLParts,
                new FentaVik { BaseUri = server, EId = entry.EId, Version = entry.Version, UpdatedAt = entry.UpdatedAt });
            FentaVik record = XmlHelper.GetFentaVik(document);
            Console.WriteLine($"Document record: eid {record.EId}, version {record.Version}, updated {record.UpdatedAt}, from {record.BaseUri}");
            XmlHelper.RemoveFentaVik(document.CustomXMLParts);
            // After RemoveFentaVik, GetFentaVik is expected to return null.
            Console.WriteLine($"Record after removal: {(XmlHelper.GetFentaVik(document) == null ? "none" : "still there")}");

            // 6. Upload the local file to the page, then update it.
            byte[] bytes = DocumentHelper.ReadAllBytes(args[3]);
            string fileName = Path.GetFileName(args[3]);
            // A new entry starts at version 1. Updating it with the same bytes moves it to version
            // 2, as ApiTests expects.
            Entry added = ApiHelper.AddAttachment(user.Id, fileName, page.TreeId, notebook.Id, bytes);
            Console.WriteLine($"Added {added.AttachFileName} as {added.EId} to {added.TreePath}, version {added.Version}");
            Entry updated = ApiHelper.UpdateAttachment(user.Id, fileName, added.EId, bytes);
            Console.WriteLine($"Updated {updated.EId}: version {updated.Version}, updated {updated.UpdatedAt}");
            return 0;
        }
    }
}
