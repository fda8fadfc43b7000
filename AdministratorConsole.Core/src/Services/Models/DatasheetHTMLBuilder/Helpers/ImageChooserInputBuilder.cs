/*
 * Returns the data item unchanged when the field is read-only or absent; otherwise it delegates to
 * RoomDatasheetHTMLBuilder.BuildFormFields to build an editable field.
 */
using AdministratorConsole.Core.Models.DB;
using System;

namespace AdministratorConsole.Core.Services.Models.DatasheetHTMLBuilder.Helpers
{
    public static class ImageChooserInputBuilder
    {
        public static string BuildInputField(FormField formField, string dataItem)
        {
            if (formField == null)
            {
                return dataItem;
            }
            // DataType is trimmed and lower-cased before it is passed on.
            string dataType = formField.DataType.Trim().ToLower();
            string dataValue = "[ERROR]";
            if (formField.ReadOnly)
            {
                dataValue = dataItem;
            }
            else
            {
                dataValue = RoomDatasheetHTMLBuilder.BuildFormFields(dataValue, formField, dataType);
            }
            return dataValue;
        }
    }
}
