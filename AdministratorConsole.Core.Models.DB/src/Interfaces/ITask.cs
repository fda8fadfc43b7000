/*
 * Contract for a task record with a read-write integer Id and string Scope and Target.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB.Interfaces
{
    public interface ITask
    {
        Int32 Id { get; set; }
        String Scope { get; set; }
        String Target { get; set; }
    }
}
