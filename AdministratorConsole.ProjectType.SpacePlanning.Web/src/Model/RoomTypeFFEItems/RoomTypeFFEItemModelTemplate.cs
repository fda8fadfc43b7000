/*
 * Shape of a room type FFE upload row: room type and item as text, plus a nullable quantity and a
 * nullable modeled flag. All four properties are get-only.
 */
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems
{
    public class RoomTypeFFEItemModelTemplate
    {
        public string RoomType { get;}
        public string FFEItem { get; }
        public int? Quantity { get; }
        public bool? IsModeled { get; }
    }
}
