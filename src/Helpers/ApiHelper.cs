/*
 * Calls a remote XML-over-HTTP API and turns its replies into domain objects and WinForms tree and
 * list items. Each public method builds a path with escaped query values and appends the string
 * from BaseApi.CreateAuthenticationSignatureForApiMethod for the named method. It sends the
 * request through GetStreamByRequest, which uses GET, or POST when a body is given. The fully
 * buffered reply is parsed with XDocument. Login, CheckUserId and GetOAuthCredentials first call
 * SyncEpochTime, which writes the shared static BaseApi._localEpochDifference, and only then
 * compute a signature. Most methods take the base address from ConfigHelper.GetServer; the login,
 * OAuth and epoch-time paths take it as an argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;
using CynoNo.Authentication;
using CynoNo.Base;
using CynoNo.Domain.Enums;
using CynoNo.Domain.Xml;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace CynoNo.Helpers
{
	/// <summary>
	/// Holds no state of its own; the only shared value it writes is BaseApi._localEpochDifference,
	/// in SyncEpochTime.
	/// </summary>
	public static class ApiHelper
	{
		/// <summary>
		/// Copies until Read returns 0, using a buffer of ConfigHelper.MemoryBufferMbCount
		/// mebibytes. For example, a value of 2 gives 2 * 1024 * 1024 = 2,097,152 bytes. The output
		/// is left positioned at its end, so the caller must rewind it.
		/// </summary>
		private static void CopyStream(Stream input, MemoryStream output)
		{
			byte[] buffer = new byte[ConfigHelper.MemoryBufferMbCount * 1024 * 1024];
			int len;

			while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, len);
			}
		}

		/// <summary>
		/// Sends one request and buffers the whole reply in memory before closing the connection,
		/// so callers can read or parse it afterwards. A non-null byte array makes the request a
		/// POST carrying those bytes; null makes it a GET.
		/// </summary>
		private static MemoryStream GetStreamByRequest(string requestString, byte[] bytes = null)
		{
			MemoryStream result = new MemoryStream();

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestString);
			if (ConfigHelper.IsUseProxy())
			{
				request.Proxy = ConfigHelper.GetProxy();
			}

			// An empty array still counts as a body, giving a POST with ContentLength 0.
			if (bytes != null)
			{
				request.Method = @"POST";
				request.ContentType = @"application/octet-stream";
				request.ContentLength = bytes.Length;

				// The body has to be fully written and its stream closed before GetResponse is
				// called below.
				using (Stream writeStream = request.GetRequestStream())
				{
					writeStream.Write(bytes, 0, bytes.Length);
				}
			}
			else
			{
				request.Method = @"GET";
			}
			// 30,000 ms, which is 30 seconds, governs the GetResponse call below.
			request.Timeout = 30000;

			WebResponse response = null;
			Stream responseStream = null;

			try
			{
				// HttpWebRequest throws WebException for error statuses. Here it propagates, and
				// Login, CheckUserId and GetSearchItems inspect it.
				response = request.GetResponse();

				responseStream = response.GetResponseStream();
				if (responseStream != null)
				{
					CopyStream(responseStream, result);
					// Rewinds the stream so XDocument.Load and stream consumers read from the
					// first byte.
					result.Position = 0;
				}

				return result;
			}
			finally
			{
				// Runs on both success and exception, so the connection is released even when
				// copying fails.
				if (responseStream != null)
				{
					responseStream.Close();
				}

				if (response != null)
				{
					response.Close();
				}
			}
		}

		/// <summary>
		/// Combines the request and the parse. A reply that is empty or not XML makes
		/// XDocument.Load throw rather than return null.
		/// </summary>
		private static XDocument GetXDocumentByRequest(string requestString, byte[] bytes = null)
		{
			MemoryStream memoryStream = GetStreamByRequest(requestString, bytes);

			if (memoryStream == null)
			{
				return null;
			}

			return GetXDocumentByStream(memoryStream);
		}

		private static XDocument GetXDocumentByStream(Stream stream)
		{
			return XDocument.Load(stream);
		}

		/// <summary>
		/// Parses a local XML file; unlike the other loaders it makes no network call.
		/// </summary>
		public static XDocument GetXDocumentByPath(string path)
		{
			return XDocument.Parse(File.ReadAllText(path));
		}

        private static void SyncEpochTime(string serviceUrl)
        {
			// Stores local minus server epoch time; for example, local 1000 and server 990 give
			// 10. When the server time cannot be parsed, GetServerEpochTime gives 0, and the
			// difference becomes the whole local time.
			BaseApi._localEpochDifference = BaseApi.GetLocalEpochTime() - GetServerEpochTime(serviceUrl);
        }


		/// <summary>
		/// Returns null for an empty id, or when the server answers 401 or 404. Otherwise it
		/// returns a UserInfo filled from the reply, which may hold empty strings when elements are
		/// absent.
		/// </summary>
		public static UserInfo CheckUserId(string userId)
		{
			try
			{
				if (string.IsNullOrEmpty(userId))
				{
					return null;
				}

				// The clock offset is refreshed before the signature is built on the following
				// lines.
				SyncEpochTime(ConfigHelper.GetServer());

				UserInfo userInfo = null;

				string API_REQUEST = $@"/api/users/user_info_via_id?" +
					$@"uid={Uri.EscapeDataString(userId)}";

				string userAccessInfoURLParams = BaseApi.CreateAuthenticationSignatureForApiMethod("user_info_via_id", true);
				XDocument resultXMLDoc = GetXDocumentByRequest(ConfigHelper.GetServer() + API_REQUEST + userAccessInfoURLParams);
				if (resultXMLDoc != null)
				{
					// Looks at children of every "users" element. The first child named id,
					// fullname or email in document order supplies each field.
					IEnumerable<XElement> usersNodes = resultXMLDoc.Descendants(XName.Get("users"));

					var id = usersNodes.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("id")));
					var fullname = usersNodes.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("fullname")));
					var email = usersNodes.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("email")));

					userInfo = new UserInfo
					{
						Id = id != null ? id.Value : string.Empty,
						FullName = fullname != null ? fullname.Value : string.Empty,
						Email = email != null ? email.Value : string.Empty
					};

					// Collects notebook elements from anywhere in the reply, not only under
					// "users".
					foreach (XElement notb in resultXMLDoc.Descendants(XName.Get("notebook")))
					{
						var isDefaultElem = notb.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("is-default")));
						var nameElem = notb.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("name")));
						var idElem = notb.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("id")));

						var isDefault = isDefaultElem != null ? isDefaultElem.Value : string.Empty;
						var name = nameElem != null ? nameElem.Value : string.Empty;
						var nbId = idElem != null ? idElem.Value : string.Empty;

						Notebook notebook = new Notebook
						{
							Id = nbId,
							IsDefault = isDefault.ToLower().Equals("true"),
							Name = name
						};

						userInfo.Notebooks.Add(notebook);
					}
				}

				return userInfo;
			}
			catch (WebException ex)
			{
				// Only 401 and 404 are mapped to null, and the error response is closed first.
				// Every other web failure is rethrown to the caller.
				if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response is HttpWebResponse)
				{
					HttpWebResponse httpResponse = (HttpWebResponse)ex.Response;
					if (httpResponse.StatusCode == HttpStatusCode.Unauthorized || httpResponse.StatusCode == HttpStatusCode.NotFound)
					{
						httpResponse.Close();
						return null;
					}
				}
				throw ex;
			}
		}

		/// <summary>
		/// Opens the AuthenticationWebView dialog at a signed login URL. It returns null unless the
		/// dialog closes with OK, and otherwise returns the response that the dialog filled.
		/// </summary>
		public static OAuthResponse GetOAuthCredentials(string serviceUrl)
		{
			SyncEpochTime(serviceUrl);

			string API_REQUEST = $@"/api_user_login?" +
				$@"redirect_uri=fentavik-oauth-callback://officeplugin";

			string oauthRequestURLParams =
				BaseApi.CreateAuthenticationSignatureForApiMethod("fentavik-oauth-callback://officeplugin", true);

			string loginURL = $@"{serviceUrl}{API_REQUEST}{oauthRequestURLParams}";

			OAuthOptions options = new OAuthOptions();

			options.authenticationURL = loginURL;
			options.redirectURL = "fentavik-oauth-callback://officeplugin";

			AuthenticationWebView webView = new AuthenticationWebView();

			var oAuthResponse = new OAuthResponse();
			if (webView.Authenticate(options, oAuthResponse) != DialogResult.OK)
			{
				return null;
			}

			// The error value comes back with '+' for spaces; for example, "access+denied" becomes
			// "access denied".
			string errorString = oAuthResponse.redirectParams["error"];

			if (errorString != null)
			{
				oAuthResponse.redirectParams["error"] = errorString.Replace('+', ' ');
			}

			return oAuthResponse;
		}

		/// <summary>
		/// Returns null on 401 or 404 and otherwise parses user and notebook data the same way
		/// CheckUserId does. The password travels in the POST body; only the login or email is
		/// placed in the URL.
		/// </summary>
		public static UserInfo Login(string serviceUrl, string userLoginOrEmail, string userPassword)
		{
			try
			{
				SyncEpochTime(serviceUrl);

				string API_REQUEST = $@"/api/users/user_access_info?" + 
					$@"login_or_email={Uri.EscapeDataString(userLoginOrEmail)}";
				// The body is UTF-8 text in the form password=<escaped>; for example, a password
				// of "a b" is sent as "password=a%20b".
				byte[] passwordBytes = Encoding.UTF8.GetBytes($@"password={Uri.EscapeDataString(userPassword)}");

				string userAccessInfoURLParams = BaseApi.CreateAuthenticationSignatureForApiMethod("user_access_info", true);
				XDocument resultXMLDoc = GetXDocumentByRequest(serviceUrl + API_REQUEST + userAccessInfoURLParams, passwordBytes);

				UserInfo userInfo = null;

				if (resultXMLDoc != null)
				{
					IEnumerable<XElement> usersNodes = resultXMLDoc.Descendants(XName.Get("users"));

					var id = usersNodes.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("id")));
					var fullname = usersNodes.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("fullname")));
					var email = usersNodes.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("email")));

					userInfo = new UserInfo
					{
						Id = id != null ? id.Value : string.Empty,
						FullName = fullname != null ? fullname.Value : string.Empty,
						Email = email != null ? email.Value : string.Empty
					};

					foreach (XElement notb in resultXMLDoc.Descendants(XName.Get("notebook")))
					{
						var isDefaultElem = notb.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("is-default")));
						var nameElem = notb.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("name")));
						var idElem = notb.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("id")));

						var isDefault = isDefaultElem != null ? isDefaultElem.Value : string.Empty;
						var name = nameElem != null ? nameElem.Value : string.Empty;
						var nbId = idElem != null ? idElem.Value : string.Empty;

						Notebook notebook = new Notebook
						{
							Id = nbId,
							IsDefault = isDefault.ToLower().Equals("true"),
							Name = name
						};

						userInfo.Notebooks.Add(notebook);
					}
				}

				return userInfo;
			}
			catch (WebException ex)
			{
				if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response is HttpWebResponse)
				{
					HttpWebResponse httpResponse = (HttpWebResponse)ex.Response;
					if (httpResponse.StatusCode == HttpStatusCode.Unauthorized || httpResponse.StatusCode == HttpStatusCode.NotFound)
					{
						httpResponse.Close();
						return null;
					}
				}
				throw ex;
			}
		}

		/// <summary>
		/// Fetches one level of the tree under parentTreeId. Each level-node becomes a TreeNode
		/// with its LevelNode stored in Tag and an icon chosen by IsPage. No clock sync is done
		/// here.
		/// </summary>
		public static List<TreeNode> GetTreeNodes(string uid, string nbid, string parentTreeId)
		{
			string get_tree_level_URLParams = BaseApi.CreateAuthenticationSignatureForApiMethod("get_tree_level", true);
			string API_REQUEST = $@"/api/tree_tools/get_tree_level?" +
				$@"uid={Uri.EscapeDataString(uid)}&" +
				$@"nbid={Uri.EscapeDataString(nbid)}&" + 
				$@"parent_tree_id={Uri.EscapeDataString(parentTreeId)}";

			XDocument resultXMLDoc = GetXDocumentByRequest(ConfigHelper.GetServer() + API_REQUEST + get_tree_level_URLParams);

			List<TreeNode> result = new List<TreeNode>();

			if (resultXMLDoc != null)
			{
				foreach (XElement lvlElem in resultXMLDoc.Descendants(XName.Get("level-node")))
				{
					var pageElem = lvlElem.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("is-page")));
					var treeElem = lvlElem.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("tree-id")));
					var textElem = lvlElem.Elements().FirstOrDefault(el => el.Name.Equals(XName.Get("display-text")));

					var isPage = pageElem != null ? pageElem.Value : string.Empty;
					var treeId = treeElem != null ? treeElem.Value : string.Empty;
					var displayText = textElem != null ? textElem.Value : string.Empty;

					LevelNode treeNode = new LevelNode
					{
						DisplayText = displayText,
						IsPage = isPage.ToLower().Equals("true"),
						TreeId = treeId
					};

					TreeNode tNode = new TreeNode(treeNode.DisplayText)
					{
						ImageKey = FileTypesHelper.GetImageKey(treeNode.IsPage),
						SelectedImageKey = FileTypesHelper.GetImageKey(treeNode.IsPage),
						Tag = treeNode
					};

					// Non-page nodes get an empty placeholder child, so the TreeView shows an
					// expand marker before their children are loaded.
					if (!treeNode.IsPage)
					{
						tNode.Nodes.Add(string.Empty, string.Empty);
					}

					result.Add(tNode);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the first "node" element deserialized through XmlHelper, or null. The nbid
		/// parameter is sent only when it is non-empty.
		/// </summary>
		public static LevelNode GetNode(string uid, string treeId, string nbid = null)
		{
			LevelNode returnValue = null;

			string get_node_URLParams = 
				BaseApi.CreateAuthenticationSignatureForApiMethod("get_node", true);

			string API_REQUEST = $@"/api/tree_tools/get_node?" +
				$@"uid={Uri.EscapeDataString(uid)}&" +
				$@"tree_id={Uri.EscapeDataString(treeId)}";

			if (!string.IsNullOrEmpty(nbid))
			{
				API_REQUEST += $@"&nbid={Uri.EscapeDataString(nbid)}";
			}

			XDocument resultXMLDoc = GetXDocumentByRequest(ConfigHelper.GetServer() + API_REQUEST + get_node_URLParams);

			if (resultXMLDoc != null)
			{
				var singleNode = XmlHelper.GetDeserializeObject<LevelNode>(resultXMLDoc.Descendants(XName.Get("node")).FirstOrDefault()?.ToString());

				if (singleNode != null)
				{
					returnValue = singleNode;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Lists attachment entries on one page as ListViewItems. For Excel, Word and PowerPoint
		/// application types, entries are first filtered by file name. The folder path and notebook
		/// strings passed in become the row's two sub-items.
		/// </summary>
		public static List<ListViewItem> GetListItems(string uid, string pageTreeId, string nbid, ApplicationTypes application, string fullFolderPage, string notebook)
		{
			string get_entriesForPage_URLParams =
				BaseApi.CreateAuthenticationSignatureForApiMethod("get_entries_for_page", true);

			string API_REQUEST = $@"/api/tree_tools/get_entries_for_page?" +
				$@"uid={Uri.EscapeDataString(uid)}&" +
				$@"page_tree_id={Uri.EscapeDataString(pageTreeId)}&" +
				$@"nbid={Uri.EscapeDataString(nbid)}";

			XDocument resultXMLDoc = GetXDocumentByRequest(ConfigHelper.GetServer() + API_REQUEST + get_entriesForPage_URLParams);

			List<ListViewItem> result = new List<ListViewItem>();

			if (resultXMLDoc != null)
			{
				IEnumerable<XElement> entryNodes = resultXMLDoc.Descendants(XName.Get("entry"));

				string fileExtension = FileTypesHelper.GetExtension(application);

				// Keeps names ending in the application's extension, ".xls" or ".csv", after
				// lower-casing the name, so "DATA.CSV" matches. Application types other than the
				// ones checked here keep every entry.
				if (application == ApplicationTypes.Excel2007 || application == ApplicationTypes.Excel2010)
				{
					//get all or by extension + xls + csv
					entryNodes = resultXMLDoc.Descendants(XName.Get("entry")).Where(entr => entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(fileExtension) ||
						entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(".xls") ||
						entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(".csv"));
				}
				if (application == ApplicationTypes.Word2007 || application == ApplicationTypes.Word2010)
				{
					//get all or by extension + doc
					entryNodes = resultXMLDoc.Descendants(XName.Get("entry")).Where(entr => entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(fileExtension) ||
						entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(".doc"));
				}
				if (application == ApplicationTypes.PowerPoint2007 || application == ApplicationTypes.PowerPoint2010)
				{
					//get all or by extension + ppt
					entryNodes = resultXMLDoc.Descendants(XName.Get("entry")).Where(entr => entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(fileExtension) ||
						entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(".ppt"));
				}

				// The Where filter is deferred and runs during this loop. Entries that XmlHelper
				// cannot turn into an Entry are skipped.
				foreach (XElement lvItemElem in entryNodes)
				{
					var entry = XmlHelper.GetDeserializeObject<Entry>(lvItemElem.ToString());

					if (entry != null)
					{
						ListViewItem lvItem = new ListViewItem(entry.AttachFileName);

						lvItem.ImageKey =
							FileTypesHelper.GetFileImageKey(entry.AttachFileName);

						lvItem.ToolTipText = entry.AttachFileName;
						lvItem.Tag = entry;

						lvItem.SubItems.Add(fullFolderPage);
						lvItem.SubItems.Add(notebook);

						result.Add(lvItem);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Searches attachments by text, limited to extensions for the application and at most 1000
		/// results. Each row's sub-items are the entry's tree path and, when found, the notebook
		/// name taken from userInfo.
		/// </summary>
		public static List<ListViewItem> GetSearchItems(string uid, string searchText,
			ApplicationTypes application, UserInfo userInfo, string nbid = null)
		{
			try
			{
				string search_URLParams =
					BaseApi.CreateAuthenticationSignatureForApiMethod("attachment_search", true);

				string extensions = FileTypesHelper.GetExtension(application);

				// Builds a comma-separated list; for Excel it becomes the application's extension
				// followed by ",.xls,.csv".
				if (application == ApplicationTypes.Excel2007 || application == ApplicationTypes.Excel2010)
				{
					extensions += @",.xls,.csv";
				}

				if (application == ApplicationTypes.Word2007 || application == ApplicationTypes.Word2010)
				{
					extensions += @",.doc";
				}

				if (application == ApplicationTypes.PowerPoint2007 || application == ApplicationTypes.PowerPoint2010)
				{
					extensions += @",.ppt";
				}

				var pureSearchText = Regex.Replace(searchText, @"(http://|https://|ftp://|smb://|smtp://|file://|phar://|gopher://|data://|dict://)", "");
				pureSearchText = Uri.EscapeDataString(pureSearchText);

				string API_REQUEST = $@"/api/search_tools/attachment_search?" +
					$@"uid={Uri.EscapeDataString(uid)}&" +
					$@"terms={pureSearchText}&" +
					$@"extension={Uri.EscapeDataString(extensions)}&" +
					$@"max_to_return={Uri.EscapeDataString("1000")}";

				if (!string.IsNullOrEmpty(nbid))
				{
					API_REQUEST += $@"&nbid={Uri.EscapeDataString(nbid)}";
				}

				XDocument resultXMLDoc = GetXDocumentByRequest(ConfigHelper.GetServer() + API_REQUEST + search_URLParams);

				List<ListViewItem> result = new List<ListViewItem>();

				if (resultXMLDoc != null)
				{
					IEnumerable<XElement> entryNodes = resultXMLDoc.Descendants(XName.Get("entry"));

					string fileExtension = FileTypesHelper.GetExtension(application);

					// The server already received the extension list, and the same name filter as
					// in GetListItems is applied again to the reply here.
					if (application == ApplicationTypes.Excel2007 || application == ApplicationTypes.Excel2010)
					{
						//get all or by extension + xls + csv
						entryNodes = resultXMLDoc.Descendants(XName.Get("entry")).Where(entr =>
							entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(fileExtension)
							|| entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(".xls")
							|| entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(".csv"));
					}
					if (application == ApplicationTypes.Word2007 || application == ApplicationTypes.Word2010)
					{
						//get all or by extension + doc
						entryNodes = resultXMLDoc.Descendants(XName.Get("entry")).Where(entr => entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(fileExtension) ||
							entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(".doc"));
					}
					if (application == ApplicationTypes.PowerPoint2007 || application == ApplicationTypes.PowerPoint2010)
					{
						//get all or by extension + ppt
						entryNodes = resultXMLDoc.Descendants(XName.Get("entry")).Where(entr => entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(fileExtension) ||
							entr.Element(XName.Get("attach-file-name")).Value.ToLower().EndsWith(".ppt"));
					}

					foreach (XElement lvItemElem in entryNodes)
					{
						Entry entry = XmlHelper.GetDeserializeObject<Entry>(lvItemElem.ToString());

						if (entry != null)
						{
							ListViewItem lvItem = new ListViewItem(entry.AttachFileName);

							lvItem.ImageKey = FileTypesHelper.GetFileImageKey(entry.AttachFileName);
							lvItem.ToolTipText = entry.AttachFileName;
							lvItem.Tag = entry;

							lvItem.SubItems.Add(entry.TreePath);

							// userInfo must not be null. A notebook id with no match adds no
							// second sub-item, so such rows have one column fewer.
							var nb = userInfo.Notebooks.FirstOrDefault(n => n.Id.Equals(entry.Nbid));

							if (nb != null)
							{
								lvItem.SubItems.Add(nb.Name);
							}

							result.Add(lvItem);
						}
					}
				}

				return result;
			}
			catch (WebException ex)
			{
				// Only 404 is treated as no results and returns an empty list; other failures are
				// rethrown.
				if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response is HttpWebResponse &&
					((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound)
				{
					ex.Response.Close();
					return new List<ListViewItem>();
				}

				throw ex;
			}
		}

		/// <summary>
		/// Returns the raw thumbnail bytes as a stream rewound to position 0, with no XML parsing.
		/// </summary>
		public static MemoryStream GetEntryThumb(string uid, string eid)
		{
			string entry_thumb_URLParams = BaseApi.CreateAuthenticationSignatureForApiMethod("entry_thumb", true);
			string API_REQUEST = $@"/api/entries/entry_thumb?" +
				$@"uid={Uri.EscapeDataString(uid)}&" +
				$@"eid={Uri.EscapeDataString(eid)}";

			return GetStreamByRequest(ConfigHelper.GetServer() + API_REQUEST + entry_thumb_URLParams);
		}

		/// <summary>
		/// Like GetEntryThumb, returns the attachment file bytes as a rewound in-memory stream.
		/// </summary>
		public static MemoryStream GetEntryAttachment(string uid, string eid)
		{
			string attach_file_URLParams = BaseApi.CreateAuthenticationSignatureForApiMethod("entry_attachment", true);
			string API_REQUEST = $@"/api/entries/entry_attachment?" +
				$@"uid={Uri.EscapeDataString(uid)}&" +
				$@"eid={Uri.EscapeDataString(eid)}";

			return GetStreamByRequest(ConfigHelper.GetServer() + API_REQUEST + attach_file_URLParams);
		}

		/// <summary>
		/// POSTs the new file bytes for an existing entry. It deserializes the first "entry"
		/// element of the reply with XmlSerializer, and returns null when there is none.
		/// </summary>
		public static Entry UpdateAttachment(string uid, string filename, string eid, byte[] bytes)
		{
			string update_attachment_URLParams = 
				BaseApi.CreateAuthenticationSignatureForApiMethod("update_attachment", true);

			string API_REQUEST = $@"/api/entries/update_attachment?" +
				$@"uid={Uri.EscapeDataString(uid)}&" +
				$@"filename={Uri.EscapeDataString(filename)}&" +
				$@"eid={Uri.EscapeDataString(eid)}";

			XDocument resultXMLDoc = GetXDocumentByStream(GetStreamByRequest(ConfigHelper.GetServer() + API_REQUEST + update_attachment_URLParams, bytes));

			Entry entry = null;

			if (resultXMLDoc != null)
			{
				var entryElement = resultXMLDoc.Descendants(XName.Get("entry")).FirstOrDefault();
				if (entryElement != null)
				{
					var xmlSerializer = new XmlSerializer(typeof(Entry));

					entry = xmlSerializer.Deserialize(
						new MemoryStream(Encoding.UTF8.GetBytes(entryElement.ToString())))
						as Entry;
				}
			}

			return entry;
		}

		/// <summary>
		/// POSTs a new file under page pid in notebook nbid, and returns the created Entry parsed
		/// as in UpdateAttachment, or null.
		/// </summary>
		public static Entry AddAttachment(string uid, string filename, string pid, string nbid, byte[] bytes)
		{
			string add_attachment_URLParams = 
				BaseApi.CreateAuthenticationSignatureForApiMethod("add_attachment", true);

			string API_REQUEST = $@"/api/entries/add_attachment?" +
				$@"uid={Uri.EscapeDataString(uid)}&" +
				$@"filename={Uri.EscapeDataString(filename)}&" +
				$@"pid={Uri.EscapeDataString(pid)}&" +
				$@"nbid={Uri.EscapeDataString(nbid)}";

			XDocument resultXMLDoc = GetXDocumentByStream(GetStreamByRequest(ConfigHelper.GetServer() + API_REQUEST + add_attachment_URLParams, bytes));

			Entry entry = null;

			if (resultXMLDoc != null)
			{
				var entryElement = resultXMLDoc.Descendants(XName.Get("entry")).FirstOrDefault();
				if (entryElement != null)
				{
					var xmlSerializer = new XmlSerializer(typeof(Entry));

					entry = xmlSerializer.Deserialize(
						new MemoryStream(Encoding.UTF8.GetBytes(entryElement.ToString())))
						as Entry;
				}
			}

			return entry;
		}

		/// <summary>
		/// Fetches an entry's metadata by GET and deserializes the first "entry" element, or
		/// returns null when there is none.
		/// </summary>
		public static Entry GetEntryInfo(string uid, string eid)
		{
			Entry entry = null;
			string entry_info_URLParams = BaseApi.CreateAuthenticationSignatureForApiMethod("entry_info", true);
			string API_REQUEST = $@"/api/entries/entry_info?" +
				$@"uid={Uri.EscapeDataString(uid)}&" +
				$@"eid={Uri.EscapeDataString(eid)}";

			MemoryStream ms = GetStreamByRequest(ConfigHelper.GetServer() + API_REQUEST + entry_info_URLParams);

			if (ms == null)
			{
				return null;
			}

			XDocument resultXMLDoc = GetXDocumentByStream(ms);

			if (resultXMLDoc != null)
			{
				var entryElement = resultXMLDoc.Descendants(XName.Get("entry")).FirstOrDefault();
				if (entryElement != null)
				{
					var xmlSerializer = new XmlSerializer(typeof(Entry));

					entry = xmlSerializer.Deserialize(
						new MemoryStream(Encoding.UTF8.GetBytes(entryElement.ToString())))
						as Entry;
				}
			}

			return entry;
		}

		/// <summary>
		/// Reads region descriptions from the server, which must have a "regions" element under the
		/// root.
		/// </summary>
		public static List<LAServerInfo> GetServerInfoList()
		{
			var server = ConfigHelper.GetServer();
			var api_service_URL = "/api/utilities/api_base_urls?";
			var api_service_URLParams = BaseApi.CreateAuthenticationSignatureForApiMethod("api_base_urls", true);
			XDocument resultXMLDoc = GetXDocumentByRequest(server + api_service_URL + api_service_URLParams);

			if (resultXMLDoc == null)
			{
				return null;
			}

			var regionElements = resultXMLDoc.Root.Element("regions").Elements("region");
			List<LAServerInfo> serverInfoList = new List<LAServerInfo>();
			string debug_server_url_value = "https://notebook.example";
			// When any region has a "no-region" child, the result is a single entry pointing at
			// the currently configured server.
			if (regionElements.Elements("no-region").Count() > 0)
			{
				serverInfoList.Add(new LAServerInfo { ServerURL = server, ServierDescription = "FentaVik Gov" });
			}
			else
			{
				foreach (var item in resultXMLDoc.Root.Element("regions").Elements("region"))
				{
					// Only a region whose url text exactly equals debug_server_url_value is added,
					// so the list can be empty.
					if (item.Element("url").Value == debug_server_url_value)
						serverInfoList.Add(new LAServerInfo { ServerURL = item.Element("url").Value, ServierDescription = item.Element("description").Value });
				}
			}
			return serverInfoList;
		}

		/// <summary>
		/// The signature here is built with false as the second argument, unlike every other call
		/// in this class. The result is the root's epoch-time value, or 0 when that text is not a
		/// valid long.
		/// </summary>
		private static long GetServerEpochTime(string serviceUrl)
		{
			var api_service_URL = "/api/utilities/epoch_time?";
			var api_service_URLParams = BaseApi.CreateAuthenticationSignatureForApiMethod("epoch_time", false);

			XDocument resultXMLDoc = GetXDocumentByRequest(serviceUrl + api_service_URL + api_service_URLParams);

			if (resultXMLDoc == null)
			{
				return 0;
			}
			var time = resultXMLDoc.Root.Element("epoch-time").Value;
			return long.TryParse(time, out long res) ? res : 0;

		}


	}
}
