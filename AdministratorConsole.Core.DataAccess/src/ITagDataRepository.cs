/*
 * Defines data access for tags: lookups, insert, delete, and separate updates of a tag's category
 * and value.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITagDataRepository
    {
        IList<Tag> GetAll();
        IList<Tag> GetAll(string tagName);
        Tag Get(string value);
        Tag Insert(Tag tag);
        /// <summary>
        /// The category id comes first and the tag id second; both are int, so swapped arguments
        /// still compile.
        /// </summary>
        bool UpdateTagCategory(int tagCategoryId, int tagId);
        bool UpdateValue(int tagId, string value);
        bool Delete(int tagId);
    }
}
