/*
 * Carries a paper size to clients as plain properties, either filled one by one or copied from a
 * stored PaperSize record.
 */
using System;
using AdministratorConsole.Core.Models.DB;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A paper size the task processors print or export to.
    /// </summary>
    [Serializable]
    public class WebPaperSize
    {
        public WebPaperSize()
        {
        }

        /// <summary>
        /// Copies the five fields of the stored record; a null paperSize throws a
        /// NullReferenceException on the first read.
        /// </summary>
        public WebPaperSize(PaperSize paperSize)
        {
            Id = paperSize.Id;
            Name = paperSize.Name;
            Height = paperSize.Height;
            Width = paperSize.Width;
            Unit = paperSize.Unit;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public string Unit { get; set; }
    }
}
