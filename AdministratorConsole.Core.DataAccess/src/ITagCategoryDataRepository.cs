/*
 * Defines data access for tag categories: list them, fetch one by int id or by name, insert one,
 * and change a category's color by id.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITagCategoryDataRepository
    {
        IList<TagCategory> GetAll();
        TagCategory Get(int id);
        TagCategory Get(string name);
        TagCategory Insert(TagCategory tagCategory);
        bool UpdateTagCategoryColor(int tagCategoryId, string color);
    }
}
