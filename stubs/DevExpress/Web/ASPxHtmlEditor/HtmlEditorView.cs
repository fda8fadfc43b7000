// Stands in for DevExpress.Web.ASPxHtmlEditor (not served): the views of the HTML editor.
namespace DevExpress.Web.ASPxHtmlEditor
{
    public enum HtmlEditorView { Design, Html, Preview }
}
