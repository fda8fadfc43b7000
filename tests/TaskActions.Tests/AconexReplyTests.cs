using System.Net.Http;
using System.Text;
using DalrafenAconexApi.Models;
using Refit;
using Xunit;

namespace TaskActions.Tests
{
    /// <summary>The Aconex client's replies, read by the XML serializer its Refit client is given.</summary>
    public class AconexReplyTests
    {
        private static T Read<T>(string xml)
        {
            return new XmlContentSerializer().FromHttpContentAsync<T>(new StringContent(xml, Encoding.UTF8, "application/xml")).Result;
        }

        // An account that sees more than 255 projects, and a text field longer than 255 characters.
        [Fact]
        public void ProjectListAndFieldRepliesReadCountsAndLengthsAbove255()
        {
            var projects = Read<ProjectResults>("<ProjectResults TotalResults=\"300\"><SearchResults><Project><ProjectId>1207</ProjectId><ProjectName>Tower</ProjectName></Project></SearchResults></ProjectResults>");
            Assert.Equal(300u, projects.TotalResults);
            Assert.Equal("Tower", projects.SearchResults[0].ProjectName);

            var fields = Read<AconexProjectFieldResult>("<AconexProjectFieldResult><ProjectFields><ProjectField><Label>Notes</Label><Specification><MaxLength>4000</MaxLength><MinLength>0</MinLength></Specification></ProjectField></ProjectFields><ProjectId>1207</ProjectId></AconexProjectFieldResult>");
            Assert.Equal(4000u, fields.ProjectFields[0].Specification.MaxLength);
            Assert.True(fields.ProjectFields[0].Specification.MaxLengthSpecified);
        }
    }
}
