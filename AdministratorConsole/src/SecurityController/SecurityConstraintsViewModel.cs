/*
 * Backs the security constraint rule editor: the existing rules, the criteria that can be chosen
 * and those already set, plus the fields of the rule being edited. Two helpers build anonymous
 * HTML attribute objects, so that for a chosen criterion only the input matching its type, text or
 * boolean, is visible.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.SecurityController
{
    public class SecurityConstraintsViewModel
    {
        public List<ConstraintViewModel> Rules { get; set; }
        public List<CriteriaTypeViewModel> AvailableCriteria { get; set; }
        public List<CriteriaViewModel> Criterias { get; set; }
        public int? CurrentRuleId { get; set; }
        public bool HasCriteria { get; set; }
        
        [Required(ErrorMessage = "*Required")]
        public string RuleName { get; set; }
        public bool RequiresTrustedPaths { get; set; }
        
        public string TrustedPaths { get; set; }
        public bool SpecificUser { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Priority { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public SecurityConstraintsViewModel()
        {
            this.Rules = new List<ConstraintViewModel>();
            // A fixed catalogue of five criteria. Type is either "string" or "boolean" and decides
            // which input the two helpers below leave visible.
            this.AvailableCriteria = new List<CriteriaTypeViewModel>()
            {
                new CriteriaTypeViewModel() { Name = "projectname", DisplayName = "Project Name", Type = "string" },
                new CriteriaTypeViewModel() { Name = "officename", DisplayName = "Office Name", Type = "string" },
                new CriteriaTypeViewModel() { Name = "machinename", DisplayName = "Machine Name", Type = "string" },
                new CriteriaTypeViewModel() { Name = "source", DisplayName = "Source", Type = "string" },
                new CriteriaTypeViewModel() { Name = "secure", DisplayName = "Secure Project", Type = "boolean" }
            };
            this.Criterias = new List<CriteriaViewModel>();
        }

        /// <summary>
        /// For a boolean criterion, the text input gets the hidden class and attribute. With no
        /// criterion, or any other type, it stays visible with only its id.
        /// </summary>
        public object GetCriteriaAttributesString(CriteriaTypeViewModel currentCriteria, string id)
        {
            if (currentCriteria != null && currentCriteria.Type == "boolean")
            {
                return new { @id = id, @class = "hidden", @hidden = true };
            }
            return new { @id = id };
        }

        /// <summary>
        /// This is the reverse test: the boolean input is hidden when no criterion is chosen or its
        /// type is "string". So with null, only the text input shows, and for "boolean" only the
        /// boolean input shows.
        /// </summary>
        public object GetCriteriaAttributesBool(CriteriaTypeViewModel currentCriteria, string id)
        {
            if (currentCriteria == null || currentCriteria.Type == "string")
            {
                return new { @id = id, @class = "hidden", @hidden = true };
            }
            return new { @id = id };
        }
    }

    public class ConstraintViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class CriteriaViewModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

	public class CriteriaTypeViewModel
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Type { get; set; }
	}
}
