/*
 * Exercises XmlHelper's record handling on a stub Office document: writing a FentaVik record into
 * its custom XML parts, replacing it on a second write, reading it back and removing it without
 * touching other parts. It also checks that reads which cannot parse return null, and that an
 * unparseable record is deleted as it is read.
 */
using CynoNo.Domain.Xml;
using CynoNo.Helpers;
using CynoNo.Stubs.Office;
using Xunit;

namespace CynoNo.Tests
{
    public class XmlHelperTests
    {
        [Fact]
        public void DocumentRecord_IsAddedReplacedReadBackAndRemoved()
        {
            var document = new Document();
            document.CustomXMLParts.Add("<coverPageProperties><Abstract/></coverPageProperties>");

            XmlHelper.AddOrUpdateFentaVik(document.CustomXMLParts, new FentaVik { EId = "e1", Version = 3, UpdatedAt = "then" });
            XmlHelper.AddOrUpdateFentaVik(document.CustomXMLParts, new FentaVik { BaseUri = "http://127.0.0.1:1", EId = "e3", Version = 9, UpdatedAt = "now" });
            // Two parts, not three: the second write replaced the first record instead of adding
            // another beside the cover page part.
            Assert.Equal(2, document.CustomXMLParts.Count);

            FentaVik record = XmlHelper.GetFentaVik(document);
            Assert.Equal("e3", record.EId);
            Assert.Equal(9, record.Version);
            Assert.Equal("now", record.UpdatedAt);
            Assert.Equal("http://127.0.0.1:1", record.BaseUri);

            XmlHelper.RemoveFentaVik(document.CustomXMLParts);
            Assert.Null(XmlHelper.GetFentaVik(document));
            // The unrelated cover page part survives the removal.
            Assert.Equal("coverPageProperties", document.CustomXMLParts[1].DocumentElement.BaseName);
        }

        [Fact]
        public void UnreadableRecord_IsDeleted_AndADocumentWithoutPartsHasNoRecord()
        {
            var document = new Document();
            document.CustomXMLParts.Add("<FentaVik><version>not a number</version></FentaVik>");
            Assert.Null(XmlHelper.GetFentaVik(document));
            // Reading removed the unreadable part, leaving the collection empty.
            Assert.Equal(0, document.CustomXMLParts.Count);

            Assert.Null(XmlHelper.GetFentaVik(new object()));
            Assert.Null(XmlHelper.GetDeserializeObject<LevelNode>("<node><is-page>maybe</is-page></node>"));
        }
    }
}
