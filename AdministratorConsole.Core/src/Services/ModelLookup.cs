/*
 * Plain data holder that pairs a model id and path with an optional project id.
 */
using System.Diagnostics.CodeAnalysis;

namespace AdministratorConsole.Core.Services {
    internal class ModelLookup {
        internal int? ProjectId { get; set; }
        internal int ModelId { get; set; }
        internal string ModelPath { get; set; }
    }
}
