/*
 * Task server record deserialized from the list calls and sent back whole when pausing or
 * resuming.
 */
using System;

namespace DalrafenAdmin.Models
{
    public class TaskServer
    {
        public int Id { get; set; }
        public string ServerName { get; set; }
        public string ProcessorType { get; set; }
        public bool Paused { get; set; }
        public string Version { get; set; }
    }
}
