/*
 * Holds a task id and its queue position, with the time of its last move and a found flag;
 * ToString renders all but the flag.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using Telsavia.Tasks.DataAccess;
using log4net;
using Telsavia.Tasks.Debug;

namespace Telsavia.Tasks
{
	class TaskQueueItem
	{
		internal int Id { get; set; }
		internal int Position { get; set; }
		internal DateTime LastMove { get; set; }
		internal bool FoundThisTime { get; set; }

		internal TaskQueueItem(int id, int position)
		{
			Id = id;
			Position = position;
			// Starts at local construction time.
			LastMove = DateTime.Now;
			FoundThisTime = true;
		}

		public override string ToString()
		{
			return "Task " + Id.ToString() + ", position: " + Position.ToString() + " since " + LastMove.ToString();
		}
	}
}
