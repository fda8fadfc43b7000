// Stands in for Refit.Xml's XmlContentSerializer (the Refit.Xml package is not served):
// Refit request and response bodies as XML through System.Xml.Serialization.
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Refit
{
    /// <summary>
    /// Unlike Refit.Xml, no XmlContentSerializerSettings can be passed, so requests are always
    /// UTF-8 application/xml written with XmlSerializer's defaults.
    /// </summary>
    public class XmlContentSerializer : IHttpContentSerializer
    {
        public HttpContent ToHttpContent<T>(T item)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, item);
            return new StringContent(writer.ToString(), Encoding.UTF8, "application/xml");
        }

        public async Task<T> FromHttpContentAsync<T>(HttpContent content, CancellationToken cancellationToken = default)
        {
            if (content == null)
                return default;
            using (var stream = await content.ReadAsStreamAsync().ConfigureAwait(false))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public string GetFieldNameForProperty(PropertyInfo propertyInfo)
        {
            var element = propertyInfo.GetCustomAttribute<XmlElementAttribute>();
            if (element != null && !string.IsNullOrEmpty(element.ElementName))
                return element.ElementName;
            var attribute = propertyInfo.GetCustomAttribute<XmlAttributeAttribute>();
            if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeName))
                return attribute.AttributeName;
            return propertyInfo.Name;
        }
    }
}
