/*
 * Turns a list of tasks into display rows with status, dates, duration and machine name, and
 * reports when there are none. The outer view model maps each task through SimilarTaskViewModel's
 * static mapper at construction. Each row computes its duration and machine from its stored fields
 * on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.Shared
{
    public class SimilarTasksViewModel
    {
        public bool ShowNoCompletedTasksMessage
        {
            get { return SimilarTasks == null || SimilarTasks.Count == 0; }
        }

        public List<SimilarTaskViewModel> SimilarTasks { get; set; } = new List<SimilarTaskViewModel>();

        public SimilarTasksViewModel(List<Task> tasks)
        {
            SimilarTasks = GetSimilarTasks(tasks);
        }

        /// <summary>
        /// Null or empty input gives an empty list, never null.
        /// </summary>
        private List<SimilarTaskViewModel> GetSimilarTasks(List<Task> tasks)
        {
            List<SimilarTaskViewModel> similarTasks = new List<SimilarTaskViewModel>();
            if (tasks != null && tasks.Any())
            {
                // A null task maps to a null row, so the list can hold nulls, and they still count
                // toward SimilarTasks.Count.
                similarTasks = tasks.Select(SimilarTaskViewModel.MapTaskToSimilarTaskViewModel).ToList();
            }

            return similarTasks;
        }
    }

    public class SimilarTaskViewModel
    {
        public int Id { get; set; }
        public string Status { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? CompletedDate { get; set; }
        public string Processor { get; set; }

        public string Duration
        {
            get
            {
                return CalculateDuration();
            }
        }

        public string Machine
        {
            get
            {
                return GetExecutedMachine();
            }
        }

        public static SimilarTaskViewModel MapTaskToSimilarTaskViewModel(Task task)
        {
            if (task == null)
            {
                return null;
            }

            return new SimilarTaskViewModel
            {
                Id = task.Id,
                Status = task.Status,
                StartDate = task.StartDate,
                CompletedDate = task.DateCompleted,
                Processor = task.Processor
            };
        }

        /// <summary>
        /// Empty unless both dates are set. The hh format shows only the hours part of the span, so
        /// whole days are dropped: a span of 1 day 2 hours 5 minutes gives 02:05:00.
        /// </summary>
        private string CalculateDuration()
        {
            string duration = string.Empty;
            if (StartDate.HasValue)
            {
                if (CompletedDate.HasValue)
                {
                    duration = (CompletedDate.Value - StartDate.Value).ToString(@"hh\:mm\:ss");
                }
            }

            return duration;
        }

        private string GetExecutedMachine()
        {
            var executedMachine = string.Empty;
            if (String.IsNullOrWhiteSpace(Processor))
            {
                return executedMachine;
            }

            // The machine is the first non-empty segment before a backslash, because empty entries
            // from leading backslashes are removed. For example, BUILD01\worker3 gives BUILD01,
            // and a value with no backslash is returned whole.
            var workerSplit = Processor.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (workerSplit.Length > 0)
            {
                executedMachine = workerSplit[0];
            }

            return executedMachine;
        }
    }
}
