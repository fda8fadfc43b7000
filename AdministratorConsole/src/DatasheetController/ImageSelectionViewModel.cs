/*
 * Lists the image files offered for one input field. Each option takes its display filename from
 * the URL.
 */
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.DatasheetController
{
    public class ImageSelectionViewModel
    {
        public ImageSelectionViewModel()
        {
            ImageFiles = new List<ImageSelectionOption>();
        }

        public string InputId { get; set; }
        public List<ImageSelectionOption> ImageFiles { get; set; }
    }

    public class ImageSelectionOption
    {
        public string FileURL { get; set; }
        /// <summary>
        /// This is the text after the last '/', so "img/rooms/a.png" gives "a.png". A URL with no
        /// '/' returns whole, and a null URL throws.
        /// </summary>
        public string Filename { get { return FileURL.Split('/').Last(); } }
    }
}
