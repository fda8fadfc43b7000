// Stands in for DevExpress.Web.Mvc's DevExpressEditorsBinder (not served): MVC's own model binder, plus
// the upload control's files (Request.Files under the parameter's name, checked against the
// validation settings and handed to the upload-complete handler) and the grid's batch-edit values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace DevExpress.Web.Mvc
{
    public class UploadControlBinderSettings
    {
        public UploadControlValidationSettings ValidationSettings { get; } = new UploadControlValidationSettings();
        public EventHandler<FileUploadCompleteEventArgs> FileUploadCompleteHandler { get; set; }
    }

    public class DevExpressEditorsBinder : DefaultModelBinder
    {
        public UploadControlBinderSettings UploadControlBinderSettings { get; } = new UploadControlBinderSettings();

        public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            if (typeof(IEnumerable<UploadedFile>).IsAssignableFrom(bindingContext.ModelType))
                return BindUploadedFiles(controllerContext.HttpContext.Request, bindingContext.ModelName);
            return base.BindModel(controllerContext, bindingContext);
        }

        private UploadedFile[] BindUploadedFiles(HttpRequestBase request, string name)
        {
            var files = new List<UploadedFile>();
            for (var i = 0; i < request.Files.Count; i++)
            {
                if (request.Files.AllKeys[i] != name) continue;
                var file = new UploadedFile(request.Files[i], UploadControlBinderSettings.ValidationSettings);
                files.Add(file);
                var args = new FileUploadCompleteEventArgs(file);
                if (file.IsValid) UploadControlBinderSettings.FileUploadCompleteHandler?.Invoke(this, args);
            }
            return files.ToArray();
        }
    }

    /// <summary>The rows a batch-editing grid posts: inserted, updated and deleted (by key).</summary>
    public class MVCxGridViewBatchUpdateValues<T, TKey>
    {
        private readonly Dictionary<object, string> _errors = new Dictionary<object, string>();

        public List<T> Insert { get; set; } = new List<T>();
        public List<T> Update { get; set; } = new List<T>();
        public List<TKey> DeleteKeys { get; set; } = new List<TKey>();

        public bool IsValid(T item) => !_errors.ContainsKey(item);

        public void SetErrorText(T item, string errorText) => _errors[item] = errorText;

        public void SetErrorText(TKey key, string errorText) => _errors[key] = errorText;

        public IReadOnlyDictionary<object, string> ErrorTexts => _errors;
    }

    public static class GridViewExtension
    {
        /// <summary>The updated values of one column, posted as <c>fieldName[key]</c>.</summary>
        public static Dictionary<TKey, TValue> GetBatchUpdateValues<TKey, TValue>(string fieldName)
        {
            var form = HttpContext.Current.Request.Form;
            var values = new Dictionary<TKey, TValue>();
            foreach (var key in form.AllKeys.Where(k => k != null && k.StartsWith(fieldName + "[") && k.EndsWith("]")))
            {
                var rowKey = key.Substring(fieldName.Length + 1, key.Length - fieldName.Length - 2);
                values[(TKey)Convert.ChangeType(rowKey, typeof(TKey))] = (TValue)Convert.ChangeType(form[key], typeof(TValue));
            }
            return values;
        }

        /// <summary>The values of one column in the inserted rows, posted in row order as <c>fieldName.Insert</c>.</summary>
        public static List<TValue> GetBatchInsertValues<TValue>(string fieldName)
        {
            var posted = HttpContext.Current.Request.Form.GetValues(fieldName + ".Insert") ?? new string[0];
            return posted.Select(v => (TValue)Convert.ChangeType(v, typeof(TValue))).ToList();
        }
    }

    public static class EditorExtension
    {
        /// <summary>The posted value of the editor with this name (default when absent or empty).</summary>
        public static T GetValue<T>(string name)
        {
            var value = HttpContext.Current.Request.Params[name];
            if (string.IsNullOrEmpty(value)) return default(T);
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
