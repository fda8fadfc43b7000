using System;
using System.Collections.Generic;
using System.Linq;

namespace TaskActionAPI
{
    /// <summary>
    /// What one action is run with: its own parameters, the system settings, the project's
    /// parameters, the OAuth tokens, metadata mappings and the applied security manifest.
    /// </summary>
    public class TaskActionConfig
    {
        public TaskActionConfig() : this((IList<Setting>)null)
        {
        }

        public TaskActionConfig(IList<Setting> settings)
        {
            Settings = settings ?? new List<Setting>();
            Parameters = new Dictionary<string, string>();
            ProjectParameters = new Dictionary<string, string>();
            Tokens = new List<Token>();
            MetadataMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            SecurityTrustedPaths = new List<string>();
        }

        /// <summary>
        /// A config sharing another's settings, tokens, mappings, project parameters and security
        /// manifest, with parameters of its own: the host loads those once and builds one config per
        /// action from them.
        /// </summary>
        public TaskActionConfig(TaskActionConfig shared) : this(shared.Settings)
        {
            ProjectParameters = shared.ProjectParameters;
            CurrentProjectId = shared.CurrentProjectId;
            Tokens = shared.Tokens;
            MetadataMappings = shared.MetadataMappings;
            SecurityManifestName = shared.SecurityManifestName;
            SecurityRequiresTrustedPaths = shared.SecurityRequiresTrustedPaths;
            SecurityRequiresSandbox = shared.SecurityRequiresSandbox;
            SecurityTrustedPaths = shared.SecurityTrustedPaths;
        }

        public IList<Setting> Settings { get; private set; }
        public IDictionary<string, string> Parameters { get; set; }
        public IDictionary<string, string> ProjectParameters { get; set; }
        /// <summary>External id of the task's project.</summary>
        public string CurrentProjectId { get; set; }
        public IList<Token> Tokens { get; set; }
        /// <summary>Mapping XML (MappingSetup) per destination, e.g. "BIM360", "ProjectWise".</summary>
        public IDictionary<string, string> MetadataMappings { get; set; }

        public string SecurityManifestName { get; set; }
        public bool SecurityRequiresTrustedPaths { get; set; }
        public bool SecurityRequiresSandbox { get; set; }
        public IList<string> SecurityTrustedPaths { get; set; }

        /// <summary>The settings of one category, compared ignoring case.</summary>
        public IList<Setting> LookupSettings(string category)
        {
            return Settings.Where(s => string.Equals(s.Category, category, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// The provider's token for the project; a token tied to the project wins over one tied to
        /// none. Null when there is none.
        /// </summary>
        public Token GetToken(string provider, string projectId)
        {
            var tokens = Tokens.Where(t => string.Equals(t.Provider, provider, StringComparison.OrdinalIgnoreCase)).ToList();
            return tokens.FirstOrDefault(t => t.ProjectId != null && t.ProjectId == projectId) ?? tokens.FirstOrDefault(t => t.ProjectId == null);
        }

        public string GetMetadataMapping(string destination)
        {
            string mapping;
            return MetadataMappings.TryGetValue(destination, out mapping) ? mapping : null;
        }
    }
}
