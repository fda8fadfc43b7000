/*
 * Request to add an FFE item with a quantity to a room type.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements
{
    public class CreateRoomTypeFFERequirementRequestModel
    {
        [Required]
        public string FFEItemId { get; set; }

        /// <summary>
        /// Range rejects a Quantity of 0 or below with the given message. For example, 0 fails
        /// while 1 passes.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue, ErrorMessage = "Quantity must be greater than zero")]
        public int Quantity { get; set; }

        public bool IsModeled { get; set; }
    }
}
